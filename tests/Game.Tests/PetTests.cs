/*
 * Covers the character hub, reached from the navigation bar's team icon: pet level-up, refining,
 * quality and limit break; the god board and its boss battle; glyphs, skins and the skin album
 * bonus; team arrangement; spirit recycling; and the pet list's sort and filter. Every test starts
 * a fresh GameServerProcess and then moves through pages with StandInTests.Touch lines or by
 * calling page methods directly. The checks cover the labels shown, the player data kept in
 * MainGameController.RunningGame, and the raw request lines the server logged. Open waits until
 * the page manager's current content layer has the wanted type, then lets it slide in.
 * OpenPetList, OpenDetail, OpenGodBoard, OpenGlyphs and OpenSkin build on Open to reach the deeper
 * pages.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameEngine_Pet;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The character hub's jobs from the start: pets, gods, glyphs, skins, teams and spirits.</summary>
    [Collection("engine")]
    public class PetTests : EngineTest
    {
        static PagesManager Pages => MainGameController.RunningGame.pageManager;

        /// <summary>
        /// The touch line doubles as the failure message, so a timeout names the input that did not
        /// lead to page T.
        /// </summary>
        static T Open<T>(string touch) where T : PageControllerBase
        {
            StandInTests.Touch(touch);
            Assert.True(EngineLoop.RunUntil(() => Pages._currentDisplayConetentLayer is T, 10), touch);
            // The page slides in for a while; a page pushed meanwhile is lost with it.
            EngineLoop.RunFor(1f);
            return (T)Pages._currentDisplayConetentLayer;
        }

        static CharacterBackpackPage OpenPetList()
        {
            Open<CharacterMenuControllerPage>("tap UI Root/NavBar/navBottomBar/iconTeam");
            // The menu page must be the current page before its OnClick_Summon is called through
            // the scripted call line.
            CharacterBackpackPage list = Open<CharacterBackpackPage>("call UI Root/Pages/CharacterMenu OnClick_Summon");
            // The list counts as ready only when both pets' icons exist and the page reports
            // alreadyAppear, so clicks land on a settled page.
            Assert.True(EngineLoop.RunUntil(() => list.GetComponentsInChildren<PetIconController_v2>().Length == 2 && list.alreadyAppear, 10));
            return list;
        }

        static string[] Serials(CharacterBackpackPage list)
        {
            // CollectList's order is taken to match the order of the icons, which OpenDetail and
            // the sort test depend on.
            return list.CollectList().Select(p => ((PetSerializedData_v2)p).SerialId).ToArray();
        }

        static PetDetailPage_v2 OpenDetail(string serial)
        {
            CharacterBackpackPage list = OpenPetList();
            // The icon is picked at the serial's index in Serials; an unknown serial gives an
            // index of -1, and the array access throws.
            list.GetComponentsInChildren<PetIconController_v2>()[System.Array.IndexOf(Serials(list), serial)].iconClicked();
            Assert.True(EngineLoop.RunUntil(() => Pages._currentDisplayConetentLayer is PetDetailPage_v2, 10));
            return (PetDetailPage_v2)Pages._currentDisplayConetentLayer;
        }

        static bool Sent(GameServerProcess server, string route)
        {
            // Each logged line is method, route and form separated by spaces, so this matches the
            // route exactly and not as a prefix.
            lock (server.Requests) return server.Requests.Exists(r => r.Split(' ')[1] == route);
        }

        [Fact]
        public void LevelUpRefiningQualityUpAndLimitBreakSendTheirRequestsAndShowTheAnswers()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                StartTests.Start(server);
                PetDetailPage_v2 detail = OpenDetail("p1");
                StandInTests.Touch("tap UI Root/Pages/PetDetailPage/levelUpBtn");
                // btn_add is passed as the clicked button, raising the target level by one step
                // before confirming.
                StandInTests.Touch("call UI Root/Pages/PetDetailPage/levelUpPopupPrefab(Clone) targetLevelBtnClicked \"UI Root/Pages/PetDetailPage/levelUpPopupPrefab(Clone)/btn_add\"");
                StandInTests.Touch("call UI Root/Pages/PetDetailPage/levelUpPopupPrefab(Clone) btnConfirmClicked");
                // The level label moves to Lv.5/12 once the answer is applied.
                Assert.True(EngineLoop.RunUntil(() => detail.levelLabel.text == "Lv.5/12", 10));
                // The raw line must be a POST to pet/level_up that spent 350 coins.
                lock (server.Requests) Assert.Contains(server.Requests, r => r.StartsWith("POST pet/level_up") && r.Contains("coins_used=350"));

                StandInTests.Touch("tap UI Root/Pages/PetDetailPage/potentialBtn");
                // The first passive skill's replace-whole button is passed in, and the follow-up
                // confirm popup sends the refine.
                StandInTests.Touch("call UI Root/Pages/PetDetailPage/potentialPopupPrefab(Clone)/_1stSuccinctPSkill btnClicked \"UI Root/Pages/PetDetailPage/potentialPopupPrefab(Clone)/_1stSuccinctPSkill/btn_replaceWhole\"");
                StandInTests.Touch("call UI Root/Pages/PetDetailPage/succinctSkillConfirmPrefab(Clone) confirmClicked");
                // The new skill name must reach both the player's pet data and a label on the
                // detail page.
                Assert.True(EngineLoop.RunUntil(() => MainGameController.RunningGame.playerInfo.PetList["p1"].PassiveSkills[0].Name == "Fire Wall", 10));
                Assert.Contains(detail.GetComponentsInChildren<UILabel>(), l => l.text == "Fire Wall");

                detail = OpenDetail("p2");
                StandInTests.Touch("tap UI Root/Pages/PetDetailPage/qualityBtn");
                StandInTests.Touch("call UI Root/Pages/PetDetailPage/qualityPopupPrefab(Clone) OnClick_Confirm");
                Assert.True(EngineLoop.RunUntil(() => detail.qualityLabel.text == "+1", 10));
                StandInTests.Touch("tap UI Root/Pages/PetDetailPage/limitBreakBtn");
                // The limit break raises the star label to 2, and the result popup shows the
                // active skill at level 2.
                Assert.True(EngineLoop.RunUntil(() => detail.starLabel.text == "2", 10));
                Assert.Equal("2", Object.FindObjectOfType<PetLimitBreakResultPopup>().activeSkillContainer.currentLevelLabel.text);
            }
        }

        [Fact]
        public void TooFewCoinsSpiritsOrALowLevelSendNothingAndTheStarLimitEndsLimitBreaks()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                StartTests.Start(server);
                // One level step cost 350 coins in the test above, so 300 coins is too few for the
                // same level-up.
                MainGameController.RunningGame.playerInfo.CoinsAmount = 300;
                PetDetailPage_v2 detail = OpenDetail("p1");
                StandInTests.Touch("tap UI Root/Pages/PetDetailPage/levelUpBtn");
                StandInTests.Touch("call UI Root/Pages/PetDetailPage/levelUpPopupPrefab(Clone) targetLevelBtnClicked \"UI Root/Pages/PetDetailPage/levelUpPopupPrefab(Clone)/btn_add\"");
                StandInTests.Touch("call UI Root/Pages/PetDetailPage/levelUpPopupPrefab(Clone) btnConfirmClicked");
                StandInTests.Touch("tap UI Root/Pages/PetDetailPage/qualityBtn");
                // With too few materials the quality confirm button is disabled; calling
                // OnClick_Confirm directly must still send nothing.
                Assert.False(Object.FindObjectOfType<PetQualityPage>().GetComponentsInChildren<UIButton>().Single(b => b.name == "confirmBtn").isEnabled);
                StandInTests.Touch("call UI Root/Pages/PetDetailPage/qualityPopupPrefab(Clone) OnClick_Confirm");
                // p1 stands at the star limit; p2 holds 10 of the 40 spirits its star asks.
                StandInTests.Touch("tap UI Root/Pages/PetDetailPage/limitBreakBtn");
                PetSerializedData_v2 p2 = MainGameController.RunningGame.playerInfo.PetList["p2"];
                // Spirits are lowered to 10 on the stored pet and pushed into the page with
                // importData, so the button sees the shortage.
                p2.starSoul = 10;
                detail.importData(p2);
                StandInTests.Touch("tap UI Root/Pages/PetDetailPage/limitBreakBtn");
                // The one-second run gives any stray request time to be logged before the check
                // that none of the three routes was hit.
                EngineLoop.RunFor(1f);
                Assert.False(Sent(server, "pet/level_up") || Sent(server, "pet/evolution") || Sent(server, "pet/star_up"));
                // p1 stays at level 4, one below the Lv.5 a successful level-up reaches.
                Assert.Equal(4, MainGameController.RunningGame.playerInfo.PetList["p1"].currentLv);
                // LimitBreakCost returns null for a pet at its star limit, and reports the 40
                // spirits p2's star asks.
                Assert.Null(PetDetailPage_v2.LimitBreakCost(MainGameController.RunningGame.playerInfo.PetList["p1"]));
                Assert.Equal(40, PetDetailPage_v2.LimitBreakCost(p2).PetSpiritNeeded);
            }
        }

        static string Label(Component root, string name)
        {
            // Inactive labels are included; on failure the message lists every label name found so
            // a renamed label is easy to spot.
            UILabel[] all = root.GetComponentsInChildren<UILabel>(true);
            UILabel label = all.FirstOrDefault(l => l.name == name);
            // Unity's == reports a destroyed object as null, hence the "destroyed" wording in the
            // message.
            Assert.True(label != null, name + " not in " + string.Join(",", all.Select(l => l.name)) + " of " + (root == null ? "destroyed" : root.name));
            return label.text;
        }

        /// <summary>From the start, the level-up board of the god 2002 (its boss battle 9002 asked for).</summary>
        static GodLevelUpPage OpenGodBoard(GameServerProcess server)
        {
            StartTests.Start(server);
            Open<CharacterMenuControllerPage>("tap UI Root/NavBar/navBottomBar/iconTeam");
            GodsPackPage gods = Open<GodsPackPage>("call UI Root/Pages/CharacterMenu OnClick_God");
            Assert.True(EngineLoop.RunUntil(() => gods.GetComponentsInChildren<PetIconController_v2>().Length == 2 && gods.alreadyAppear, 10));
            // The god is found by pet_id in CollectList and its icon taken at the same index.
            gods.GetComponentsInChildren<PetIconController_v2>()[gods.CollectList().FindIndex(g => g.pet_id == "2002")].iconClicked();
            // The board only counts as open after the boss battle request has been logged, so its
            // challenge data is present.
            Assert.True(EngineLoop.RunUntil(() => Pages._currentDisplayConetentLayer is GodLevelUpPage && Sent(server, "battle/get_battle"), 10));
            EngineLoop.RunFor(1f);
            return (GodLevelUpPage)Pages._currentDisplayConetentLayer;
        }

        [Fact]
        public void AGodLevelsUpOnItsBoardAndItsBossLevelGoesToBattleAndIsClaimedWithItsResult()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                GodLevelUpPage board = OpenGodBoard(server);
                PlayerData player = MainGameController.RunningGame.playerInfo;
                Assert.True(board != null);
                // Setting item 3003 to zero makes the level-up fail in the client: an alert shows
                // and no evolute request is sent.
                player.itemDict["3003"].ItemQTY = 0;
                board.onConfirmClicked();
                EngineLoop.RunFor(0.5f);
                Assert.NotNull(Utility.lastAlert);
                Assert.False(Sent(server, "pet_god/evolute"));
                player.itemDict["3003"].ItemQTY = 5;
                board.onConfirmClicked();
                // With 5 of the item the god reaches level 19, the boss level, and the button
                // switches to the challenge key.
                Assert.True(EngineLoop.RunUntil(() => Label(board, "lb_godLevel") == "19", 10));
                Assert.Equal("god_levelup_challenge", Label(board, "lb_confirmButton"));
                // The first mission line describes the boss battle's combo mission.
                Assert.Equal("Reach a 3 combo", Label(board, "MissionDescLabels0"));

                board.onConfirmClicked();
                // Back once the friend selection has come in, as a player's tap waits for it.
                Assert.True(EngineLoop.RunUntil(() => Pages._currentDisplayConetentLayer is FriendSelectionPage && Pages._currentDisplayConetentLayer.alreadyAppear, 10));
                // The battle's end hands back the missions cleared; back on the board the level is claimed.
                player.UpdateData(SimpleJSON.JSON.Parse("{\"meta\": {\"event_battle_mission\": {\"1\": {\"9002\": [\"m1\", \"m2\"]}}}}"));
                // The next evolute answer takes the god to level 20 and is written before the
                // claim is sent.
                server.Write("pet_god/evolute.json", "{\"pet_god_serial\": {\"pet_god_id\": \"2002\", \"level\": 20, \"star_id\": 1}}");
                // The attack is read before claiming, to compare with the old value the result
                // popup shows.
                int attack = player.GodPetList["2002"].Attack;
                PagesManager.TapBackButton();
                // Back on the board, the button key turns to god_levelup_final once the cleared
                // missions are seen.
                Assert.True(EngineLoop.RunUntil(() => Pages._currentDisplayConetentLayer is GodLevelUpPage && Label(board, "lb_confirmButton") == "god_levelup_final", 10));
                board.onConfirmClicked();
                Assert.True(EngineLoop.RunUntil(() => Object.FindObjectOfType<GodLevelUpResultPopup>() != null, 10));
                GodLevelUpResultPopup result = Object.FindObjectOfType<GodLevelUpResultPopup>();
                Assert.Equal(attack.ToString(), Label(result, "lb_oldAbality"));
                // The new value is compared as an int, the same truncation used for the old attack
                // on the popup's other label.
                Assert.Equal(((int)player.GodPetList["2002"].Attack).ToString(), Label(result, "lb_newAbality"));
                Assert.Equal(20, (int)player.GodPetList["2002"].currentLv);
            }
        }

        [Fact]
        public void AWonGodBossBattleSendsTheMissionsItMet()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                // The god at its boss level: the board offers the boss battle 9002.
                string login = File.ReadAllText(Path.Combine(server.DataDir, "auth/login/user.json"));
                // Replace changes the god's level from 18 to 19 in the login data; if the exact
                // fragment is missing the file stays as it was.
                server.Write("auth/login/user.json", login.Replace("\"pet_god_id\": \"2002\", \"user_id\": \"s10000000042\", \"level\": 18", "\"pet_god_id\": \"2002\", \"user_id\": \"s10000000042\", \"level\": 19"));
                GodLevelUpPage board = OpenGodBoard(server);
                Assert.Equal("god_levelup_challenge", Label(board, "lb_confirmButton"));
                board.onConfirmClicked();
                FriendSelectionPage friends = null;
                // Friend selection is ready once its grid has children; the page is kept in
                // friends for the Select call.
                Assert.True(EngineLoop.RunUntil(() => (friends = Pages._currentDisplayConetentLayer as FriendSelectionPage) != null && friends.grid.transform.childCount > 0, 10));
                friends.Select(null);
                GameSystem_LinkMatch core = null;
                // The battle may take a while to load; it must reach GAME_PLAYING before auto
                // battle is turned on.
                Assert.True(EngineLoop.RunUntil(() => (core = Object.FindObjectOfType<GameSystem_LinkMatch>()) != null && core._gameState == GameState.GAME_PLAYING, 30));
                core.OnClick_AutoBattle();
                // Auto battle plays to the end, allowed up to 90, until the end request for battle
                // 9002 is logged.
                Assert.True(EngineLoop.RunUntil(() => Sent(server, "battle/9002/end"), 90));
                // Its missions: a 3 combo (m1), reached, and no blue pet (m2), which the team's turtle misses.
                string end;
                lock (server.Requests) end = server.Requests.Single(r => r.Contains("battle/9002/end"));
                // The end request reports a win and lists only m1.
                Assert.Equal("1 m1", ShopTests.Form(end, "win", "missions"));
            }
        }

        static GlyphMainPagePopup OpenGlyphs()
        {
            // The pet config file is written into persistentDataPath and loaded before the detail
            // page opens, so p1's pet 1001 has a name.
            string config = Path.Combine(Application.persistentDataPath, "pet_config.json");
            File.WriteAllText(config, "{\"1001\": {\"name\": \"Ember Fox\"}}");
            PetConfigManager.instance.Load(config);
            OpenDetail("p1");
            StandInTests.Touch("tap UI Root/Pages/PetDetailPage/glyphTab/Button");
            EngineLoop.RunFor(0.3f);
            // FindObjectOfType returns null if the glyph board failed to open.
            return Object.FindObjectOfType<GlyphMainPagePopup>();
        }

        static UserGlyph Glyph(string id)
        {
            // Glyph data is read from the shared info manager by id, so it reflects the server's
            // latest answer.
            return InfoManagerOf<UserGlyph>.instance.Get(id);
        }

        static void Pick(GlyphMainPagePopup board, string id)
        {
            // Only icons whose names start with Element are picked; First throws if none holds the
            // glyph id.
            board.OnGlyphIconClicked(board.GetComponentsInChildren<GlyphIcon>().First(i => i.name.StartsWith("Element") && i.glyph.id == id));
        }

        static void Confirm()
        {
            // The short run lets the alert open before its Confirm button is tapped by path.
            EngineLoop.RunFor(0.3f);
            StandInTests.Touch("tap UI Root/UIAlert-Panel/UIAlert/Buttons/Confirm");
        }

        [Fact]
        public void GlyphsLevelUpStarUpDecomposeLockAndEquipAndTheSetBonusFollows()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                StartTests.Start(server);
                PlayerData player = MainGameController.RunningGame.playerInfo;
                GlyphMainPagePopup board = OpenGlyphs();
                board.detailPage.ShowLevelUpPopUp();
                Object.FindObjectOfType<GlyphLevelUpPopup>().LevelUpClicked();
                // One level-up takes ug1 to level 2 and leaves 8 of item 3011.
                Assert.True(EngineLoop.RunUntil(() => Glyph("ug1").level == 2, 10));
                Assert.Equal(8, player.itemDict["3011"].ItemQTY);
                Object.FindObjectOfType<GlyphLevelUpPopup>().OnClose();

                Pick(board, "ug4");
                board.OnClick_Decompose();
                Confirm();
                // Decomposing ug4 removes it, shown by IsNull on the lookup, and gives back one
                // 3011, for 9.
                Assert.True(EngineLoop.RunUntil(() => Glyph("ug4").IsNull(), 10));
                Assert.Equal(9, player.itemDict["3011"].ItemQTY);

                // The second slot is selected first, so the picked glyph and the later equip
                // belong to slot 1.
                board.SelectSlot(board.slots[1]);
                Pick(board, "ug2");
                board.detailPage.ShowStarUpPopUp();
                GlyphLevelUpPopup starUp = Object.FindObjectOfType<GlyphLevelUpPopup>();
                starUp.glyphCostGrid.GetComponentInChildren<GlyphIcon>().IconOnClick();
                // The cost picker is taken as the clone, by its name ending in "(Clone)", and ug5
                // is chosen from its grid as the star-up cost.
                Object.FindObjectsOfType<GlyphSelectCostPopup>().Single(c => c.name.EndsWith("(Clone)")).grid.GetComponentsInChildren<GlyphIcon>().First(i => i.glyph.id == "ug5").IconOnClick();
                Assert.True(starUp.confirmButton.isEnabled);
                starUp.LevelUpClicked();
                // The star-up takes ug2 to 2 stars and consumes ug5.
                Assert.True(EngineLoop.RunUntil(() => Glyph("ug2").star == 2 && Glyph("ug5").IsNull(), 10));
                starUp.OnClose();

                Pick(board, "ug3");
                board.detailPage.GlyphLockClicked();
                // Locking ug3 is confirmed through the glyph data before the equip.
                Assert.True(EngineLoop.RunUntil(() => Glyph("ug3").is_locked, 10));
                board.detailPage.EquipGlyphClicked();
                Confirm();
                Assert.True(EngineLoop.RunUntil(() => board.slots[1].equipedGlyph.id == "ug3", 10));
                // With ug3 in slot 1 the pet's glyph set level becomes 1, and the ability sum
                // shows three lines of bonus.
                Assert.Equal(1, player.PetList["p1"].pve_glyph_set_lv);
                Assert.Equal("+120\n+240\n+0", board.abilitySumLabel.text);
                board.OnClick_SetBonus();
                GlyphSetBonusPopup bonus = Object.FindObjectOfType<GlyphSetBonusPopup>();
                // The set bonus popup marks only its first tier as active.
                Assert.Equal(new[] { true, false }, bonus.cellList.Select(c => c.activeNotice.activeSelf));
            }
        }

        [Fact]
        public void AGlyphStopsAtLevelTenStarsUpOnlyThereAndIsKeptFromDecomposeWhenLockedOrEquipped()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                StartTests.Start(server);
                GlyphMainPagePopup board = OpenGlyphs();
                board.detailPage.ShowStarUpPopUp();
                // ug1 is selected by default and the star-up confirm is disabled for it.
                Assert.False(Object.FindObjectOfType<GlyphLevelUpPopup>().confirmButton.isEnabled);
                Object.FindObjectOfType<GlyphLevelUpPopup>().OnClose();
                Pick(board, "ug1");
                board.OnClick_Decompose();
                board.SelectSlot(board.slots[1]);
                Pick(board, "ug2");
                // Both decompose attempts must be refused without a request: ug1 and then ug2 in
                // slot 1.
                board.OnClick_Decompose();
                board.detailPage.ShowLevelUpPopUp();
                GlyphLevelUpPopup levelUp = Object.FindObjectOfType<GlyphLevelUpPopup>();
                Assert.False(levelUp.confirmButton.isEnabled);
                // The level-up popup for ug2 has its confirm disabled and the max label shown.
                Assert.True(levelUp.maxLabel.gameObject.activeSelf);
                EngineLoop.RunFor(0.5f);
                // No alert may be left over, and glyph/decompose must never be logged.
                Assert.Null(Utility.lastAlert);
                Assert.False(Sent(server, "glyph/decompose"));
            }
        }

        static SkinDetailPage OpenSkin()
        {
            OpenDetail("p1");
            StandInTests.Touch("tap UI Root/Pages/PetDetailPage/skinTab/Button");
            // The album is ready once it is the current page and holds two boxes; the first box is
            // opened.
            Assert.True(EngineLoop.RunUntil(() => Pages._currentDisplayConetentLayer is SkinAlbumPage
                && Pages._currentDisplayConetentLayer.GetComponentsInChildren<SkinAlbumBox>().Length == 2, 10));
            Pages._currentDisplayConetentLayer.GetComponentsInChildren<SkinAlbumBox>()[0].OnSkinAlbumBoxClick();
            return Object.FindObjectOfType<SkinDetailPage>();
        }

        [Fact]
        public void ASkinFromTheAlbumLevelsUpWithItsItemAndIsTakenOff()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                StartTests.Start(server);
                SkinDetailPage skin = OpenSkin();
                // The tuple compares level, material as held/needed (5/3) and attack in one
                // assertion.
                Assert.Equal(("Lv.1", "5/3", "+20"), (Label(skin, "levelLabel"), Label(skin, "materialLabel"), Label(skin, "atkLabel")));
                skin.OnClick_LevelUp();
                Assert.True(EngineLoop.RunUntil(() => Label(skin, "levelLabel") == "Lv.2", 10));
                // One level-up uses 3 of the 5 pieces of item 3001, leaving 2, and raises the
                // attack bonus from +20 to +23.
                Assert.Equal(2, MainGameController.RunningGame.playerInfo.itemDict["3001"].ItemQTY);
                Assert.Equal("+23", Label(skin, "atkLabel"));
                skin.OnClick_Equip();
                // The equip label changes to skin_equip at once; the request is then awaited, and
                // the level-up line must carry amount=3.
                Assert.Equal("skin_equip", Label(skin, "equipLabel"));
                Assert.True(EngineLoop.RunUntil(() => Sent(server, "skin/equip"), 10));
                lock (server.Requests) Assert.Contains(server.Requests, r => r.StartsWith("POST skin/level_up") && r.Contains("amount=3"));
            }
        }

        [Fact]
        public void TheAlbumsBonusTierOpensAtTheCountOfFullLevelSkinsItAsks()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                // The first tier asks for two full-level skins, the second for three.
                server.Write("skin/get_skin_settings.json", System.IO.File.ReadAllText(server.DataDir + "/skin/get_skin_settings.json")
                    .Replace("\"count\": 2", "\"count\": 3").Replace("\"count\": 1", "\"count\": 2"));
                // The level-up answer returns two skins, both at level 10, so two full-level skins
                // are held afterwards.
                server.Write("skin/level_up.json", "{\"user_pet_skins\": [{\"pet_id\": \"1001\", \"pet_skin_id\": \"sk1\", \"lv\": 10, \"is_equip\": 1}, {\"pet_id\": \"1002\", \"pet_skin_id\": \"sk2\", \"lv\": 10, \"is_equip\": 0}]}");
                StartTests.Start(server);
                OpenSkin().OnClick_LevelUp();
                SkinServicesAbstract skins = SkinServicesSingleton.Instance;
                Assert.True(EngineLoop.RunUntil(() => skins.GetMaxLvSkinCount() == 2, 10));
                // Two full-level skins reach the first tier, which now asks for 2, but not the
                // second, which asks for 3; the HP bonus reads 50.
                Assert.Equal(1, skins.GetSkinBonusActiveLevel());
                Assert.Equal(50, skins.GetHPAccBonuses().Value);
            }
        }

        [Fact]
        public void ASkinAtLevelTenIsMaxAndOpensTheAlbumsFirstBonusTier()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                StartTests.Start(server);
                // The answer returns a single skin at level 10, so this level-up ends at the
                // maximum.
                server.Write("skin/level_up.json", "{\"user_pet_skins\": [{\"pet_id\": \"1001\", \"pet_skin_id\": \"sk1\", \"lv\": 10, \"is_equip\": 1}]}");
                SkinDetailPage skin = OpenSkin();
                skin.OnClick_LevelUp();
                Assert.True(EngineLoop.RunUntil(() => Label(skin, "levelLabel") == "Lv.MAX", 10));
                // At the maximum the label reads Lv.MAX and the level-up button is disabled.
                Assert.False(skin.GetComponentsInChildren<UIButton>().Single(b => b.name == "levelUpBtn").isEnabled);
                SkinServicesAbstract skins = SkinServicesSingleton.Instance;
                // One full-level skin opens tier 1 with the default counts.
                Assert.Equal((1, 1), (skins.GetMaxLvSkinCount(), skins.GetSkinBonusActiveLevel()));
                Assert.Equal(50, skins.GetHPAccBonuses().Value);
                skin.OnClose();
                ((SkinAlbumPage)Pages._currentDisplayConetentLayer).OnInfoBtnClick();
                EngineLoop.RunFor(0.3f);
                SkinAlbumBonusInfoPopup bonus = Object.FindObjectOfType<SkinAlbumBonusInfoPopup>();
                // The bonus info shows 1 of the 2 skins the next tier asks for.
                Assert.Equal("skin_collection_amount:1/2", Label(bonus, "maxLvSkinCountLabel"));
                // A row per tier, the first reached.
                Assert.Equal(new[] { "Own 1 skin UI_UnlockBox02_01", "Own 2 skins UI_UnlockBox02_02" },
                    bonus.GetComponentsInChildren<SkinAlbumBonusInfoPowerLabel>().Select(r => Label(r, "descriptionLabel") + " " + r.GetComponentsInChildren<UISprite>().Single(s => s.name == "bgSprite").spriteName).ToArray());
            }
        }

        [Fact]
        public void ATeamIsReorderedByDragAndDropFilledFromThePetListAndSavedWithItsCombatPower()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                StartTests.Start(server);
                PlayerData player = MainGameController.RunningGame.playerInfo;
                Open<CharacterMenuControllerPage>("tap UI Root/NavBar/navBottomBar/iconTeam");
                TeamArrangementPage page = Open<TeamArrangementPage>("call UI Root/Pages/CharacterMenu OnClick_Team");
                List<TeamPetIconController> cards = page.TeamController.CurrentTeamInfoContainer.PetIconList;
                // The shown HP is the two cards' finalMHP added together and then truncated to an
                // int.
                int hp = (int)(cards[0].finalMHP + cards[1].finalMHP);
                Assert.Equal(hp.ToString(), page.lb_hp.text);

                // The first card, held a moment, is dragged onto the second slot.
                const string slots = "UI Root/Pages/TeamArrangementPage/teamController/teamInfoContainer/cards/PetIconList";
                StandInTests.Touch("press " + slots + "0");
                // The press is held past the drag item's pressAndHoldDelay plus 0.2, so it becomes
                // a drag and not a tap.
                EngineLoop.RunFor(cards[0].GetComponent<TeamDragDropItem>().pressAndHoldDelay + 0.2f);
                StandInTests.Touch("drag " + slots + "1");
                StandInTests.Touch("release");
                // The swap is done when p2 leads the saved team and the controller has stopped
                // moving cards.
                Assert.True(EngineLoop.RunUntil(() => player.battleTeams[0].PetList[0].SerialId == "p2" && !page.TeamController.isMove, 5));
                Assert.Equal(new[] { "Lv.2", "Lv.4" }, cards.Take(2).Select(c => Label(c, "lb_level")));

                // Tapping the second card removes it: the count falls to 1/4 and the HP is only
                // the first card's.
                cards[1].iconClicked();
                Assert.True(EngineLoop.RunUntil(() => page.lb_memberCount.text == "1/4" && page.lb_hp.text == ((int)cards[0].finalMHP).ToString() && !page.TeamController.isMove, 5));
                // Tapping the now-empty slot opens the pet list, which offers only p1 because p2
                // is already in the team.
                cards[1].iconClicked();
                CharacterBackpackPage list = null;
                Assert.True(EngineLoop.RunUntil(() => (list = Pages._currentDisplayConetentLayer as CharacterBackpackPage) != null && list.alreadyAppear, 10));
                Assert.Equal(new[] { "p1" }, Serials(list));
                list.GetComponentsInChildren<PetIconController_v2>()[0].iconClicked();
                // Picking p1 returns to the team page with 2 of 4 members.
                Assert.True(EngineLoop.RunUntil(() => Pages._currentDisplayConetentLayer == page && page.lb_memberCount.text == "2/4", 10));

                page.btnConfirmClicked();
                Assert.True(EngineLoop.RunUntil(() => Sent(server, "me/pet-team/update"), 10));
                // The saved team's pet order is sent URL-encoded, so the expected JSON array is
                // escaped the same way.
                lock (server.Requests) Assert.Contains(server.Requests, r => r.StartsWith("POST me/pet-team/update") && r.Contains("team_id=1")
                    && r.Contains(System.Uri.EscapeDataString("[\"p2\",\"p1\"]")));
            }
        }

        [Fact]
        public void SpareSpiritsAreRecycledIntoPointsThatBuyAGiftInTheSpiritShop()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                StartTests.Start(server);
                CharacterMenuControllerPage menu = Open<CharacterMenuControllerPage>("tap UI Root/NavBar/navBottomBar/iconTeam");
                // The spirit shop entry shows its prompt marker on the menu before it is opened.
                Assert.True(menu.GetComponentsInChildren<Prompt>().Single(p => p.name == "shopPrompt").gameObject.activeSelf);
                SpiritRecyclePage page = Open<SpiritRecyclePage>("call UI Root/Pages/CharacterMenu OnClick_SpiritShop");
                PetIconController_v2 p1 = page.GetComponentsInChildren<PetIconController_v2>().Single();
                // p1 is the only pet listed, showing 5 spirit fragments and a price of 10.
                Assert.Equal(("5", "10"), (Label(p1, "shopfragmentAmount"), Label(p1, "shopprice")));

                page.OnClick_Shop();
                Assert.True(EngineLoop.RunUntil(() => page.GetComponentsInChildren<ShopItemCell>().Length == 2, 10));
                ShopItemCell gift = page.GetComponentsInChildren<ShopItemCell>()[0];
                gift.OnClick();
                // The gift is tried with too few points: the confirm is tapped, no purchase_gift
                // request is logged, and the alert is closed.
                Confirm();
                EngineLoop.RunFor(0.5f);
                Assert.False(Sent(server, "pet/purchase_gift"));
                Utility.lastAlert.Close();

                p1.iconClicked();
                // Recycling p1 raises the points to 50, the 5 fragments shown times the 10 price
                // shown, and hides its icon.
                Assert.True(EngineLoop.RunUntil(() => Label(page, "pointLabel") == "50" && !p1.gameObject.activeSelf, 10));
                gift.OnClick();
                Confirm();
                // The gift takes the points from 50 to 20, and the request names gift 1.
                Assert.True(EngineLoop.RunUntil(() => Label(page, "pointLabel") == "20", 10));
                lock (server.Requests) Assert.Contains(server.Requests, r => r.StartsWith("POST pet/purchase_gift") && r.Contains("gift_id=1"));
            }
        }

        [Fact]
        public void ThePetListSortsAndFiltersAndAPetsDetailShowsItsStatsSkillsStoryAndVoice()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                StartTests.Start(server);
                string config = Path.Combine(Application.persistentDataPath, "pet_config.json");
                // The config gives pet 1001 a name, grade and background text, which the story tab
                // shows.
                File.WriteAllText(config, "{\"1001\": {\"name\": \"Ember Fox\", \"grade\": \"No.1001\", \"background\": \"Born in a fire.\"}}");
                PetConfigManager.instance.Load(config);
                CharacterBackpackPage list = OpenPetList();
                // The list's default order puts p2 before p1.
                Assert.Equal(new[] { "p2", "p1" }, Serials(list));
                Assert.True(EngineLoop.RunUntil(() => NavBar.Instance.navTitleBar.sortBtn.button.gameObject.activeInHierarchy, 10));
                StandInTests.Touch("tap UI Root/NavBar/navTitleBar/sortBtn/button");
                // The sort option's path ends with the ATK enum value as an int.
                StandInTests.Touch("tap UI Root/Pages/CharacterBackpackPage/ItemFilterPopup(Clone)/sortingFilter/Sorting_" + (int)ItemFilterPopup.SortingEnum.ATK);
                Object.FindObjectOfType<ItemFilterPopup>().OnClose();
                // Sorting by attack puts p1 first.
                Assert.Equal(new[] { "p1", "p2" }, Serials(list));

                list.GetComponentsInChildren<PetIconController_v2>()[0].iconClicked();
                Assert.True(EngineLoop.RunUntil(() => Pages._currentDisplayConetentLayer is PetDetailPage_v2, 10));
                PetDetailPage_v2 detail = (PetDetailPage_v2)Pages._currentDisplayConetentLayer;
                PetSerializedData_v2 p1 = MainGameController.RunningGame.playerInfo.PetList["p1"];
                // The attack label shows the pet's Attack truncated to an int.
                Assert.Equal(((int)p1.Attack).ToString(), detail.atkLabel.text);
                StandInTests.Touch("tap UI Root/Pages/PetDetailPage/skillTab/Button");
                Assert.Equal("Gale Strike", Object.FindObjectOfType<PetSkillPage>().pve.name.text);
                StandInTests.Touch("tap UI Root/Pages/PetDetailPage/storyTab/Button");
                Assert.True(detail.story.storyPanel.gameObject.activeSelf);
                Assert.Equal("Born in a fire.", detail.story.storyText.text);
                StandInTests.Touch("tap UI Root/Pages/PetDetailPage/voiceTab/Button");
                // After the voice tab is opened, the voice index is 1.
                Assert.Equal(1, detail.voice.index);

                // A team-selection filter for the assigned pet p1 leaves only p2 in the list.
                list.setupTeamSelectionMode(null, new CharacterFilterAction(CharacterFilterAction.FilterMode.AssignedPet, "p1"));
                Assert.Equal(new[] { "p2" }, Serials(list));
            }
        }
    }
}
