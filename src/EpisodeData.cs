/*
 * Holds one quest entry parsed from server JSON, covering its progress count, status and expiry
 * string. Setting SettingID looks up the matching QuestSetting from ServerSettingManager.
 * Description, GroupID and RewardList are read from that setting and return "", 0 or null when it
 * is missing. ModifyQuestData later refreshes count and status from a node with the same group_id.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;

public class EpisodeData {
    private int m_ID;
    private int m_CurrentCount;         //進度
    private int m_SettingID;
    private EpisodeStatus m_Status;
    private string m_ExpiryTimeString;
    private QuestSetting m_Setting;
    private bool m_IsNewQuest;

    public EpisodeData() { }

    /// <summary>
    /// Each key is optional, so a missing key keeps the field's default. Assigning reward_id goes
    /// through the SettingID setter, which resolves SettingData.
    /// </summary>
    public EpisodeData(JSONNode node) {
        if (node != null) {
            if (node["id"] != null)
                this.ID = node["id"].AsInt;
            if (node["reward_id"] != null)
                this.SettingID = node["reward_id"].AsInt;
            if (node["expiry_time"] != null)
                this.ExpiryTime = (string)node["expiry_time"];
            if (node["count"] != null)
                this.CurrentCount = node["count"].AsInt;
            if (node["status"] != null)
                this.Status = (EpisodeStatus)node["status"].AsInt;
        }
    }

    /// <summary>
    /// 用來modify已有的任務數據，使用前須確定這就是同一個任務(使用group_id)
    /// </summary>
    /// <param name="node"></param>
    public void ModifyQuestData(JSONNode node) {
        // The group is matched through SettingData. An entry without a setting has a GroupID of 0,
        // so only a node whose group_id is 0 would update it. Only count and status are changed.
        if (node != null && node["group_id"] != null && node["group_id"].AsInt == this.GroupID) {
            if (node["count"] != null)
                this.CurrentCount = node["count"].AsInt;
            if (node["status"] != null)
                this.Status = (EpisodeStatus)node["status"].AsInt;
        }
    }

    public int ID {
        get { return m_ID; }
        set { this.m_ID = value;}
    }
    public int SettingID {
        get { return this.m_SettingID; }
		set { 
            this.m_SettingID = value;
            // The setting is looked up again on every assignment, and an unknown id clears it.
            if (ServerSettingManager.Instance.dict_AllQuestSettings.ContainsKey(this.m_SettingID)) {
                this.m_Setting = ServerSettingManager.Instance.dict_AllQuestSettings[this.m_SettingID];
            }
            else {
                this.m_Setting = null;
            }
		}
    }
    public QuestSetting SettingData {
        get { return this.m_Setting; }
    }
    
    /// <summary>
    /// 進度
    /// </summary>
    public int CurrentCount {
        get { return this.m_CurrentCount; }
        set { this.m_CurrentCount = value; }
    }
    public EpisodeStatus Status {
        get { return m_Status; }
        set { this.m_Status = value;}
    }
    public string ExpiryTime {
        get { return this.m_ExpiryTimeString; }
        set { this.m_ExpiryTimeString = value;}
    }
    
    public string Description {
        get {
            if(SettingData == null)
                return "";
            // Replaces "$n" with the total; for example, "Win $n battles" with a TotalCount of 3
            // becomes "Win 3 battles".
            return SettingData.Description.Replace("$n", SettingData.TotalCount.ToString());
        }
    }
    public int GroupID {
        get {
            if(SettingData == null)
                return 0;
            return SettingData.GroupID; 
        }
    }
    /// <summary>
    /// reward list for UI adapter.
    /// </summary>
    public List<RewardData> RewardList {
        get { 
            // Returns null when there is no setting, so callers must check the result before using
            // it.
            if(SettingData == null)
                return null;
            return SettingData.RewardList;
        }
    }
}
