/*
 * Parses consecutive-event settings and their per-quest settings from SimpleJSON nodes into
 * structs that give a lookup key through GenKey. Event settings use their id alone as the key.
 * Quest settings join the event id and quest id with a colon, so the same quest id can sit under
 * several events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;


/// <summary>
/// Setting for consecutive quest
/// </summary>
public struct ConsecutiveEventSetting : IStructWithKey
{
    public string id;
    public PlayerData.Timeslot timeSlot;
    public string bannerUrl;

    /// <summary>
    /// Unlike the quest constructor, this one catches nothing, so an exception from Timeslot
    /// parsing reaches the caller.
    /// </summary>
    public ConsecutiveEventSetting(JSONNode node)
    {
        id = node["id"].Value;
        timeSlot = new PlayerData.Timeslot(node["timeslot_detail"]);
        bannerUrl = (string)node["banner_url"];
    }

    public string GenKey()
    {
        return id;
    }
}

/// <summary>
/// Setting for consecutive quest
/// </summary>
public struct ConsecutiveEventQuestSetting : IStructWithKey
{
    public string eventId;
    public string questId;

    public ConsecutiveEventQuestType questType;
    public int targetScore;
    public List<RewardData> rewardList;

    public string title;
    public string description;

    public GameSystem gameSystem;

    public ConsecutiveEventQuestSetting(JSONNode node)
    {
        // Any exception while reading, such as a reward_list entry that RewardData cannot build,
        // lands in the catch. The catch resets every field instead of keeping a half-filled
        // struct.
        try
        {
            eventId = node["event_id"].Value;
            questId = node["quest_id"].Value;
            questType = (ConsecutiveEventQuestType)node["quest_type"].AsInt;
            targetScore = node["target_score"].AsInt;
            rewardList = node["reward_list"].AsArray.Childs.Select(x => new RewardData(x)).ToList();
            title = node["title"].Value;
            description = node["description"].Value;
            // gameSystem is Mall only after a successful parse; the catch sets Achievement
            // instead.
            gameSystem = GameSystem.Mall;
        }
        catch (Exception)
        {
            eventId = null;
            questId = null;
            questType = ConsecutiveEventQuestType.ConsecutiveTopup;
            targetScore = 0;
            rewardList = null;
            title = null;
            description = null;
            gameSystem = GameSystem.Achievement;
        }
    }

    public string GenKey()
    {
        return makeKey(eventId, questId);
    }

    /// <summary>
    /// Joins the two ids with a colon, e.g. "e1" and "q2" give "e1:q2"; a null part concatenates as
    /// empty, so null and null give ":".
    /// </summary>
    public static string makeKey(string eventId, string questId)
    {
        return eventId + ":" + questId;
    }
}
