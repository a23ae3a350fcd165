using System;
using System.IO;
using System.Linq;
using GameEngine_Battle;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Death match, PvP tower and replays, from the main page's entries.</summary>
    [Collection("engine")]
    public class PvpTests : EngineTest
    {
        static string Touch(string line)
        {
            return ShopTests.Touch(line);
        }

        static PageControllerBase Current
        {
            get { return MainGameController.RunningGame.pageManager._currentDisplayConetentLayer; }
        }

        static DeathMatchMainPage OpenDeathMatch()
        {
            Touch("tap UI Root/Pages/MainPage/deathMatchEntry");
            Assert.True(EngineLoop.RunUntil(() => Current is DeathMatchMainPage, 10));
            EngineLoop.RunFor(1f);
            return (DeathMatchMainPage)Current;
        }

        [Fact]
        public void TheDeathMatchEntryShowsTheTrialWithItsOpponentsAndTabs()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                StartTests.Start(server);
                DeathMatchMainPage page = OpenDeathMatch();
                DeathMatchTrialMatchPage trial = page.GetComponentsInChildren<DeathMatchTrialMatchPage>().Single();
                Assert.Equal(new[] { "Rival", "Challenger" }, trial.GetComponentsInChildren<DeathMatchPlayerCell>().Select(c => c.nameLabel.text).ToArray());
                Assert.Equal("[B1FF00]3[-]/5", trial.m_LabelChallengeRemain.text);
                Assert.Equal("DeathMatch_Trial", page.Title);
                Assert.Empty(page.GetComponentsInChildren<DeathMatchClassicMatchPage>());

                Touch("tap UI Root/Pages/DeathMatchMainPage/TabBar/Leaderboard/Button");
                EngineLoop.RunFor(0.5f);
                Assert.Empty(page.GetComponentsInChildren<DeathMatchTrialMatchPage>());
                Assert.Single(page.GetComponentsInChildren<DeathMatchRankingPage>());
            }
        }
    
        [Fact]
        public void TheDeathMatchRecordsRankingAndShopDrawTheirDataAndAPurchaseCountsDown()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                StartTests.Start(server);
                DeathMatchMainPage page = OpenDeathMatch();
                Touch("call \"UI Root/Pages/DeathMatchMainPage/m_BattlePanel\" OnBtnBattleRecordClick");
                DeathMatchRecordPopup records = ShopTests.Wait<DeathMatchRecordPopup>();
                Assert.True(EngineLoop.RunUntil(() => records.GetComponentsInChildren<DeathMatchPlayerCell>().Length == 2, 5));
                Assert.Equal(new[] { "Challenger Win", "Rival Lose" }, records.GetComponentsInChildren<DeathMatchPlayerCell>().Select(c => c.nameLabel.text + " " + c.resultSprite.spriteName).ToArray());
                records.GetComponentsInChildren<DeathMatchPlayerCell>()[1].OnClick();
                DeathMatchRecordResultPopup result = ShopTests.Wait<DeathMatchRecordResultPopup>();
                Assert.Equal(new[] { BattleResultStatus.Lose, BattleResultStatus.Lose, BattleResultStatus.Win }, result.record.battles.Select(b => b.stauts).ToArray());

                // The leaderboard lists by rank, whatever the answer's order.
                Touch("tap UI Root/Pages/DeathMatchMainPage/TabBar/Leaderboard/Button");
                DeathMatchRankingPage ranking = page.GetComponentsInChildren<DeathMatchRankingPage>().Single();
                Assert.True(EngineLoop.RunUntil(() => ranking.rankingList.Count == 3, 5));
                Assert.Equal(new[] { "Rival", "Challenger", "Climber" }, ranking.GetComponentsInChildren<DeathMatchPlayerCell>().Select(c => c.nameLabel.text).ToArray());
                Assert.Equal("12", ranking.ownRankLabel.text);

                Touch("tap UI Root/Pages/DeathMatchMainPage/TabBar/Shop/Button");
                DeathMatchShopPage shop = page.GetComponentsInChildren<DeathMatchShopPage>().Single();
                Assert.True(EngineLoop.RunUntil(() => shop.shopCellGroup.Items.Count == 2, 5));
                Assert.Equal("400", shop.pointLabel.text);
                string cell = "UI Root/Pages/DeathMatchMainPage/m_ShopPanel/shopCellGroup/grid/Cell1/";
                Assert.Contains("\"7/10\"", Touch("screen " + cell + "amountLabel"));
                Touch("tap " + cell.TrimEnd('/'));
                ShopTests.Wait<MultiPurchasePopup>().OnBtnConfirmClicked();
                Assert.True(EngineLoop.RunUntil(() => shop.pointLabel.text == "350", 5));
                Assert.Equal("1 1 50", ShopTests.Form(ShopTests.Sent(server, "pvp_death_match/purchase").Single(), "gift_id", "amount", "cost"));
                Assert.Contains("\"6/10\"", Touch("screen " + cell + "amountLabel"));
            }
        }
    }
}
