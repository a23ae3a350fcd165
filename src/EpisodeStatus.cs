/// <summary>
/// Progress of a player's episode quest record ("status"): under way, done and waiting to be
/// claimed, or claimed (the same values as QuestStatus).
/// </summary>
public enum EpisodeStatus
{
    Incomplete = 0,
    Completed = 1,
    Collected = 2,
}
