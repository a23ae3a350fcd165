using SimpleJSON;

/// <summary>
/// One reward or cost entry of the server: asset type and amount. rawData keeps the node as it
/// came, so a cost can be sent back to the server unchanged.
/// </summary>
public class RewardData
{
    public RewardType RewardType = RewardType.NONE;
    public int Value;
    public JSONNode rawData;

    public RewardData()
    {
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
    }
}
