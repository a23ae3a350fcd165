/*
 * Boots the game against a local GameServerProcess and checks how start-up loads the server's
 * setting tables and then reads the player's login data through them. Start boots the engine and
 * steps the loop until the main page has appeared. Each test opens its server first, and any Edit
 * of a data file must come before Start so the start loads the edited answers. The first test
 * checks that each settings route is requested exactly once, that every table holds at least two
 * entries, and that pets, gods, items and quests resolve from those tables. The second test checks
 * what happens with entries that name unknown ids.
 */
using System.Collections.Generic;
using System.Linq;
using GameEngine_Pet;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The start's load of the server's setting tables, and the player read by them.</summary>
    [Collection("engine")]
    public class SettingsTests : EngineTest
    {
        static void Start()
        {
            EngineLoop.Boot(typeof(MainGameController).Assembly);
            // Steps the loop for up to 60 seconds until the main page singleton exists and reports
            // alreadyAppear; the message says which stage never came.
            Assert.True(EngineLoop.RunUntil(() => MainPageController.instance != null && MainPageController.instance.alreadyAppear, 60), "the main page never appeared");
            // A further half second lets work queued after the page appeared run before any state
            // is read.
            EngineLoop.RunFor(0.5f);
        }

        [Fact]
        public void TheStartLoadsEachSettingsRouteOnceIntoItsTablesAndThePlayersPetsByThem()
        {
            // The using block disposes the server whether the test passes or an assertion throws.
            using (GameServerProcess server = new GameServerProcess())
            {
                Start();
                // These are the settings routes plus the player-data routes loaded with them; each
                // is matched against the second space-separated field of a logged request.
                string[] routes =
                {
                    "system/get_pet_settings", "system/get_skill_settings", "system/get_pet_god_settings", "system/get_item_settings",
                    "system/get_reward_settings", "system/get_glyph_settings", "system/get_companion_settings", "quest/get_quest_settings",
                    "explore/get_explore_settings", "shop/get_event_shop_settings", "pet_event_v2/settings", "sub_space/settings",
                    "guild/get_guild_boss_buff_settings", "event/get_exchange_event_settings", "user/get_purchase_gold_setting",
                    "skin/get_skin_settings", "companion/list", "skin/get_user_skins", "glyph/user_glyph_list", "sub_space/boss_battle/record",
                };
                // The request log is read under a lock on itself, so writers that take the same
                // lock cannot change it mid-enumeration.
                lock (server.Requests)
                {
                    // Assert.Single fails for a route asked for zero times or more than once, and
                    // Assert.All reports every failing route rather than stopping at the first.
                    Assert.All(routes, route => Assert.Single(server.Requests, r => r.Split(' ')[1] == route));
                }
                ServerSettingManager s = ServerSettingManager.Instance;
                CompanionManager c = CompanionManager.Instance;
                // Counts of each table, keyed by a readable name; some entries index a fixed key
                // such as "1", "e1" or "2001", which throws KeyNotFoundException while the
                // dictionary is being built if that key was not loaded.
                Dictionary<string, int> sizes = new Dictionary<string, int>
                {
                    { "pets", s.dict_AllPetBaseInfo.Count }, { "gods", s.dict_AllGodBaseInfo.Count }, { "items", s.dict_AllItemBaseInfo.Count },
                    { "pet stars", s.PetStarDataDict.Count }, { "pet qualities", ServerSetingDefaultValue.PetQualityDataMapping.Count },
                    { "god stars", ServerSetingDefaultValue.GodStarDataMapping.Count }, { "pet level exp", s.dict_AllPetLevelExpinfo.Count },
                    { "pet rarities", s.dict_AllPetRaritySettings.Count }, { "universal spirits", s.dict_UniversalSpiritInfo.Count },
                    { "quests", s.dict_AllQuestSettings.Count }, { "quest groups", s.dict_QuestGroupSettings.Count },
                    { "event quests", s.dict_EventQuestSettings.Count }, { "level missions", s.dict_AllLevelMissionData.Count },
                    { "level rewards", s.dict_AllLevelRewardSettings.Count }, { "exchange events", s.dict_AllExchangeItemSettings.Count },
                    { "exchange offers", s.dict_AllExchangeItemData.Count }, { "guild raid buffs", s.dict_AllGuildRaidSkillSetting.Count },
                    { "guild raid rewards", s.dict_AllPersonalGuildBossRewardSetting.Count }, { "guild missions", s.dict_AllGuildMissionSetting.Count },
                    { "guild raid floors", s.dict_AllGuildRaidFloorRewards.Count }, { "explore quests", s.dict_AllExploreQuestSetting.Count },
                    { "explore durations", s.dict_ExploreQuestDuration.Count }, { "sign-in events", s.dict_AllSignInEventInfo.Count },
                    { "daily activity", s.dailyQuestActivitySettingList.Count }, { "chapter rewards", s.dict_AllChapterRewardSetting["1"].Count },
                    { "event shop", s.dict_EventShopContentSetting["e1"].Count }, { "progression", s.dict_ProgressionSetting.Count },
                    { "progression ranks", s.dict_ProgressionRankSetting.Count }, { "mall items", s.dict_MallItemSetting.Count },
                    { "mall packages", s.dict_MallPackageSetting.Count }, { "period packages", s.dict_MallPeriodPackageSetting.Count },
                    { "subscriptions", s.dict_MallSubscribeSetting.Count }, { "stores", s.dict_StoreSetting.Count },
                    { "store items", s.dict_StoreItemSetting.Count }, { "store discounts", s.dict_StoreDiscountSetting.Count },
                    { "game currencies", s.dict_GameCurrencySetting.Count }, { "pvp tower shop", s.dict_PVPTowerShopSetting.Count },
                    { "death match shop", s.dict_DeathMatchShopSetting.Count }, { "gold purchase", s.purchaseGoldSetting.Length },
                    { "companions", c.CompanionSettings.Count }, { "companion levels", c.CompanionLevelSettings["2001"].Count },
                    { "companion skill values", c.CompanionSkillValueSetting["2002"]["s2"].Count }, { "companion training", c.CompanionTrainSetting["2002"].Count },
                    { "companion episodes", c.CompanionAnimationSetting["2001"][1].Count }, { "companion story", c.CompanionStorySetting["2001"]["episode_1_1"].Count },
                    { "companion criteria", InfoManagerOf<CompanionCriteriaSetting>.instance.InfoMap.Count },
                    { "companion loyalty", InfoManagerOf<CompanionLoyaltySetting>.instance.InfoMap.Count },
                    { "companion items", InfoManagerOf<CompanionItemSetting>.instance.InfoMap.Count },
                    { "quest events", InfoManagerOf<QuestEventSetting>.instance.InfoMap.Count },
                    { "consecutive events", InfoManagerOf<ConsecutiveEventSetting>.instance.InfoMap.Count },
                    { "consecutive quests", InfoManagerOf<ConsecutiveEventQuestSetting>.instance.InfoMap.Count },
                    { "wheel events", InfoManagerOf<WheelEventSetting>.instance.InfoMap.Count }, { "wheel rewards", InfoManagerOf<WheelRewardSetting>.instance.InfoMap.Count },
                    { "wheels", InfoManagerOf<WheelSetting>.instance.InfoMap.Count }, { "wheel shop", InfoManagerOf<WheelShopItemSetting>.instance.InfoMap.Count },
                    { "glyphs", InfoManagerOf<GlyphInfo>.instance.InfoMap.Count }, { "pet glyph slots", InfoManagerOf<PetGlyphSetting>.instance.InfoMap.Count },
                    { "pet events", EventManager.Instance.EventSettings.Count }, { "mora events", EventMoraManager.Instance.EventSettings.Count },
                    { "subspace events", SubspaceManager.Instance.SubspaceSettings.Count }, { "subspace boss records", SubspaceManager.Instance.UserSubspaceBossRecords.Count },
                    { "player companions", c.UserCompanions.Count }, { "player glyphs", InfoManagerOf<UserGlyph>.instance.InfoMap.Count },
                    { "skins", SkinServicesSingleton.Instance.GetTotalSkinCount() }, { "player skins", SkinServicesSingleton.Instance.GetUserOwnPetSkins("1001").Count + SkinServicesSingleton.Instance.GetUserOwnPetSkins("1002").Count },
                };
                // Lists the name of every table with fewer than two entries, so a failure shows
                // exactly which tables came up short; a table with zero or one entry fails.
                Assert.Empty(sizes.Where(t => t.Value < 2).Select(t => t.Key));
                // Checks the raw stored JSON as well as the parsed tables: the first pet_base_info
                // entry's name.
                Assert.Equal("Ember Fox", Config.CurrentSetting[ConfigKey.kPetSetting]["pet_setting"]["pet_base_info"][0]["name"].Value);

                // The login's pets are read by those tables: no ConfigDataError, names, stars,
                // qualities and stats from the pet settings; items and gods by theirs.
                PlayerData player = MainGameController.RunningGame.playerInfo;
                // No alert was raised while the login data was read, and the loading state has
                // ended.
                Assert.Null(Utility.lastAlert);
                Assert.False(Utility.IsLoading);
                PetSerializedData_v2 fox = player.PetList["p1"];
                // One tuple comparison checks name, rarity, level, star id and quality id
                // together, so a mismatch shows every field at once.
                Assert.Equal(("Ember Fox", Rarity.SR, 4, 1, 1), (fox.Name, fox.rarity, fox.currentLv, fox.starData.ID, fox.QualityData.Id));
                // Lower bounds rather than exact values check that stats were computed from the
                // settings without tying the check to the formula.
                Assert.True(fox.Attack.Value > 300 && fox.CurrentHP.Value > 800);
                // Single also requires that item 3001 appears only once among the quality's
                // materials, with quantity 4.
                Assert.Equal(4, fox.QualityData.MaterialList.Single(m => m.Item_id == "3001").ItemQTY);
                // The first battle team must list p1 then p2, in that order.
                Assert.Equal(new[] { "p1", "p2" }, player.battleTeams[0].PetList.Select(p => p.SerialId));
                // The god names are compared in the dictionary's enumeration order.
                Assert.Equal(new[] { "Sun Warden", "Moon Keeper" }, player.GodPetList.Values.Select(g => g.Name));
                Assert.Equal("Evolution Stone", player.itemDict["3001"].ItemName);
                // The quests, once the main scene is there, by the quest settings.
                Assert.True(EngineLoop.RunUntil(() => MainGameController.RunningGame.dailyQuestActivityData != null && player.EventQuestList.Count == 2, 10));
                // DailyQuestList[1] is the second daily quest; its description comes from the
                // quest settings.
                Assert.Equal("Win 3 battles", player.DailyQuestList[1].Description);
                // Event quest 102 in group 1 reads as Collected, a status that is stored in the
                // settings table itself.
                Assert.Equal(QuestStatus.Collected, ServerSettingManager.Instance.dict_EventQuestSettings[1][102].Status);
            }
        }

        [Fact]
        public void MissingOrWrongEntriesTakeTheCodesOwnPaths()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                // A quality material of no known item, an unlock criterion of no known id, an
                // explore difficulty with no duration.
                Edit(server, "system/get_pet_settings.json", "{\"item_id\": \"3001\", \"value\": 4}", "{\"item_id\": \"3001\", \"value\": 4}, {\"item_id\": \"3999\", \"value\": 1}");
                // Points the unlock criterion at id 9, an id that has no criterion entry.
                Edit(server, "system/get_companion_settings.json", "\"unlock_criteria_1\": \"2\"", "\"unlock_criteria_1\": \"9\"");
                // Raises the difficulty count to 3 with no matching duration.
                Edit(server, "explore/get_explore_settings.json", "\"difficulties\": 2", "\"difficulties\": 3");
                Start();
                PlayerData player = MainGameController.RunningGame.playerInfo;
                // The unknown 3999 material is dropped, leaving only 3001.
                Assert.Equal(new[] { "3001" }, player.PetList["p1"].QualityData.MaterialList.Select(m => m.Item_id));
                // After the edit, companion 2001 keeps one criterion and 2002 has none: the
                // unknown id yields no criterion rather than an error.
                Assert.Single(CompanionManager.Instance.GetSetting("2001").GetCriterias());
                Assert.Empty(CompanionManager.Instance.GetSetting("2002").GetCriterias());
                // Difficulty "1" reads its 3600 duration, while "2" is absent from the table, so
                // indexing it throws KeyNotFoundException.
                Assert.Equal(3600, ServerSettingManager.Instance.dict_AllExploreQuestSetting["1"].duration);
                Assert.Throws<KeyNotFoundException>(() => ServerSettingManager.Instance.dict_AllExploreQuestSetting["2"].duration);

                // A later answer names a pet of a star the settings lack, and an item they lack.
                server.Write("pet/star_up.json", "{\"user\": {\"pets\": [{\"pet_serial_id\": \"p3\", \"pet_id\": \"1003\", \"level\": 1, \"star_id\": 7, \"quality\": 0}],"
                    + " \"items\": [{\"item_id\": \"3999\", \"qty\": 1}]}}");
                // Set by the call's callback, so the loop can wait for the answer.
                bool answered = false;
                // Posts the star-up call with no form; the answer written above is what the server
                // returns.
                APIRequest.APICall(APIPath.PetStarUp, NetworkHandler.HTTP_METHOD_POST, null, node => answered = true);
                Assert.True(EngineLoop.RunUntil(() => answered, 10));
                // A short extra run lets the alert raised from that answer show before its label
                // is read.
                EngineLoop.RunFor(0.3f);
                // The unknown star and item raise the ConfigDataError(P) alert, compared through
                // Localization so the check does not depend on the language.
                Assert.Equal(Localization.Get("ConfigDataError(P)"), Utility.lastAlert.messageLabel.text);
                // The pet and the item are still added, but with empty names, rather than left
                // out.
                Assert.Equal("", player.PetList["p3"].Name);
                Assert.Equal("", player.itemDict["3999"].ItemName);
            }
        }

        /// <summary>
        /// Replaces every occurrence of from with to in a data file under the server's data
        /// directory. The Contains check fails the test when the file no longer holds from, because
        /// Replace alone would silently change nothing.
        /// </summary>
        static void Edit(GameServerProcess server, string route, string from, string to)
        {
            string path = System.IO.Path.Combine(server.DataDir, route);
            string text = System.IO.File.ReadAllText(path);
            Assert.Contains(from, text);
            System.IO.File.WriteAllText(path, text.Replace(from, to));
        }
    }
}
