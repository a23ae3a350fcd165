using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The subspace bosses: the map's boss cells, the boss popup's tickets and unlock, the boss battle and its record.</summary>
    [Collection("engine")]
    public class SubspaceBossTests : EngineTest
    {
        /// <summary>The subspace map from the main page's entry, with the settings and records of this start alone.</summary>
        static SubspaceStoryMapPage OpenMap(GameServerProcess server)
        {
            SubspaceManager.Reset();
            StartTests.Start(server);
            // `Touch` takes a script line: the action "tap", then the object's path in the scene.
            ShopTests.Touch("tap UI Root/Pages/MainPage/subspaceEntry");
            Assert.True(EngineLoop.RunUntil(() => EventTests.Current is SubspaceStoryMapPage, 10));
            EngineLoop.RunFor(0.3f);
            return (SubspaceStoryMapPage)EventTests.Current;
        }

        /// <summary>The Normal boss's popup, opened from its cell on the map.</summary>
        static SubspaceBossPopup OpenBoss(SubspaceStoryMapPage map)
        {
            // Cell 0 is the Normal boss; cell 1 is the Hard boss.
            map.bossCells[0].OnClickBossBtn();
            SubspaceBossPopup popup = ShopTests.Wait<SubspaceBossPopup>();
            EngineLoop.RunFor(0.2f);
            return popup;
        }

        /// <summary>Tickets paid to unlock the boss (the confirm dialog), then a helper chosen: the boss battle's first round.</summary>
        static GameSystem_LinkMatch Fight(SubspaceBossPopup popup)
        {
            popup.OnClickEnterBtn();
            EngineLoop.RunFor(0.5f);
            // The confirm button of the alert opened by the enter button pays the tickets that
            // unlock the boss.
            ShopTests.Touch("tap UI Root/UIAlert-Panel/UIAlert/Buttons/Confirm");
            FriendSelectionPage friends = null;
            // The page counts as ready only once its grid has children, i.e. once the helper list
            // is filled.
            Assert.True(EngineLoop.RunUntil(() => (friends = Object.FindObjectOfType<FriendSelectionPage>()) != null && friends.grid.transform.childCount > 0, 10));
            friends.Select(GameEngine_Battle.BattleManager.AvailableTeammates()[0]);
            GameSystem_LinkMatch core = null;
            // The battle is returned only when it is playing and `_canPlay` is set, so the
            // caller's actions are accepted.
            Assert.True(EngineLoop.RunUntil(() => (core = Object.FindObjectOfType<GameSystem_LinkMatch>()) != null && core._gameState == GameState.GAME_PLAYING && core._canPlay, 30));
            return core;
        }

        [Fact]
        public void TheNormalBossIsUnlockedWithTicketsFoughtFromItsRemainingHPAndItsRecordComesBackFinished()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                SubspaceStoryMapPage map = OpenMap(server);
                SubspaceBossCell normal = map.bossCells[0];
                // The player's record: the Normal boss has 4000 of its 40000 HP left.
                Assert.True(normal.hpBar.gameObject.activeSelf);
                // 4000 of 40000 HP gives a fill of 0.1, compared to 3 decimal places.
                Assert.Equal(0.1f, normal.hpBar.fillAmount, 3);
                Assert.True(normal.enterBtn.isEnabled);

                SubspaceBossPopup popup = OpenBoss(map);
                Assert.Equal("3", popup.ticketQtyLabel.text);
                // The record's 3 tickets against a cost of 2; a drop to 1 turns this cost red in a
                // later test.
                Assert.Equal("x2", popup.costQtyLabel.text);
                Assert.Equal(2, popup.rewardGrid.transform.childCount);
                GameSystem_LinkMatch core = Fight(popup);
                Assert.Equal("90191", ShopTests.Form(ShopTests.Sent(server, "battle/unlock_battle").Single(), "battle_id"));
                // 3 tickets − 2 paid = 1 left.
                Assert.Equal(1, SubspaceManager.UserBossTicketQty());
                Assert.Equal("90191", ShopTests.Form(ShopTests.Sent(server, "sub_space/battle_start").Single(), "battle_id"));
                Pet boss = core._enemyPets.Single(p => p.PetData.IsBoss);
                // The boss enters the battle with its recorded remaining HP, not its maximum.
                Assert.Equal(4000f, boss.GetHP());
                Assert.Equal(40000f, boss.GetMaxHP());

                core.OnClick_AutoBattle();
                Assert.True(EngineLoop.RunUntil(() => ShopTests.Sent(server, "sub_space/battle_end").Length == 1, 90));
                // `Form` joins the named fields with spaces: battle 90191, won (1), boss HP 0.
                Assert.Equal("90191 1 0", ShopTests.Form(ShopTests.Sent(server, "sub_space/battle_end").Single(), "battle_id", "win", "current_hp"));
                Assert.True(EngineLoop.RunUntil(() => Utility.lastAlert != null, 10));
                Assert.True(SubspaceManager.Instance.UserSubspaceBossRecords[SubspaceDifficulty.Normal].isFinish);
                ShopTests.Touch("tap UI Root/UIAlert-Panel/UIAlert/Buttons/Confirm");
                Assert.True(EngineLoop.RunUntil(() => MainPageController.instance != null && MainPageController.instance.alreadyAppear, 20));

                // Back on the map, the finished boss asks for tickets again.
                EngineLoop.RunFor(1f);
                ShopTests.Touch("tap UI Root/Pages/MainPage/subspaceEntry");
                Assert.True(EngineLoop.RunUntil(() => EventTests.Current is SubspaceStoryMapPage, 10));
                map = (SubspaceStoryMapPage)EventTests.Current;
                EngineLoop.RunFor(0.3f);
                // A finished boss hides its HP bar and shows the ticket count, as a locked boss
                // does.
                Assert.False(map.bossCells[0].hpBar.gameObject.activeSelf);
                Assert.True(map.bossCells[0].ticketQtyLabel.gameObject.activeSelf);
            }
        }
        /// <summary>The start's player record with a change (its tickets, its cleared battles).</summary>
        static void WriteUser(GameServerProcess server, string from, string to)
        {
            string user = File.ReadAllText(Path.Combine(server.DataDir, "auth", "login", "user.json"));
            // Asserting the text first makes a replace that would change nothing fail the test
            // here, not later in a confusing way.
            Assert.Contains(from, user);
            server.Write("auth/login/user.json", user.Replace(from, to));
        }

        [Fact]
        public void TooFewTicketsShowTheCostInRedAndOpenTheTicketShopWithoutUnlocking()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                // Item 3012 drops from 3 to 1, below the cost of 2.
                WriteUser(server, "{\"item_id\": \"3012\", \"qty\": 3}", "{\"item_id\": \"3012\", \"qty\": 1}");
                SubspaceBossPopup popup = OpenBoss(OpenMap(server));
                Assert.Equal("1", popup.ticketQtyLabel.text);
                Assert.Equal(Color.red, popup.costQtyLabel.color);
                popup.OnClickEnterBtn();
                // The shop popup is awaited with a limit of 3.
                SubspaceShopPopup shop = ShopTests.Wait<SubspaceShopPopup>(3);
                Assert.Equal("3012", shop.eventItemId);
                // No unlock was sent and no helper page opened, so no tickets were paid.
                Assert.Empty(ShopTests.Sent(server, "battle/unlock_battle"));
                Assert.Null(Object.FindObjectOfType<FriendSelectionPage>());
            }
        }

        [Fact]
        public void TheHardBossWaitsForTheNormalBossBeyondItsOwnStageBattle()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                // The Hard boss's own stage battle (90121) is cleared, the Normal boss is not.
                WriteUser(server, "\"event_battle_mission\": {\"1\": {\"9002\": [\"m1\"]}}", "\"event_battle_mission\": {\"1\": {\"9002\": [\"m1\"]}, \"901\": {\"90121\": []}}");
                SubspaceStoryMapPage map = OpenMap(server);
                SubspaceBossCell hard = map.bossCells[1];
                // Clearing the Hard boss's own stage battle is not enough: it stays locked while
                // the Normal boss is unfinished, and the Normal boss stays open.
                Assert.False(hard.enterBtn.isEnabled);
                Assert.True(hard.lockIcon.activeSelf);
                Assert.True(map.bossCells[0].enterBtn.isEnabled);
                Assert.False(map.bossCells[0].lockIcon.activeSelf);
            }
        }

        [Fact]
        public void ABossThatBeatsTheTeamSendsItsHPLeftAndTheMapShowsTheRecordAnswered()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                // The bosses strike hard every round.
                string settings = File.ReadAllText(Path.Combine(server.DataDir, "sub_space", "settings.json"));
                // The exact boss line is checked before the replace, so a change in the settings
                // file fails here.
                Assert.Contains("\"current_atk\": 45, \"current_rhp\": 0, \"cd\": 2, \"sort\": 1, \"is_boss\": true", settings);
                // Attack rises from 45 to 100000 and the cooldown drops from 2 to 1, so the boss
                // strikes every round and beats the team.
                server.Write("sub_space/settings.json", settings.Replace("\"current_atk\": 45, \"current_rhp\": 0, \"cd\": 2, \"sort\": 1, \"is_boss\": true", "\"current_atk\": 100000, \"current_rhp\": 0, \"cd\": 1, \"sort\": 1, \"is_boss\": true"));
                // The start reply gives the record full HP, 40000, which the boss then enters
                // with.
                server.Write("sub_space/battle_start.json", "{\"battle_log_id\": \"bl-90191-2\", \"record\": {\"difficult\": 0, \"current_hp\": 40000, \"is_finish\": 0}}");
                // The end reply sets the record to 25000 whatever HP the client sends.
                server.Write("sub_space/battle_end.json", "{\"record\": {\"difficult\": 0, \"current_hp\": 25000, \"is_finish\": 0}, \"rewards\": []}");
                GameSystem_LinkMatch core = Fight(OpenBoss(OpenMap(server)));
                Assert.Equal(40000f, core._enemyPets.Single(p => p.PetData.IsBoss).GetHP());
                core.OnClick_AutoBattle();
                Assert.True(EngineLoop.RunUntil(() => ShopTests.Sent(server, "sub_space/battle_end").Length == 1, 90));
                string[] sent = ShopTests.Form(ShopTests.Sent(server, "sub_space/battle_end").Single(), "win", "current_hp").Split(' ');
                // A loss sends win 0; the sent fields are the failure message.
                Assert.True(sent[0] == "0", string.Join(" ", sent));
                // The boss was hurt but not killed, so the HP sent lies between 1 and 39999.
                Assert.InRange(int.Parse(sent[1]), 1, 39999);
                Assert.True(EngineLoop.RunUntil(() => Utility.lastAlert != null, 10));
                UserSubspaceBossRecord record = SubspaceManager.Instance.UserSubspaceBossRecords[SubspaceDifficulty.Normal];
                // The record holds the server's answer, 25000 and unfinished, not the value the
                // client sent.
                Assert.Equal((25000f, false), (record.bossRemainHp, record.isFinish));
                ShopTests.Touch("tap UI Root/UIAlert-Panel/UIAlert/Buttons/Confirm");
                Assert.True(EngineLoop.RunUntil(() => MainPageController.instance != null && MainPageController.instance.alreadyAppear, 20));
                EngineLoop.RunFor(1f);
                ShopTests.Touch("tap UI Root/Pages/MainPage/subspaceEntry");
                Assert.True(EngineLoop.RunUntil(() => EventTests.Current is SubspaceStoryMapPage, 10));
                EngineLoop.RunFor(0.3f);
                // The map's bar shows the answered record: 25000 / 40000 = 0.625.
                Assert.Equal(0.625f, ((SubspaceStoryMapPage)EventTests.Current).bossCells[0].hpBar.fillAmount, 3);
            }
        }
    }
}
