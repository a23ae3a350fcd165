using SimpleJSON;

/// <summary>
/// The player's record of one event battle: clears in all and today, key unlocks used, resets
/// bought, and the completion-limit version the clear count belongs to.
/// </summary>
public class DataEventBattle
{
    public string BattleId = "";
    public bool IsLocked = true;
    public int CompleteCount;
    public int UnlockCount;
    public int DailyCompleteCount;
    public int ResetCount;
    /// <summary>The battle's battle_completion_limit_reset_version when CompleteCount was counted.</summary>
    public int Version;

    public DataEventBattle()
    {
    }

    public DataEventBattle(JSONNode node)
    {
        BattleId = node["battle_id"].Value;
        CompleteCount = node["complete_count"].AsInt;
        UnlockCount = node["unlock_count"].AsInt;
        DailyCompleteCount = node["daily_complete_count"].AsInt;
        ResetCount = node["reset_count"].AsInt;
        Version = node["version"].AsInt;
        if (node["is_locked"] != null)
            IsLocked = node["is_locked"].AsBool;
    }

    /// <summary>
    /// When the battle's completion limit was reset (its version moved on), the clears counted
    /// under the old version no longer count.
    /// </summary>
    public void CheckVersion(int version)
    {
        if (version != Version)
        {
            Version = version;
            CompleteCount = 0;
        }
    }
}
