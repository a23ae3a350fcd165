using SimpleJSON;

/// <summary>
/// The player's record of one event (clock-tower) stage: today's runs, key unlocks used, resets
/// bought and whether the stage is still locked.
/// </summary>
public class DataEventStage
{
    public string StageId;
    public int DailyCompleteCount;
    public int UnlockCount;
    public int ResetCount;
    public bool IsLocked = true;

    public DataEventStage(JSONNode node)
    {
        StageId = node["stage_id"].Value;
        DailyCompleteCount = node["daily_complete_count"].AsInt;
        UnlockCount = node["unlock_count"].AsInt;
        ResetCount = node["reset_count"].AsInt;
        if (node["is_locked"] != null)
            IsLocked = node["is_locked"].AsBool;
    }
}
