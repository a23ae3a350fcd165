using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Where an item or pet fragment can be found: for each reward (type + asset id) the battles that
/// drop it. Read once from the downloaded assets (Assets/setting/redirect_setting.json: a list of
/// {"type", "key", "ways": [{"chapter", "stage", "battle"}], "time_slots": [...]}); without the
/// file no reward has a redirect.
/// </summary>
public class RedirectSetting
{
    public class RedirectData
    {
        public RewardType type;
        public string key = "";
        public List<BattleReward> ways = new List<BattleReward>();
        public List<RedirectTimeSlot> timeSlots = new List<RedirectTimeSlot>();

        public RedirectData(JSONNode node)
        {
            type = (RewardType)node["type"].AsInt;
            key = node["key"].Value;
            if (node["ways"] != null)
            {
                foreach (JSONNode way in node["ways"].AsArray)
                {
                    BattleReward reward = new BattleReward();
                    reward.type = type;
                    reward.key = key;
                    reward.chapter = way["chapter"].Value;
                    reward.stage = way["stage"].Value;
                    reward.battle = way["battle"].Value;
                    ways.Add(reward);
                }
            }
            if (node["time_slots"] != null)
            {
                foreach (JSONNode slot in node["time_slots"].AsArray)
                {
                    timeSlots.Add(new RedirectTimeSlot(slot));
                }
            }
        }
    }

    private static RedirectSetting _instance;

    public static RedirectSetting Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new RedirectSetting();
                _instance.Load(string.Format("{0}/Assets/setting/redirect_setting.json", Application.persistentDataPath));
            }
            return _instance;
        }
    }

    private readonly List<RedirectData> list = new List<RedirectData>();

    public void Load(string path)
    {
        list.Clear();
        string text = AssetsManager.LoadJson(path);
        if (string.IsNullOrEmpty(text)) return;
        JSONNode root = JSON.Parse(text);
        JSONArray array = root != null ? root.AsArray : null;
        if (array == null) return;
        foreach (JSONNode node in array)
        {
            list.Add(new RedirectData(node));
        }
    }

    /// <summary>The redirect of a reward, or null when it has no way.</summary>
    public RedirectData getRedirectDataBy(RewardType type, string assetId)
    {
        foreach (RedirectData data in list)
        {
            if (data.type == type && data.key == assetId) return data;
        }
        return null;
    }

    /// <summary>Every reward that one of the battles drops, in setting order.</summary>
    public BattleReward[] GetBattleReward(string[] battleIds)
    {
        HashSet<string> ids = new HashSet<string>(battleIds);
        List<BattleReward> rewards = new List<BattleReward>();
        foreach (RedirectData data in list)
        {
            foreach (BattleReward way in data.ways)
            {
                if (ids.Contains(way.battle)) rewards.Add(way);
            }
        }
        return rewards.ToArray();
    }
}
