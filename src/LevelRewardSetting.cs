/*
 * Built from one level_reward row: its id, the level it asks for, and each reward_list entry as
 * RewardData.
 */
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// The reward for reaching one player level.
/// </summary>
public class LevelRewardSetting
{
    public int id;
    public int level;
    public List<RewardData> RewardList = new List<RewardData>();

    /// <summary>
    /// Leaves id and level at zero and the reward list empty.
    /// </summary>
    public LevelRewardSetting()
    {
    }

    public LevelRewardSetting(JSONNode node)
    {
        id = node["id"].AsInt;
        level = node["level"].AsInt;
        foreach (JSONNode reward in node["reward_list"].AsArray)
        {
            RewardList.Add(new RewardData(reward));
        }
    }
}
