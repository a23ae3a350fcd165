/// <summary>
/// One item sold in a store.
/// </summary>
public class StoreItemSetting
{
    public string id;

    /// <summary>A row of the system property's "store_item" table ("id").</summary>
    public StoreItemSetting(SimpleJSON.JSONNode node)
    {
        id = node["id"].Value;
    }
}
