using SimpleJSON;

/// <summary>One entry of the system property's server lists (API, co-op socket or chat server).</summary>
public class ServerData
{
    public int id;
    public string prefix;
    public string apiDomain;
    public int serverGroup;

    public ServerData(JSONNode node)
    {
        id = node["id"].AsInt;
        prefix = node["prefix"].Value;
        apiDomain = node["api_domain"].Value;
        serverGroup = node["server_group"].AsInt;
    }
}
