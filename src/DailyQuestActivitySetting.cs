/// <summary>
/// One activity step of the daily quests.
/// </summary>
public class DailyQuestActivitySetting
{
    /// <summary>Step number from 1; bit id-1 of the claimed-stage mask marks it claimed.</summary>
    public int id;
    public int targetScore;

    /// <summary>A row of the reward settings' "daily_quest_activity" table: "id" and "target_score".</summary>
    public DailyQuestActivitySetting(SimpleJSON.JSONNode node)
    {
        id = node["id"].AsInt;
        targetScore = node["target_score"].AsInt;
    }
}
