/// <summary>
/// A wine of a Mora event: the item it is, how much power it adds, and its kind (wineSort 1 is the
/// unlimited house wine that needs no stock).
/// </summary>
public class WineSetting
{
    public string itemId = "";
    public int wineSort;
    public int expGain;

    /// <summary>"item_id", "wine_sort" and "exp_gain".</summary>
    public WineSetting(SimpleJSON.JSONNode node)
    {
        itemId = node["item_id"].Value;
        wineSort = node["wine_sort"].AsInt;
        expGain = node["exp_gain"].AsInt;
    }
}
