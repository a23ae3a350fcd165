using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameEngine_Pet;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// The start's load of the server's setting tables and of the player's own records. Each settings
/// route's answer is kept in Config.CurrentSetting under the ConfigKey that names it, and each of
/// its tables is parsed row by row by the setting class's own constructor into the store that its
/// readers read. A table is a list of rows (or an object of rows); tables that no route names come
/// in the "settings" of system/property. A failed route leaves its stores as they were.
/// </summary>
public partial class MainGameController
{
    /// <summary>The settings routes of the start: the route, the ConfigKey its answer is kept under (or null) and its reader.</summary>
    static readonly (string route, string key, Action<JSONNode> read)[] SettingsRoutes =
    {
        (APIPath.GetPetSettings, ConfigKey.kPetSetting, json => ReadPetSettings(json["pet_setting"])),
        // The skill page reads this answer's skill_setting from Config.CurrentSetting itself.
        (APIPath.GetSkillSettings, ConfigKey.kSkillSetting, json => { }),
        (APIPath.GetPetGodSettings, ConfigKey.kPetGodSetting, ReadGodSettings),
        (APIPath.GetItemSettings, ConfigKey.kItemSetting, ReadItemSettings),
        (APIPath.GetRewardSetting, ConfigKey.kRewardSetting, ReadRewardSettings),
        (APIPath.GetGlyphSettings, ConfigKey.kGlyphSetting, ReadGlyphSettings),
        (APIPath.GetCompanionSettings, ConfigKey.kCompanionSetting, ReadCompanionSettings),
        (APIPath.EventQuestSetting, null, ReadQuestSettings),
        (APIPath.GetExploreQuest, null, ReadExploreSettings),
        (APIPath.GetEventShopSetting, null, json => ServerSettingManager.Instance.dict_EventShopContentSetting =
            Rows(json["settings"]).Select(n => new EventShopItemSetting(n)).GroupBy(e => e.eventId).ToDictionary(g => g.Key, g => g.ToList())),
        (APIPath.GetEventSetting, ConfigKey.kPetEventSetting, ReadPetEventSettings),
        (APIPath.SubspaceSetting, ConfigKey.kSubspaceSetting, json => SubspaceManager.Instance.UpdateSubspaceSetting(json["settings"])),
        (APIPath.GetGuildRaidSkillSetting, null, json => ServerSettingManager.Instance.dict_AllGuildRaidSkillSetting =
            Table(json["settings"], n => new GuildRaidSkillSetting(n), b => b.buff_ID)),
        (APIPath.GetCollectAndExcahngeEventSetting, ConfigKey.kExchangeSetting, ReadExchangeSettings),
        (APIPath.GetPurchaseGoldSetting, null, json => ServerSettingManager.Instance.purchaseGoldSetting =
            Rows(json["settings"]).Select(n => new GoldPurchaseSetting(n)).ToArray()),
    };

    /// <summary>
    /// Asks every settings route at once (and the skin settings, which their service loads) and
    /// waits for all the answers.
    /// </summary>
    IEnumerator LoadServerSettings()
    {
        foreach (var setting in SettingsRoutes)
        {
            var route = setting;
            APIRequest.APICall(route.route, NetworkHandler.HTTP_METHOD_GET, new Hashtable(), json =>
            {
                if (route.key != null)
                {
                    Config.CurrentSetting[route.key] = json;
                }
                route.read(json);
            });
        }
        SkinServicesSingleton.Instance.LoadSettings();
        yield return APIRequester.WaitAPIFinish();
        // The gods' level-up areas and materials, read once the items their materials copy are in.
        GodLevelAreaDataGenerator.SharedGenerator.ImportData(Config.CurrentSetting[ConfigKey.kPetGodSetting]["pet_god_level"]);
        // The guild buildings name their materials among the items, so they are read after them.
        ServerSettingManager.Instance.SaveGuildSetting(Config.CurrentSetting[ConfigKey.kSysConfig]["guild_building"]);
    }

