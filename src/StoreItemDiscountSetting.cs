/// <summary>
/// A discount on one store item.
/// </summary>
public class StoreItemDiscountSetting
{
    public string storeId;
    public string itemId;
    /// <summary>Percent off.</summary>
    public int discount;

    /// <summary>A row of the system property's "store_discount" table: "store_id", "item_id" and "discount".</summary>
    public StoreItemDiscountSetting(SimpleJSON.JSONNode node)
    {
        storeId = node["store_id"].Value;
        itemId = node["item_id"].Value;
        discount = node["discount"].AsInt;
    }
}
