using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// A reward for reaching a number of trial wins in the season; claimable once.
/// </summary>
public class DeathMatchTotalWinReward
{
    public int id;
    public int winCount;
    public List<RewardData> rewards = new List<RewardData>();
    public bool isClaimed;

    public DeathMatchTotalWinReward(JSONNode node)
    {
        id = node["id"].AsInt;
        winCount = node["win_count"].AsInt;
        foreach (JSONNode r in node["rewards"].Childs)
        {
            rewards.Add(new RewardData(r));
        }
    }

    /// <summary>Reached by the player's total wins and not yet claimed.</summary>
    public bool isAvailable
    {
        get
        {
            DeathMatchManager m = DeathMatchManager.instance;
            return !isClaimed && m.ownPlayer != null && m.ownPlayer.totalWin >= winCount;
        }
    }
}
