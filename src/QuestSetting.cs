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
}
