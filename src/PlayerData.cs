using System;
using System.Collections.Generic;
using GameEngine_Pet;
using Newtonsoft.Json.Linq;
using SimpleJSON;
using UniRx;

/// <summary>
/// The logged-in player: account, currencies, AP, VIP level, friends, guild, pets and teams, and
/// the meta record of cleared battles. Built from the login answer's "user" node; UpdateData takes
/// the changed fields that later answers carry. new PlayerData(null) is a blank record (NotReady).
/// </summary>
public class PlayerData
{
    public string UserID = "";
    public string PlayerName = "";
    public int Level = 1;
    public ReactiveProperty<int> Gold = new ReactiveProperty<int>(0);
    public int GemsAmount;

    public int APAmount;
    public int APMaxLimit;
    /// <summary>Unix seconds (UTC) of the last AP regeneration tick.</summary>
    public long APLastTime;
    public int dailyAPPurchaseTimes;
    public ReactiveProperty<int> purchaseGoldCount = new ReactiveProperty<int>(0);

    /// <summary>VIP level plus one: level 1 is VIP0.</summary>
    public int progressionLevel = 1;

    public int FriendLimit;
    public int CurrentFriendCount;
    public DateTime lastFdRequestTime = new DateTime(1970, 1, 1, 0, 0, 0);

    public DateTime LastLoginTime = Epoch;

    public string GuildId = "";
    public GuildData guildData;
    public GuildMemberData DataGuildMember = new GuildMemberData();
    public bool guildFlag;

    public bool userGuideFinished;

    /// <summary>
    /// The player's progress record: "battle_mission" and "event_battle_mission" map chapter id to
    /// battle id to the serials of the missions done there, "completed_chapter" and so on.
    /// </summary>
    public JObject MetaNode;

    public Dictionary<string, PetSerializedData_v2> PetList = new Dictionary<string, PetSerializedData_v2>();
    public PetSerializedData_v2 LeaderPetData;
    public List<PlayerBattleTeam> battleTeams = new List<PlayerBattleTeam>();
    public Dictionary<string, DataEventBattle> DataEventBattleList = new Dictionary<string, DataEventBattle>();

    /// <summary>Raised after UpdateData has taken a server change.</summary>
    public Action OnUpdateInfo;

    static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    public PlayerData(JSONNode user)
    {
        if (user != null)
        {
            MetaNode = new JObject();
            ImportData(user);
        }
    }

    /// <summary>True for a blank record, before a login filled it.</summary>
    public bool NotReady
    {
        get { return string.IsNullOrEmpty(UserID); }
    }

    /// <summary>Takes the fields present in a success answer's "user" node and tells the listeners.</summary>
    public void UpdateData(JSONNode user)
    {
        if (user == null)
        {
            return;
        }
        ImportData(user);
        if (OnUpdateInfo != null)
        {
            OnUpdateInfo();
        }
    }