    /// <summary>The player's own records: companions, skins, glyphs, subspace boss and draw records, month cards, event shop and package records.</summary>
    IEnumerator LoadPlayerRecords()
    {
        APIRequest.APICall(APIPath.GetUserCompanionList, NetworkHandler.HTTP_METHOD_GET, new Hashtable(), json => CompanionManager.Instance.UpdateUserCompanions(json));
        SkinServicesSingleton.Instance.LoadUserSkins();
        glyphService.RefreshUserGlyph(glyphs => InfoManagerOf<UserGlyph>.instance.AddOrUpdate(glyphs), error => { });
        APIRequest.APICall(APIPath.SubspaceUserBossRecord, NetworkHandler.HTTP_METHOD_GET, new Hashtable(), json => SubspaceManager.Instance.SetUserBossRecord(json["record"]));
        SubscribeBanner.RefreshRecords(null);
        // The subspace token draw: its pool's setting and the player's record in it.
        APIRequest.APICall(APIPath.SubspaceGachaSetting, NetworkHandler.HTTP_METHOD_GET, new Hashtable(), json =>
        {
            SubspaceManager.Instance.gachaSetting = new SubspaceGachaSetting(json["setting"]);
            SubspaceManager.Instance.userGachaRecord = new UserSubspaceGachaRecord(json["record"]);
        });
        APIRequest.APICall(APIPath.GetUserEventShopData, NetworkHandler.HTTP_METHOD_GET, new Hashtable(), GetUserEventShopDataCallback);
        // The packages bought, which the event shops' package cells count against their limits.
        GetUserPackageRecord(null, null);
        yield return APIRequester.WaitAPIFinish();
    }

    /// <summary>The rows of a table: an array's items, or an object's values.</summary>
    static IEnumerable<JSONNode> Rows(JSONNode table)
    {
        return table == null ? Enumerable.Empty<JSONNode>() : table.Childs;
    }

    /// <summary>Each row parsed, kept under its key; a later row of the same key replaces an earlier one.</summary>
    static Dictionary<TKey, T> Table<TKey, T>(JSONNode table, Func<JSONNode, T> parse, Func<T, TKey> key)
    {
        Dictionary<TKey, T> result = new Dictionary<TKey, T>();
        foreach (JSONNode row in Rows(table))
        {
            T item = parse(row);
            result[key(item)] = item;
        }
        return result;
    }

    /// <summary>An object's values parsed, kept under its keys.</summary>
    static Dictionary<TKey, T> Keyed<TKey, T>(JSONNode table, Func<string, TKey> key, Func<JSONNode, T> parse)
    {
        Dictionary<TKey, T> result = new Dictionary<TKey, T>();
        if (table != null)
        {
            foreach (KeyValuePair<string, JSONNode> pair in table.JSONDict)
            {
                result[key(pair.Key)] = parse(pair.Value);
            }
        }
        return result;
    }

    /// <summary>Each row parsed into the keyed store of its type.</summary>
    static void Store<T>(JSONNode table, Func<JSONNode, T> parse) where T : IStructWithKey
    {
        InfoManagerOf<T>.instance.AddOrUpdate(Rows(table).Select(parse).ToList());
    }

    static Rarity RarityOf(string key)
    {
        return (Rarity)int.Parse(key);
    }

