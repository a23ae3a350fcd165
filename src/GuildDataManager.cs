/*
 * A single process-wide store of guild objects keyed by guild id, together with the ids of guilds
 * the player has applied to join. The instance is created on first access to Manager.
 * ImportGuildData reuses an existing object for the same id and updates it in place, so other
 * holders of that object see the new data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GuildDataManager
{
    protected static GuildDataManager DataManager;
    private Dictionary<string, GuildData> _dataGuildList;
    private List<string> _dataGuildPendingList;
    /// <summary>
    /// Lazily creates the one instance on first access; the protected constructor keeps other code
    /// from making more.
    /// </summary>
    public static GuildDataManager Manager
    {
        get
        {
            if (DataManager == null)
                DataManager = new GuildDataManager();

            return DataManager;
        }
    }

    protected GuildDataManager()
    {
        _dataGuildList = new Dictionary<string, GuildData>();
        _dataGuildPendingList = new List<string>();
    }

    public GuildData GetGuildData(string GuildID)
    {
        GuildData data = null;

        if (_dataGuildList.ContainsKey(GuildID))
        {
            data = _dataGuildList[GuildID];
        }

        return data;
    }

    /// <summary>
    /// Looks up the guild by "guild_id" and creates and registers an empty GuildData when none
    /// exists, then fills it with ImportData. It returns null only for a null node.
    /// </summary>
    public GuildData ImportGuildData(SimpleJSON.JSONNode nodeData)
    {
        GuildData data = null;

        if (nodeData != null)
        {
            data = GetGuildData(nodeData["guild_id"].Value);
            if (data == null)
            {
                data = new GuildData();
                AddGuild(nodeData["guild_id"].Value, data);
            }
            data.ImportData(nodeData);
        }

        return data;
    }

    /// <summary>
    /// A second add with an id that is already stored is ignored, and the first object is kept.
    /// </summary>
    public void AddGuild(string GuildID, GuildData guild)
    {
        if (!_dataGuildList.ContainsKey(GuildID))
        {
            _dataGuildList.Add(GuildID, guild);
        }
    }
    public TeamateData GetGuildMember(string GuildID, string MemberID)
    {
        TeamateData data = null;

        GuildData GuildData = GetGuildData(GuildID);
        if (GuildData != null)
        {
            data = GuildData.GetGuildMember(MemberID);
        }

        return data;
    }

    /// <summary>
    /// Only the guild objects are dropped; the pending application list is kept until
    /// ClearPendingList.
    /// </summary>
    public void ClearGuildData()
    {
        _dataGuildList.Clear();
    }
    
    /// <summary>
    /// Each guild id appears at most once in the pending list.
    /// </summary>
    public void AddPendingGuild(string GuildID)
    {
        if (!IsPending(GuildID))
            _dataGuildPendingList.Add(GuildID);
    }

    public bool IsPending(string GuildID)
    {
        return _dataGuildPendingList.Contains(GuildID);
    }

    public void ClearPendingList()
    {
        _dataGuildPendingList.Clear();
    }
}