    /// <summary>Reads each known key that the node holds; absent keys keep their values.</summary>
    void ImportData(JSONNode user)
    {
        if (user["user_id"] != null) UserID = user["user_id"].Value;
        if (user["name"] != null) PlayerName = user["name"].Value;
        if (user["level"] != null) Level = user["level"].AsInt;
        if (user["gold"] != null) Gold.Value = user["gold"].AsInt;
        if (user["gems"] != null) GemsAmount = user["gems"].AsInt;
        if (user["ap"] != null) APAmount = user["ap"].AsInt;
        if (user["ap_max"] != null) APMaxLimit = user["ap_max"].AsInt;
        if (user["ap_last_time"] != null) APLastTime = user["ap_last_time"].AsLong;
        if (user["daily_ap_purchase_times"] != null) dailyAPPurchaseTimes = user["daily_ap_purchase_times"].AsInt;
        if (user["gold_purchase_count"] != null) purchaseGoldCount.Value = user["gold_purchase_count"].AsInt;
        if (user["progression_level"] != null) progressionLevel = user["progression_level"].AsInt;
        if (user["friend_limit"] != null) FriendLimit = user["friend_limit"].AsInt;
        if (user["friend_count"] != null) CurrentFriendCount = user["friend_count"].AsInt;
        if (user["last_login_time"] != null) LastLoginTime = Epoch.AddSeconds(user["last_login_time"].AsLong);
        if (user["user_guide_finished"] != null) userGuideFinished = user["user_guide_finished"].AsBool;
        if (user["guild_id"] != null) GuildId = user["guild_id"].Value;
        if (user["guild_position"] != null) DataGuildMember.Position = (GuildMemberData.GuildPos)user["guild_position"].AsInt;
        if (user["guild_flag"] != null) guildFlag = user["guild_flag"].AsBool;

        if (user["guild"] != null)
        {
            if (guildData == null)
            {
                guildData = new GuildData(user["guild"]);
            }
            else
            {
                guildData.ImportData(user["guild"]);
            }
        }
        // Leaving the guild: no id, no guild data.
        if (string.IsNullOrEmpty(GuildId))
        {
            guildData = null;
        }

        if (user["meta"] != null)
        {
            ImportMeta(user["meta"]);
        }

        // Pets are keyed by serial id; a pet sent again replaces the one held.
        if (user["pets"] != null)
        {
            foreach (JSONNode petNode in user["pets"].Childs)
            {
                PetSerializedData_v2 pet = new PetSerializedData_v2(petNode);
                PetList[pet.SerialId] = pet;
            }
        }
        // Teams are lists of pet serial ids; serials the player does not own are skipped.
        if (user["battle_teams"] != null)
        {
            battleTeams = new List<PlayerBattleTeam>();
            foreach (JSONNode teamNode in user["battle_teams"].Childs)
            {
                PlayerBattleTeam team = new PlayerBattleTeam();
                foreach (JSONNode serial in teamNode.Childs)
                {
                    PetSerializedData_v2 pet;
                    if (PetList.TryGetValue(serial.Value, out pet))
                    {
                        team.PetList.Add(pet);
                    }
                }
                battleTeams.Add(team);
            }
        }
        if (user["leader_pet_serial_id"] != null)
        {
            PetSerializedData_v2 leader;
            PetList.TryGetValue(user["leader_pet_serial_id"].Value, out leader);
            LeaderPetData = leader;
        }
    }

    /// <summary>Each top-level key of the meta node replaces the one held.</summary>
    void ImportMeta(JSONNode meta)
    {
        JObject incoming = JObject.Parse(meta.ToString());
        if (MetaNode == null)
        {
            MetaNode = new JObject();
        }
        foreach (KeyValuePair<string, JToken> pair in incoming)
        {
            MetaNode[pair.Key] = pair.Value;
        }
    }

    /// <summary>
    /// A battle is complete once the meta record holds an entry for it under any chapter of
    /// "battle_mission" or "event_battle_mission" (the entry lists the missions done there, and
    /// may be empty).
    /// </summary>
    public bool IsCompleteBattle(string battleId)
    {
        if (MetaNode == null || string.IsNullOrEmpty(battleId))
        {
            return false;
        }
        return HasBattleEntry(MetaNode["battle_mission"] as JObject, battleId)
            || HasBattleEntry(MetaNode["event_battle_mission"] as JObject, battleId);
    }

    static bool HasBattleEntry(JObject chapters, string battleId)
    {
        if (chapters == null)
        {
            return false;
        }
        foreach (KeyValuePair<string, JToken> chapter in chapters)
        {
            JObject battles = chapter.Value as JObject;
            if (battles != null && battles[battleId] != null)
            {
                return true;
            }
        }
        return false;
    }

    public bool IsUserGuideFinished()
    {
        return userGuideFinished;
    }

    /// <summary>
    /// The setting of the player's progression level; without one, the nearest lower level's, and
    /// without any, a blank setting that allows no purchase.
    /// </summary>
    public ProgressionSetting GetCurrentProgressionSetting()
    {
        Dictionary<int, ProgressionSetting> settings = ServerSettingManager.Instance.dict_ProgressionSetting;
        ProgressionSetting setting;
        if (settings.TryGetValue(progressionLevel, out setting))
        {
            return setting;
        }
        int best = int.MinValue;
        setting = null;
        foreach (KeyValuePair<int, ProgressionSetting> pair in settings)
        {
            if (pair.Key <= progressionLevel && pair.Key > best)
            {
                best = pair.Key;
                setting = pair.Value;
            }
        }
        return setting ?? new ProgressionSetting();
    }
}
