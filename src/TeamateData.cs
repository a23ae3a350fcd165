using System;
using GameEngine_Pet;
using SimpleJSON;

/// <summary>
/// Another player as friend lists, helpers, guild members and rankings show them; PlayerData
/// extends it for the logged-in player. Built from a server node ("user_id", "display_name",
/// "level", "leader_pet" ...); absent keys keep their values.
/// </summary>
public class TeamateData
{
    public enum FriendRequestStatus
    {
        NONE,
        PENDING,
        FRIEND
    }

    public string UserID = "";
    public string PlayerName = "";
    public int Level = 1;
    public DateTime LastLoginTime = Epoch;
    public PetSerializedData_v2 LeaderPetData;
    public GuildData guildData;
    public GuildMemberData DataGuildMember = new GuildMemberData();

    public PlayerData.PlayerDataType playerType = PlayerData.PlayerDataType.Others;
    public FriendRequestStatus FdStatus = FriendRequestStatus.NONE;
    /// <summary>A friend to whom today's AP gift has not been sent yet.</summary>
    public bool CanGiveAP;
    /// <summary>Pinned to the top of the chat friend list.</summary>
    public bool chatSortTop;
    public int GuildContribution;
    public int CoopContribution;

    protected static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    public TeamateData(JSONNode node)
    {
        if (node != null)
        {
            ImportTeamateData(node);
        }
    }

    /// <summary>Reads the keys shared by every player node.</summary>
    protected void ImportTeamateData(JSONNode node)
    {
        if (node["user_id"] != null) UserID = node["user_id"].Value;
        if (node["display_name"] != null) PlayerName = node["display_name"].Value;
        else if (node["name"] != null) PlayerName = node["name"].Value;
        if (node["level"] != null) Level = node["level"].AsInt;
        if (node["last_login_time"] != null) LastLoginTime = Epoch.AddSeconds(node["last_login_time"].AsLong);
        if (node["guild_position"] != null) DataGuildMember.Position = (GuildMemberData.GuildPos)node["guild_position"].AsInt;
        if (node["join_date"] != null) DataGuildMember.JoinDate = Epoch.AddSeconds(node["join_date"].AsLong);
        if (node["is_friend"] != null)
        {
            playerType = node["is_friend"].AsBool ? PlayerData.PlayerDataType.Friend : PlayerData.PlayerDataType.Others;
            if (node["is_friend"].AsBool) FdStatus = FriendRequestStatus.FRIEND;
        }
        if (node["friend_request_pending"] != null && node["friend_request_pending"].AsBool) FdStatus = FriendRequestStatus.PENDING;
        if (node["can_give_ap"] != null) CanGiveAP = node["can_give_ap"].AsBool;
        if (node["chat_sort_top"] != null) chatSortTop = node["chat_sort_top"].AsBool;
        if (node["contribution"] != null) GuildContribution = node["contribution"].AsInt;
        if (node["coop_contribution"] != null) CoopContribution = node["coop_contribution"].AsInt;
        // Other players send their leader as a whole pet node.
        if (node["leader_pet"] != null && node["leader_pet"]["pet_id"] != null)
        {
            LeaderPetData = new PetSerializedData_v2(node["leader_pet"]);
        }
    }
}
