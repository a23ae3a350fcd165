/// <summary>
/// One quest (mission) of the server's quest settings.
/// </summary>
public class QuestSetting
{
    public enum QuestType
    {
        Daily,
        Event,
        Achievement,
        MaxType,
        EventQuest = Event,
        MAX = MaxType,
    }

    public int ID;
    public string Description = "";
    public int GroupID;
    public int TotalCount;
    /// <summary>Daily activity points the quest gives when claimed.</summary>
    public int Activity;
    public System.Collections.Generic.List<RewardData> RewardList = new System.Collections.Generic.List<RewardData>();

    /// <summary>
    /// A row of the reward settings' "quest" table: "id", "description", "group_id",
    /// "total_count", "activity" and "reward_list".
    /// </summary>
    public QuestSetting(SimpleJSON.JSONNode node)
    {
        ID = node["id"].AsInt;
        Description = node["description"].Value;
        GroupID = node["group_id"].AsInt;
        TotalCount = node["total_count"].AsInt;
        Activity = node["activity"].AsInt;
        foreach (SimpleJSON.JSONNode reward in node["reward_list"].Childs)
        {
            RewardList.Add(new RewardData(reward));
        }
    }
}
