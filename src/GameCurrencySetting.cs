using SimpleJSON;

/// <summary>
/// One game currency of the server's currency settings ("currency_id", "name", "description",
/// "icon"). The name is shown as stored, not looked up in Localization.
/// </summary>
public class GameCurrencySetting
{
    public string id = "";
    public string name = "";
    public string description = "";
    /// <summary>Document path of the currency's icon image.</summary>
    public string iconPath = "";

    public GameCurrencySetting()
    {
    }

    public GameCurrencySetting(JSONNode node)
    {
        if (node == null)
        {
            return;
        }
        if (node["currency_id"] != null) id = node["currency_id"].Value;
        if (node["name"] != null) name = node["name"].Value;
        if (node["description"] != null) description = node["description"].Value;
        if (node["icon"] != null) iconPath = node["icon"].Value;
    }
}
