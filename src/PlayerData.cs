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
public partial class PlayerData : TeamateData
{
    /// <summary>How a player record relates to the logged-in player.</summary>
    public enum PlayerDataType
    {
        Others,
        Friend,
        Self
    }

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

    public string GuildId = "";
    public bool guildFlag;

    public bool userGuideFinished;

    /// <summary>
    /// The player's progress record: "battle_mission" and "event_battle_mission" map chapter id to
    /// battle id to the serials of the missions done there, "completed_chapter" and so on.
    /// </summary>
    public JObject MetaNode;

    public Dictionary<string, PetSerializedData_v2> PetList = new Dictionary<string, PetSerializedData_v2>();
    public List<PlayerBattleTeam> battleTeams = new List<PlayerBattleTeam>();
    public Dictionary<string, DataEventBattle> DataEventBattleList = new Dictionary<string, DataEventBattle>();

    /// <summary>Raised after UpdateData has taken a server change.</summary>
    public Action OnUpdateInfo;

    public PlayerData(JSONNode user)
        : base(null)
    {
        playerType = PlayerDataType.Self;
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
        // user_id, name, level, last_login_time, guild_position, leader_pet: the shared keys.
        ImportTeamateData(user);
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
        if (user["user_guide_finished"] != null) userGuideFinished = user["user_guide_finished"].AsBool;
        if (user["coins"] != null) CoinsAmount = user["coins"].AsInt;
        if (user["honor"] != null) HonorCrystalAmout = user["honor"].AsInt;
        if (user["spirit_point"] != null) SpiritPoint = user["spirit_point"].AsInt;
        if (user["god_spirit_point"] != null) GodSpiritPoint = user["god_spirit_point"].AsInt;
        if (user["guild_coin"] != null) GuildCoin = user["guild_coin"].AsInt;
        if (user["pvp_tower_point"] != null) PVPTowerPoint = user["pvp_tower_point"].AsInt;
        if (user["death_match_point"] != null) DeathMatchPoint = user["death_match_point"].AsInt;
        if (user["oblation_point"] != null) OblationPoint = user["oblation_point"].AsInt;
        if (user["succinct_stone"] != null) SuccinctStoneAmount = user["succinct_stone"].AsInt;
        if (user["exp"] != null) ExpAmount = user["exp"].AsInt;
        if (user["current_level_exp"] != null) CurrentLevelBaseExp = user["current_level_exp"].AsInt;
        if (user["next_level_exp"] != null) NextLevelBaseExp = user["next_level_exp"].AsInt;
        if (user["can_free_draw"] != null) CanFreeDraw = user["can_free_draw"].AsBool;
        if (user["next_free_draw"] != null) NextFreeDraw = user["next_free_draw"].AsLong;
        if (user["reward_data_1"] != null) allLevelMissionStatus1 = uint.Parse(user["reward_data_1"].Value);
        if (user["reward_data_2"] != null) allLevelMissionStatus2 = uint.Parse(user["reward_data_2"].Value);
        if (user["sign_in_record"] != null) playerDailySignInRecord = new SignInRecord(user["sign_in_record"]);
        if (user["explore_left"] != null) exploreLeft = user["explore_left"].AsInt;
        if (user["daily_battle_count"] != null) dailyBattleCount.Value = user["daily_battle_count"].AsInt;
        if (user["daily_battle_reset_count"] != null) dailyBattleResetCount.Value = user["daily_battle_reset_count"].AsInt;
        // Unix seconds (UTC), as the training page compares it with the server's UTC time; set
        // before the energy, whose change the page recomputes from it.
        if (user["companion_energy_last_use_time"] != null) companionEnergyLastUseTime.Value = Utility.UnixtimeToDateTime(user["companion_energy_last_use_time"].AsLong, false);
        if (user["companion_train_energy"] != null) companionTrainEnergy.Value = user["companion_train_energy"].AsInt;
        if (user["companion_free_train_count"] != null) companionFreeTrainCount.Value = user["companion_free_train_count"].AsInt;
        if (user["companion_energy_purchase_count"] != null) companionEnergyPurchaseCount.Value = user["companion_energy_purchase_count"].AsInt;
        if (user["elo_score"] != null) PvPInfo.ELOScore = user["elo_score"].AsDouble;
        if (user["expedition"] != null) ExpeditionRecord = user["expedition"]["battle_id"] != null ? new ExpeditionData(user["expedition"]) : null;
        if (!string.IsNullOrEmpty(UserID) && UserID.Length > 2) ServerPrefix = UserID.Substring(0, 2);
        if (user["game_currency"] != null)
        {
            foreach (KeyValuePair<string, JSONNode> pair in user["game_currency"].JSONDict)
            {
                gameCurrency[pair.Key] = pair.Value.AsInt;
            }
        }
        if (user["items"] != null)
        {
            foreach (JSONNode itemNode in user["items"].Childs)
            {
                ItemData item = new ItemData(itemNode);
                itemDict[item.Item_id] = item;
            }
            PlayerItemModified.OnNext(Unit.Default);
        }
        // The event (clock-tower) stage and battle records: today's runs, unlocks, resets.
        if (user["event_stage_list"] != null)
        {
            foreach (JSONNode stageNode in user["event_stage_list"].Childs)
            {
                DataEventStage stage = new DataEventStage(stageNode);
                DataEventStageList[stage.StageId] = stage;
            }
        }
        if (user["event_battle_list"] != null)
        {
            foreach (JSONNode battleNode in user["event_battle_list"].Childs)
            {
                DataEventBattle battle = new DataEventBattle(battleNode);
                DataEventBattleList[battle.BattleId] = battle;
            }
        }
        if (user["gods"] != null)
        {
            foreach (JSONNode godNode in user["gods"].Childs)
            {
                GodSerializedData god = new GodSerializedData(godNode);
                GodPetList[god.pet_id] = god;
            }
        }
        if (user["guild_id"] != null) GuildId = user["guild_id"].Value;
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
                PetIdMap[pet.pet_id] = pet.SerialId;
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

    // ---- Wallets and counters ("coins", "honor", ... in the user node). ----
    public int CoinsAmount;
    public int HonorCrystalAmout;
    public int SpiritPoint;
    public int GodSpiritPoint;
    public int GuildCoin;
    public int PVPTowerPoint;
    public int DeathMatchPoint;
    public int OblationPoint;
    public int SuccinctStoneAmount;
    public int ExpAmount;
    public int CurrentLevelBaseExp;
    public int NextLevelBaseExp;
    public Dictionary<string, int> gameCurrency = new Dictionary<string, int>();
    public Dictionary<string, ItemData> itemDict = new Dictionary<string, ItemData>();
    /// <summary>Raised whenever itemDict changes.</summary>
    public Subject<Unit> PlayerItemModified = new Subject<Unit>();

    public string UserToken = "";
    /// <summary>The server part of the user id ("s1" of "s10000000042"), as chat signs it.</summary>
    public string ServerPrefix = "";
    public int SelectedTeamIndex;
    public TeamateData selectedTeamateData;
    public List<string> FriendIDList = new List<string>();
    /// <summary>pet_id to the serial id of the player's pet of that kind.</summary>
    public Dictionary<string, string> PetIdMap = new Dictionary<string, string>();
    public Dictionary<string, GodSerializedData> GodPetList = new Dictionary<string, GodSerializedData>();

    public bool CanFreeDraw;
    /// <summary>Unix seconds of the next free draw.</summary>
    public long NextFreeDraw;
    public int exploreLeft;
    /// <summary>The level rewards collected, a bit each ("reward_data_1": ids 1-32, "reward_data_2": the rest).</summary>
    public uint allLevelMissionStatus1;
    public uint allLevelMissionStatus2;
    public ReactiveProperty<int> dailyBattleCount = new ReactiveProperty<int>(0);
    public ReactiveProperty<int> dailyBattleResetCount = new ReactiveProperty<int>(0);
    public ReactiveProperty<int> companionTrainEnergy = new ReactiveProperty<int>(0);
    public ReactiveProperty<int> companionFreeTrainCount = new ReactiveProperty<int>(0);
    public ReactiveProperty<int> companionEnergyPurchaseCount = new ReactiveProperty<int>(0);
    public ReactiveProperty<DateTime> companionEnergyLastUseTime = new ReactiveProperty<DateTime>(new DateTime(1970, 1, 1));
    /// <summary>The player's record of the running daily sign-in ("sign_in_record"); null when none.</summary>
    public SignInRecord playerDailySignInRecord;
    public PvPData PvPInfo = new PvPData();
    public PlayerLocalSetting localSetting = new PlayerLocalSetting();
    public ExpeditionData ExpeditionRecord;

    /// <summary>The running expedition: its battle and when it ends (unix seconds).</summary>
    public class ExpeditionData
    {
        public string battleID = "";
        public long endTime;
        public ExpeditionStatus status;

        public ExpeditionData(JSONNode node)
        {
            battleID = node["battle_id"].Value;
            endTime = node["end_time"].AsLong;
            // Without a status from the server, the end time against server time decides.
            if (node["status"] != null)
                status = node["status"].Value == "1" || node["status"].Value.ToUpper() == "FINISHED" ? ExpeditionStatus.FINISHED : ExpeditionStatus.RUNNING;
            else
                status = endTime <= GameTime.Instance.ServerUnixForCountDown ? ExpeditionStatus.FINISHED : ExpeditionStatus.RUNNING;
        }
    }

    /// <summary>Tutorial steps seen on this device, kept in PlayerPrefs per user.</summary>
    public class PlayerLocalSetting
    {
        public int CurrentTutorialID;

        /// <summary>Index in battleTeams of the team last chosen for normal battles (0 at first).</summary>
        public int NormalTeamID
        {
            get { return UnityEngine.PlayerPrefs.GetInt("NormalTeamID", 0); }
            set { UnityEngine.PlayerPrefs.SetInt("NormalTeamID", value); UnityEngine.PlayerPrefs.Save(); }
        }

        public bool isSystemTutorialFinished(GameSystemBlocker.BlockedSystemType type)
        {
            return UnityEngine.PlayerPrefs.GetInt("SystemTutorial_" + type, 0) == 1;
        }

        public void setTutorialID(GameSystemBlocker.BlockedSystemType type)
        {
            UnityEngine.PlayerPrefs.SetInt("SystemTutorial_" + type, 1);
            UnityEngine.PlayerPrefs.Save();
        }
    }

    public bool IsExpedition
    {
        get { return ExpeditionRecord != null; }
    }

    /// <summary>
    /// The companions' training energy as the training room shows it: the stored count and the
    /// points restored since its last use (a restore unit per whole restore interval), those up to
    /// the progression's limit.
    /// </summary>
    public int GetTrainEnergy()
    {
        int energy = companionTrainEnergy.Value;
        int restored = (int)((GameTime.Instance.ServerTime.AddHours(-GameTime.Instance.serverTimezone) - companionEnergyLastUseTime.Value).TotalSeconds / ServerSettingManager.Instance.companionEnergyRestoreTime) * ServerSettingManager.Instance.companionEnergyRestoreUnit;
        return Math.Max(energy, Math.Min(energy + restored, GetCurrentProgressionSetting().companionTrainEnLimit));
    }

    public bool hasSummonRecord()
    {
        return PetList.Count > 0;
    }

    /// <summary>A battle the player has fought to the end at least once.</summary>
    public bool IsPlayedBattle(string battleId)
    {
        return IsCompleteBattle(battleId);
    }

    /// <summary>Hard stages open once the meta record's "hard_unlocked" is set.</summary>
    public bool IsUnlockedHard()
    {
        return MetaNode != null && MetaNode["hard_unlocked"] != null && (bool)MetaNode["hard_unlocked"];
    }

    public bool IsUnlockedExpert()
    {
        return MetaNode != null && MetaNode["expert_unlocked"] != null && (bool)MetaNode["expert_unlocked"];
    }

    /// <summary>
    /// Hard stages of chapter group: the meta record's "hard_unlocked" opens every group when
    /// true, the groups up to it when a number, the groups it names when a list or object.
    /// </summary>
    public bool IsUnlockedHard(int group)
    {
        return IsGroupUnlocked(MetaNode != null ? MetaNode["hard_unlocked"] : null, group);
    }

    /// <summary>Expert stages of chapter group, from "expert_unlocked" read as for Hard.</summary>
    public bool IsUnlockedExpert(int group)
    {
        return IsGroupUnlocked(MetaNode != null ? MetaNode["expert_unlocked"] : null, group);
    }

    static bool IsGroupUnlocked(JToken token, int group)
    {
        if (token == null)
        {
            return false;
        }
        switch (token.Type)
        {
            case JTokenType.Boolean:
                return (bool)token;
            case JTokenType.Integer:
                return group <= (int)token;
            case JTokenType.Array:
                foreach (JToken item in token)
                {
                    if (item.ToString() == group.ToString()) return true;
                }
                return false;
            case JTokenType.Object:
                JToken v = token[group.ToString()];
                return v != null && v.Type != JTokenType.Null && (v.Type != JTokenType.Boolean || (bool)v);
        }
        return false;
    }

    /// <summary>How much of an asset the player holds (assetId names the item, currency or pet).</summary>
    public int GetAssetCount(RewardType type, string assetId = "")
    {
        switch (type)
        {
            case RewardType.Gem: return GemsAmount;
            case RewardType.Gold: return Gold.Value;
            case RewardType.AP: return APAmount;
            case RewardType.AccExp: return ExpAmount;
            case RewardType.Coin: return CoinsAmount;
            case RewardType.Honor: return HonorCrystalAmout;
            case RewardType.SpiritPoint: return SpiritPoint;
            case RewardType.GodSpiritPoint: return GodSpiritPoint;
            case RewardType.GuildCoin: return GuildCoin;
            case RewardType.PVPTowerPoint: return PVPTowerPoint;
            case RewardType.DeathMatchPoint: return DeathMatchPoint;
            case RewardType.OblationPoint: return OblationPoint;
            case RewardType.SuccinctStone: return SuccinctStoneAmount;
            case RewardType.Wheel_Chip: return WheelRecord.chip.Value;
            case RewardType.Wheel_Coin: return WheelRecord.coin.Value;
            case RewardType.Item:
            {
                ItemData item;
                return assetId != null && itemDict.TryGetValue(assetId, out item) ? item.ItemQTY : 0;
            }
            case RewardType.GameCurrency:
            {
                int amount;
                return assetId != null && gameCurrency.TryGetValue(assetId, out amount) ? amount : 0;
            }
            case RewardType.PetFragment:
            {
                CharacterBaseInfo_v2 info;
                return assetId != null && ServerSettingManager.Instance.dict_AllPetBaseInfo != null && ServerSettingManager.Instance.dict_AllPetBaseInfo.TryGetValue(assetId, out info) ? info.starSoul : 0;
            }
            case RewardType.GodFragment:
            {
                GodSerializedData god;
                return assetId != null && GodPetList.TryGetValue(assetId, out god) ? god.starSoul : 0;
            }
        }
        return 0;
    }

    public bool HasEnoughAsset(RewardType type, string assetId, int amount)
    {
        return GetAssetCount(type, assetId) >= amount;
    }

    public bool HasEnoughAsset(RewardData cost)
    {
        return cost == null || HasEnoughAsset(cost.RewardType, cost.AssetId, cost.Value);
    }

    /// <summary>Takes a spent amount off locally, until the server's next answer replaces it.</summary>
    public void ReduceAsset(RewardType type, string assetId, int amount)
    {
        switch (type)
        {
            case RewardType.Gem: GemsAmount -= amount; break;
            case RewardType.Gold: Gold.Value -= amount; break;
            case RewardType.AP: APAmount -= amount; break;
            case RewardType.Coin: CoinsAmount -= amount; break;
            case RewardType.Honor: HonorCrystalAmout -= amount; break;
            case RewardType.SpiritPoint: SpiritPoint -= amount; break;
            case RewardType.GodSpiritPoint: GodSpiritPoint -= amount; break;
            case RewardType.GuildCoin: GuildCoin -= amount; break;
            case RewardType.PVPTowerPoint: PVPTowerPoint -= amount; break;
            case RewardType.DeathMatchPoint: DeathMatchPoint -= amount; break;
            case RewardType.OblationPoint: OblationPoint -= amount; break;
            case RewardType.SuccinctStone: SuccinctStoneAmount -= amount; break;
            case RewardType.GameCurrency:
                if (assetId != null && gameCurrency.ContainsKey(assetId)) gameCurrency[assetId] -= amount;
                break;
            case RewardType.Item:
            {
                ItemData item;
                if (assetId != null && itemDict.TryGetValue(assetId, out item))
                {
                    item.ItemQTY -= amount;
                    PlayerItemModified.OnNext(Unit.Default);
                }
                break;
            }
        }
    }
}
