/// <summary>
/// Progress of a quest: under way, done and waiting to be claimed, or claimed.
/// </summary>
public enum QuestStatus
{
    Incomplete = 0,
    Completed = 1,
    Collected = 2,
}