    /// <summary>The tables of system/property's settings that no route of their own names.</summary>
    static void ReadPropertyTables(JSONNode settings)
    {
        ServerSettingManager s = ServerSettingManager.Instance;
        s.dict_AllSignInEventInfo = Table(settings["sign_in_event"], n => new SignInEventData(n), e => e.ID);
        s.dict_ProgressionSetting = Table(settings["progression"], n => new ProgressionSetting(n), p => p.level);
        s.dict_ProgressionRankSetting = Table(settings["progression_rank"], n => new ProgressionRankSetting(n), p => p.level);
        s.dict_MallItemSetting = Table(settings["mall_item"], n => new MallItemSetting(n), m => m.id);
        s.dict_MallPackageSetting = Table(settings["mall_package"], n => new MallPackageSetting(n), m => m.id);
        s.dict_MallPeriodPackageSetting = Table(settings["mall_period_package"], n => new MallPeriodPackageSetting(n), m => m.id);
        s.dict_MallSubscribeSetting = Table(settings["mall_subscribe"], n => new MallSubscribeSetting(n), m => m.id);
        s.dict_StoreSetting = Table(settings["store"], n => new StoreSetting(n), m => m.id);
        s.dict_StoreItemSetting = Table(settings["store_item"], n => new StoreItemSetting(n), m => m.id);
        s.dict_StoreDiscountSetting = Rows(settings["store_discount"]).Select(n => new StoreItemDiscountSetting(n))
            .GroupBy(d => d.storeId).ToDictionary(g => g.Key, g => g.ToDictionary(d => d.itemId));
        s.dict_GameCurrencySetting = Table(settings["game_currency"], n => new GameCurrencySetting(n), c => c.id);
        s.dict_PVPTowerShopSetting = Table(settings["pvp_tower_shop"], n => new ShopItemData(n), i => i.itemId.ToString());
        s.dict_DeathMatchShopSetting = Table(settings["death_match_shop"], n => new ShopItemData(n), i => i.itemId.ToString());
        s.battleName = Keyed(settings["battle_name"], k => k, n => n.Value);
        s.guildRaidNode = settings["guild_raid"];
        s.dict_AllPersonalGuildBossRewardSetting = Table(s.guildRaidNode["personal_reward"], n => new GuildBossRaidRewardSetting(n), r => r.id.ToString());
        s.dict_AllGuildMissionSetting = Table(s.guildRaidNode["mission"], n => new GuildMissionSetting(n), m => m.id);
        s.dict_AllGuildRaidFloorRewards = Keyed(s.guildRaidNode["floor_reward"], int.Parse,
            floors => Keyed(floors, int.Parse, rewards => Rows(rewards).Select(r => new RewardData(r)).ToList()));
        Store(settings["consecutive_event"], n => new ConsecutiveEventSetting(n));
        Store(settings["consecutive_event_quest"], n => new ConsecutiveEventQuestSetting(n));
        Store(settings["wheel_event"], n => new WheelEventSetting(n));
        InfoManagerOf<WheelRewardSetting>.instance.AddOrUpdate(Rows(settings["wheel_event"])
            .SelectMany(e => Rows(e["reward_list"]).Select(r => new WheelRewardSetting(e["id"].Value, r))).ToList());
        Store(settings["wheel"], n => new WheelSetting(n));
        Store(settings["wheel_shop"], n => new WheelShopItemSetting(n));
        Store(settings["online_reward_event"], n => new OnlineRewardEventSetting(n));
        if (settings["carnival_store"] != null)
        {
            CarnivalManager.instance.SetupShopSetting(settings["carnival_store"]);
        }
    }

    /// <summary>
    /// pet_setting: the pets' base info, star, quality (with the gold and level each quality step
    /// asks), level exp and rarity tables, the quality extra value's share by clan, and the spirit
    /// recycle prices.
    /// </summary>
    static void ReadPetSettings(JSONNode pets)
    {
        ServerSettingManager s = ServerSettingManager.Instance;
        s.dict_AllPetBaseInfo = Table(pets["pet_base_info"], n => new CharacterBaseInfo_v2(n), p => p.pet_id);
        s.PetStarDataDict = Table(pets["pet_star"], n => new PetStarData(n), p => p.ID);
        ServerSetingDefaultValue.PetQualityDataMapping = Table(pets["pet_quality"], n => new PetQualityData(n), q => q.Id);
        ServerSetingDefaultValue.QualityRequirement = Rows(pets["pet_quality"]).Select(n => new[] { n["gold_cost"].AsInt, n["level_requirement"].AsInt }).ToList();
        ServerSetingDefaultValue.PetQualityExtraValueProportionMapping = Keyed(pets["pet_quality_extra_proportion"], int.Parse,
            n => new Vector3(n[0].AsFloat, n[1].AsFloat, n[2].AsFloat));
        s.dict_AllPetLevelExpinfo = Table(pets["pet_level_exp"], n => new PetLevelExpData(n), e => e.Level);
        s.dict_AllPetRaritySettings = Keyed(pets["pet_rarity"], RarityOf, stars => Keyed(stars, int.Parse, n => new PetRaritySetting(n)));
        s.dict_SummonPetSpiritRecycle = Keyed(pets["summon_pet_spirit_recycle"], RarityOf, n => n.AsInt);
        s.dict_EventPetSpiritRecycle = Keyed(pets["event_pet_spirit_recycle"], RarityOf, n => n.AsInt);
    }

