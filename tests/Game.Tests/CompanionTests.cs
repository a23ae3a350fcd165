/*
 * Drives the game's companion features end to end against a local GameServerProcess. Each test
 * rewrites or deletes the server's data files, starts the game with StartTests.Start, then presses
 * buttons or calls UI handlers and steps EngineLoop until the screens and the player data reach
 * the expected values. Besides the screens, the tests check what the client asked for by searching
 * the server's recorded requests with Sent. OpenTrainingRoom and TeamBanner are the shared routes
 * to the training room and to the team page's banner. The constructor clears CompanionManager's
 * static instance, so each test builds its companion records from its own login.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Companions from the start: the training room, gifts and skills, episodes, the team's banners, battle bonuses.</summary>
    [Collection("engine")]
    public class CompanionTests : EngineTest
    {
        /// <summary>
        /// Sets the non-public static field _instance to null through reflection. If that field
        /// were renamed, GetField would return null and SetValue would throw, so every test of the
        /// class would fail before it starts.
        /// </summary>
        public CompanionTests()
        {
            // The player's companion records outlive a start, as they do across logins in one process.
            typeof(CompanionManager).GetField("_instance", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
        }

        /// <summary>
        /// Read through the running game on every access rather than cached, so the page manager of
        /// the current start is the one queried.
        /// </summary>
        static PagesManager Pages
        {
            get { return MainGameController.RunningGame.pageManager; }
        }

        /// <summary>
        /// The companion record under key "2001", fetched from the current CompanionManager
        /// instance on each access, so an assertion made after a request sees the record as it
        /// stands then.
        /// </summary>
        static UserCompanionRecord Lina
        {
            get { return CompanionManager.Instance.UserCompanions["2001"]; }
        }

        /// <summary>
        /// Checks that the old text is present before replacing it. A data file whose text no
        /// longer matches then fails here, instead of staying unedited while the test checks the
        /// wrong values. Every occurrence of the text is replaced.
        /// </summary>
        internal static void Edit(GameServerProcess server, string route, string from, string to)
        {
            string path = Path.Combine(server.DataDir, route);
            string text = File.ReadAllText(path);
            Assert.Contains(from, text);
            File.WriteAllText(path, text.Replace(from, to));
        }

        /// <summary>
        /// True when a single recorded request contains every given part as a substring, in any
        /// order. Parts found only across different requests do not count. The lock is held for the
        /// scan, as the other readers of the list in these tests also hold it.
        /// </summary>
        static bool Sent(GameServerProcess server, params string[] parts)
        {
            lock (server.Requests)
            {
                return server.Requests.Any(r => parts.All(r.Contains));
            }
        }

        /// <summary>
        /// Calls the main page's entry handler directly instead of tapping, then waits until the
        /// room is the displayed layer. The cast that follows cannot fail, because the assert stops
        /// the test first.
        /// </summary>
        static CompanionTrainingPage OpenTrainingRoom()
        {
            StandInTests.Touch("call UI Root/Pages/MainPage OnCompanionEntryClick");
            Assert.True(EngineLoop.RunUntil(() => Pages._currentDisplayConetentLayer is CompanionTrainingPage, 10));
            return (CompanionTrainingPage)Pages._currentDisplayConetentLayer;
        }

        /// <summary>The team page's god banner once the team is filled: the god of the companion Lina.</summary>
        static BossBannerController TeamBanner()
        {
            StandInTests.Touch("tap UI Root/NavBar/navBottomBar/iconTeam");
            // The root switch clears the page stack when it ends: pages pushed before then go with it.
            Assert.True(EngineLoop.RunUntil(() => Pages._currentDisplayConetentLayer is CharacterMenuControllerPage && Pages._currentDisplayConetentLayer.alreadyAppear, 10));
            EngineLoop.RunFor(1f);
            StandInTests.Touch("call UI Root/Pages/CharacterMenu OnClick_Team");
            Assert.True(EngineLoop.RunUntil(() => Pages._currentDisplayConetentLayer is TeamArrangementPage, 10));
            // AutoSetTeam asks for confirmation in an alert. Its Confirm is tapped after a short
            // run of the loop.
            StandInTests.Touch("call UI Root/Pages/TeamArrangementPage AutoSetTeam");
            EngineLoop.RunFor(0.3f);
            StandInTests.Touch("tap UI Root/UIAlert-Panel/UIAlert/Buttons/Confirm");
            // Takes the first banner under the displayed page. The wait lasts until its data has
            // become companion 2001's god, since the team's filling may land after the confirm.
            BossBannerController banner = Pages._currentDisplayConetentLayer.GetComponentsInChildren<BossBannerController>()[0];
            Assert.True(EngineLoop.RunUntil(() => banner.BossData.id == "2001", 10));
            return banner;
        }

        [Fact]
        public void TheCompanionEntrysRoomTrainsWithAnItemAndEnergyAndBuysEnergyWhenNoneIsLeft()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                // One point stored, none restored (its last use is ahead of the clock).
                Edit(server, "auth/login/user.json", "\"companion_train_energy\": 5", "\"companion_train_energy\": 1");
                // A last use of 1900000000 lies after the server clock of 1797552000, so no time
                // counts as passed for restoring.
                Edit(server, "auth/login/user.json", "\"companion_energy_last_use_time\": 1797552000", "\"companion_energy_last_use_time\": 1900000000");
                StartTests.Start(server);
                PlayerData player = MainGameController.RunningGame.playerInfo;
                CompanionTrainingPage room = OpenTrainingRoom();
                // The room opens on companion 2001 with loyalty 50 of 200.
                Assert.Equal("2001", room.companionConfig.id);
                Assert.Equal("50/200", room.loyaltyExp.text);
                // A held item trains until the energy runs out; slot 1's free uses make it cost nothing.
                room.itemIcons[0].OnPress();
                // One request must name companion 2001, training slot 1, item 3006, an item cost
                // of 0 and a count of 1.
                Assert.True(EngineLoop.RunUntil(() => Sent(server, "POST companion/train", "c_id=2001", "t_id=1", "item_id=3006", "item_cost=0", "count=1"), 10));
                // One training adds 15 loyalty, 50 to 65, and spends the single energy point,
                // leaving 0.
                Assert.True(EngineLoop.RunUntil(() => room.loyaltyExp.text == "65/200", 10));
                Assert.Equal(3, Lina.skillPoint.Value);
                Assert.Equal("3", room.skillPoint.text);
                Assert.Equal(2, player.itemDict["3006"].ItemQTY);
                Assert.Equal(0, player.companionTrainEnergy.Value);
                EngineLoop.RunFor(1f);
                // With no energy a press offers the energy refill at the first price.
                room.itemIcons[0].OnPress();
                // The refill offer is found by its alert title among all alerts in the scene.
                Assert.True(EngineLoop.RunUntil(() => Object.FindObjectsOfType<UIAlert>().Any(a => a.titleLabel.text == "PurchaseTrainPoint"), 10));
                StandInTests.Touch("tap UI Root/UIAlert-Panel/UIAlert/Buttons/Confirm");
                // Confirming gives 10 energy. The request carries count=0 and a gem cost of 20;
                // afterwards the purchase count reads 1 and the gems 300.
                Assert.True(EngineLoop.RunUntil(() => player.companionTrainEnergy.Value == 10, 10));
                Assert.True(EngineLoop.RunUntil(() => Sent(server, "POST companion/training-energy/purchase", "count=0", "gem_cost=20"), 10));
                Assert.Equal(1, player.companionEnergyPurchaseCount.Value);
                Assert.Equal(300, player.GemsAmount);
            }
        }

        [Fact]
        public void TheMainPagesCompanionEntryOpensTheRoomWhereTrainingSpendsTheRestoredEnergyItsLabelShows()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                // None stored, used last 18 seconds before the clock: six points restored, one each three seconds.
                Edit(server, "auth/login/user.json", "\"companion_train_energy\": 5", "\"companion_train_energy\": 0");
                Edit(server, "auth/login/user.json", "\"companion_energy_last_use_time\": 1797552000", "\"companion_energy_last_use_time\": 1797551982");
                StartTests.Start(server);
                // Here the entry is tapped, while OpenTrainingRoom calls its handler.
                StandInTests.Touch("tap UI Root/Pages/MainPage/companionEntry");
                Assert.True(EngineLoop.RunUntil(() => Pages._currentDisplayConetentLayer is CompanionTrainingPage, 10));
                CompanionTrainingPage room = (CompanionTrainingPage)Pages._currentDisplayConetentLayer;
                PlayerData player = MainGameController.RunningGame.playerInfo;
                // Waits until the energy label's first number equals GetTrainEnergy.
                Assert.True(EngineLoop.RunUntil(() => room.trainingPoint.text.StartsWith(player.GetTrainEnergy() + "/"), 3));
                // At least 6, since further seconds pass while the test runs and can restore more.
                // With energy on hand the top-up button stays disabled.
                Assert.True(player.GetTrainEnergy() >= 6 && !room.topupBtn.isEnabled);
                room.itemIcons[0].OnPress();
                Assert.True(EngineLoop.RunUntil(() => Sent(server, "POST companion/train", "c_id=2001", "item_id=3006"), 10));
            }
        }

        [Fact]
        public void AGiftRaisesLoyaltyAndASkillLevelsUpInItsPopup()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                StartTests.Start(server);
                // Gifting starts from the team banner. The 3006 button of the gift alert is tapped
                // after a short run.
                BossBannerController banner = TeamBanner();
                banner.OnGivingButtonClick();
                EngineLoop.RunFor(0.3f);
                StandInTests.Touch("tap UI Root/UIAlert-Panel/UIAlert/Buttons/3006");
                // One gift of item 3006 takes loyalty to 160, sends the award request and leaves 2
                // of the item.
                Assert.True(EngineLoop.RunUntil(() => Lina.loyalty.Value == 160, 10));
                Assert.True(Sent(server, "POST companion/award", "c_id=2001", "item_id=3006", "count=1"));
                Assert.Equal(2, MainGameController.RunningGame.playerInfo.itemDict["3006"].ItemQTY);

                banner.OnSkillButtonClick();
                // Found without any wait, so the skill button must create the popup at once.
                CompanionUpgradeSkillPopup popup = Object.FindObjectOfType<CompanionUpgradeSkillPopup>();
                Assert.Equal("3", popup.skillPointLabel.text);
                // The second skill bar is Coach, skill s3. One level costs 500 gold and one skill
                // point, and the gold reads 15300 afterwards.
                CompanionSkillBar coach = popup.itemGrid.GetComponentsInChildren<CompanionSkillBar>()[1];
                Assert.Equal("2.Coach (Lv.1)", coach.skillNameLabel.text);
                coach.OnLevelUpClick();
                Assert.True(EngineLoop.RunUntil(() => coach.skillNameLabel.text == "2.Coach (Lv.2)", 10));
                Assert.Equal("PE pets ATK +12", coach.skillDescriptionLabel.text);
                Assert.True(Sent(server, "POST companion/skill/level-up", "skill_id=s3", "gold_cost=500", "skill_point_cost=1", "target_level=2"));
                Assert.Equal(15300, MainGameController.RunningGame.playerInfo.Gold.Value);
            }
        }

        [Fact]
        public void AnEpisodeWhoseCriteriaAreMetUnlocksPlaysItsVideoAndItsLinesOnTheDetailPage()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                StartTests.Start(server);
                // The banner's video button opens the episode gallery.
                TeamBanner().OnVideoButtonClick();
                Assert.True(EngineLoop.RunUntil(() => Pages._currentDisplayConetentLayer is EpisodeMainPage, 10));
                EpisodeMainPage gallery = (EpisodeMainPage)Pages._currentDisplayConetentLayer;
                // 1.1 is collected, 1.2's criterion (Lina at level 2) is met, 1.3's (rank 30) is not.
                Assert.True(EngineLoop.RunUntil(() => EpisodeMainPage.lastAlert != null, 10));
                Assert.Equal(CompanionAnimationSetting.AnimationStatus.Collected, gallery.episodeElementList[0].GetStatus());
                Assert.Equal(CompanionAnimationSetting.AnimationStatus.Unlocked, gallery.episodeElementList[2].GetStatus());
                // Every tile shows; the unused last one is locked.
                Assert.True(gallery.episodeElementList.All(e => e.gameObject.activeSelf));
                Assert.Equal(CompanionAnimationSetting.AnimationStatus.Locked, gallery.episodeElementList[5].GetStatus());
                StandInTests.Touch("tap UI Root/UIAlert-Panel/UIAlert/Buttons/Confirm");
                // Confirming plays the episode's scenario and asks the server to unlock episode 1,
                // sub-episode 2, of companion 2001.
                Assert.True(EngineLoop.RunUntil(() => RENVIBEXUtageManager.Instance.IsPlaying, 10));
                Assert.True(Sent(server, "POST companion/animation/unlock", "c_id=2001", "ep_id=1", "ep_sub_id=2"));
                Assert.Equal("20011", RENVIBEXUtageManager.Instance.CurrentScenario);
                Assert.False(gallery.gameObject.activeInHierarchy);
                // The scenario reports its end: the pages come back with the room's music.
                Assert.True(EngineLoop.RunUntil(() => !RENVIBEXUtageManager.Instance.IsPlaying, 5));
                Assert.True(gallery.gameObject.activeInHierarchy);
                Assert.Equal(SoundManger.PlayRoomMusic, SoundManger.Instance.playingBgm);
                Assert.True(CompanionManager.Instance.IsAnimationUnlocked("2001", 1, 2));

                // Playing the collected first tile opens the detail page, whose dialog starts on
                // its first line. The second episode button switches the lines, and the third
                // stays disabled.
                gallery.episodeElementList[0].OnPlayButtonClick();
                Assert.True(EngineLoop.RunUntil(() => Pages._currentDisplayConetentLayer is BossDetailPage, 10));
                BossDetailPage detail = (BossDetailPage)Pages._currentDisplayConetentLayer;
                EpisodeDialogPlayer dialog = detail.GetComponents<EpisodeDialogPlayer>()[0];
                Assert.True(EngineLoop.RunUntil(() => dialog.dialogChatLabel.text == "Welcome to my bakery!", 5));
                detail.btnEpisodes[1].SendMessage("OnClick");
                Assert.True(EngineLoop.RunUntil(() => dialog.dialogChatLabel.text == "Flour everywhere!", 5));
                Assert.False(detail.btnEpisodes[2].GetComponent<UIButton>().isEnabled);
            }
        }

        [Fact]
        public void TheTeamsGodBannerOpensItsCompanionsTrainingRoom()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                StartTests.Start(server);
                TeamBanner().OnTrainButtonClick();
                Assert.True(EngineLoop.RunUntil(() => Pages._currentDisplayConetentLayer is CompanionTrainingPage, 10));
                // The room shows the banner's companion by its name.
                Assert.Equal("Lina", ((CompanionTrainingPage)Pages._currentDisplayConetentLayer).companionConfig.name);
            }
        }

        [Fact]
        public void CompanionSkillsGiveTheBattleTheirBonusesByColourAndClan()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                StartTests.Start(server);
                CompanionManager companions = CompanionManager.Instance;
                PlayerData player = MainGameController.RunningGame.playerInfo;
                // The player's own skill levels, as the team page's cards and the battle's meta hold them.
                Dictionary<string, BattleAbility> effect = companions.GetAllSkillEffect(companions.UserCompanions.ToDictionary(x => x.Key, x => x.Value.skillLevels.Value));
                // A bonus is computed for each pet separately from the same effect map.
                BattleAbility fox = companions.GetCompanionBonus(player.PetList["p1"], effect);
                BattleAbility turtle = companions.GetCompanionBonus(player.PetList["p2"], effect);
                // The fox is red and of the PE clan: 10 for red and 5 for PE; the blue turtle gets HP.
                Assert.Equal(new float[] { 15, 0, 0 }, new[] { fox.atk, fox.hpMax, fox.rhp });
                Assert.Equal(new float[] { 0, 50, 0 }, new[] { turtle.atk, turtle.hpMax, turtle.rhp });
                // An opponent's companions: their levels' values; a companion without settings adds nothing.
                Dictionary<string, Dictionary<string, int>> opponent = new Dictionary<string, Dictionary<string, int>>
                {
                    { "2001", new Dictionary<string, int> { { "s1", 2 } } }, { "9999", new Dictionary<string, int> { { "s1", 1 } } },
                };
                // Companion 2001 with s1 at level 2 gives the red fox 20 attack. Companion 9999
                // has no settings and adds none, so the sum is 2001's alone.
                Assert.Equal(20, companions.GetCompanionBonus(player.PetList["p1"], companions.GetAllSkillEffect(opponent)).atk);
            }
        }

        [Fact]
        public void TrainingLevelsUpAtTheNextLevelsLoyaltyAndDoesNothingAtTheMaxLevel()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                // Loyalty 290 is one training step of 15 short of 305, the value asserted at level
                // 3.
                Edit(server, "companion/list.json", "\"loyalty\": 150", "\"loyalty\": 290");
                // No answer: what shows is the room's own step.
                File.Delete(Path.Combine(server.DataDir, "companion/train.json"));
                StartTests.Start(server);
                CompanionTrainingPage room = OpenTrainingRoom();
                room.itemIcons[0].OnPress();
                // The held press trains until the level changes, and the release ends the hold.
                Assert.True(EngineLoop.RunUntil(() => Lina.level.Value == 3, 10));
                room.itemIcons[0].OnRelease();
                // 290 plus one step of 15 gives 305, while the skill points stay at 3.
                Assert.Equal(305, Lina.loyalty.Value);
                Assert.Equal(3, Lina.skillPoint.Value);
                Assert.Equal("LV3", room.loyaltyLevel.text);
                Assert.Equal("MAX", room.loyaltyExp.text);
                EngineLoop.RunFor(1f);
                // A second press at the maximum level spends nothing and sends nothing. The item
                // count stays 2, and exactly one training request is recorded.
                room.itemIcons[0].OnPress();
                EngineLoop.RunFor(0.3f);
                room.itemIcons[0].OnRelease();
                Assert.Equal(2, MainGameController.RunningGame.playerInfo.itemDict["3006"].ItemQTY);
                lock (server.Requests)
                {
                    Assert.Single(server.Requests, r => r.StartsWith("POST companion/train"));
                }
            }
        }

        [Fact]
        public void UnlockCriteriaDecideWhichCompanionTheEntryUnlocksAndWhichEpisodesCanBeCollected()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                // An empty companion list means no companion is held at the start.
                server.Write("companion/list.json", "{\"companion_list\": {}}");
                StartTests.Start(server);
                InfoManagerOf<CompanionCriteriaSetting> criteria = InfoManagerOf<CompanionCriteriaSetting>.instance;
                // Before the room opens, criterion 2 reports progress (12, 30) and criterion 3 is
                // not completed.
                Assert.Equal(new KeyValuePair<int, int>(12, 30), criteria.Get("2").GetProgress());
                Assert.False(criteria.Get("3").IsCompleted());
                // Mira's criterion (rank 30) is not met, Lina's (rank 10) is: the entry unlocks Lina.
                CompanionTrainingPage room = OpenTrainingRoom();
                Assert.Equal("2001", room.companionConfig.id);
                Assert.True(Sent(server, "POST companion/unlock", "c_id=2001"));
                // After the unlock, criterion 3's progress reads (1, 2).
                Assert.Equal(new KeyValuePair<int, int>(1, 2), criteria.Get("3").GetProgress());
                // A stored locked status whose criteria are met can be collected; no status at all is locked.
                Assert.Equal(CompanionAnimationSetting.AnimationStatus.Collectable, CompanionSettingHelper.GetEpisodeAnimationStatus("2001", 1, 1));
                Assert.Equal(CompanionAnimationSetting.AnimationStatus.Locked, CompanionSettingHelper.GetEpisodeAnimationStatus("2001", 1, 2));
            }
        }

        [Fact]
        public void TheRoomRestoresEnergyFromTheLastUseUpToTheLimitAndOffersARefillOnlyWhenEmpty()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                StartTests.Start(server);
                PlayerData player = MainGameController.RunningGame.playerInfo;
                CompanionTrainingPage room = OpenTrainingRoom();
                // now is the server's countdown clock; the last-use times below are set relative
                // to it through UpdateData.
                long now = GameTime.Instance.ServerUnixForCountDown;
                // A last use 600 s ahead restores nothing. The label shows 0 of the limit 15, and
                // only with no energy is the top-up button enabled.
                player.UpdateData(SimpleJSON.JSON.Parse("{\"companion_energy_last_use_time\": " + (now + 600) + ", \"companion_train_energy\": 0}"));
                EngineLoop.RunFor(0.1f);
                Assert.Equal("0/15", room.trainingPoint.text);
                Assert.True(room.topupBtn.isEnabled);
                // One point every 3 seconds since the last use: 13 seconds restore 4.
                player.UpdateData(SimpleJSON.JSON.Parse("{\"companion_energy_last_use_time\": " + (now - 13) + ", \"companion_train_energy\": 1}"));
                EngineLoop.RunFor(0.1f);
                // 4 restored plus 1 stored shows 5, and the top-up button turns off.
                Assert.Equal("5/15", room.trainingPoint.text);
                Assert.False(room.topupBtn.isEnabled);
                // Restoring stops at the limit; energy above it is kept.
                player.UpdateData(SimpleJSON.JSON.Parse("{\"companion_energy_last_use_time\": 0, \"companion_train_energy\": 2}"));
                Assert.Equal("15/15", room.trainingPoint.text);
                // Only the energy changes here. 20 stored shows as 20 over 15 and is not cut down.
                player.UpdateData(SimpleJSON.JSON.Parse("{\"companion_train_energy\": 20}"));
                Assert.Equal("20/15", room.trainingPoint.text);
            }
        }
    }
}
