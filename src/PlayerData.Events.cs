using System.Collections.Generic;

public partial class PlayerData
{
    /// <summary>Lucky-wheel coins and chips of the running wheel event.</summary>
    public UserWheelData WheelRecord = new UserWheelData();

    /// <summary>Daily quests and achievements by group id, kept by ManagerQuest.</summary>
    public Dictionary<int, QuestData> DailyQuestList = new Dictionary<int, QuestData>();
    public Dictionary<int, QuestData> AchievementList = new Dictionary<int, QuestData>();

    /// <summary>Event quest progress by quest id, replaced on each fetch.</summary>
    public Dictionary<int, EventQuestData> EventQuestList = new Dictionary<int, EventQuestData>();

    /// <summary>The player's event (clock-tower) stage records by stage id.</summary>
    public Dictionary<string, DataEventStage> DataEventStageList = new Dictionary<string, DataEventStage>();
}
