/// <summary>
/// The player's record of one event battle.
/// </summary>
public class DataEventBattle
{
}
