using SimpleJSON;

/// <summary>
/// One player of the finals (top 32): its bracket group, name and leader team, and its status,
/// the size of the round it went out in (32, 16, 8, 4 ... 1 for the champion, 3 for third place).
/// </summary>
public class DeathMatchFinalPlayerInfo
{
    public int id;
    public int groupId;
    public string userId = string.Empty;
    public string userName = string.Empty;
    public string prefix = string.Empty;
    public int status = 32;
    public JSONNode leaderPetJson;

    public DeathMatchFinalPlayerInfo(JSONNode node)
    {
        id = node["id"].AsInt;
        groupId = node["group_id"].AsInt;
        userId = node["user_id"].Value;
        userName = node["name"].Value;
        prefix = node["prefix"].Value;
        if (node["status"] != null) status = node["status"].AsInt;
        leaderPetJson = node["teams"];
    }
}
