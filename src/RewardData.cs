using SimpleJSON;

/// <summary>
/// One reward or cost entry of the server: asset type and amount. rawData keeps the node as it
/// came, so a cost can be sent back to the server unchanged.
/// </summary>
public class RewardData
{
    public RewardType RewardType = RewardType.NONE;
    public int Value;
    /// <summary>Which item, pet, god or currency of the type ("asset_id"); empty for plain wallets.</summary>
    public string AssetId = "";
    /// <summary>An extra (bonus) reward on top of the normal ones ("is_extra").</summary>
    public bool isExtra;
    public JSONNode rawData;

    public RewardData()
    {
    }

    public RewardData(RewardType type, string assetId, int value)
    {
        RewardType = type;
        AssetId = assetId ?? "";
        Value = value;
    }

    public RewardData(JSONNode node)
    {
        rawData = node;
        if (node == null)
        {
            return;
        }
        RewardType = (RewardType)node["asset_type"].AsInt;
        Value = node["value"].AsInt;
        if (node["asset_id"] != null) AssetId = node["asset_id"].Value;
        if (node["is_extra"] != null) isExtra = node["is_extra"].AsBool;
    }
}
