/*
 * Plays the death-match mode against a local GameServerProcess. Tests rewrite the season, login
 * and opponent data, start the game and open the death-match page from the main page. From there
 * they fight a whole match, claim a win reward or inspect the finals. The helpers chain:
 * OpenDeathMatch opens the page, OpenRivalsTeamPage opens the team page against the first trial
 * opponent, FillThirdTeam starts the game and fills the third team there, and
 * PlayMatchAgainstRival starts the match and waits for its last team battle. Touches, popup waits
 * and request lookups go through ShopTests' helpers. Every data rewrite happens before
 * StartTests.Start.
 */
using System;
using System.IO;
using System.Linq;
using GameEngine_Battle;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Death match: a whole match to its result page, the win rewards and the finals.</summary>
    [Collection("engine")]
    public class DeathMatchResultTests : EngineTest
    {
        /// <summary>
        /// Forwards to ShopTests.Touch and returns its answer. The win-count test searches that
        /// answer for the shown number.
        /// </summary>
        static string Touch(string line)
        {
            return ShopTests.Touch(line);
        }

        static PageControllerBase Current
        {
            get { return MainGameController.RunningGame.pageManager._currentDisplayConetentLayer; }
        }

        /// <summary>
        /// Taps the main page's entry and waits for the death-match page, then plays one second
        /// more before handing it back.
        /// </summary>
        static DeathMatchMainPage OpenDeathMatch()
        {
            Touch("tap UI Root/Pages/MainPage/deathMatchEntry");
            Assert.True(EngineLoop.RunUntil(() => Current is DeathMatchMainPage, 10));
            EngineLoop.RunFor(1f);
            return (DeathMatchMainPage)Current;
        }

        /// <summary>A third pet, that no death-match team holds yet, for the third team.</summary>
        static void AddThirdPet(GameServerProcess server)
        {
            // Puts pet p3 (pet 1002, level 1) at the head of the login's pets array, matching the
            // text "pets": [ and writing the file back with server.Write.
            string login = File.ReadAllText(Path.Combine(server.DataDir, "auth/login/user.json"));
            server.Write("auth/login/user.json", login.Replace("\"pets\": [", "\"pets\": [{\"pet_serial_id\": \"p3\", \"pet_id\": \"1002\", \"level\": 1, \"star_id\": 0, \"quality\": 0},"));
        }

        /// <summary>The team page against the trial's first opponent (Rival).</summary>
        static DeathMatchTeamArrangementPage OpenRivalsTeamPage()
        {
            OpenDeathMatch();
            // Element0 of the trial list is tapped. The wait needs both the page type and
            // alreadyAppear, and half a second more follows.
            Touch("tap UI Root/Pages/DeathMatchMainPage/m_BattlePanel/trialContainer/scrollModule/_listGrid/Element0");
            Assert.True(EngineLoop.RunUntil(() => Current is DeathMatchTeamArrangementPage p && p.alreadyAppear, 10));
            EngineLoop.RunFor(0.5f);
            return (DeathMatchTeamArrangementPage)Current;
        }

        /// <summary>From the start, the team page against Rival with the third team auto-filled: the third pet and a god.</summary>
        static DeathMatchTeamArrangementPage FillThirdTeam(GameServerProcess server)
        {
            // Ends any battle still current in BattleManager before the new start.
            BattleManager.EndCurrentBattle();
            AddThirdPet(server);
            StartTests.Start(server);
            DeathMatchTeamArrangementPage page = OpenRivalsTeamPage();
            // With team 3 shown, the nav bar's right button fills it. The label then counts 2 of
            // 5: the pet and the god.
            page.SwitchTeam03();
            EngineLoop.RunFor(0.3f);
            NavBar.Instance.navTitleBar.OnClick_RightBtn();
            Assert.True(EngineLoop.RunUntil(() => page.team03BtnLabel.text == "DeathMatch_Team3 (2/5)", 5));
            return page;
        }

        /// <summary>Starts a match against the trial's first opponent (Rival), its three teams filled, and plays it to its end.</summary>
        static BattleObject PlayMatchAgainstRival(GameServerProcess server)
        {
            // The battle button starts the match from the filled team page.
            FillThirdTeam(server).btnBattleClicked();

            // Each team battle plays on its own battle scene; the match ends when a side has won two.
            BattleObject battle = null;
            // GetCurrentBattle is read afresh at each check. The match counts as ended when
            // results.Count has caught up with currentBattle and HasNextBattle is false. Up to 90
            // is allowed for all its battles.
            Assert.True(EngineLoop.RunUntil(() => (battle = BattleManager.GetCurrentBattle()) != null && battle.DeathMatch != null
                && battle.DeathMatch.results.Count == battle.DeathMatch.currentBattle && !battle.DeathMatch.HasNextBattle, 90));
            return battle;
        }

        [Fact]
        public void AMatchIsPlayedTeamBattleByTeamBattleToItsResultPage()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                BattleObject battle = PlayMatchAgainstRival(server);
                // Single: exactly one result page exists in the scene.
                DeathMatchResultPage result = UnityEngine.Object.FindObjectsOfType<DeathMatchResultPage>().Single();
                DeathMatchGameInfo match = battle.DeathMatch;
                // Lose, Win, Win: the second win comes on the third battle, so the team that
                // fought last is the third, holding p3.
                Assert.Equal(new[] { BattleResultStatus.Lose, BattleResultStatus.Win, BattleResultStatus.Win }, match.results.Select(r => r.stauts).ToArray());
                Assert.Equal(new[] { "p3" }, battle.Meta.MyPVPTeam.PetList.Select(p => p.SerialId).ToArray());
                Assert.True(result.winObj.activeSelf && !result.loseObj.activeSelf);
                // A won match shows 1250 score and 30 currency.
                Assert.Equal(("+ 1250", "+ 30"), (result.scoreReward.text, result.currencyReward.text));
                Assert.Equal(new[] { "lose_text", "win_text", "win_text" }, result.battleResultCellList.Take(3).Select(c => c.battleResultSprite.spriteName).ToArray());
                // No stage end is asked for: the chat server holds the match.
                Assert.Empty(ShopTests.Sent(server, "battle//end"));

                // Confirm leads back to the death-match main page, and the game keeps no page to
                // restore.
                result.OnConfirmClicked();
                // Back on the death-match page.
                Assert.True(EngineLoop.RunUntil(() => PagesManager.Instance != null && PagesManager.Instance.navPagesList.LastOrDefault() is DeathMatchMainPage page && page.alreadyAppear, 20));
                Assert.Equal(RestorePageId.Void, MainGameController.RunningGame.RestorePageAction.PageId);
            }
        }

        [Fact]
        public void ATeamSavedWithAGodShowsItAgain()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                // FillThirdTeam leaves team 3 with a pet and a god. TeamEdit saves the teams and
                // calls back once the answer comes.
                FillThirdTeam(server);
                bool saved = false;
                DeathMatchManager.instance.TeamEdit(r => saved = true);
                Assert.True(EngineLoop.RunUntil(() => saved, 5));
                // The death-match page asks for the season again, its teams with it.
                MainGameController.RunningGame.pageManager.PopCurrentLayer();
                Assert.True(EngineLoop.RunUntil(() => Current is DeathMatchMainPage p && p.alreadyAppear, 10));
                MainGameController.RunningGame.pageManager.PopCurrentLayer();
                Assert.True(EngineLoop.RunUntil(() => Current is MainPageController p && p.alreadyAppear, 10));
                // Reopened, team 3 shows as saved: 2 of 5, with one god in the own player's third
                // team.
                DeathMatchTeamArrangementPage page = OpenRivalsTeamPage();
                Assert.Equal("DeathMatch_Team3 (2/5)", page.team03BtnLabel.text);
                Assert.Single(DeathMatchManager.instance.ownPlayer.teams[2].GodList);
            }
        }

        [Fact]
        public void AMatchFightsTheSavedTeamsAgainstTheChosenOpponentsWithTheCardsStatsInPvP()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                DeathMatchTeamArrangementPage page = FillThirdTeam(server);
                // Team 1's card for p1 is read while team 1 is shown: its final max HP and attack.
                page.SwitchTeam01();
                EngineLoop.RunFor(0.5f);
                TeamPetIconController card = page.GetComponentsInChildren<TeamPetIconController>().Single(c => c.hasData && c.PetData.SerialId == "p1");
                float[] stats = { card.finalMHP, card.finalATK };
                page.SwitchTeam03();
                page.btnBattleClicked();
                CoreGameSystem core = null;
                // Waits for the battle's core system to hold the player's pets, meaning the first
                // team battle is under way.
                Assert.True(EngineLoop.RunUntil(() => (core = UnityEngine.Object.FindObjectOfType<CoreGameSystem>()) != null && core._playerPets != null && core._playerPets.Count > 0, 20));
                DeathMatchGameInfo match = BattleManager.GetCurrentBattle().DeathMatch;
                // The saved teams, the third with its god, against Rival's teams of its detail: its first with its god.
                Assert.Equal(new[] { "p1", "p2", "p3" }, match.user.teams.Select(t => t.PetList.Single().SerialId).ToArray());
                Assert.Single(match.user.teams[2].GodList);
                // Rival's first team has a level-20 pet and god 2002.
                Assert.Equal(20, (int)match.opponent.teams[0].PetList.Single().currentLv);
                Assert.Equal("2002", match.opponent.teams[0].GodList.Single().pet_id);
                // The first team's pet fights with the stats its card shows, the PvP multiples on them.
                Pet pet = core._playerPets.Single();
                Assert.Equal(stats, new[] { pet.GetMaxHP(false), pet.GetAttack(false) });
            }
        }

        [Fact]
        public void AReachedWinRewardIsClaimedOnceAndAnUnreachedOneCannotBe()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                StartTests.Start(server);
                OpenDeathMatch();
                // Six wins: the box of five wins is reached, the one of ten is not.
                string bar = "UI Root/Pages/DeathMatchMainPage/m_BattlePanel/trialContainer/exchangeBar/";
                // The screen query on the win count answers with text containing "6".
                Assert.Contains("\"6\"", Touch("screen " + bar + "m_WinCount"));
                DeathMatchWinExchangeBar exchange = UnityEngine.Object.FindObjectsOfType<DeathMatchWinExchangeBar>().Single();
                RewardBoxModule[] boxes = exchange.GetComponentsInChildren<RewardBoxModule>();
                Assert.Equal(new[] { RewardBoxModule.RewardBoxState.Reached, RewardBoxModule.RewardBoxState.Closed }, boxes.Take(2).Select(b => b.BoxState).ToArray());

                // The closed box still opens its popup, but with the claim button disabled.
                boxes[1].OnBoxClicked();
                DeathMatchWinRewardPopup locked = ShopTests.Wait<DeathMatchWinRewardPopup>();
                Assert.False(locked.GetComponentsInChildren<UIButton>().Single(b => b.name == "m_BtnClaim").isEnabled);
                locked.OnClose();
                EngineLoop.RunFor(0.5f);

                // The reached box's popup can claim. The request carries reward_id 1, the box
                // turns Opened, the button disables, the gems become 340, and the first total-win
                // reward is no longer available.
                boxes[0].OnBoxClicked();
                DeathMatchWinRewardPopup popup = ShopTests.Wait<DeathMatchWinRewardPopup>();
                UIButton claim = popup.GetComponentsInChildren<UIButton>().Single(b => b.name == "m_BtnClaim");
                Assert.True(claim.isEnabled);
                popup.OnBtnClaimClicked();
                Assert.True(EngineLoop.RunUntil(() => boxes[0].BoxState == RewardBoxModule.RewardBoxState.Opened, 5));
                Assert.Equal("1", ShopTests.Form(ShopTests.Sent(server, "pvp_death_match/collect_total_win_reward").Single(), "reward_id"));
                Assert.False(claim.isEnabled);
                Assert.Equal(340, MainGameController.RunningGame.playerInfo.GemsAmount);
                Assert.False(DeathMatchManager.instance.totalWinRewardList[0].isAvailable);
            }
        }

        /// <summary>The season in a finals status; the finals players are those of the season's answer.</summary>
        static void SetStatus(GameServerProcess server, DeathMatchType status)
        {
            // Replaces every occurrence of "status": 1, in the season file with the enum's
            // integer.
            string season = File.ReadAllText(Path.Combine(server.DataDir, "pvp_death_match/season_info.json"));
            server.Write("pvp_death_match/season_info.json", season.Replace("\"status\": 1,", "\"status\": " + (int)status + ","));
        }

        [Fact]
        public void TheFinalsShowTheOwnPairingWithItsResultAndTheScheduleDrawsTheBracket()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                SetStatus(server, DeathMatchType.FINAL_32_RESULT);
                StartTests.Start(server);
                DeathMatchMainPage page = OpenDeathMatch();
                // In a finals status the page holds the finals page and no trial page.
                DeathMatchFinalMatchPage finals = page.GetComponentsInChildren<DeathMatchFinalMatchPage>().Single();
                Assert.Empty(page.GetComponentsInChildren<DeathMatchTrialMatchPage>());
                // The own pair of the round of 32: the player went on (16), the rival went out (32).
                Assert.True(EngineLoop.RunUntil(() => finals.playerCells.All(c => c != null && c.playerData != null), 5));
                // Each player cell shows a name and a result sprite: Tester won, Rival lost.
                Assert.Equal(new[] { "Tester Win", "Rival Lose" }, finals.playerCells.Select(c => c.nameLabel.text + " " + c.resultSprite.spriteName).ToArray());
                Assert.Equal(Localization.Format("DeathMatchFinal_Title_Top32", "A"), finals.titleLabel.text);
                // With the round's result in, the replay shows and team editing is off.
                Assert.True(finals.replayCurrectButton.gameObject.activeSelf);
                Assert.False(finals.teamEditButton.isEnabled);
                // A player of the pairing opens its teams.
                finals.playerCells[1].OnClick();
                Assert.True(EngineLoop.RunUntil(() => Current is DeathMatchTeamArrangementPage p && p.alreadyAppear, 10));
                Assert.Equal(3, ((DeathMatchTeamArrangementPage)Current).battleOpponent.teams.Count);
                MainGameController.RunningGame.pageManager.PopCurrentLayer();
                Assert.True(EngineLoop.RunUntil(() => Current is DeathMatchMainPage p && p.alreadyAppear, 10));

                // The third tab opens the schedule. Each name is taken as the last word of its
                // label.
                finals.tabBar.TabBtns[2].ButtonDiClick();
                EngineLoop.RunFor(0.3f);
                DeathMatchFinalsSchedule block = finals.schedulePage.top32Schedules[0];
                Assert.Equal(new[] { "Tester", "Rival", "Challenger", "Climber" }, block.playerNameLabels.Take(4).Select(l => l.text.Split(' ').Last()).ToArray());
                Assert.Equal(Localization.Format("blockTitle", "A"), block.blockLabel.text);
                // The round of 32 is over: its lines light for those who went on, its replays open; the next rounds' stay shut.
                Assert.Equal(new[] { true, false, false, true }, block.top8GlowLines.Take(4).Select(l => l.activeSelf).ToArray());
                Assert.Equal(new[] { true, true, true, true, false }, block.replayButtons.Take(5).Select(b => b.isEnabled).ToArray());
                // The top-4 bracket is not drawn yet, so every name there is masked.
                Assert.All(finals.schedulePage.top4Schedule.playerNameLabels, l => Assert.Equal("????????", l.text));

                // The second replay button opens record f2, whose three battles went Win, Lose,
                // Win.
                block.OnClick_Replay(block.replayButtons[1].gameObject);
                DeathMatchRecordResultPopup record = ShopTests.Wait<DeathMatchRecordResultPopup>();
                Assert.True(EngineLoop.RunUntil(() => record.record != null, 5));
                Assert.Equal("f2", record.record.replayId);
                Assert.Equal(new[] { BattleResultStatus.Win, BattleResultStatus.Lose, BattleResultStatus.Win }, record.record.battles.Select(b => b.stauts).ToArray());
            }
        }

        [Fact]
        public void ALockedFinalsMatchStartsItselfWhenItsStatusEnds()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                // The round of 32 is locked; each finals status lasts 600 s, so the lock (the second
                // status) ends 1200 s after the finals' start: here eight seconds after the login.
                SetStatus(server, DeathMatchType.FINAL_32_LOCK);
                string season = File.ReadAllText(Path.Combine(server.DataDir, "pvp_death_match/season_info.json"));
                // The new prepare time is 1797552000 + 8 - 1200 = 1797550808. The lock then ends
                // at 1797550808 + 1200 = 1797552008, which is 1797552000 + 8.
                server.Write("pvp_death_match/season_info.json", season.Replace("\"final32_prepare_time\": 1798502400", "\"final32_prepare_time\": " + (1797552000 + 8 - 1200)));
                StartTests.Start(server);
                DeathMatchMainPage page = OpenDeathMatch();
                DeathMatchFinalMatchPage finals = page.GetComponentsInChildren<DeathMatchFinalMatchPage>().Single();
                // In its last ten seconds the auto-start countdown stands in for the versus mark.
                Assert.True(EngineLoop.RunUntil(() => finals.autoStartLabel.gameObject.activeSelf, 3));
                Assert.False(finals.versusGo.activeSelf);
                Assert.False(finals.replayCurrectButton.gameObject.activeSelf);
                // Nothing is played before the lock ends.
                Assert.Empty(ShopTests.Sent(server, "pvp_death_match/final/battle_play"));

                // Within ten seconds one battle_play request goes out, pairing the player's id
                // with Rival's.
                Assert.True(EngineLoop.RunUntil(() => ShopTests.Sent(server, "pvp_death_match/final/battle_play").Length == 1, 10));
                Assert.Contains("user_id=s10000000042&opponent_id=s10000000077", ShopTests.Sent(server, "pvp_death_match/final/battle_play").Single());
                // Once played, the status is asked for again.
                int before = ShopTests.Sent(server, "pvp_death_match/season_info").Length;
                Assert.True(EngineLoop.RunUntil(() => ShopTests.Sent(server, "pvp_death_match/season_info").Length > before, 5));
            }
        }

        [Fact]
        public void AfterTheFinalTheScheduleShowsTheChampionAndTheThirdPlaceAndTheMatchTabIsShut()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                SetStatus(server, DeathMatchType.REWARD);
                string season = File.ReadAllText(Path.Combine(server.DataDir, "pvp_death_match/season_info.json"));
                // Tester won the final against Climber; Rival took third place from Challenger.
                server.Write("pvp_death_match/season_info.json", season.Replace("\"name\": \"Tester\", \"prefix\": \"s1\", \"status\": 16", "\"name\": \"Tester\", \"prefix\": \"s1\", \"status\": 1")
                    .Replace("\"name\": \"Rival\", \"prefix\": \"s1\", \"status\": 32", "\"name\": \"Rival\", \"prefix\": \"s1\", \"status\": 3")
                    .Replace("\"name\": \"Challenger\", \"prefix\": \"s1\", \"status\": 32", "\"name\": \"Challenger\", \"prefix\": \"s1\", \"status\": 4")
                    .Replace("\"name\": \"Climber\", \"prefix\": \"s1\", \"status\": 16", "\"name\": \"Climber\", \"prefix\": \"s1\", \"status\": 2"));
                StartTests.Start(server);
                DeathMatchMainPage page = OpenDeathMatch();
                DeathMatchFinalMatchPage finals = page.GetComponentsInChildren<DeathMatchFinalMatchPage>().Single();
                // After the final the schedule shows and the match widget is hidden.
                Assert.True(finals.scheduleWidget.gameObject.activeSelf);
                Assert.False(finals.matchWidget.gameObject.activeSelf);
                // Its match tab is shut.
                finals.tabBar.TabBtns[0].ButtonDiClick();
                Assert.False(finals.matchWidget.gameObject.activeSelf);

                DeathMatchFinalsSchedule top4 = finals.schedulePage.top4Schedule;
                // The top-4 bracket names all four players, and its third-place pair is Rival and
                // Challenger.
                Assert.Equal(new[] { "Tester", "Rival", "Challenger", "Climber" }, top4.playerNameLabels.Take(4).Select(l => l.text.Split(' ').Last()).ToArray());
                Assert.Equal(new[] { "Rival", "Challenger" }, top4.thirdPlayerNameLabels.Select(l => l.text.Split(' ').Last()).ToArray());
                // The final's line goes to the champion's pair, the third place's to Rival's.
                Assert.Equal(new[] { true, false }, top4.finalGlowLines.Take(2).Select(l => l.activeSelf).ToArray());
                Assert.Equal(new[] { true, false }, top4.thirdGlowLines.Take(2).Select(l => l.activeSelf).ToArray());
                // The fifth pet icon of the top-4 bracket is shown.
                Assert.True(top4.petIcons[4].gameObject.activeSelf);
            }
        }

        [Fact]
        public void AMatchLostInTwoTeamBattlesHasNoThirdAndBringsTheLoseCurrencyOnly()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                // The rival's second team is as strong as its first.
                string detail = File.ReadAllText(Path.Combine(server.DataDir, "pvp_death_match/opponent_detail/s10000000077.json"));
                server.Write("pvp_death_match/opponent_detail/s10000000077.json",
                    detail.Replace("\"serial_id\": \"e2\", \"pet_id\": \"1001\", \"level\": 2", "\"serial_id\": \"e2\", \"pet_id\": \"1002\", \"level\": 20"));
                BattleObject battle = PlayMatchAgainstRival(server);
                // Two losses end the match, so the last team fought is the second, holding p2, and
                // no third battle runs.
                Assert.Equal(new[] { BattleResultStatus.Lose, BattleResultStatus.Lose }, battle.DeathMatch.results.Select(r => r.stauts).ToArray());
                Assert.Equal(new[] { "p2" }, battle.Meta.MyPVPTeam.PetList.Select(p => p.SerialId).ToArray());
                DeathMatchResultPage result = UnityEngine.Object.FindObjectsOfType<DeathMatchResultPage>().Single();
                Assert.True(result.loseObj.activeSelf && !result.winObj.activeSelf);
                // A lost match brings 10 currency and no score, leaving the score label empty.
                Assert.Equal("+ 10", result.currencyReward.text);
                Assert.Equal("", result.scoreReward.text);
                Assert.Equal(new[] { "lose_text", "lose_text" }, result.battleResultCellList.Take(2).Select(c => c.battleResultSprite.spriteName).ToArray());
                // Only the rows of the battles fought show.
                Assert.Equal(new[] { true, true, false }, result.battleResultCellList.Select(c => c.gameObject.activeSelf).ToArray());
            }
        }
    }
}
