/// <summary>
/// One store of the server's store settings: its name and what restocking it at once costs.
/// </summary>
public class StoreSetting
{
    public string id;
    public string name = "";
    /// <summary>What a restock paid before the next full hour costs ("refresh_cost_type", "refresh_cost").</summary>
    public RewardType refreshCostType;
    public int refreshCost;

    /// <summary>A row of the system property's "store" table ("id", "name", "refresh_cost_type", "refresh_cost").</summary>
    public StoreSetting(SimpleJSON.JSONNode node)
    {
        id = node["id"].Value;
        name = node["name"].Value;
        refreshCostType = (RewardType)node["refresh_cost_type"].AsInt;
        refreshCost = node["refresh_cost"].AsInt;
    }
}