    /// <summary>The gods' base info, star and skill-level tables and their share of stats by god level.</summary>
    static void ReadGodSettings(JSONNode json)
    {
        ServerSettingManager.Instance.dict_AllGodBaseInfo = Table(json["pet_god_base_info"], n => new GodBaseInfo(n), g => g.pet_id);
        ServerSetingDefaultValue.GodStarDataMapping = Table(json["pet_god_star"], n => new GodStarData(n), g => g.Id);
        ServerSetingDefaultValue.GodSkillActiveDataMapping = Table(json["pet_god_skill_level"], n => new GodSkillActiveData(n), g => g.godLevel);
        ServerSetingDefaultValue.GodAbilityMapping = Keyed(json["pet_god_team_share"], int.Parse, n => n.AsFloat);
    }

    static void ReadItemSettings(JSONNode json)
    {
        ServerSettingManager.Instance.dict_AllItemBaseInfo = Table(json["items"], n => new ItemData(n), i => i.Item_id);
        ServerSettingManager.Instance.dict_UniversalSpiritInfo = Table(json["universal_spirit"], n => new UniversalSpiritData(n), u => u.item_id);
    }

    /// <summary>Daily quests and achievements (and their groups), daily activity steps, level and chapter rewards.</summary>
    static void ReadRewardSettings(JSONNode json)
    {
        ServerSettingManager s = ServerSettingManager.Instance;
        s.dict_AllQuestSettings = Table(json["quest"], n => new QuestSetting(n), q => q.ID);
        s.dict_QuestGroupSettings = s.dict_AllQuestSettings.Values.GroupBy(q => q.GroupID).ToDictionary(g => g.Key, g => g.Select(q => q.ID).ToList());
        s.dailyQuestActivitySettingList = Rows(json["daily_quest_activity"]).Select(n => new DailyQuestActivitySetting(n)).ToList();
        s.dict_AllLevelRewardSettings = Table(json["level_reward"], n => new LevelRewardSetting(n), r => r.id);
        s.dict_AllLevelMissionData = Table(json["level_reward"], n => new LevelMissionData(n), m => m.ID);
        s.dict_AllChapterRewardSetting = Rows(json["chapter_reward"]).Select(n => new ChapterRewardDataSetting(n))
            .GroupBy(c => c.chapterId).ToDictionary(g => g.Key, g => g.ToDictionary(c => c.step));
    }

    /// <summary>Event quests by settings group, and the quest events.</summary>
    static void ReadQuestSettings(JSONNode json)
    {
        ServerSettingManager.Instance.dict_EventQuestSettings = Keyed(json["quest"], int.Parse, group => Table(group, n => new EventQuestSetting(n), q => q.id));
        Store(json["quest_event"], n => new QuestEventSetting(n));
    }

    /// <summary>The explore quests, and each difficulty's duration.</summary>
    static void ReadExploreSettings(JSONNode json)
    {
        ServerSettingManager.Instance.dict_AllExploreQuestSetting = Table(json["explore_quest"], n => new ExploreQuestSetting(n), e => e.id);
        ServerSettingManager.Instance.dict_ExploreQuestDuration = Keyed(json["duration"], k => k, n => n.AsInt);
    }

    /// <summary>The pet (intimacy) events and the Mora events.</summary>
    static void ReadPetEventSettings(JSONNode json)
    {
        EventManager.Instance.EventSettings = Table(json["pet_event"], n => new EventSetting(n), e => e.id);
        EventMoraManager.Instance.EventSettings = Table(json["mora_event"], n => new EventMoraSetting(n), e => e.eventId);
    }

