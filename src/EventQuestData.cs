using SimpleJSON;

/// <summary>
/// A player's progress on one event quest ("quest_list" entry): count reached and whether the
/// reward was claimed (status 1).
/// </summary>
public class EventQuestData
{
    public int questId;
    public int count;
    public int status;

    public EventQuestData(JSONNode node)
    {
        questId = node["quest_id"].AsInt;
        count = node["count"].AsInt;
        status = node["status"].AsInt;
    }
}
