using SimpleJSON;

/// <summary>
/// What one progression (VIP) level allows: how many AP and gold purchases a day.
/// </summary>
public class ProgressionSetting
{
    public int level;
    public int APPurchaseLimit;
    public int goldPurchaseLimit;

    public ProgressionSetting()
    {
    }

    public ProgressionSetting(JSONNode node)
    {
        if (node == null)
        {
            return;
        }
        level = node["level"].AsInt;
        APPurchaseLimit = node["ap_purchase_limit"].AsInt;
        goldPurchaseLimit = node["gold_purchase_limit"].AsInt;
    }
}
