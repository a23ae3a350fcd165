using System.Collections.Generic;

/// <summary>
/// One pet (intimacy) event: its id, its time window in server unix seconds, its pet, the gift
/// item that raises intimacy, and its intimacy levels (index level-1).
/// </summary>
public class EventSetting
{
    public int id;
    public long startTime;
    public long endTime;
    public string petId = "";
    public int eventExpItemType;
    public int eventExpItemId;
    public List<IntimacyLevelSetting> intimacyLevelSetting = new List<IntimacyLevelSetting>();

    /// <summary>
    /// A row of the pet event settings' "pet_event" table: "id", "start_time", "end_time", "pet_id",
    /// "event_exp_item_type", "event_exp_item_id" and its levels in order ("intimacy_level").
    /// </summary>
    public EventSetting(SimpleJSON.JSONNode node)
    {
        id = node["id"].AsInt;
        startTime = node["start_time"].AsLong;
        endTime = node["end_time"].AsLong;
        petId = node["pet_id"].Value;
        eventExpItemType = node["event_exp_item_type"].AsInt;
        eventExpItemId = node["event_exp_item_id"].AsInt;
        foreach (SimpleJSON.JSONNode level in node["intimacy_level"].Childs)
        {
            intimacyLevelSetting.Add(new IntimacyLevelSetting(level));
        }
    }
}
