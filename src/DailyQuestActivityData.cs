using SimpleJSON;

/// <summary>
/// The player's daily quest activity ("user_daily_activity"): points gathered today and the
/// bit mask of activity steps already claimed (bit id-1 for step id).
/// </summary>
public class DailyQuestActivityData
{
    public int currentScore;
    public int claimedStage;

    public DailyQuestActivityData(JSONNode node)
    {
        currentScore = node["score"].AsInt;
        claimedStage = node["claimed_stage"].AsInt;
    }
}
