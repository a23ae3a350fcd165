/// <summary>
/// One item of the mall (real-money shop).
/// </summary>
public class MallItemSetting
{
    public int id;
    /// <summary>Gems that buying this item gives.</summary>
    public int gems;
    public string name = "";
    public float price;
    /// <summary>The platform store's product id ("item_code").</summary>
    public string productId = "";

    /// <summary>A row of the system property's "mall_item" table: "id", "gems", "name", "price" and "item_code".</summary>
    public MallItemSetting(SimpleJSON.JSONNode node)
    {
        id = node["id"].AsInt;
        gems = node["gems"].AsInt;
        name = node["name"].Value;
        price = node["price"].AsFloat;
        productId = node["item_code"].Value;
    }
}
