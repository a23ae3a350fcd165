/*
 * Parses one explore-quest definition from server JSON: its text, entry limits, battle, success
 * criteria and two weighted reward pools. Text fields are localized while parsing. Duration is not
 * stored; it is resolved from ServerSettingManager by difficulty on each read. ExploreQuestData
 * finds these objects by id through the same manager.
 */
using System.Collections.Generic;
using SimpleJSON;

public class ExploreQuestSetting
{
    /// <summary>
    /// Converts difficulties to its decimal string for the key, so difficulties 2 reads
    /// dict_ExploreQuestDuration["2"].
    /// </summary>
    public int duration
    {
        get
        {
            return ServerSettingManager.Instance.dict_ExploreQuestDuration[this.difficulties.ToString()];
        }
    }

    /// <summary>
    /// Keys that are missing leave fields at their defaults. A null node leaves the whole object
    /// empty, including both pools as null.
    /// </summary>
    public ExploreQuestSetting(JSONNode node)
    {
        if (node != null)
        {
            if (node["id"] != null)
            {
                this.id = node["id"].Value;
            }
            // title and description hold the result of Localization.Get on the key from the JSON,
            // not the key itself.
            if (node["title"] != null)
            {
                this.title = Localization.Get(node["title"].Value);
            }
            if (node["description"] != null)
            {
                this.description = Localization.Get(node["description"].Value);
            }
            if (node["levelRequirement"] != null)
            {
                this.levelRequirement = node["levelRequirement"].AsInt;
            }
            if (node["petSize"] != null)
            {
                this.petSize = node["petSize"].AsInt;
            }
            if (node["petGodSize"] != null)
            {
                this.petGodSize = node["petGodSize"].AsInt;
            }
            if (node["difficulties"] != null)
            {
                this.difficulties = node["difficulties"].AsInt;
            }
            if (node["battle_id"] != null)
            {
                this.battle_id = node["battle_id"].Value;
            }
            if (node["criteriaType"] != null)
            {
                // The integer is cast straight to the enum with no range check. By declaration
                // order 0 is Clan and 5 is Star, so 3 gives MatchRarity.
                this.criteriaType = (ExploreQuestSetting.CriteriaType)node["criteriaType"].AsInt;
            }
            if (node["requirement"] != null)
            {
                this.requirement = node["requirement"].AsInt;
            }
            if (node["ratePerCorrect"] != null)
            {
                this.ratePerCorrect = node["ratePerCorrect"].AsInt;
            }
            if (node["ratePerMiss"] != null)
            {
                this.ratePerMiss = node["ratePerMiss"].AsInt;
            }
            if (node["normalPoolID"] != null)
            {
                this.normalPoolID = node["normalPoolID"].Value;
            }
            if (node["bigSuccessPoolID"] != null)
            {
                this.bigSuccessPoolID = node["bigSuccessPoolID"].Value;
            }
            // Each array entry becomes a RewardData built from asset_type, asset_id and value,
            // mapped to the integer read from the "sccore" key. The pool is created only when the
            // key is present, so it is null otherwise.
            if (node["normalPool"] != null)
            {
                this.normalPool = new Dictionary<RewardData, int>();
                foreach (JSONNode jsonnode in node["normalPool"].AsArray)
                {
                    this.normalPool.Add(new RewardData((RewardType)jsonnode["asset_type"].AsInt, jsonnode["asset_id"].Value, jsonnode["value"].AsInt), jsonnode["sccore"].AsInt);
                }
            }
            if (node["bigSuccessPool"] != null)
            {
                this.bigSuccessPool = new Dictionary<RewardData, int>();
                foreach (JSONNode jsonnode2 in node["bigSuccessPool"].AsArray)
                {
                    this.bigSuccessPool.Add(new RewardData((RewardType)jsonnode2["asset_type"].AsInt, jsonnode2["asset_id"].Value, jsonnode2["value"].AsInt), jsonnode2["sccore"].AsInt);
                }
            }
        }
    }

    public string id;

    public string title;

    public string description;

    public int levelRequirement;

    public int petSize;

    public int petGodSize;

    public int difficulties;

    public string battle_id;

    public ExploreQuestSetting.CriteriaType criteriaType;

    public int requirement;

    public int ratePerCorrect;

    public int ratePerMiss;

    public string normalPoolID;

    public string bigSuccessPoolID;

    public Dictionary<RewardData, int> normalPool;

    public Dictionary<RewardData, int> bigSuccessPool;

    /// <summary>
    /// Values follow declaration order from 0, matching the integers read into criteriaType.
    /// </summary>
    public enum CriteriaType
    {
        Clan,

        Property,

        Quality,

        MatchRarity,

        TotalRarity,

        Star
    }
}
