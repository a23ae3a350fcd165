/*
 * Tracks the player's progress on one quest and links it to that quest's definition. Setting
 * SettingID looks up dict_AllQuestSettings and caches the matching QuestSetting, and GroupID,
 * Description and RewardList all read from that cache. The constructor fills a new record.
 * ModifyQuestData later applies only a node from the same group, and such a node can move the
 * quest to another setting within that group.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// A player's progress on one daily quest or achievement from server JSON, linked to its
/// QuestSetting through SettingID.
/// </summary>
public class QuestData
{
    private int m_SettingID;
    private QuestSetting m_Setting;

    public int ID;
    public int CurrentCount;
    public QuestStatus Status;
    public string ExpiryTime;

    public QuestData(JSONNode node)
    {
        if (node == null)
            return;
        if (node["id"] != null)
            ID = node["id"].AsInt;
        if (node["reward_id"] != null)
            SettingID = node["reward_id"].AsInt;
        if (node["expiry_time"] != null)
            ExpiryTime = (string)node["expiry_time"];
        if (node["count"] != null)
            CurrentCount = node["count"].AsInt;
        if (node["status"] != null)
            Status = (QuestStatus)node["status"].AsInt;
    }

    /// <summary>
    /// Updates count and status from a node of the same quest group (matched by group_id).
    /// </summary>
    public void ModifyQuestData(JSONNode node)
    {
        // GroupID comes from the cached setting, so a quest with no setting has group 0 and
        // accepts only nodes whose group_id is 0.
        if (node == null || node["group_id"] == null || node["group_id"].AsInt != GroupID)
            return;
        if (node["reward_id"] != null)
            SettingID = node["reward_id"].AsInt;
        if (node["count"] != null)
            CurrentCount = node["count"].AsInt;
        if (node["status"] != null)
            Status = (QuestStatus)node["status"].AsInt;
    }

    public int SettingID
    {
        get { return m_SettingID; }
        set
        {
            m_SettingID = value;
            var settings = ServerSettingManager.Instance.dict_AllQuestSettings;
            // The lookup runs only here, so a settings table loaded later does not reach this
            // quest until SettingID is set again.
            m_Setting = settings != null && settings.ContainsKey(value) ? settings[value] : null;
        }
    }

    public QuestSetting SettingData
    {
        get { return m_Setting; }
    }

    public int GroupID
    {
        get { return m_Setting == null ? 0 : m_Setting.GroupID; }
    }

    public string Description
    {
        get { return m_Setting == null ? "" : m_Setting.Description.Replace("$n", m_Setting.TotalCount.ToString()); }
    }

    public List<RewardData> RewardList
    {
        get { return m_Setting == null ? new List<RewardData>() : m_Setting.RewardList; }
    }
}
