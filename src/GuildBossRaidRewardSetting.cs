/*
 * Parses one boss raid reward tier from JSON: an integer id and a RewardData for each element of
 * the reward array.
 */
using System.Collections.Generic;
using SimpleJSON;

public class GuildBossRaidRewardSetting
{
    public int id;

    private List<RewardData> m_RewardList;

    public GuildBossRaidRewardSetting()
    {
    }

    public GuildBossRaidRewardSetting(JSONNode node)
    {
        if (node != null)
        {
            if (node["id"] != null)
            {
                id = node["id"].AsInt;
            }

            m_RewardList = new List<RewardData>();
            if (node["reward"] != null)
            {
                foreach (JSONNode rewardNode in node["reward"].AsArray)
                {
                    m_RewardList.Add(new RewardData(rewardNode));
                }
            }
        }
    }

    /// <summary>
    /// Null after the parameterless constructor or a null node; an empty list when the node has no
    /// reward array.
    /// </summary>
    public List<RewardData> RewardList
    {
        get
        {
            return m_RewardList;
        }
    }
}
