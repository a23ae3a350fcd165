using SimpleJSON;

/// <summary>
/// Base information of one item kind, as the server's item settings give it ("item_id",
/// "item_type", "name", "description", "icon"), and, in the player's bag, how many are held
/// ("qty"). Clone gives a copy to set a quantity on.
/// </summary>
public class ItemData
{
    /// <summary>The server's item_type names.</summary>
    public enum ItemType
    {
        material,
        food_item,
        asc_level_up_item,
        god_level_up_item,
        runes_item
    }

    public string Item_id = "";
    public ItemType Item_Type = ItemType.material;
    public string ItemName = "";
    public string Description = "";
    public string ItemIconPath = "";
    public int ItemQTY;
    /// <summary>Quality grade ("quality"); picks the icon border, 0 for none.</summary>
    public int ItemQuality;

    public ItemData()
    {
    }

    public ItemData(JSONNode node)
    {
        if (node == null)
        {
            return;
        }
        if (node["item_id"] != null) Item_id = node["item_id"].Value;
        if (node["item_type"] != null)
        {
            ItemType type;
            if (System.Enum.TryParse(node["item_type"].Value, out type)) Item_Type = type;
        }
        if (node["name"] != null) ItemName = node["name"].Value;
        if (node["description"] != null) Description = node["description"].Value;
        if (node["icon"] != null) ItemIconPath = node["icon"].Value;
        if (node["qty"] != null) ItemQTY = node["qty"].AsInt;
        if (node["quality"] != null) ItemQuality = node["quality"].AsInt;
        // A bag entry names only the kind and amount: the rest comes from the item settings.
        ItemData kind;
        if (ServerSettingManager.Instance.dict_AllItemBaseInfo != null
            && ServerSettingManager.Instance.dict_AllItemBaseInfo.TryGetValue(Item_id, out kind) && node["name"] == null)
        {
            Item_Type = kind.Item_Type;
            ItemName = kind.ItemName;
            Description = kind.Description;
            ItemIconPath = kind.ItemIconPath;
            ItemQuality = kind.ItemQuality;
        }
    }

    public ItemData Clone()
    {
        return (ItemData)MemberwiseClone();
    }
}
