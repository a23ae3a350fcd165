/*
 * Keeps the game's companion data in one shared, lazily created instance: static configuration
 * tables keyed by companion id, and the player's own companion records as the server reports them.
 * Most server actions post a request through APIRequest.APICall and return an observable. That
 * observable emits true once the response's companion node has been merged into UserCompanions.
 * The static checks compare the player's records with animation unlock criteria and open at most
 * one unlock dialog per call. GetAllSkillEffect and GetCompanionBonus turn skill levels into
 * battle stat bonuses, grouped by block color and pet clan.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Diagnostics;
using UniRx;

public class CompanionManager
{
    /// <summary>
    /// Created on the first read of Instance and then reused for the rest of the run.
    /// </summary>
    private static CompanionManager _instance;

    public static CompanionManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new CompanionManager();
            }

            return _instance;
        }
    }

    /// <summary>
    /// Static companion profiles keyed by companion id; several methods treat a missing entry as a
    /// companion to skip.
    /// </summary>
    public Dictionary<string, CompanionSetting> CompanionSettings = new Dictionary<string, CompanionSetting>();
    /// <summary>
    /// Per-companion lists of level rows; GetChatList filters them by the record's current level.
    /// </summary>
    public Dictionary<string, List<CompanionLevelSetting>> CompanionLevelSettings = new Dictionary<string, List<CompanionLevelSetting>>();
    /// <summary>
    /// Per-companion skill lists; GetAllSkillEffect finds a skill in its list by skillId.
    /// </summary>
    public Dictionary<string, List<CompanionSkillSetting>> CompanionSkillSettings = new Dictionary<string, List<CompanionSkillSetting>>();

    /// <summary>
    /// Skill values nested as companion id, then skill id, then skill level, so one chain of
    /// lookups gives the effect value at a given level.
    /// </summary>
    public Dictionary<string, Dictionary<string, Dictionary<int, CompanionSkillValueSetting>>> CompanionSkillValueSetting =
        new Dictionary<string, Dictionary<string, Dictionary<int, CompanionSkillValueSetting>>>();

    /// <summary>
    /// Training settings nested as companion id, then the string key of each training item.
    /// </summary>
    public Dictionary<string, Dictionary<string, CompanionTrainingSetting>> CompanionTrainSetting =
        new Dictionary<string, Dictionary<string, CompanionTrainingSetting>>();

    /// <summary>
    /// Episode animations nested as companion id, then episode id, with one list entry per
    /// sub-episode.
    /// </summary>
    public Dictionary<string, Dictionary<int, List<CompanionAnimationSetting>>> CompanionAnimationSetting =
        new Dictionary<string, Dictionary<int, List<CompanionAnimationSetting>>>();
    
    /// <summary>
    /// Story lines nested as companion id, then episode key; the list index is the conversation id
    /// used by GetConversation.
    /// </summary>
    public Dictionary<string, Dictionary<string,List<CompanionStorySetting>>> CompanionStorySetting =
        new Dictionary<string, Dictionary<string,List<CompanionStorySetting>>>();

    /// <summary>
    /// The player's companion records keyed by companion id, created or updated from server
    /// payloads.
    /// </summary>
    public Dictionary<string, UserCompanionRecord> UserCompanions = new Dictionary<string, UserCompanionRecord>();

    public CompanionManager()
    {
    }

    /// <summary>
    /// Unlike the other lookups, this throws a plain Exception for an unknown id instead of
    /// returning a default.
    /// </summary>
    public CompanionSetting GetSetting(string companionId)
    {
        if (CompanionSettings.ContainsKey(companionId))
        {
            return CompanionSettings[companionId];
        }
        else
        {
            throw new Exception();
        }
    }
    
    //Prerequisite - Bind data before calling this function
    public static bool CheckAnimationUnlockAndShowPopUp(UserCompanionRecord record){
        // A companion without settings or without episode animations has nothing to unlock.
        Dictionary<int, List<CompanionAnimationSetting>> animations;
        if (!Instance.CompanionSettings.ContainsKey(record.id) || !Instance.CompanionAnimationSetting.TryGetValue(record.id, out animations))
        {
            return false;
        }
        foreach(var animationMap in animations.Values)
        {
            foreach(var setting in animationMap){

                // Status is stored in the record as episode id, then sub-episode id as a string,
                // then an int; a missing entry counts as Locked.
                CompanionAnimationSetting.AnimationStatus animationStatus = global::CompanionAnimationSetting.AnimationStatus.Locked;

                var episodeId = setting.episodeId;
                var episodeSubId = setting.episodeSubId.ToString();
                if(record.animationStatus.Value.ContainsKey(episodeId) && record.animationStatus.Value[setting.episodeId].ContainsKey(episodeSubId)){
                    animationStatus = (CompanionAnimationSetting.AnimationStatus)record.animationStatus.Value[episodeId][episodeSubId];
                }

                // Only Locked animations are candidates; anything stored with another status is
                // skipped.
                if(animationStatus != global::CompanionAnimationSetting.AnimationStatus.Locked){
                    continue;
                }
                
                // TrueForAll returns true for an empty list, so an animation with no criteria
                // counts as clear.
                bool isClear = CompanionSettingHelper.GetCriteria(setting).TrueForAll((c) => c.IsCompleted());
                if(isClear){
                    // The first clear animation found opens the dialog and ends the search, so one
                    // call shows at most one popup.
                    EpisodeMainPage.PopPlayAnimationDialog(record.id, setting);
                    return true;
                }
            }
        }
        return false;
    }

    public static bool CheckAnyAnimationUnlockAndShowPopup(string companionId = null)
    {
        // Nothing is checked until the tutorial has reached AfterStoryStageOpenPage.
        if(TutorialManager.CurrentTutorial.CurrentTutorialStep() < TutorialManager.TutorialStep.AfterStoryStageOpenPage){
            return false;
        }

        // A given companion id is tried first so its popup takes priority; if it has nothing to
        // show, every record is then scanned in dictionary order.
        if(companionId != null && Instance.UserCompanions.ContainsKey(companionId) && CheckAnimationUnlockAndShowPopUp(Instance.UserCompanions[companionId])){
            return true;
        }

        foreach (UserCompanionRecord record in Instance.UserCompanions.Values)
        {
            // Records without config are skipped.
            if (!Instance.CompanionSettings.ContainsKey(record.id)){
                continue;
            }

            if(CheckAnimationUnlockAndShowPopUp(record))
            {
                return true;                
            }            
        }
        return false;
    }

    /// <summary>
    /// Merges the companion_list object of a server payload: known ids are updated through Update,
    /// new ids get a new record, and ids absent from the payload are left as they are.
    /// </summary>
    public void UpdateUserCompanions(SimpleJSON.JSONNode data)
    {
        foreach(var pair in data["companion_list"].JSONDict)
        {   
            if (UserCompanions.ContainsKey(pair.Key)){
                UserCompanions[pair.Key].Update(pair.Value);
            }
            else{
                UserCompanions[pair.Key] = new UserCompanionRecord(pair.Value);
            }
        }
    }

    /// <summary>
    /// Returns null when the companion, episode or sub-episode is not configured; otherwise it
    /// returns the filtered criteria list, which can be empty.
    /// </summary>
    public List<CompanionCriteriaSetting> GetAnimationCriteria(string id, int episodeId, int subEpisodeId)
    {

        if(CompanionAnimationSetting.ContainsKey(id)){
            if(CompanionAnimationSetting[id].ContainsKey(episodeId))
            {
                foreach(var animationSetting in CompanionAnimationSetting[id][episodeId])
                {
                    if(animationSetting.episodeSubId == subEpisodeId)
                        return CompanionSettingHelper.GetCriteria(animationSetting);
                }
            }
        }

        return null;
    }

    public bool IsAnimationUnlocked(string id, int episodeId, int subEpisodeId)
    {
        if (UserCompanions.TryGetValue(id, out var recordObj))
        {
            var statuses = recordObj.animationStatus.Value;

            // Only the stored Unlocked value counts; a missing record, episode or sub-episode
            // gives false.
            if (statuses.ContainsKey(episodeId) && statuses[episodeId].ContainsKey(subEpisodeId.ToString())
                                                && statuses[episodeId][subEpisodeId.ToString()] == (int)global::CompanionAnimationSetting.AnimationStatus.Unlocked)
                return true;

            return false;
        }
        return false;
    }

    public UniRx.IObservable<bool> UnlockEpisodeAnimation(string id, int episodeId, int subEpisodeId)
    {
        Subject<bool> promise = new Subject<bool>();

        // An animation that is already unlocked skips the server call. True is sent from a 0.5 s
        // timer rather than at once, because a Subject does not replay values and the caller can
        // only subscribe after this method returns.
        if (IsAnimationUnlocked(id, episodeId, subEpisodeId))
        {
            Observable.Timer(TimeSpan.FromSeconds(0.5f)).Subscribe(r =>
            {
                UnityEngine.Debug.Log("already unlocked");
                promise.OnNext(true);
                promise.OnCompleted();
            });


            return promise.AsObservable();
        }

        // The request names the companion, episode and sub-episode; the response's companion node
        // is merged into the local record below.
        Hashtable param = new Hashtable();
        param.Add("c_id", id);
        param.Add("ep_id", episodeId);
        param.Add("ep_sub_id", subEpisodeId);

        // The call waits up to 10 seconds and shows no disconnect, fail or retry UI; failure
        // becomes OnError, while the onRetry callback reports true.
        APIRequest.APICall(APIPath.UnlockEpisodeAnimation, NetworkHandler.HTTP_METHOD_POST,
            param,
            (response) =>
            {
                if (UserCompanions.ContainsKey(id))
                {
                    UserCompanions[id].Update(response["companion"]);
                }
                else
                {
                    UserCompanions[id] = new UserCompanionRecord(response["companion"]);
                }

                if (CompanionAnimationSetting.ContainsKey(id))
                {
                    if (CompanionAnimationSetting[id].ContainsKey(episodeId))
                    {
                        foreach (var animationSetting in CompanionAnimationSetting[id][episodeId])
                        {
                            if (animationSetting.episodeSubId == subEpisodeId)
                            {
                                break;
                            }
                        }
                    }
                }

                promise.OnNext(true);
                promise.OnCompleted();
            },
            () =>
            {
                promise.OnError(new Exception("Fail to unlock episode animation"));
                promise.OnCompleted();
            },
            10f, isShowDisconnect: false, isShowFail: false, isShowRetry: false, onRetry: () => { promise.OnNext(true); promise.OnCompleted(); }
        );

        return promise.AsObservable();
    }

    public UniRx.IObservable<bool> UnlockCompanion(string id)
    {
        Subject<bool> promise = new Subject<bool>();

        Hashtable param = new Hashtable();
        param.Add("c_id", id);

        APIRequest.APICall(APIPath.UnlockCompanion, NetworkHandler.HTTP_METHOD_POST,
            param,
            (response) =>
            {
                // If merging the response throws, the exception is caught and subscribers still
                // receive true.
                try{
                    if (UserCompanions.ContainsKey(id))
                    {
                        UserCompanions[id].Update(response["companion"]);
                    }
                    else
                    {
                        UserCompanions[id] = new UserCompanionRecord(response["companion"]);
                    }
                }
                catch
                {
                    promise.OnNext(true);
                    promise.OnCompleted();
                }

                promise.OnNext(true);
                promise.OnCompleted();
            },
            () =>
            {
                promise.OnError(new Exception("Fail to unlock companion"));
                promise.OnCompleted();
            },
            10f, isShowDisconnect: false, isShowFail: false, isShowRetry: false, onRetry: () => { promise.OnNext(true); promise.OnCompleted(); }
        );

        return promise.AsObservable();
    }

    public UniRx.IObservable<bool> TrainCompanion(string companionId, int itemSlot, string itemId, int cost, int count)
    {
        Subject<bool> promise = new Subject<bool>();

        Hashtable param = new Hashtable();
        param.Add("c_id", companionId);
        param.Add("t_id", itemSlot);
        param.Add("item_id", itemId);
        param.Add("item_cost", cost);
        param.Add("count", count);

        // Unlike the other actions, this call lets the request layer offer a retry (isShowRetry
        // true) and passes no retry callback of its own.
        APIRequest.APICall(APIPath.TrainCompanion, NetworkHandler.HTTP_METHOD_POST,
            param,
            (response) =>
            {
                if (UserCompanions.ContainsKey(companionId))
                {
                    UserCompanions[companionId].Update(response["companion"]);
                }
                else
                {
                    UserCompanions[companionId] = new UserCompanionRecord(response["companion"]);
                }

                promise.OnNext(true);
                promise.OnCompleted();
            },
            () =>
            {
                promise.OnError(new Exception("Fail to train companion"));
                promise.OnCompleted();
            },
            10f, isShowDisconnect: false, isShowFail: false, isShowRetry: true, onRetry: null
        );

        return promise.AsObservable();
    }

    public UniRx.IObservable<bool> SentGift(string companionId, string itemId, int count)
    {
        Subject<bool> promise = new Subject<bool>();

        Hashtable param = new Hashtable();
        param.Add("c_id", companionId);
        param.Add("item_id", itemId);
        param.Add("count", count);

        // Sends the companion, item and count; the returned companion node is merged the same way
        // as in the other actions.
        APIRequest.APICall(APIPath.SendCompanionGift, NetworkHandler.HTTP_METHOD_POST,
            param,
            (response) =>
            {
                if (UserCompanions.ContainsKey(companionId))
                {
                    UserCompanions[companionId].Update(response["companion"]);
                }
                else
                {
                    UserCompanions[companionId] = new UserCompanionRecord(response["companion"]);
                }

                promise.OnNext(true);
                promise.OnCompleted();
            },
            () =>
            {
                promise.OnError(new Exception("Fail to Send companion gift"));
                promise.OnCompleted();
            },
            10f, isShowDisconnect: false, isShowFail: false, isShowRetry: false, onRetry: null
        );

        return promise.AsObservable();
    }

    public UniRx.IObservable<bool> PurchaseTrainPoint()
    {
        Subject<bool> promise = new Subject<bool>();
        int count = MainGameController.RunningGame.playerInfo.companionEnergyPurchaseCount.Value;
        // The price index is min(last index, purchases so far), so once purchases pass the end of
        // the table every purchase pays the last cost; with three costs and five purchases, the
        // index is min(2, 5) = 2.
        int length = UnityEngine.Mathf.Min(ServerSettingManager.Instance.companionEnergyResetCost.Length - 1, count);
        int price = ServerSettingManager.Instance.companionEnergyResetCost[length];
        Hashtable param = new Hashtable();
        // The request sends both the purchase count and the price computed here.
        param["count"] = count;
        param["gem_cost"] = price;

        APIRequest.APICall
            (
                APIPath.PurchaseTrainEnergy,
                NetworkHandler.HTTP_METHOD_POST,
                param,
                // On success
                (response) =>
                {
                    // Success emits true, then logs the gem amount against the
                    // Companion_TrainPoint feature.
                    promise.OnNext(true);
                    UserActivityStream.Instance.UseGemOnFeature("Companion_TrainPoint", price);
                },
                null,
                10f, isShowDisconnect: false, isShowFail: false, isShowRetry: false, onRetry: null
            );

        return promise.AsObservable();
    }

    public UniRx.IObservable<bool> LevelUpSkill(string companionId, string skillId, int gold, int skillPoint, int targetLevel)
    {
        Subject<bool> promise = new Subject<bool>();

        // The gold cost, skill point cost and target level come from the caller; this method
        // computes none of them.
        Hashtable param = new Hashtable();
        param.Add("c_id", companionId);
        param.Add("skill_id", skillId);
        param.Add("gold_cost", gold);
        param.Add("skill_point_cost", skillPoint);
        param.Add("target_level", targetLevel);

        APIRequest.APICall(APIPath.CompanionLevelUpSkill, NetworkHandler.HTTP_METHOD_POST,
            param,
            (response) =>
            {
                if (UserCompanions.ContainsKey(companionId))
                {
                    UserCompanions[companionId].Update(response["companion"]);
                }
                else
                {
                    UserCompanions[companionId] = new UserCompanionRecord(response["companion"]);
                }

                promise.OnNext(true);
                promise.OnCompleted();
            },
            () =>
            {
                // Failure completes the stream with no value and no error, so subscribers only see
                // completion.
                promise.OnCompleted();
            },
            10f, isShowDisconnect: false, isShowFail: false, isShowRetry: false, onRetry: null
        );

        return promise.AsObservable();
    }

    /// <summary>
    /// Turns one skill effect into a stat gain: attack types add to atk, HP types to hpMax, RHP
    /// types to rhp. For example, VoidHP with 50 gives an ability whose hpMax is 50 and whose other
    /// stats are untouched; unlisted types return an empty ability.
    /// </summary>
    public BattleAbility GetAbility(CompanionSkillEffectType effectType, int effectValue)
    {
        var ret = new BattleAbility();

        switch (effectType)
        {
            case CompanionSkillEffectType.BlueAtk:
            case CompanionSkillEffectType.RedAtk:
            case CompanionSkillEffectType.GreenAtk:
            case CompanionSkillEffectType.YelloAtk:
            case CompanionSkillEffectType.ArtAtk:
            case CompanionSkillEffectType.PEAtk:
            case CompanionSkillEffectType.LiteratureAtk:
            case CompanionSkillEffectType.ScienceAtk:
            case CompanionSkillEffectType.VoidAtk:
                ret.atk += effectValue;
                break;

            case CompanionSkillEffectType.BlueHP:
            case CompanionSkillEffectType.RedHP:
            case CompanionSkillEffectType.GreenHP:
            case CompanionSkillEffectType.YellowHP:
            case CompanionSkillEffectType.ArtHP:
            case CompanionSkillEffectType.PEHP:
            case CompanionSkillEffectType.LiteratureHP:
            case CompanionSkillEffectType.ScienceHP:
            case CompanionSkillEffectType.VoidHP:
                ret.hpMax += effectValue;
                break;

            case CompanionSkillEffectType.BlueRHP:
            case CompanionSkillEffectType.RedRHP:
            case CompanionSkillEffectType.GreenRHP:
            case CompanionSkillEffectType.YelloRHP:
            case CompanionSkillEffectType.ArtRHP:
            case CompanionSkillEffectType.PERHP:
            case CompanionSkillEffectType.LiteratureRHP:
            case CompanionSkillEffectType.ScienceRHP:
            case CompanionSkillEffectType.VoidRHP:
                ret.rhp += effectValue;
                break;

            default:
                break;
        }

        return ret;
    }

    /// <summary>
    /// The input is nested as companion id, then skill id, then the player's level in that skill.
    /// </summary>
    public Dictionary<string, BattleAbility> GetAllSkillEffect(Dictionary<string, Dictionary<string, int>> userCompanionWithSkillLevelMap)
    {
        var ret = new Dictionary<string, BattleAbility>();

        // Nine buckets are seeded, five block colors and four pet clans, so each color or clan key
        // from ToEffectDictKey already exists and a bucket with no skills still appears in the
        // result.
        ret[BlockType.COLOR_RED.ToString()] = new BattleAbility();
        ret[BlockType.COLOR_BLUE.ToString()] = new BattleAbility();
        ret[BlockType.COLOR_GREEN.ToString()] = new BattleAbility();
        ret[BlockType.COLOR_YELLOW.ToString()] = new BattleAbility();
        ret[BlockType.COLOR_DARK.ToString()] = new BattleAbility();

        ret[GameEngine_Pet.PetClanEnum.Support.ToString()] = new BattleAbility();
        ret[GameEngine_Pet.PetClanEnum.Damage.ToString()] = new BattleAbility();
        ret[GameEngine_Pet.PetClanEnum.Heal.ToString()] = new BattleAbility();
        ret[GameEngine_Pet.PetClanEnum.Defence.ToString()] = new BattleAbility();

        foreach (var userCompanionIdWithSkillLevelMap in userCompanionWithSkillLevelMap)
            {
                foreach (var skillToLevelPair in userCompanionIdWithSkillLevelMap.Value)
                {
                    // Companions and skills absent from the skill tables are skipped. The level
                    // itself is not checked, so a level missing from the value table throws
                    // KeyNotFoundException; First throws too if the skill list lacks the skill id.
                    if (CompanionSkillSettings.ContainsKey(userCompanionIdWithSkillLevelMap.Key) &&
                        CompanionSkillValueSetting.ContainsKey(userCompanionIdWithSkillLevelMap.Key) &&
                        CompanionSkillValueSetting[userCompanionIdWithSkillLevelMap.Key]
                            .ContainsKey(skillToLevelPair.Key))
                    {
                        var skill = CompanionSkillSettings[userCompanionIdWithSkillLevelMap.Key]
                            .First(sk => sk.skillId == skillToLevelPair.Key);
                        var skillValueSetting = CompanionSkillValueSetting[userCompanionIdWithSkillLevelMap.Key]
                            [skillToLevelPair.Key][skillToLevelPair.Value];

                        var key = ToEffectDictKey(skill.effectType);
                        // Each skill's gain is merged into its bucket with BattleAbility's +
                        // operator.
                        ret[key] = ret[key] + GetAbility(skill.effectType, skillValueSetting.effectValue);
                    }
                }
            }

        return ret;
    }

    /// <summary>
    /// Maps an effect type to its bucket key: the four colors go to their BlockType names, Void
    /// goes to COLOR_DARK, and Art, PE, Literature and Science go to the Support, Damage, Heal and
    /// Defence clans.
    /// </summary>
    private string ToEffectDictKey(CompanionSkillEffectType effectType)
    {
        switch (effectType)
        {
            case CompanionSkillEffectType.BlueAtk:
            case CompanionSkillEffectType.BlueHP:
            case CompanionSkillEffectType.BlueRHP:
                return BlockType.COLOR_BLUE.ToString();

            case CompanionSkillEffectType.RedAtk:
            case CompanionSkillEffectType.RedHP:
            case CompanionSkillEffectType.RedRHP:
                return BlockType.COLOR_RED.ToString();

            case CompanionSkillEffectType.GreenAtk:
            case CompanionSkillEffectType.GreenHP:
            case CompanionSkillEffectType.GreenRHP:
                return BlockType.COLOR_GREEN.ToString();

            case CompanionSkillEffectType.YelloAtk:
            case CompanionSkillEffectType.YellowHP:
            case CompanionSkillEffectType.YelloRHP:
                return BlockType.COLOR_YELLOW.ToString();

            case CompanionSkillEffectType.ArtAtk:
            case CompanionSkillEffectType.ArtHP:
            case CompanionSkillEffectType.ArtRHP:
                return GameEngine_Pet.PetClanEnum.Support.ToString();

            case CompanionSkillEffectType.PEAtk:
            case CompanionSkillEffectType.PEHP:
            case CompanionSkillEffectType.PERHP:
                return GameEngine_Pet.PetClanEnum.Damage.ToString();

            case CompanionSkillEffectType.LiteratureAtk:
            case CompanionSkillEffectType.LiteratureHP:
            case CompanionSkillEffectType.LiteratureRHP:
                return GameEngine_Pet.PetClanEnum.Heal.ToString();

            case CompanionSkillEffectType.ScienceAtk:
            case CompanionSkillEffectType.ScienceHP:
            case CompanionSkillEffectType.ScienceRHP:
                return GameEngine_Pet.PetClanEnum.Defence.ToString();

            case CompanionSkillEffectType.VoidAtk:
            case CompanionSkillEffectType.VoidHP:
            case CompanionSkillEffectType.VoidRHP:
                return BlockType.COLOR_DARK.ToString();

            default:
                return "null";
        }
    }

    /// <summary>
    /// Sums two buckets for one pet: the bucket named by the BlockType of its first property and
    /// the bucket named by the PetClanEnum of its first clan. A pet whose first property is
    /// COLOR_RED and first clan is Heal gets the red bucket plus the Heal bucket; keys missing from
    /// effect add nothing.
    /// </summary>
    public BattleAbility GetCompanionBonus(GameEngine_Pet.PetSerializedData_v2 pet,
        Dictionary<string, BattleAbility> effect)
    {
        var ret = new BattleAbility();

        var idx = (int) pet.PropertyList[0].ID;
        var typeId = ((BlockType) idx).ToString();
        var clanId = ((GameEngine_Pet.PetClanEnum) pet.ClanList[0].ID).ToString();

        if (effect.ContainsKey(typeId.ToString()))
        {
            ret += effect[typeId.ToString()];
        }

        if (effect.ContainsKey(clanId.ToString()))
        {
            ret += effect[clanId.ToString()];
        }

        return ret;
    }
}
