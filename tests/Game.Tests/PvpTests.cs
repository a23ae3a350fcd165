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
    }
}
