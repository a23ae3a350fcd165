using SimpleJSON;

/// <summary>
/// One goods entry of a points shop (PVP tower, event, carnival, wheel): what it gives, what it
/// costs in which points, and how many are left. oriDataObject keeps the source the entry was
/// made from (the setting's JSON node, a CarnivalShopItem or an EventShopItemSetting).
/// </summary>
public class ShopItemData
{
    /// <summary>What the goods are paid with.</summary>
    public enum ItemPayment
    {
        None,
        PVPTowerPoint,
        DeathMatchPoint,
        EventPoint,
        GameCurrency
    }

    public int itemId;
    public string assetID = "";
    public RewardData rewardData = new RewardData();
    public ItemPayment itemPayment;
    public float price;
    /// <summary>Percent off; zero when the goods are not discounted.</summary>
    public float discount;
    public float discountPrice;
    /// <summary>How many can be bought in all (zero or less: no limit).</summary>
    public int limit;
    /// <summary>How many are left to buy.</summary>
    public int currentAmount;
    public string eventId = "";
    public string assetName = "";
    public object oriDataObject;

    public ShopItemData()
    {
    }

    /// <summary>
    /// From a shop setting node: "gift_id" (or "item_id"), the reward ("asset_type", "asset_id",
    /// "value"), "cost", "discount" (percent) or "discount_cost", "limit".
    /// </summary>
    public ShopItemData(JSONNode node)
    {
        oriDataObject = node;
        if (node == null)
        {
            return;
        }
        itemId = node["item_id"] != null ? node["item_id"].AsInt : node["gift_id"].AsInt;
        rewardData = new RewardData(node);
        assetID = rewardData.AssetId;
        price = node["cost"].AsFloat;
        discount = node["discount"].AsFloat;
        discountPrice = node["discount_cost"] != null ? node["discount_cost"].AsFloat : price * (100f - discount) / 100f;
        limit = node["limit"].AsInt;
        currentAmount = limit;
        eventId = node["event_id"].Value;
    }

    /// <summary>A carnival goods entry, paid with the carnival's game currency.</summary>
    public ShopItemData(CarnivalShopItem item)
        : this(item, item.item, ItemPayment.GameCurrency, item.cost, item.currentAmmount, item.limit, item.eventId,
            Converter.GetAssetName(item.item.RewardType, item.item.AssetId))
    {
        itemId = item.id;
    }

    public ShopItemData(object source, RewardData reward, ItemPayment payment, int cost, int restCount, int limit, string eventId, string assetName)
    {
        oriDataObject = source;
        rewardData = reward ?? new RewardData();
        assetID = rewardData.AssetId;
        itemPayment = payment;
        price = cost;
        discountPrice = cost;
        currentAmount = restCount;
        this.limit = limit;
        this.eventId = eventId ?? "";
        this.assetName = assetName ?? "";
    }

    /// <summary>A copy to fill with the player's counts; the reward and source are shared.</summary>
    public ShopItemData Clone()
    {
        return (ShopItemData)MemberwiseClone();
    }
}
