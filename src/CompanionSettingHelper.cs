/*
 * Extension and static helpers that read the CompanionManager singleton together with the loyalty,
 * criteria and story tables to answer questions about one companion. They cover loyalty level
 * limits and progress, unlock criteria, chat lines, episode animation state, training items and
 * story lines. Most lookups fall back to null, zero, an empty value or Locked when a table lacks
 * the companion.
 */
using System.Collections.Generic;
using System.Linq;
using UniRx;

public static class CompanionSettingHelper
{
    public static int MaxSkillLevel(this UserCompanionRecord record)
    {
        return InfoManagerOf<CompanionLoyaltySetting>.instance.Get(CompanionLoyaltySetting.GenKey(record.level.Value)).maxSkillLevel;
    }

    public static float NextLevelTotalExpRequired(this UserCompanionRecord record)
    {
        // Uses the row for level + 1, so it gives the total loyalty needed to reach the next
        // level, not the gap from the current one.
        return InfoManagerOf<CompanionLoyaltySetting>.instance.Get(CompanionLoyaltySetting.GenKey(record.level.Value + 1)).requiredLoyalty;
    }

    public static float NextLevelExpRequired(this UserCompanionRecord record)
    {
        // Unlike the method above, this reads nextLevelRequired from the current level's row.
        return InfoManagerOf<CompanionLoyaltySetting>.instance.Get(CompanionLoyaltySetting.GenKey(record.level.Value)).nextLevelRequired;
    }

    public static bool ReachMaxLevel(this UserCompanionRecord record)
    {
        // Treats the number of loyalty rows as the top level, which holds only if levels are
        // numbered 1 up to that count with no gaps.
        return record.level.Value == InfoManagerOf<CompanionLoyaltySetting>.instance.InfoMap.Count;
    }

    public static List<CompanionCriteriaSetting> GetCriterias(this CompanionSetting info)
    {
        // Unused criteria slots come back with a null or empty id and are filtered out, so the
        // list holds zero to four entries.
        return new List<CompanionCriteriaSetting>()
                {
                    InfoManagerOf<CompanionCriteriaSetting>.instance.Get(info.unlock_criteria1),
                    InfoManagerOf<CompanionCriteriaSetting>.instance.Get(info.unlock_criteria2),
                    InfoManagerOf<CompanionCriteriaSetting>.instance.Get(info.unlock_criteria3),
                    InfoManagerOf<CompanionCriteriaSetting>.instance.Get(info.unlock_criteria4),
                }.Where(x => !string.IsNullOrEmpty(x.id)).ToList();
    }

    public static List<CompanionCriteriaSetting> GetCriteria(this CompanionAnimationSetting info)
    {
        // Filters the same way as GetCriterias; the animation's criteria fields are turned into
        // string keys with ToString before lookup.
        return new List<CompanionCriteriaSetting>()
                {
                    InfoManagerOf<CompanionCriteriaSetting>.instance.Get(info.unlock_criteria_1.ToString()),
                    InfoManagerOf<CompanionCriteriaSetting>.instance.Get(info.unlock_criteria_2.ToString()),
                    InfoManagerOf<CompanionCriteriaSetting>.instance.Get(info.unlock_criteria_3.ToString()),
                    InfoManagerOf<CompanionCriteriaSetting>.instance.Get(info.unlock_criteria_4.ToString()),
                }.Where(x => !string.IsNullOrEmpty(x.id)).ToList();
    }

    public static IObservable<int> GetCurrentExp(this UserCompanionRecord record)
    {
        // Exp within the current level is total loyalty minus the loyalty required for that level;
        // for example, 150 loyalty at a level needing 100 gives 50, and level 0 passes the raw
        // total. The level is read when each loyalty value arrives, so a level change alone emits
        // nothing.
        return record.loyalty.Select(x => record.level.Value != 0 ? x - InfoManagerOf<CompanionLoyaltySetting>.instance.Get(CompanionLoyaltySetting.GenKey(record.level.Value)).requiredLoyalty : x);
    }

