/// <summary>
/// One item sold in a store: what it gives, what one costs and how many can be bought between
/// restocks.
/// </summary>
public class StoreItemSetting
{
    public string id;
    public string storeId;
    public RewardData reward;
    public RewardType costType;
    public int cost;
    public int limit;

    /// <summary>
    /// A row of the system property's "store_item" table: "id", "store_id", the reward
    /// ("asset_type", "asset_id", "value"), "cost_type", "cost" and "limit".
    /// </summary>
    public StoreItemSetting(SimpleJSON.JSONNode node)
    {
        id = node["id"].Value;
        storeId = node["store_id"].Value;
        reward = new RewardData(node);
        costType = (RewardType)node["cost_type"].AsInt;
        cost = node["cost"].AsInt;
        limit = node["limit"].AsInt;
    }
}
