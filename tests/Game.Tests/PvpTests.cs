/*
 * These tests drive the running game against a local server process: they send text commands
 * through Touch to tap or call things by their UI path, let the engine loop run until a condition
 * holds or a time passes, then check page components and the requests the server received. Each
 * test owns a fresh GameServerProcess inside a using block. Tests that need other data rewrite its
 * JSON files before StartTests.Start, because the login and pages read those files only once the
 * game starts. The death-match tests all enter through OpenDeathMatch, and the team tests go on
 * from there through OpenTeamsAgainstRival.
 */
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
        /// <summary>
        /// Passes the command to ShopTests.Touch and hands back its text reply; the "screen"
        /// commands below use that reply to read a label.
        /// </summary>
        static string Touch(string line)
        {
            return ShopTests.Touch(line);
        }

        /// <summary>
        /// Whatever content layer the running game's page manager currently shows; tests compare
        /// its type to learn which page is up.
        /// </summary>
        static PageControllerBase Current
        {
            get { return MainGameController.RunningGame.pageManager._currentDisplayConetentLayer; }
        }

        /// <summary>
        /// Taps the main page's death-match entry, waits until that page becomes current, then
        /// returns it.
        /// </summary>
        static DeathMatchMainPage OpenDeathMatch()
        {
            Touch("tap UI Root/Pages/MainPage/deathMatchEntry");
            // If the page never turns up within the limit, the assertion fails here, so the cast
            // below cannot fail on a different page.
            Assert.True(EngineLoop.RunUntil(() => Current is DeathMatchMainPage, 10));
            // Keeps the loop running a second longer so the page can draw its children before
            // callers look for them.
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
                // Single also asserts that the trial phase built exactly one trial page.
                DeathMatchTrialMatchPage trial = page.GetComponentsInChildren<DeathMatchTrialMatchPage>().Single();
                // The cells keep the server's order, with the first opponent first;
                // OpenTeamsAgainstRival relies on that when it taps Element0.
                Assert.Equal(new[] { "Rival", "Challenger" }, trial.GetComponentsInChildren<DeathMatchPlayerCell>().Select(c => c.nameLabel.text).ToArray());
                // The count sits in colour markup, as NGUI labels take it: none of the five
                // challenges used.
                Assert.Equal("[B1FF00]0[-]/5", trial.m_LabelChallengeRemain.text);
                Assert.Equal("DeathMatch_Trial", NavBar.Instance.navTitleBar.title.text);
                // In the trial phase the classic page is never built.
                Assert.Empty(page.GetComponentsInChildren<DeathMatchClassicMatchPage>());
                // The ranking and shop tabs' panels start hidden: neither is asked for before its tab.
                Assert.Empty(ShopTests.Sent(server, "pvp_death_match/top_ranking").Concat(ShopTests.Sent(server, "pvp_death_match/user_shop_record")));

                // Switching tabs swaps the panels, so the trial page leaves the hierarchy and the
                // ranking page enters it.
                Touch("tap UI Root/Pages/DeathMatchMainPage/TabBar/Leaderboard/Button");
                EngineLoop.RunFor(0.5f);
                Assert.Empty(page.GetComponentsInChildren<DeathMatchTrialMatchPage>());
                Assert.Single(page.GetComponentsInChildren<DeathMatchRankingPage>());
                // The title bar shows the tab's title.
                Assert.Equal(Localization.Get("leaderBoard"), NavBar.Instance.navTitleBar.title.text);
            }
        }
    
        [Fact]
        public void TheDeathMatchRecordsRankingAndShopDrawTheirDataAndAPurchaseCountsDown()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                StartTests.Start(server);
                DeathMatchMainPage page = OpenDeathMatch();
                // A "call" command runs the named method on the object at the quoted path instead
                // of simulating a tap.
                Touch("call \"UI Root/Pages/DeathMatchMainPage/m_BattlePanel\" OnBtnBattleRecordClick");
                DeathMatchRecordPopup records = ShopTests.Wait<DeathMatchRecordPopup>();
                // The records arrive from the server, so the test waits for both cells rather than
                // checking at once.
                Assert.True(EngineLoop.RunUntil(() => records.GetComponentsInChildren<DeathMatchPlayerCell>().Length == 2, 5));
                // Each entry pairs the opponent's name with the sprite name of its win or lose
                // mark.
                Assert.Equal(new[] { "Challenger Win", "Rival Lose" }, records.GetComponentsInChildren<DeathMatchPlayerCell>().Select(c => c.nameLabel.text + " " + c.resultSprite.spriteName).ToArray());
                // The second cell is Rival's lost record; its popup lists that match's three team
                // battles.
                records.GetComponentsInChildren<DeathMatchPlayerCell>()[1].OnClick();
                DeathMatchRecordResultPopup result = ShopTests.Wait<DeathMatchRecordResultPopup>();
                Assert.Equal(new[] { BattleResultStatus.Lose, BattleResultStatus.Lose, BattleResultStatus.Win }, result.record.battles.Select(b => b.stauts).ToArray());

                // The leaderboard lists by rank, whatever the answer's order.
                Touch("tap UI Root/Pages/DeathMatchMainPage/TabBar/Leaderboard/Button");
                DeathMatchRankingPage ranking = page.GetComponentsInChildren<DeathMatchRankingPage>().Single();
                // The ranking list fills asynchronously, so the test waits for its three entries
                // before reading the cells.
                Assert.True(EngineLoop.RunUntil(() => ranking.rankingList.Count == 3, 5));
                Assert.Equal(new[] { "Rival", "Challenger", "Climber" }, ranking.GetComponentsInChildren<DeathMatchPlayerCell>().Select(c => c.nameLabel.text).ToArray());
                // The player's own rank comes from the ranking answer, separate from the listed
                // entries.
                Assert.Equal("12", ranking.ownRankLabel.text);

                Touch("tap UI Root/Pages/DeathMatchMainPage/TabBar/Shop/Button");
                DeathMatchShopPage shop = page.GetComponentsInChildren<DeathMatchShopPage>().Single();
                // The shop asks for its items when its tab opens; the test waits for both to load.
                Assert.True(EngineLoop.RunUntil(() => shop.shopCellGroup.Items.Count == 2, 5));
                Assert.Equal("400", shop.pointLabel.text);
                string cell = "UI Root/Pages/DeathMatchMainPage/m_ShopPanel/shopCellGroup/grid/Cell1/";
                // The reply to "screen" holds the label's text in quotes: seven of ten left to
                // buy.
                Assert.Contains("\"7/10\"", Touch("screen " + cell + "amountLabel"));
                Touch("tap " + cell.TrimEnd('/'));
                ShopTests.Wait<MultiPurchasePopup>().OnBtnConfirmClicked();
                // Buying one unit costing 50 points takes the balance from 400 to 350.
                Assert.True(EngineLoop.RunUntil(() => shop.pointLabel.text == "350", 5));
                // Form joins the chosen form fields with spaces: gift 1, amount 1, cost 50.
                Assert.Equal("1 1 50", ShopTests.Form(ShopTests.Sent(server, "pvp_death_match/purchase").Single(), "gift_id", "amount", "cost"));
                // The stock label drops by the one unit bought, from 7/10 to 6/10.
                Assert.Contains("\"6/10\"", Touch("screen " + cell + "amountLabel"));
            }
        }
    
        /// <summary>The team page against the trial's first opponent (Rival).</summary>
        static DeathMatchTeamArrangementPage OpenTeamsAgainstRival()
        {
            // Element0 is the trial list's first opponent cell.
            OpenDeathMatch();
            Touch("tap UI Root/Pages/DeathMatchMainPage/m_BattlePanel/trialContainer/scrollModule/_listGrid/Element0");
            // alreadyAppear is the page's own flag for having finished appearing, which is more
            // than just being current.
            Assert.True(EngineLoop.RunUntil(() => Current is DeathMatchTeamArrangementPage p && p.alreadyAppear, 10));
            EngineLoop.RunFor(0.5f);
            return (DeathMatchTeamArrangementPage)Current;
        }

        [Fact]
        public void TheThirdTeamIsFilledWithTheStrongestFreePetAndTheTeamsAreSavedBeforeTheMatch()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                // A third pet, that no death-match team holds yet.
                string login = File.ReadAllText(Path.Combine(server.DataDir, "auth/login/user.json"));
                // Puts pet p3 at the front of the login's pets array by rewriting the array's
                // opening text; if that exact text were missing, Replace would leave the file as
                // it was.
                server.Write("auth/login/user.json", login.Replace("\"pets\": [", "\"pets\": [{\"pet_serial_id\": \"p3\", \"pet_id\": \"1002\", \"level\": 1, \"star_id\": 0, \"quality\": 0},"));
                StartTests.Start(server);
                DeathMatchTeamArrangementPage page = OpenTeamsAgainstRival();
                Assert.Equal("Rival", page.battleOpponent.name);
                // The third team starts with none of its five slots filled.
                Assert.Equal("DeathMatch_Team3 (0/5)", page.team03BtnLabel.text);

                // With an empty team the match does not start.
                page.SwitchTeam03();
                EngineLoop.RunFor(0.3f);
                page.btnBattleClicked();
                EngineLoop.RunFor(0.3f);
                // No team update was sent, which shows the empty team stopped the match before any
                // request.
                Assert.Empty(ShopTests.Sent(server, "pvp_death_match/update_death_match_team"));
                // The nav bar's right button fills the selected team; the count reaching 2/5 shows
                // pet p3 and one god went in.
                NavBar.Instance.navTitleBar.OnClick_RightBtn();
                Assert.True(EngineLoop.RunUntil(() => page.team03BtnLabel.text == "DeathMatch_Team3 (2/5)", 5));
                // teams[2] is the third team, which holds p3, the only pet no other team uses.
                Assert.Equal("p3", DeathMatchManager.instance.ownPlayer.teams[2].PetList.Single().SerialId);
                page.btnBattleClicked();
                Assert.True(EngineLoop.RunUntil(() => ShopTests.Sent(server, "pvp_death_match/update_death_match_team").Length == 1, 5));
                // Spaces are removed so the check ignores the JSON's formatting; the three teams
                // are sent in order, with the god 2001 in the third.
                Assert.Equal("[{\"pets\":[\"p1\"],\"gods\":[]},{\"pets\":[\"p2\"],\"gods\":[]},{\"pets\":[\"p3\"],\"gods\":[\"2001\"]}]", ShopTests.Form(ShopTests.Sent(server, "pvp_death_match/update_death_match_team").Single(), "teams").Replace(" ", ""));
            }
        }
    
        [Fact]
        public void TheMatchStartsOverTheChatSocketAndItsFirstTeamBattleIsPlayedAgainstTheOpponentsTeam()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                string login = File.ReadAllText(Path.Combine(server.DataDir, "auth/login/user.json"));
                server.Write("auth/login/user.json", login.Replace("\"pets\": [", "\"pets\": [{\"pet_serial_id\": \"p3\", \"pet_id\": \"1002\", \"level\": 1, \"star_id\": 0, \"quality\": 0},"));
                StartTests.Start(server);
                DeathMatchTeamArrangementPage page = OpenTeamsAgainstRival();
                page.SwitchTeam03();
                EngineLoop.RunFor(0.3f);
                NavBar.Instance.navTitleBar.OnClick_RightBtn();
                Assert.True(EngineLoop.RunUntil(() => page.team03BtnLabel.text == "DeathMatch_Team3 (2/5)", 5));
                page.btnBattleClicked();
                // Assigned inside the wait's lambda so the asserts below can use the battle core
                // that was found.
                GameSystem_LinkMatch core = null;
                // The wait ends only once the link-match core exists and the opponent's team has
                // loaded, within a limit of 30.
                Assert.True(EngineLoop.RunUntil(() => (core = UnityEngine.Object.FindObjectOfType<GameSystem_LinkMatch>()) != null && core.GetTeam(false, true).Count > 0, 30));
                // The first team battle pits team one's single pet p1 against the opponent's pet
                // 1002.
                Assert.Equal(new[] { "p1" }, core.GetPlayerTeam().Select(p => p.PetData.SerialId).ToArray());
                Assert.Equal(new[] { "1002" }, core.GetTeam(false, true).Select(p => p.PetData.pet_id).ToArray());
                // The player's one pet falls to the stronger rival in a few rounds, played by themselves.
                // Its loss shows on the team battle's result page; the match goes on.
                Assert.True(EngineLoop.RunUntil(() => UnityEngine.Object.FindObjectsOfType<DeathMatchResultPage>().Length == 1, 30));
                // Every one of the player's pets is dead by the time the result page shows.
                Assert.True(core.GetPlayerTeam().All(p => !p.IsAlive()));
                // Exactly one result is recorded so far, the first team battle's loss.
                Assert.Equal(new[] { BattleResultStatus.Lose }, core._currentBattle.DeathMatch.results.Select(r => r.stauts).ToArray());
            }
        }

        [Fact]
        public void TheTowerIsEnteredWithItsPoolShowsItsRoomsAnEnemyTeamAndItsShopSells()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                // Six more pets, so the pool reaches the least the tower takes (8).
                string login = File.ReadAllText(Path.Combine(server.DataDir, "auth/login/user.json"));
                // Range(3, 6) yields p3 to p8; with the login's p1 and p2 that makes the eight the
                // assertion below expects.
                string pets = string.Concat(Enumerable.Range(3, 6).Select(i => "{\"pet_serial_id\": \"p" + i + "\", \"pet_id\": \"1001\", \"level\": 1, \"star_id\": 0, \"quality\": 0},"));
                server.Write("auth/login/user.json", login.Replace("\"pets\": [", "\"pets\": [" + pets));
                StartTests.Start(server);
                Touch("tap UI Root/Pages/MainPage/pvpTowerEntry");
                Assert.True(EngineLoop.RunUntil(() => Current is PVPTowerMemberSelectionPage, 10));
                EngineLoop.RunFor(1f);
                Assert.Equal(8, PVPTowerManager.instance.playerPetPool.Count);
                // Each pet of the pool shows on the page and in its team editor.
                Assert.Equal(8, Current.GetComponentsInChildren<PetIconController_v2>().Count(i => i.PetData != null));
                // Opens the tower's team editor through its method, which should list the same
                // pool.
                Touch("call \"UI Root/Pages/PVPTowerMemberSelectionPage\" OpenTeamEdit");
                Assert.True(EngineLoop.RunUntil(() => Current is TeamArrangementPage p && p.alreadyAppear, 10));
                Assert.Equal(8, ((TeamArrangementPage)Current).TeamController.CurrentTeamInfoContainer.PetIconList.Count(c => c.PetData != null));
                // Confirming returns to the selection page, where the pool is checked again.
                Touch("call \"UI Root/Pages/TeamArrangementPage\" btnConfirmClicked");
                Assert.True(EngineLoop.RunUntil(() => Current is PVPTowerMemberSelectionPage, 10));
                EngineLoop.RunFor(1f);
                // A pet out of action points cannot join a tower battle.
                Assert.True(PVPTowerManager.instance.PetCanJoinTeam("p1"));
                Assert.False(PVPTowerManager.instance.PetCanJoinTeam("p2"));

                ((PVPTowerMemberSelectionPage)Current).OnEnterGame();
                Assert.True(EngineLoop.RunUntil(() => Current is PVPTowerPage, 10));
                EngineLoop.RunFor(1f);
                // Entering sends the tower's init request exactly once.
                Assert.Single(ShopTests.Sent(server, "pvp_tower/init_pvp_tower"));
                PVPTowerPage tower = (PVPTowerPage)Current;
                // Room 2 is the one to fight: room 1 done, rooms 3 on locked.
                Assert.Equal(new[] { "1 done", "2 open", "3 locked", "4 locked", "5 locked" },
                    tower.icons.Select(i => i.levelLabel.text + (i.completed.gameObject.activeSelf ? " done" : i.locker.gameObject.activeSelf ? " locked" : " open")).ToArray());

                // icons[2] is the third room, the first locked one; clicking it still opens the
                // enemy detail with a null argument.
                tower.icons[2].OnIconClicked(null);
                PVPTowerEnemyDetailPopup detail = ShopTests.Wait<PVPTowerEnemyDetailPopup>();
                Assert.Equal(("Keeper", "3"), (detail.nameLabel.text, detail.levelLabel.text));
                Assert.Single(detail.petIcons);
                // The room's two rewards in order: 3000 and 5.
                Assert.Equal(new[] { 3000, 5 }, detail.battle.rewards.Select(r => r.Value).ToArray());
                detail.OnClose();

                tower.SwitchToShopPage();
                Assert.True(EngineLoop.RunUntil(() => Current is PVPTowerShopPage p && p.alreadyAppear, 10));
                PVPTowerShopPage shop = (PVPTowerShopPage)Current;
                Assert.Equal("500", shop.pointLabel.text);
                // Stock left per product: four of the first, two of the second.
                Assert.Equal(new[] { 4, 2 }, shop.shopCellGroup.Items.Select(i => i.currentAmount).ToArray());
                shop.OnProductClicked(null, shop.shopCellGroup.Items[0]);
                ShopTests.Wait<MultiPurchasePopup>().OnBtnConfirmClicked();
                // One unit at 100 points takes the balance from 500 to 400.
                Assert.True(EngineLoop.RunUntil(() => shop.pointLabel.text == "400", 5));
                Assert.Equal("1 1 100", ShopTests.Form(ShopTests.Sent(server, "pvp_tower/purchase").Single(), "gift_id", "amount", "cost"));
                // The first product's stock falls from 4 to 3.
                Assert.Equal(3, shop.shopCellGroup.Items[0].currentAmount);
                // Its filter popup without the Item kind leaves the pet fragment.
                Touch("tap UI Root/NavBar/navTitleBar/sortBtn/button");
                // The filter's buttons are named after the enum's integer value, so the path is
                // built from the Item member.
                Touch("tap UI Root/Pages/PVPTowerShopPage(Clone)/ItemFilterPopup(Clone)/sortingFilter/Filter_" + (int)ItemFilterPopup.FilterEnum.Item);
                ShopTests.Wait<ItemFilterPopup>().OnClose();
                // Once Item is filtered out, one product stays, and it is a pet fragment.
                Assert.Equal(RewardType.PetFragment, shop.shopCellGroup.Items.Single().rewardData.RewardType);
            }
        }
    
        [Fact]
        public void TheClassicLeagueOpensWhenItsStartPassesAndListsOpponentsToAQualifiedPlayer()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                // The league is in preparation; its start is ten seconds before the server's time.
                string season = File.ReadAllText(Path.Combine(server.DataDir, "pvp_death_match/season_info.json"));
                // Status 1 becomes 2, the classic start moves, and a qualified stage is added
                // after total_win so the player may see opponents.
                server.Write("pvp_death_match/season_info.json", season.Replace("\"status\": 1,", "\"status\": 2,")
                    .Replace("\"classic_start_time\": 1797984000", "\"classic_start_time\": 1797551990").Replace("\"total_win\": 6,", "\"total_win\": 6, \"qualified_stage\": 1,"));
                StartTests.Start(server);
                DeathMatchMainPage page = OpenDeathMatch();
                // With the changed season the main page opens on the classic league instead of the
                // trial.
                Assert.Equal("DeathMatch_Classic", page.Title);
                DeathMatchClassicMatchPage classic = page.GetComponentsInChildren<DeathMatchClassicMatchPage>().Single();
                Assert.True(EngineLoop.RunUntil(() => classic.GetComponentsInChildren<DeathMatchPlayerCell>().Length == 2, 5));
                // The phase is already FIXURE_START because the start time has passed.
                Assert.Equal(GameEngine_Battle.DeathMatchType.FIXURE_START, DeathMatchManager.instance.PhaseStatus);
                // A qualified player does not get the classic notice.
                Assert.False(classic.noticeForClassic.gameObject.activeSelf);
                Assert.Empty(page.GetComponentsInChildren<DeathMatchTrialMatchPage>());

                // The league's end passes with the page open: the page is rebuilt, the opponents' answer
                // tells the league has ended, and the countdown goes on to the finals' start (a day on).
                string opponents = File.ReadAllText(Path.Combine(server.DataDir, "pvp_death_match/opponents.json"));
                // Adds a status of 4 to the opponents' answer by dropping the object's first
                // character, its opening brace, and putting the new field in front.
                server.Write("pvp_death_match/opponents.json", "{\"status\": 4," + opponents.TrimStart().Substring(1));
                // Moves the server clock to five seconds past the classic end: for an end 100
                // seconds away, the time jumps by 105.
                GameTime.Instance.SetServerTime(GameTime.Instance.ServerUnixForCountDown + (long)(DeathMatchManager.instance.classicEndTime - GameTime.Instance.ServerTime).TotalSeconds + 5);
                // The remaining-time label is read from the battle page before the clock passes
                // the end.
                UILabel remain = page.GetComponentInChildren<DeathMatchBattlePage>().m_LabeRemainTime;
                // The phase turns to FIXURE_END once the end is past and the opponents' answer
                // with status 4 is loaded.
                Assert.True(EngineLoop.RunUntil(() => DeathMatchManager.instance.PhaseStatus == GameEngine_Battle.DeathMatchType.FIXURE_END, 5));
                // A countdown just under one day starts with 23:59, which shows it now runs to the
                // finals' start.
                Assert.True(EngineLoop.RunUntil(() => remain.text.StartsWith("23:59:"), 5));
            }
        }
    }
}
