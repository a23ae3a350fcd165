/// <summary>
/// One quest of an event.
/// </summary>
public class EventQuestSetting
{
    public int id;
    public string description = "";
    /// <summary>The quest event it belongs to; 0 is the main page's own event quests.</summary>
    public int eventId;
    public int totalCount;
    public System.Collections.Generic.List<RewardData> rewardList = new System.Collections.Generic.List<RewardData>();
    /// <summary>Where the quest's redirect button leads.</summary>
    public GameSystem gameSystem;
    public int subSystem;
    public string questParam1 = "";
    public string questParam2 = "";

    /// <summary>
    /// A row of the quest settings: "id", "description", "event_id", "total_count", "reward_list",
    /// "game_system", "sub_system", "quest_param_1" and "quest_param_2".
    /// </summary>
    public EventQuestSetting(SimpleJSON.JSONNode node)
    {
        id = node["id"].AsInt;
        description = node["description"].Value;
        eventId = node["event_id"].AsInt;
        totalCount = node["total_count"].AsInt;
        foreach (SimpleJSON.JSONNode reward in node["reward_list"].Childs)
        {
            rewardList.Add(new RewardData(reward));
        }
        gameSystem = (GameSystem)node["game_system"].AsInt;
        subSystem = node["sub_system"].AsInt;
        questParam1 = node["quest_param_1"].Value;
        questParam2 = node["quest_param_2"].Value;
    }

    /// <summary>The player's record of this quest, or null before any progress.</summary>
    public EventQuestData Data
    {
        get
        {
            var list = MainGameController.RunningGame.playerInfo.EventQuestList;
            EventQuestData data;
            return list != null && list.TryGetValue(id, out data) ? data : null;
        }
    }

    /// <summary>Claimed (record status 1), completed (count reached totalCount) or incomplete.</summary>
    public QuestStatus Status
    {
        get
        {
            var data = Data;
            if (data == null)
                return QuestStatus.Incomplete;
            if (data.status == 1)
                return QuestStatus.Collected;
            return data.count >= totalCount ? QuestStatus.Completed : QuestStatus.Incomplete;
        }
    }
}