    public static string[] GetChatList(this UserCompanionRecord setting)
    {
        try
        {
            // Collects the non-empty chat lines of every level up to and including the current
            // one, in table order; a missing companion key throws inside the try, and the method
            // returns null.
            return CompanionManager.Instance.CompanionLevelSettings[setting.id].Where(x => x.level <= setting.level.Value)
                .SelectMany(x => x.chatList.Where(s => !string.IsNullOrEmpty(s))).ToArray();
        }
        catch (System.Exception)
        {
            return null;
        }
    }

    public static CompanionAnimationSetting.AnimationStatus GetEpisodeAnimationStatus(string companionId, int episodeId, int subEpisodeId)
    {
        if (CompanionManager.Instance.CompanionAnimationSetting.ContainsKey(companionId))
        {
            var map = CompanionManager.Instance.CompanionAnimationSetting[companionId];
            if (map.ContainsKey(episodeId))
            {
                foreach (var animationSetting in map[episodeId])
                {
                    if (animationSetting.episodeSubId == subEpisodeId)
                    {
                        // Indexes UserCompanions directly, so this needs a player record for any
                        // companion that has configured animations.
                        var record = CompanionManager.Instance.UserCompanions[companionId];
                        if (record.animationStatus != null && record.animationStatus.Value.ContainsKey(episodeId))
                        {
                            var subEpisodeSetting = record.animationStatus.Value[episodeId];
                            if (subEpisodeSetting.ContainsKey(subEpisodeId.ToString()))
                            {
                                // A stored Unlocked value is reported as Collected; any other
                                // stored value becomes Collectable once all criteria are complete,
                                // and an animation with no criteria counts as complete.
                                if (subEpisodeSetting[subEpisodeId.ToString()] == (int) CompanionAnimationSetting.AnimationStatus.Unlocked)
                                {
                                    return CompanionAnimationSetting.AnimationStatus.Collected;
                                }
                                return GetCriteria(animationSetting).TrueForAll((c) => c.IsCompleted()) ? 
                                    CompanionAnimationSetting.AnimationStatus.Collectable : CompanionAnimationSetting.AnimationStatus.Locked;
                            }
                        }
                    }
                }
            }
        }


        // Reached when the companion, episode, sub-episode or stored status entry is missing.
        return CompanionAnimationSetting.AnimationStatus.Locked;
    }

    public static bool IsShowEpisode(string companionId, int episode)
    {
        return CompanionManager.Instance.CompanionAnimationSetting.ContainsKey(companionId) && CompanionManager.Instance.CompanionAnimationSetting[companionId].ContainsKey(episode);
    }

    public static Dictionary<string, CompanionTrainingSetting> TrainingItems(this UserCompanionRecord record)
    {
        try
        {
            return CompanionManager.Instance.CompanionTrainSetting[record.id];
        }
        catch
        {
            // A companion with no training table gets a new empty dictionary on each call.
            return new Dictionary<string, CompanionTrainingSetting>();
        }
    }
    
    
    public static int GetNumConversation(string episode, string companionId){
        if(CompanionManager.Instance.CompanionStorySetting.ContainsKey(companionId)){
            if(CompanionManager.Instance.CompanionStorySetting[companionId].ContainsKey(episode)){
                // The count bounds the conversation ids that GetConversation accepts.
                return CompanionManager.Instance.CompanionStorySetting[companionId][episode].Count;
            }
        }
        return 0;
    }

    public static void GetConversation(string episode, string companionId, int conservationId, ref string chat, ref string audio){
        
        // Both outputs are reset first, so callers get empty strings when the episode or line is
        // not found.
        chat = "";
        audio = "";
        
        if(CompanionManager.Instance.CompanionStorySetting.ContainsKey(companionId)){
            if(CompanionManager.Instance.CompanionStorySetting[companionId].ContainsKey(episode)){
                if(CompanionManager.Instance.CompanionStorySetting[companionId][episode].Count > conservationId)
                {
                        // The stored chat value is a localization key, and the translated text is
                        // what gets returned.
                        chat = Localization.Get(CompanionManager.Instance.CompanionStorySetting[companionId][episode][conservationId].chat);
                }
            }
        }
    }
}
