using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// One price tier of buying gold with gems: what it costs and what it gives.
/// </summary>
public class GoldPurchaseSetting
{
    public List<RewardData> cost = new List<RewardData>();
    public List<RewardData> rewards = new List<RewardData>();

    public GoldPurchaseSetting(JSONNode node)
    {
        if (node == null)
        {
            return;
        }
        foreach (JSONNode item in node["cost"].Childs)
        {
            cost.Add(new RewardData(item));
        }
        foreach (JSONNode item in node["rewards"].Childs)
        {
            rewards.Add(new RewardData(item));
        }
    }
}
