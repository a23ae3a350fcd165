using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The subspace bosses: the map's boss cells, the boss popup's tickets and unlock, the boss battle and its record.</summary>
    [Collection("engine")]
    public class SubspaceBossTests : EngineTest
    {
        static PageControllerBase Current
        {
            get { return MainGameController.RunningGame.pageManager._currentDisplayConetentLayer; }
        }

        /// <summary>The subspace map from the main page's entry, with the settings and records of this start alone.</summary>
        static SubspaceStoryMapPage OpenMap(GameServerProcess server)
        {
            SubspaceManager.Reset();
            StartTests.Start(server);
            ShopTests.Touch("tap UI Root/Pages/MainPage/subspaceEntry");
            Assert.True(EngineLoop.RunUntil(() => Current is SubspaceStoryMapPage, 10));
            EngineLoop.RunFor(0.3f);
            return (SubspaceStoryMapPage)Current;
        }

        /// <summary>The Normal boss's popup, opened from its cell on the map.</summary>
        static SubspaceBossPopup OpenBoss(SubspaceStoryMapPage map)
        {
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
            ShopTests.Touch("tap UI Root/UIAlert-Panel/UIAlert/Buttons/Confirm");
            FriendSelectionPage friends = null;
            Assert.True(EngineLoop.RunUntil(() => (friends = Object.FindObjectOfType<FriendSelectionPage>()) != null && friends.grid.transform.childCount > 0, 10));
            friends.Select(GameEngine_Battle.BattleManager.AvailableTeammates()[0]);
            GameSystem_LinkMatch core = null;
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
                // The player's record: the Normal boss has 400 of its 4000 HP left.
                Assert.True(normal.hpBar.gameObject.activeSelf);
                Assert.Equal(0.1f, normal.hpBar.fillAmount, 3);
                Assert.True(normal.enterBtn.isEnabled);

                SubspaceBossPopup popup = OpenBoss(map);
                Assert.Equal("3", popup.ticketQtyLabel.text);
                Assert.Equal("x2", popup.costQtyLabel.text);
                Assert.Equal(2, popup.rewardGrid.transform.childCount);
                GameSystem_LinkMatch core = Fight(popup);
                Assert.Equal("90191", ShopTests.Form(ShopTests.Sent(server, "battle/unlock_battle").Single(), "battle_id"));
                Assert.Equal(1, SubspaceManager.UserBossTicketQty());
                Assert.Equal("90191", ShopTests.Form(ShopTests.Sent(server, "sub_space/battle_start").Single(), "battle_id"));
                Pet boss = core._enemyPets.Single(p => p.PetData.IsBoss);
                Assert.Equal(400f, boss.GetHP());
                Assert.Equal(4000f, boss.GetMaxHP());

                core.OnClick_AutoBattle();
                Assert.True(EngineLoop.RunUntil(() => ShopTests.Sent(server, "sub_space/battle_end").Length == 1, 90));
                Assert.Equal("90191 1 0", ShopTests.Form(ShopTests.Sent(server, "sub_space/battle_end").Single(), "battle_id", "win", "current_hp"));
                Assert.True(EngineLoop.RunUntil(() => Utility.lastAlert != null, 10));
                Assert.True(SubspaceManager.Instance.UserSubspaceBossRecords[SubspaceDifficulty.Normal].isFinish);
                ShopTests.Touch("tap UI Root/UIAlert-Panel/UIAlert/Buttons/Confirm");
                Assert.True(EngineLoop.RunUntil(() => MainPageController.instance != null && MainPageController.instance.alreadyAppear, 20));

                // Back on the map, the finished boss asks for tickets again.
                EngineLoop.RunFor(1f);
                ShopTests.Touch("tap UI Root/Pages/MainPage/subspaceEntry");
                Assert.True(EngineLoop.RunUntil(() => Current is SubspaceStoryMapPage, 10));
                map = (SubspaceStoryMapPage)Current;
                EngineLoop.RunFor(0.3f);
                Assert.False(map.bossCells[0].hpBar.gameObject.activeSelf);
                Assert.True(map.bossCells[0].ticketQtyLabel.gameObject.activeSelf);
            }
        }
    }
}
