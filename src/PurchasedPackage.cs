using SimpleJSON;

/// <summary>
/// The player's purchase record of one package: how many times it was bought and, for a
/// triggered package, until when (unix seconds) it can be bought.
/// </summary>
public class PurchasedPackage
{
    public string packageId = "";
    public int purchaseCount;
    public long expiryTime;

    public PurchasedPackage() { }

    public PurchasedPackage(JSONNode node)
    {
        if (node == null)
        {
            return;
        }
        if (node["package_id"] != null) packageId = node["package_id"].Value;
        if (node["purchase_count"] != null) purchaseCount = node["purchase_count"].AsInt;
        if (node["expiry_time"] != null) expiryTime = node["expiry_time"].AsLong;
    }
}
