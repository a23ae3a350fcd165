/// <summary>
/// Status of a player's event quest record ("status"); higher values are further along.
/// </summary>
public enum EventQuestStatus
{
    Normal = 0,
    Completed = 1,
    Collected = 2,
}
