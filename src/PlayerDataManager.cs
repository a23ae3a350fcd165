using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// Cache of other players (friends, requests, guild members, teammates) by user id; a newer
/// reply for the same player replaces the cached one.
/// </summary>
public class PlayerDataManager
{
    static PlayerDataManager manager;

    public static PlayerDataManager Manager
    {
        get
        {
            if (manager == null) manager = new PlayerDataManager();
            return manager;
        }
    }

    public Dictionary<string, TeamateData> dataPlayerList = new Dictionary<string, TeamateData>();

    public TeamateData AddPlayer(JSONNode node)
    {
        return AddPlayer(node["user_id"] != null ? node["user_id"].Value : string.Empty, node);
    }

    public TeamateData AddPlayer(string userId, JSONNode node)
    {
        TeamateData data = new TeamateData(node);
        dataPlayerList[userId] = data;
        return data;
    }

    public TeamateData GetPlayer(string userId)
    {
        TeamateData data;
        dataPlayerList.TryGetValue(userId, out data);
        return data;
    }
}