    /// <summary>The exchange events by id, and each one's offers by setting id.</summary>
    static void ReadExchangeSettings(JSONNode json)
    {
        ServerSettingManager s = ServerSettingManager.Instance;
        s.dict_AllExchangeItemSettings = new Dictionary<int, ExchangeItemSetting>();
        s.dict_AllExchangeItemData = new Dictionary<int, ExchangeItemData>();
        foreach (JSONNode row in Rows(json["settings"]))
        {
            ExchangeItemSetting setting = new ExchangeItemSetting(row);
            s.dict_AllExchangeItemSettings[row["id"].AsInt] = setting;
            foreach (ExchangeItemData offer in setting.ExchangeItemDataList)
            {
                s.dict_AllExchangeItemData[offer.SettingId] = offer;
            }
        }
    }

    /// <summary>The glyphs, their effects, level, level-up, star-up and decompose tables, the pets' glyph slots and the disarm costs.</summary>
    static void ReadGlyphSettings(JSONNode json)
    {
        Store(json["glyph"], n => new GlyphInfo(n));
        Store(json["glyph_effect"], n => new GlyphEffect(n));
        Store(json["glyph_level_stat"], n => new GlyphLevelStatSetting(n, n["pvp"].AsInt));
        Store(json["glyph_level_up_cost"], n => new GlyphLevelUpCostSetting(n));
        Store(json["glyph_star_up"], n => new GlyphStarUpSetting(n));
        Store(json["glyph_decompose"], n => new GlyphDecomposeSetting(n));
        Store(json["pet_glyph_slot"], n => new PetGlyphSetting(n));
        ServerSettingManager.Instance.glyphDisarmCostItem = new RewardData(json["disarm_cost_item"]);
        ServerSettingManager.Instance.glyphDisarmCostGem = new RewardData(json["disarm_cost_gem"]);
    }

    /// <summary>
    /// The companions, their levels, skills and skill values (rows naming their companion), their
    /// training items, episode animations and stories (by companion id), and the unlock criteria,
    /// loyalty levels and gift items.
    /// </summary>
    static void ReadCompanionSettings(JSONNode json)
    {
        CompanionManager c = CompanionManager.Instance;
        c.CompanionSettings = Table(json["companion"], n => new CompanionSetting(n), x => x.id);
        c.CompanionLevelSettings = Rows(json["companion_level"]).Select(n => new CompanionLevelSetting(n)).GroupBy(x => x.id).ToDictionary(g => g.Key, g => g.ToList());
        c.CompanionSkillSettings = Rows(json["companion_skill"]).GroupBy(n => n["c_id"].Value).ToDictionary(g => g.Key, g => g.Select(n => new CompanionSkillSetting(n)).ToList());
        c.CompanionSkillValueSetting = Rows(json["companion_skill_value"]).Select(n => new CompanionSkillValueSetting(n)).GroupBy(x => x.cid)
            .ToDictionary(g => g.Key, g => g.GroupBy(x => x.skillId).ToDictionary(s => s.Key, s => s.ToDictionary(x => x.level)));
        c.CompanionTrainSetting = Keyed(json["companion_training"], k => k, items => Table(items, n => new CompanionTrainingSetting(n), x => x.slot.ToString()));
        c.CompanionAnimationSetting = Keyed(json["companion_animation"], k => k,
            rows => Rows(rows).Select(n => new CompanionAnimationSetting(n)).GroupBy(x => x.episodeId).ToDictionary(g => g.Key, g => g.ToList()));
        c.CompanionStorySetting = Keyed(json["companion_story"], k => k, episodes => Keyed(episodes, k => k, rows => Rows(rows).Select(n => new CompanionStorySetting(n)).ToList()));
        Store(json["companion_criteria"], n => new CompanionCriteriaSetting(n));
        Store(json["companion_loyalty"], n => new CompanionLoyaltySetting(n));
        Store(json["companion_item"], n => new CompanionItemSetting(n));
    }
}
