/*
 * Holds one guild's state, filled from a server JSON node by ImportData. Each field is overwritten
 * only when its key is present, so a partial update keeps the earlier values. When
 * "guild_member_list" is present, the member list is rebuilt from it. The member list is shared
 * with PlayerDataManager, because each member is registered there and linked back to this guild,
 * and AddMember and RemoveMember keep MemberCount in step with the dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

public class GuildData
{
    public string GuildId;
    public string GuildName;
    public string GuildBulletin;
    public string GuildDesc;
    public string GuildIconId;
    public int GuildRank;
    public int GuildRating;
    public int MemberLimit;
    public int MemberCount;
    public int ManPower;
    public string PresidentName = "";
    /// <summary>
    /// Keyed by each member's user id.
    /// </summary>
    public Dictionary<string, TeamateData> MemberList = new Dictionary<string, TeamateData>();
    public int NewApplyCount;
    public Dictionary<string, TeamateData> ApplyList = new Dictionary<string, TeamateData>();
    /// <summary>
    /// The reverse index from a player's name to that player's user id, rebuilt together with
    /// MemberList.
    /// </summary>
    public Dictionary<string, string> NameOfMember = new Dictionary<string, string>();
    public bool dnatecanGet = false;
    public int GuildExp;
    public int NumberOfCoLeader;
    public int EligibleDifficulty;
    public List<int> RaidCompletedWave = new List<int>();

    public GuildData()
    {

    }
    public GuildData(SimpleJSON.JSONNode dataNode)
    {
        ImportData(dataNode);
    }

    /// <summary>
    /// A null node changes nothing.
    /// </summary>
    public void ImportData(SimpleJSON.JSONNode dataNode)
    {
        if (dataNode != null)
        {
            if (dataNode["guild_id"] != null)
                GuildId = dataNode["guild_id"].Value;
            if (dataNode["guild_name"] != null)
                GuildName = dataNode["guild_name"].Value;
            if (dataNode["guild_rank"] != null)
                GuildRank = dataNode["guild_rank"].AsInt;
            if (dataNode["guild_bulletin"] != null)
                GuildBulletin = dataNode["guild_bulletin"].Value;
            if (dataNode["guild_description"] != null)
                GuildDesc = dataNode["guild_description"].Value;
            if (dataNode["icon_id"] != null)
                GuildIconId = dataNode["icon_id"].Value;
            if (dataNode["guild_appraisal"] != null)
                GuildRating = dataNode["guild_appraisal"].AsInt;
            if (dataNode["member_limit"] != null)
                MemberLimit = dataNode["member_limit"].AsInt;
            if (dataNode["member_amount"] != null)
                MemberCount = dataNode["member_amount"].AsInt;
            if (dataNode["manpower"] != null)
                ManPower = dataNode["manpower"].AsInt;
            if (dataNode["guild_president_name"] != null)
                PresidentName = dataNode["guild_president_name"].Value;
            if (dataNode["guild_exp"] != null)
                GuildExp = dataNode["guild_exp"].AsInt;

            // The member list, the co-leader count and the name index are cleared and rebuilt
            // together only when this key is present. An update without the key keeps the previous
            // members.
            if (dataNode["guild_member_list"] != null)
            {
                MemberList.Clear();
                NumberOfCoLeader = 0;

                foreach (SimpleJSON.JSONNode node in dataNode["guild_member_list"].AsArray)
                {
                    // Each member is registered or refreshed through PlayerDataManager, and the
                    // returned object is linked back to this guild.
                    TeamateData data = PlayerDataManager.Manager.AddPlayer(node);
                    data.guildData = this;
                    if (data.DataGuildMember.Position == GuildMemberData.GuildPos.CoLeader)
                        NumberOfCoLeader++;
                    MemberList[data.UserID] = data;
                }

                NameOfMember.Clear();
                foreach (KeyValuePair<string, TeamateData> item in MemberList)
                {
                    // When two members share a name, the one iterated later overwrites the earlier
                    // entry.
                    NameOfMember[item.Value.PlayerName] = item.Key;
                }
            }

            if (dataNode["eligible_difficulty"] != null)
            {
                // Negative values are stored as 0.
                EligibleDifficulty = Mathf.Max(0, dataNode["eligible_difficulty"].AsInt);
            }
            if (dataNode["completed_wave"] != null)
            {
                // A new list replaces the old one, so any reference to the previous list keeps the
                // old waves.
                RaidCompletedWave = new List<int>();
                foreach (SimpleJSON.JSONNode value in dataNode["completed_wave"].AsArray)
                {
                    RaidCompletedWave.Add(value.AsInt);
                }
            }
        }
    }

    public TeamateData GetGuildMember(string UserID)
    {
        TeamateData data = null;

        if (MemberList.ContainsKey(UserID))
            data = MemberList[UserID];

        return data;
    }

    /// <summary>
    /// Returns false and changes nothing when the user id is already present. Otherwise it sets the
    /// member's position to Member, links the member to this guild and adds 1 to MemberCount.
    /// </summary>
    public bool AddMember(string UserID, TeamateData tData)
    {
        bool success = false;

        if (!MemberList.ContainsKey(UserID))
        {
            MemberList.Add(UserID, tData);
            tData.DataGuildMember.Position = GuildMemberData.GuildPos.Member;
            tData.guildData = this;
            MemberCount++;
            success = true;
        }

        return success;
    }

    /// <summary>
    /// Returns false when the user id is absent. Otherwise it removes the entry and subtracts 1
    /// from MemberCount.
    /// </summary>
    public bool RemoveMember(string UserID)
    {
        bool success = false;

        if (MemberList.ContainsKey(UserID))
        {
            MemberList.Remove(UserID);
            MemberCount--;
            success = true;
        }

        return success;
    }
    /// <summary>
    /// Clears the identity and count fields and replaces MemberList with a new empty dictionary.
    /// ApplyList, NameOfMember, the co-leader count, the difficulty and the raid waves are left as
    /// they were.
    /// </summary>
    public void ResetGuild()
    {
        GuildId = "";
        GuildName = "";
        GuildBulletin = "";
        GuildDesc = "";
        GuildIconId = "";
        GuildRank = 0;
        GuildRating = 0;
        MemberLimit = 0;
        MemberCount = 0;
        ManPower = 0;
        PresidentName = "";
        MemberList = new Dictionary<string, TeamateData>();
        NewApplyCount = 0;
        GuildExp = 0;
    }

}
