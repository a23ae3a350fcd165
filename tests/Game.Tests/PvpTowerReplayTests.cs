using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>A PvP-tower floor fought with its reward cards, and a recorded match played back.</summary>
    [Collection("engine")]
    public class PvpTowerReplayTests : EngineTest
    {
        static string Touch(string line)
        {
            return ShopTests.Touch(line);
        }

        /// <summary>The start with six more pets (a pool of 8), the tower entered and room 2's enemy popup open; the run's team has p1 and p2 (no points left), and with fullTeam p3-p5 too.</summary>
        static PVPTowerEnemyDetailPopup OpenRoomTwo(GameServerProcess server, bool fullTeam = true)
        {
            string login = File.ReadAllText(Path.Combine(server.DataDir, "auth/login/user.json"));
            string pets = string.Concat(Enumerable.Range(3, 6).Select(i => "{\"pet_serial_id\": \"p" + i + "\", \"pet_id\": \"1001\", \"level\": 1, \"star_id\": 0, \"quality\": 0},"));
            server.Write("auth/login/user.json", login.Replace("\"pets\": [", "\"pets\": [" + pets));
            string run = File.ReadAllText(Path.Combine(server.DataDir, "pvp_tower/init_pvp_tower.json"));
            if (fullTeam)
                server.Write("pvp_tower/init_pvp_tower.json", run.Replace("\"p2\"\n", "\"p2\", \"p3\", \"p4\", \"p5\"\n").Replace("\"p2\": 0", "\"p2\": 0, \"p3\": 2, \"p4\": 2, \"p5\": 2"));
            StartTests.Start(server);
            Touch("tap UI Root/Pages/MainPage/pvpTowerEntry");
            Assert.True(EngineLoop.RunUntil(() => EventTests.Current is PVPTowerMemberSelectionPage, 10));
            EngineLoop.RunFor(1f);
            Touch("call \"UI Root/Pages/PVPTowerMemberSelectionPage\" OnEnterGame");
            Assert.True(EngineLoop.RunUntil(() => EventTests.Current is PVPTowerPage, 10));
            EngineLoop.RunFor(1f);
            ((PVPTowerPage)EventTests.Current).icons[1].OnIconClicked(null);
            return ShopTests.Wait<PVPTowerEnemyDetailPopup>();
        }

        [Fact]
        public void ARoomIsFoughtAndItsWinDrawsRewardCardsTheFirstFreeTheNextForGems()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                OpenRoomTwo(server).OnBattleBtnSelected();
                Assert.True(EngineLoop.RunUntil(() => ShopTests.Sent(server, "pvp_tower/battle_start/t2").Length == 1, 5));
                // The team's pets with action points left (p2 has none); they beat the room's one weak pet.
                Assert.Equal("[\"p1\",\"p3\",\"p4\",\"p5\"]", ShopTests.Form(ShopTests.Sent(server, "pvp_tower/battle_start/t2").Single(), "pet_serial_ids"));
                PVPTowerCardController cards = null;
                Assert.True(EngineLoop.RunUntil(() => (cards = Object.FindObjectOfType<PVPTowerCardController>()) != null, 40));
                // The end sends the battle's rounds and highest combo.
                BattleMode mode = Object.FindObjectOfType<CoreGameSystem>().Mode;
                Assert.Equal(new[] { "1", mode.roundTotal.ToString(), mode.comboHighest.ToString() }, ShopTests.Form(ShopTests.Sent(server, "pvp_tower/battle_end/t2").Single(), "win", "round", "combo").Split(' '));
                Assert.True(mode.roundTotal > 0 && mode.comboHighest > 0);
                Assert.Equal(2, PVPTowerManager.instance.currentLevel);
                Assert.Equal(new[] { "gold", "gem", "gold" }, cards.cards.Select(c => c.rewardNameLabel.text).ToArray());

                int gems = MainGameController.RunningGame.playerInfo.GemsAmount;
                // A tap on a face-up card turns them all over and shuffles them; then a card is drawn.
                cards.cards[0].ChooseCard();
                Assert.True(EngineLoop.RunUntil(() => cards.cards.All(c => !c.inAnimation), 5));
                Assert.Empty(ShopTests.Sent(server, "pvp_tower/draw_remain_rewards/1"));
                cards.cards[1].ChooseCard();
                Assert.True(EngineLoop.RunUntil(() => cards.openCount == 1 && !cards.cards[1].inAnimation, 5));
                Assert.Single(ShopTests.Sent(server, "pvp_tower/draw_remain_rewards/1"));
                Assert.Equal(gems, MainGameController.RunningGame.playerInfo.GemsAmount);
                // The second draw costs 30 gems.
                cards.cards[2].ChooseCard();
                Assert.True(EngineLoop.RunUntil(() => cards.openCount == 2, 5));
                Assert.Equal(gems - 30, MainGameController.RunningGame.playerInfo.GemsAmount);
                Assert.Equal("gold", cards.cards[2].rewardNameLabel.text);

                Touch("tap UI Root/drawAfter/PVPTowerCardController/leaveButton");
                // Back on the tower page, entered again through its member selection.
                Assert.True(EngineLoop.RunUntil(() => EventTests.Current is PVPTowerPage && MainGameController.RunningGame.RestorePageAction.PageId == RestorePageId.Void, 20));
            }
        }

        /// <summary>Room 2 fought and won; its cards once the tap on a face-up card has turned and shuffled them.</summary>
        static PVPTowerCardController WinRoomTwoAndTurnTheCards(GameServerProcess server)
        {
            OpenRoomTwo(server).OnBattleBtnSelected();
            PVPTowerCardController cards = null;
            Assert.True(EngineLoop.RunUntil(() => (cards = Object.FindObjectOfType<PVPTowerCardController>()) != null, 40));
            cards.cards[0].ChooseCard();
            Assert.True(EngineLoop.RunUntil(() => cards.cards.All(c => !c.inAnimation), 5));
            return cards;
        }

        [Fact]
        public void ADrawTheServerCountedElsewhereTakesItsCountAndADrawBeyondTheGemsAsksToBuyThem()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                string login = File.ReadAllText(Path.Combine(server.DataDir, "auth/login/user.json"));
                server.Write("auth/login/user.json", login.Replace("\"gems\": 320,", "\"gems\": 40,"));
                server.Write("pvp_tower/draw_remain_rewards/1.json", "{\"draw_count\": 2, \"remain_rewards\": [{\"asset_type\": 1, \"asset_id\": \"\", \"value\": 5}, {\"asset_type\": 1, \"asset_id\": \"\", \"value\": 8}]}");
                PVPTowerCardController cards = WinRoomTwoAndTurnTheCards(server);
                cards.cards[0].ChooseCard();
                Assert.True(EngineLoop.RunUntil(() => cards.openCount == 2, 5));
                // No card was won here; the cards still to draw hold the prizes left, in order.
                Assert.True(cards.cards.All(c => !c.choosed));
                Assert.Equal(new[] { "gem", "gem", "gold" }, cards.cards.Select(c => c.rewardNameLabel.text).ToArray());
                Assert.Equal(40, MainGameController.RunningGame.playerInfo.GemsAmount);

                // The third draw costs 60, more than the 40 gems: the player is asked to buy gems.
                cards.cards[1].ChooseCard();
                EngineLoop.RunFor(0.5f);
                Assert.Equal(Localization.Get("GemNoEnoughAndAskMessage"), Utility.lastAlert.message);
                Assert.Empty(ShopTests.Sent(server, "pvp_tower/draw_remain_rewards/3"));
            }
        }

        [Fact]
        public void ARoomWithFewerPetsThanTheSettingsLeastIsRefused()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                // Only p1 of the team has action points left; a room takes four pets.
                OpenRoomTwo(server, false).OnBattleBtnSelected();
                EngineLoop.RunFor(0.5f);
                Assert.Empty(ShopTests.Sent(server, "pvp_tower/battle_start/t2"));
                Assert.IsType<PVPTowerPage>(EventTests.Current);
            }
        }

        [Fact]
        public void ALostRoomShowsNoCardsAndTheRunStaysOnItsRoom()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                string run = File.ReadAllText(Path.Combine(server.DataDir, "pvp_tower/init_pvp_tower.json"));
                server.Write("pvp_tower/init_pvp_tower.json", run.Replace("\"pet_serial_id\": \"tw10\",\n      \"pet_id\": \"1001\",\n      \"level\": 1,\n      \"star_id\": 0", "\"pet_serial_id\": \"tw10\", \"pet_id\": \"1001\", \"current_hp\": 1000000, \"current_atk\": 1000000"));
                server.Write("pvp_tower/battle_end/t2.json", "{\"pvp_tower\": {\"current_level\": 1}}");
                OpenRoomTwo(server).OnBattleBtnSelected();
                Assert.True(EngineLoop.RunUntil(() => Utility.lastAlert != null && Utility.lastAlert.message == Localization.Get("battle_lose"), 60));
                Assert.Equal("0", ShopTests.Form(ShopTests.Sent(server, "pvp_tower/battle_end/t2").Single(), "win"));
                Assert.Empty(Object.FindObjectsOfType<PVPTowerCardController>());
                Assert.Equal(1, PVPTowerManager.instance.currentLevel);
                // The battle's start spent p1's point.
                Assert.Equal(1, PVPTowerManager.instance.GetTargetPetActionPoint("p1"));
                EventDelegate.Execute(Utility.lastAlert.buttonConfirm.onClick);
                Assert.True(EngineLoop.RunUntil(() => EventTests.Current is PVPTowerPage && MainGameController.RunningGame.RestorePageAction.PageId == RestorePageId.Void, 20));
            }
        }

        [Fact]
        public void APoolBelowTheTowersLeastIsNotEnteredAndItsEditorShowsThePetsActionPoints()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                // The player has two pets; the tower takes a pool of 8.
                StartTests.Start(server);
                Touch("tap UI Root/Pages/MainPage/pvpTowerEntry");
                Assert.True(EngineLoop.RunUntil(() => EventTests.Current is PVPTowerMemberSelectionPage, 10));
                EngineLoop.RunFor(1f);
                Touch("call \"UI Root/Pages/PVPTowerMemberSelectionPage\" OnEnterGame");
                EngineLoop.RunFor(0.5f);
                Assert.Empty(ShopTests.Sent(server, "pvp_tower/init_pvp_tower"));
                Assert.IsType<PVPTowerMemberSelectionPage>(EventTests.Current);

                Touch("call \"UI Root/Pages/PVPTowerMemberSelectionPage\" OpenTeamEdit");
                Assert.True(EngineLoop.RunUntil(() => EventTests.Current is TeamArrangementPage p && p.alreadyAppear, 10));
                Assert.Equal(new[] { "2/3", "0/3" }, EventTests.Current.GetComponentsInChildren<PVPTowerActionBar>().Select(b => b.label.text).ToArray());
            }
        }

        [Fact]
        public void ARecordedMatchIsPlayedBackToItsEndAndTheViewerWaitsForTheNextId()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                // The opponent's guild has a red forge at level 3 (5% a level above the first: red attack +10%).
                CompanionTests.Edit(server, "system/property.json", "\"guild_building\": {", "\"guild_building\": {\"7\": {\"id\": \"7\", \"name\": \"Red Forge\", \"addition_per_lv\": 5, \"item_meta\": []}, ");
                // The downloaded skill settings know the forge's buff (49).
                Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "Assets/setting"));
                File.WriteAllText(Path.Combine(Application.persistentDataPath, "Assets/setting/skill_setting.json"), @"{""skill_affect_buffs"": {""49"": {""s_icon_id"": ""s1""}}}");
                CompanionTests.Edit(server, "pvp/debug_pvp_replay.json", "\"opponent_team_guild_building\": \"{}\"", "\"opponent_team_guild_building\": \"{\\\"7\\\": {\\\"lv\\\": 3}}\"");
                StartTests.Start(server);
                Touch("scene PVP_ReplayMatch");
                PVP_ReplayTV viewer = null;
                Assert.True(EngineLoop.RunUntil(() => (viewer = Object.FindObjectOfType<PVP_ReplayTV>()) != null && viewer.messageLabel.text == "Ready to go", 15));
                Assert.True(viewer.inputGroup.activeSelf);
                Assert.Equal("s1", viewer.serverPrefixLable.text);

                Touch("call \"UI Root\" OnBattleIdSubmit rp1");
                Assert.True(EngineLoop.RunUntil(() => ShopTests.Sent(server, "pvp/debug_pvp_replay").Length == 1, 5));
                Assert.Equal("rp1 s1", ShopTests.Form(ShopTests.Sent(server, "pvp/debug_pvp_replay").Single(), "replay_id", "prefix"));
                GameSystem_LinkMatch core = null;
                Assert.True(EngineLoop.RunUntil(() => (core = Object.FindObjectOfType<GameSystem_LinkMatch>()) != null && core.GetTeam(false, true).Count > 0, 20));
                // The recorded teams play by themselves: the recorder's team wins against the weaker one.
                Assert.Equal(new[] { "r1", "r2" }, core.GetPlayerTeam().Select(p => p.PetData.SerialId).ToArray());
                Assert.Equal(new[] { "o1", "o2" }, core.GetEnemyTeam().Select(p => p.PetData.SerialId).ToArray());
                // The forge raises the red pet's attack with red runes only; for another colour it stays plain.
                Pet red = core.GetEnemyTeam().Single(p => p.GetProperty(true) == BlockType.COLOR_RED);
                Assert.True(EngineLoop.RunUntil(() => red.GetAttack(true, BlockType.COLOR_RED) > red.GetAttack(false), 10));
                Assert.Equal(red.GetAttack(false) * 1.1f, red.GetAttack(true, BlockType.COLOR_RED), 1);
                Assert.Equal(red.GetAttack(false), red.GetAttack(true, BlockType.COLOR_BLUE), 1);
                Assert.True(EngineLoop.RunUntil(() => core.currentMode.IsEnemyDead, 30));
                Assert.False(core.currentMode.IsPlayerDead);

                // Three seconds after the end, the replay scene is back, ready for another id.
                Assert.True(EngineLoop.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "PVP_ReplayMatch"
                    && (viewer = Object.FindObjectOfType<PVP_ReplayTV>()) != null && viewer.messageLabel.text == "Ready to go", 20));
                Assert.IsType<ReplayPlayerStartBattleState>(PVPReplayTVStateMachine.instance.currentState);
            }
        }
    }
}
