/// <summary>
/// The player's record of one event battle.
/// </summary>
public class DataEventBattle
{
    public bool IsLocked = true;
    public int CompleteCount;
    public int UnlockCount;
}
