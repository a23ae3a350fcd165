/// <summary>
/// One store of the server's store settings.
/// </summary>
public class StoreSetting
{
    public string id;

    /// <summary>A row of the system property's "store" table ("id").</summary>
    public StoreSetting(SimpleJSON.JSONNode node)
    {
        id = node["id"].Value;
    }
}
