/*
 * Turns one explore-quest JSON object from the server into plain fields and links it to its static
 * setting through setting_id. Each field is read only when its key is present, so absent keys
 * leave C# defaults. The three lists are created whenever the node is non-null, and the raw pet
 * arrays are kept alongside the parsed id lists.
 */
using System.Collections.Generic;
using ConditionFactory;
using SimpleJSON;
using UnityEngine;

public class ExploreQuestData
{
    /// <summary>
    /// Looked up on each read from ServerSettingManager's setting table by setting_id. Returns null
    /// when that id has no entry, so callers such as the reward popup must check it.
    /// </summary>
    public ExploreQuestSetting questSetting
    {
        get
        {
            if (ServerSettingManager.Instance.dict_AllExploreQuestSetting.ContainsKey(this.setting_id))
            {
                return ServerSettingManager.Instance.dict_AllExploreQuestSetting[this.setting_id];
            }
            return null;
        }
    }

    /// <summary>
    /// A null node leaves every field at its default, including the three lists, which then stay
    /// null.
    /// </summary>
    public ExploreQuestData(JSONNode node)
    {
        if (node != null)
        {
            if (node["quest_id"] != null)
            {
                this.quest_id = node["quest_id"].Value;
            }
            if (node["setting_id"] != null)
            {
                this.setting_id = node["setting_id"].Value;
            }
            if (node["start_time"] != null)
            {
                this.start_time = (long)node["start_time"].AsLong;
            }
            if (node["end_time"] != null)
            {
                this.end_time = (long)node["end_time"].AsLong;
            }
            // Any positive integer counts as true; 0 or a negative value leaves the flag false.
            if (node["success"] != null)
            {
                this.success = (node["success"].AsInt > 0);
            }
            if (node["bigSuccess"] != null)
            {
                this.bigSuccess = (node["bigSuccess"].AsInt > 0);
            }
            // Created before the check, so the list is empty rather than null when rewardList is
            // absent or its Value is non-empty.
            this.rewardList = new List<RewardData>();
            if (node["rewardList"] != null && string.IsNullOrEmpty(node["rewardList"].Value))
            {
                foreach (JSONNode node2 in node["rewardList"].AsArray)
                {
                    this.rewardList.Add(new RewardData(node2));
                }
            }
            this.pet_id_list = new List<string>();
            if (node["pet_id_list"] != null && string.IsNullOrEmpty(node["pet_id_list"].Value))
            {
                // The raw array node is kept only when this branch fills the id list; otherwise
                // petsNode stays null.
                this.petsNode = node["pet_id_list"];
                foreach (JSONNode jsonnode in node["pet_id_list"].AsArray)
                {
                    this.pet_id_list.Add(jsonnode.Value);
                }
            }
            this.pet_god_id_list = new List<string>();
            if (node["pet_god_id_list"] != null && string.IsNullOrEmpty(node["pet_god_id_list"].Value))
            {
                // Same rule as petsNode: godsNode is set only when this branch runs.
                this.godsNode = node["pet_god_id_list"];
                foreach (JSONNode jsonnode2 in node["pet_god_id_list"].AsArray)
                {
                    this.pet_god_id_list.Add(jsonnode2.Value);
                }
            }
            if (node["status"] != null)
            {
                this.status = node["status"].AsInt;
            }
            if (node["bigSuccessBattleStatus"] != null)
            {
                this.bigSuccessBattleStatus = node["bigSuccessBattleStatus"].AsInt;
            }
        }
    }

    public string quest_id;

    public string setting_id;

    public long start_time;

    public long end_time;

    public bool success;

    public bool bigSuccess;

    public List<RewardData> rewardList;

    public List<string> pet_id_list;

    public List<string> pet_god_id_list;

    public int bigSuccessBattleStatus;

    public JSONNode petsNode;

    public JSONNode godsNode;

    public int status;
}
