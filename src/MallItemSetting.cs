/// <summary>
/// One item of the mall (real-money shop).
/// </summary>
public class MallItemSetting
{
    public int id;
    /// <summary>Gems that buying this item gives.</summary>
    public int gems;

    /// <summary>A row of the system property's "mall_item" table: "id" and "gems".</summary>
    public MallItemSetting(SimpleJSON.JSONNode node)
    {
        id = node["id"].AsInt;
        gems = node["gems"].AsInt;
    }
}
