/*
 * Holds the settings of one or more timed events and the player's progress in them, filled in from
 * JSON by the Update and Set methods and then read through static helpers. Every static lookup
 * first goes through CurrentSubspaceId, which picks the event whose time window holds the server
 * time, so settings must be loaded before any helper is called. Pet bonuses, stages, battle lists
 * and unlock checks all read that event's SubspaceSetting. Boss records are keyed by difficulty
 * and gacha data sits in two plain fields. The shop pack lists come from the global mall settings
 * and do not depend on the current event.
 */
using SimpleJSON;
using System;
using System.Collections.Generic;

public class SubspaceManager
{
    private static SubspaceManager _instance;
    /// <summary>
    /// Lazily creates the shared instance on first access, so callers never see null here.
    /// </summary>
    public static SubspaceManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new SubspaceManager();
            }
            return _instance;    
        }
    }

    /// <summary>
    /// Swaps in a fresh instance, which drops every loaded event setting, boss record and gacha
    /// record; anything cached from the old Instance keeps the old data.
    /// </summary>
    public static void Reset()
    {
        _instance = new SubspaceManager();
    }

    /// <summary>
    /// Keyed by event id, and several events may be stored at once; CurrentSubspaceId chooses among
    /// them by time.
    /// </summary>
    public Dictionary<int, SubspaceSetting> SubspaceSettings = new Dictionary<int, SubspaceSetting>();
    /// <summary>
    /// Holds at most one record per difficulty, since both SetUserBossRecord and
    /// UpdateUserBossRecord key on the record's difficulty.
    /// </summary>
    public Dictionary<SubspaceDifficulty, UserSubspaceBossRecord> UserSubspaceBossRecords = new Dictionary<SubspaceDifficulty, UserSubspaceBossRecord>();
    public SubspaceGachaSetting gachaSetting;
    public UserSubspaceGachaRecord userGachaRecord;

    /// <summary>
    /// Inserts or overwrites by event id without clearing first, so events absent from the new
    /// array stay in the dictionary.
    /// </summary>
    public void UpdateSubspaceSetting(JSONNode node)
    {
        if (node != null)
        {
            foreach(JSONNode n in node.AsArray)
            {
                SubspaceSetting setting = new SubspaceSetting(n);
                if (this.SubspaceSettings.ContainsKey(setting.eventId))
                {
                    this.SubspaceSettings[setting.eventId] = setting;
                }
                else
                {
                    this.SubspaceSettings.Add(setting.eventId, setting);
                }
            }
        }
    }

    /// <summary>
    /// Replaces the whole record set, unlike UpdateUserBossRecord, which changes one entry.
    /// </summary>
    public void SetUserBossRecord(JSONNode node)
    {
        if(node != null)
        {
            // Clearing first is what lets Add be used below; Add still throws if the same array
            // holds two records with one difficulty.
            UserSubspaceBossRecords.Clear();
            foreach(JSONNode n in node.AsArray)
            {
                UserSubspaceBossRecord bossRecord = new UserSubspaceBossRecord(n);
                UserSubspaceBossRecords.Add(bossRecord.difficulty, bossRecord);
            }
        }
    }

    /// <summary>
    /// Inserts or overwrites the single record for the difficulty the node carries, leaving the
    /// other difficulties as they are.
    /// </summary>
    public void UpdateUserBossRecord(JSONNode node)
    {
        if (node != null)
        {
            UserSubspaceBossRecord bossRecord = new UserSubspaceBossRecord(node);
            if (this.UserSubspaceBossRecords.ContainsKey(bossRecord.difficulty))
            {
                this.UserSubspaceBossRecords[bossRecord.difficulty] = bossRecord;
            }
            else
            {
                this.UserSubspaceBossRecords.Add(bossRecord.difficulty, bossRecord);
            }
        }
    }

    /// <summary>
    /// Must only be called while an event is running: if CurrentSubspaceId returns -1, the indexer
    /// throws KeyNotFoundException. Each call returns a copy of the struct, but its dictionaries
    /// are the same shared objects.
    /// </summary>
    public static SubspaceSetting CurrentSubspaceSetting()
    {
        return Instance.SubspaceSettings[CurrentSubspaceId()];
    }

    /// <summary>
    /// Returns the first event in dictionary order whose window holds the server time, or -1 when
    /// none does.
    /// </summary>
    public static int CurrentSubspaceId()
    {
        foreach (var entry in Instance.SubspaceSettings)
        {
            SubspaceSetting eventItem = entry.Value;
            // Both bounds are exclusive: with startTime 1000 and endTime 2000, times 1000 and 2000
            // give no match and 1500 does.
            if (GameTime.Instance.ServerUnixForCountDown > eventItem.startTime
                && GameTime.Instance.ServerUnixForCountDown < eventItem.endTime)
            {
                return eventItem.eventId;
            }
        }
        return -1;
    }

    /// <summary>
    /// Stars are read in pairs, so star 2 gets the star-1 value and star 4 gets the star-3 value.
    /// Any other star, an unknown bonusId or a pet without a bonus gives 0. Example: star1AtkUp 10
    /// and star 2 with bonusId 0 returns 10.
    /// </summary>
    public static int GetPetBonusValue(string petId, int bonusId, int star)
    {
        if (CurrentSubspaceSetting().bonusPetSettings.ContainsKey(petId))
        {
            SubspaceBoostedPetSetting petSetting = CurrentSubspaceSetting().bonusPetSettings[petId];
            if(bonusId == 0) //atk bonus
            {
                if(star == 1 || star == 2)
                {
                    return petSetting.star1AtkUp;
                }
                else if (star == 3 || star == 4)
                {
                    return petSetting.star3AtkUp;
                }
                else if (star == 5)
                {
                    return petSetting.star5AtkUp;
                }
            }
            else if (bonusId == 1) //token bonus
            {
                if (star == 1 || star == 2)
                {
                    return petSetting.star1TokenUp;
                }
                else if (star == 3 || star == 4)
                {
                    return petSetting.star3TokenUp;
                }
                else if (star == 5)
                {
                    return petSetting.star5TokenUp;
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// A value of 15 gives "+15%", and a zero value, including an unlisted pet, gives "---".
    /// </summary>
    public static string GetPetBonusText(string petId, int bonusId, int star)
    {
        int v = GetPetBonusValue(petId, bonusId, star);
        if(v != 0)
        {
            return "+" + v + "%";
        }
        else
        {
            return "---";
        }
    }

    /// <summary>
    /// Sums the three stored tiers; stars 2 and 4 need no separate check because they reuse the
    /// star-1 and star-3 values.
    /// </summary>
    public static bool IsPetHaveBonus(string petId, int bonusId)
    {
        int total = GetPetBonusValue(petId, bonusId, 1) + GetPetBonusValue(petId, bonusId, 3) + GetPetBonusValue(petId, bonusId, 5);
        return total > 0;
    }

    /// <summary>
    /// The current event's boss ticket item id is looked up in the player's items, and 0 is
    /// returned when the player owns none.
    /// </summary>
    public static int UserBossTicketQty()
    {
        int q = 0;
        if (MainGameController.RunningGame.playerInfo.itemDict.ContainsKey(CurrentSubspaceSetting().bossTicketId))
        {
            q = MainGameController.RunningGame.playerInfo.itemDict[CurrentSubspaceSetting().bossTicketId].ItemQTY;
        }
        return q;
    }

    /// <summary>
    /// The boss is the first enemy flagged IsBoss in the last wave of the first battle for that
    /// difficulty, and null is returned if no enemy has the flag.
    /// </summary>
    public static GameEngine_Pet.PetSerializedData_v2 GetBossData(SubspaceDifficulty difficulty)
    {
        GameEngine_Battle.BattleWave battleWave = GetBossBattleList(difficulty).First().Meta.Waves.Last();
        foreach(GameEngine_Pet.PetSerializedData_v2 pet in battleWave.Enemies)
        {
            if (pet.IsBoss)
                return pet;
        }
        return null;
    }

    public static StageObject GetBossStage(SubspaceDifficulty difficulty)
    {
        return CurrentSubspaceSetting().bossStage[difficulty];
    }

    public static StageObject GetNormalStage(SubspaceDifficulty difficulty)
    {
        return CurrentSubspaceSetting().normalStage[difficulty];
    }

    public static List<GameEngine_Battle.BattleObject> GetBossBattleList(SubspaceDifficulty difficulty)
    {
        return CurrentSubspaceSetting().bossStageBattle[difficulty];
    }

    public static List<GameEngine_Battle.BattleObject> GetNormalBattleList(SubspaceDifficulty difficulty)
    {
        return CurrentSubspaceSetting().normalStageBattle[difficulty];
    }

    /// <summary>
    /// A boss opens once the battle named as preBattleId of its first battle is done. Hard also
    /// needs the first Normal boss battle cleared, and Inferno the first Hard one. Other
    /// difficulties only need the preBattleId check.
    /// </summary>
    public static bool CanBossEnter(SubspaceDifficulty difficulty)
    {
        PlayerData playerInfo = MainGameController.RunningGame.playerInfo;

        string normalBattleId = GetBossBattleList(difficulty).First().Meta.preBattleId;
        bool canEnter = playerInfo.IsCompleteBattle(normalBattleId);

        if (difficulty == SubspaceDifficulty.Hard)
        {
            string smallBossBattleId = GetBossBattleList(SubspaceDifficulty.Normal).First().BattleId;
            canEnter = canEnter && playerInfo.IsCompleteBattle(smallBossBattleId);
        }
        else if(difficulty == SubspaceDifficulty.Inferno)
        {
            string smallBossBattleId = GetBossBattleList(SubspaceDifficulty.Hard).First().BattleId;
            canEnter = canEnter && playerInfo.IsCompleteBattle(smallBossBattleId);
        }

        return canEnter;
    }

    /// <summary>
    /// A normal stage opens when the preBattleId of its first battle is complete in the player's
    /// record.
    /// </summary>
    public static bool CanNormalStageEnter(SubspaceDifficulty difficulty)
    {
        string battleId = GetNormalBattleList(difficulty).First().Meta.preBattleId;
        return MainGameController.RunningGame.playerInfo.IsCompleteBattle(battleId);
    }

    /// <summary>
    /// Goes through every mall pack and keeps the event packs paid with gems; the list holds
    /// MallPackageSetting objects typed as object.
    /// </summary>
    public static List<object> GetGemPackage()
    {
        List<object> list = new List<object>();
        foreach(MallPackageSetting mpSetting in ServerSettingManager.Instance.dict_MallPackageSetting.Values)
        {
            if(mpSetting.packageType == MallPackageSetting.PackageType.Subspace && mpSetting.costType == RewardType.Gem)
            {
                list.Add(mpSetting);
            }
        }
        return list;
    }

    /// <summary>
    /// Same filter as GetGemPackage, but keeps event packs paid with real money.
    /// </summary>
    public static List<object> GetNutakuGoldPackage()
    {
        List<object> list = new List<object>();
        foreach (MallPackageSetting mpSetting in ServerSettingManager.Instance.dict_MallPackageSetting.Values)
        {
            if (mpSetting.packageType == MallPackageSetting.PackageType.Subspace && mpSetting.costType == RewardType.RealMoney)
            {
                list.Add(mpSetting);
            }
        }
        return list;
    }
}



/// <summary>
/// A struct whose fields include dictionaries, so copies share the same dictionary and pet setting
/// objects, and a change made through one copy shows in the others.
/// </summary>
public struct SubspaceSetting
{
    public bool active;
    public int eventId;
    public string gachaCostId;
    public string bossTicketId;

    public long startTime;
    public long endTime;
    public string bannerPath;

    public Dictionary<string, SubspaceBoostedPetSetting> bonusPetSettings;

    public Dictionary<SubspaceDifficulty, StageObject> bossStage;
    public Dictionary<SubspaceDifficulty, List<GameEngine_Battle.BattleObject>> bossStageBattle;

    public Dictionary<SubspaceDifficulty, StageObject> normalStage;
    public Dictionary<SubspaceDifficulty, List<GameEngine_Battle.BattleObject>> normalStageBattle;

    /// <summary>
    /// Difficulty keys come from array position: the nth entry of boss_stage or normal_stage is
    /// stored under the SubspaceDifficulty whose numeric value is n, so the server's array order
    /// fixes which stage is which difficulty.
    /// </summary>
    public SubspaceSetting(JSONNode node)
    {
        this.eventId                = node["event_id"].AsInt;
        this.gachaCostId            = node["gacha_item_id"].Value;
        this.bossTicketId           = node["unlock_boss_item_id"].Value;
        this.startTime              = node["start_time"].AsLong;
        this.endTime                = node["end_time"].AsLong;
        this.bannerPath             = node["banner_path"].Value;
        // Only the exact string "1" counts as active; any other value leaves active false.
        this.active                 = (node["active"].Value == "1");

        this.bonusPetSettings       = new Dictionary<string, SubspaceBoostedPetSetting>();
        this.bossStage              = new Dictionary<SubspaceDifficulty, StageObject>();
        this.bossStageBattle        = new Dictionary<SubspaceDifficulty, List<GameEngine_Battle.BattleObject>>();
        this.normalStage            = new Dictionary<SubspaceDifficulty, StageObject>();
        this.normalStageBattle      = new Dictionary<SubspaceDifficulty, List<GameEngine_Battle.BattleObject>>();

        // SimpleJSON's node for a missing key compares equal to null, so an absent section leaves
        // its dictionary empty rather than failing.
        if (node["bonusList"] != null)
        {
            foreach (var pair in node["bonusList"].JSONDict)
            {
                string petId = pair.Key;
                JSONNode pairNode = pair.Value;

                // Creates one shared entry per pet, which the attack and token entries below then
                // fill in. Indexing the dictionary and setting fields works because
                // SubspaceBoostedPetSetting is a class, so the stored object itself changes.
                if (!bonusPetSettings.ContainsKey(petId))
                {
                    bonusPetSettings.Add(petId, new SubspaceBoostedPetSetting(eventId, petId));
                }

                foreach (var petPair in pairNode.JSONDict)
                {
                    // The bonus type is the number after the first underscore in the key: a key
                    // such as "x_1" gives 1, which is read as a token bonus. A key without an
                    // underscore, or with a non-numeric part there, throws.
                    int type = int.Parse( petPair.Key.Split('_')[1] );
                    if(type == 0) //atk
                    {
                        // Indexes 0, 2 and 4 of the array hold the star-1, star-3 and star-5
                        // values; indexes 1 and 3 are skipped, which matches GetPetBonusValue
                        // reusing the lower tier for stars 2 and 4.
                        bonusPetSettings[petId].star1AtkUp = petPair.Value[0].AsInt;
                        bonusPetSettings[petId].star3AtkUp = petPair.Value[2].AsInt;
                        bonusPetSettings[petId].star5AtkUp = petPair.Value[4].AsInt;
                    }
                    else if(type == 1) //token
                    {
                        bonusPetSettings[petId].star1TokenUp = petPair.Value[0].AsInt;
                        bonusPetSettings[petId].star3TokenUp = petPair.Value[2].AsInt;
                        bonusPetSettings[petId].star5TokenUp = petPair.Value[4].AsInt;
                    }
                }
            }
        }

        if(node["boss_stage"] != null)
        {
            int count = 0;
            foreach(JSONNode stage in node["boss_stage"].AsArray)
            {
                // Each array element wraps its stage object as its first child, and that child
                // also carries the battle array.
                JSONNode stageNode = stage[0];
                List<GameEngine_Battle.BattleObject> objList = new List<GameEngine_Battle.BattleObject>();

                foreach (JSONNode battleNode in stageNode["battle"].AsArray)
                {
                    GameEngine_Battle.BattleObject obj = new GameEngine_Battle.BattleObject(battleNode);
                    obj.IsSubspaceBoss = true;
                    objList.Add(obj);
                }

                // Add throws if a difficulty key repeats, but the counter rises once per entry, so
                // keys within one array are always different.
                this.bossStageBattle.Add((SubspaceDifficulty)count, objList);
                this.bossStage.Add((SubspaceDifficulty)count, new StageObject(stageNode));
                count++;
            }
        }
        if (node["normal_stage"] != null)
        {
            int count = 0;
            foreach (JSONNode stage in node["normal_stage"].AsArray)
            {
                JSONNode stageNode = stage[0];
                List<GameEngine_Battle.BattleObject> objList = new List<GameEngine_Battle.BattleObject>();

                foreach (JSONNode battleNode in stageNode["battle"].AsArray)
                {
                    GameEngine_Battle.BattleObject obj = new GameEngine_Battle.BattleObject(battleNode);
                    // Normal-stage battles also carry their difficulty, while boss battles only
                    // get the IsSubspaceBoss flag.
                    obj.IsSubspaceStage = true;
                    obj.subspaceDifficulty = (SubspaceDifficulty)count;
                    objList.Add(obj);
                }

                this.normalStageBattle.Add((SubspaceDifficulty)count, objList);
                this.normalStage.Add((SubspaceDifficulty)count, new StageObject(stageNode));
                count++;
            }
        }
    }
}

public struct UserSubspaceBossRecord
{
    public SubspaceDifficulty difficulty;
    public float bossRemainHp;
    public bool isFinish;

    public UserSubspaceBossRecord(JSONNode node)
    {
        // The server field is named "difficult", and its integer is cast straight to the enum
        // without a range check.
        this.difficulty = (SubspaceDifficulty)node["difficult"].AsInt;
        this.bossRemainHp = node["current_hp"].AsFloat;
        // Only the integer 1 means finished; any other value or a missing field gives false.
        this.isFinish = node["is_finish"].AsInt == 1;
    }
}

/// <summary>
/// A class rather than a struct, so the constructor of SubspaceSetting can fill its fields in place
/// through the dictionary. Only star levels 1, 3 and 5 are stored.
/// </summary>
public class SubspaceBoostedPetSetting
{
    public int eventId = -1;
    public string petId = "";
    //atk bonus
    public int star1AtkUp;
    public int star3AtkUp;
    public int star5AtkUp;
    //token bonus
    public int star1TokenUp;
    public int star3TokenUp;
    public int star5TokenUp;

    public SubspaceBoostedPetSetting(int eventId, string petId)
    {
        this.eventId = eventId;
        this.petId = petId;
    }
}

/// <summary>
/// Describes one gacha pool: its time window, the cost of one and of ten draws, the pool contents
/// and the extra rewards for each step.
/// </summary>
public struct SubspaceGachaSetting
{
    public bool active;
    public int eventId;
    public int stepId;
    public int totalStep;
    public string poolName;
    public string poolDescription;
    public string canDrawOnce;
    public string canDrawTen;
    public string bannerPath;
    public long startTime;
    public long endTime;
    public List<RewardData> drawOnceCost;
    public List<RewardData> drawTenCost;
    public List<SubspaceGachaReward> poolRewards;
    public Dictionary<string, List<RewardData>> stepRewards;

    public SubspaceGachaSetting(JSONNode node)
    {
        this.eventId        = node["event_id"].AsInt;
        this.poolName       = node["pool_name"].Value;
        this.poolDescription= node["description"].Value;
        this.canDrawOnce    = node["can_draw_once"].Value;
        this.canDrawTen     = node["can_draw_ten_times"].Value;
        this.startTime      = node["start_time"].AsLong;
        this.endTime        = node["end_time"].AsLong;
        this.bannerPath     = node["banner_path"].Value;
        this.active         = (node["active"].Value == "1");
        this.stepId         = node["step_id"].AsInt;
        this.drawOnceCost   = new List<RewardData>();
        this.drawTenCost    = new List<RewardData>();
        this.poolRewards    = new List<SubspaceGachaReward>();
        this.stepRewards    = new Dictionary<string, List<RewardData>>();

        if(node["draw_once_cost"] != null)
        {
            foreach (JSONNode item in node["draw_once_cost"].AsArray)
            {
                this.drawOnceCost.Add(new RewardData(item));
            }
        }

        if (node["draw_ten_times_cost"] != null)
        {
            foreach (JSONNode item in node["draw_ten_times_cost"].AsArray)
            {
                this.drawTenCost.Add(new RewardData(item));
            }
        }

        if (node["pool"] != null)
        {
            foreach(JSONNode item in node["pool"].AsArray)
            {
                this.poolRewards.Add(new SubspaceGachaReward(item));
            }
        }

        // Each key of step_extra_reward names a step and maps to that step's reward list; keys are
        // kept as strings as sent.
        if(node["step_extra_reward"] != null)
        {
            foreach(var pair in node["step_extra_reward"].JSONDict)
            {
                List<RewardData> dataList = new List<RewardData>();
                foreach(JSONNode item in pair.Value.AsArray)
                {
                    dataList.Add(new RewardData(item));
                }
                this.stepRewards.Add(pair.Key, dataList);
            }
        }

        // The total step count is the number of step reward entries, so a pool with no
        // step_extra_reward has totalStep 0.
        this.totalStep = this.stepRewards.Count;
    }
}

public struct SubspaceGachaReward
{
    public string id;
    public RewardData reward;
    public bool isMainReward;
    public int limit;

    public SubspaceGachaReward(JSONNode node)
    {
        this.reward         = new RewardData(node);
        this.isMainReward   = node["special"].AsBool;
        this.limit          = node["limit"].AsInt;

        // The id joins asset id, numeric reward type and amount: asset "a", type 2 and value 10
        // give "a_2_10". Two pool entries with the same three values get the same id.
        this.id             = this.reward.AssetId + "_" + (int)this.reward.RewardType + "_" + this.reward.Value;
    }
}

/// <summary>
/// The player's progress in the gacha: the current step, the rewards drawn so far keyed by the
/// server's key, and a status for each step reward.
/// </summary>
public struct UserSubspaceGachaRecord
{
    public int eventId;
    public int currentStep;
    public Dictionary<string, RewardData> drawedRecord;
    public Dictionary<string, SubspaceStepRewardStatus> stepRewardRecord;

    public UserSubspaceGachaRecord(JSONNode node)
    {
        this.eventId        = node["event_id"].AsInt;
        this.currentStep    = node["step_id"].AsInt;
        this.drawedRecord   = new Dictionary<string, RewardData>();
        this.stepRewardRecord = new Dictionary<string, SubspaceStepRewardStatus>();

        if(node["reward_draw"] != null)
        {
            foreach(JSONNode item in node["reward_draw"].AsArray)
            {
                // The key node is turned into its string value, and a key that repeats within the
                // array makes Add throw.
                this.drawedRecord.Add(item["key"], new RewardData(item));
            }
        }

        if(node["step_extra_reward"] != null)
        {
            foreach (var pair in node["step_extra_reward"].JSONDict)
            {
                // Each step's integer status is cast straight to SubspaceStepRewardStatus, with
                // step keys matching those of SubspaceGachaSetting.stepRewards.
                this.stepRewardRecord.Add(pair.Key, (SubspaceStepRewardStatus)pair.Value.AsInt);
            }
        }
    }
}
