/*
 * Drives the running game through its chapter map, stage detail, sweeps, explore quests,
 * expeditions and story messages against a GameServerProcess. Each test creates its own server and
 * starts the game with StartTests.Start. It then acts through Player.Run commands or direct
 * component calls, and polls EngineLoop.RunUntil until the expected page, popup or request
 * appears. The private helpers share that pattern: Current reads the page manager's current layer,
 * Asked searches the server's request log, and OpenMap, Shown, AlertShows and Confirm wrap the
 * waits and taps the tests repeat. The class is in the "engine" xUnit collection, so its tests do
 * not run in parallel with other tests in that collection.
 */
using System;
using System.IO;
using System.Linq;
using GameEngine_Battle;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The chapter map, a stage's detail, sweeps, explore, expeditions and stories, from the start.</summary>
    [Collection("engine")]
    public class StageTests : EngineTest
    {
        /// <summary>
        /// Swaps Console.Out for a StringWriter while Player.Run executes, so whatever the command
        /// prints comes back as the return value. The finally block puts the previous writer back
        /// even when Run throws; without it, all later console output in the run would go into this
        /// discarded writer.
        /// </summary>
        static string Touch(string line)
        {
            StringWriter output = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(output);
            try { Player.Run(line); }
            finally { Console.SetOut(console); }
            return output.ToString();
        }

        static PageControllerBase Current
        {
            // Reads the page manager's field under its own spelling; every page check in these
            // tests goes through this property.
            get { return MainGameController.RunningGame.pageManager._currentDisplayConetentLayer; }
        }

        static bool Asked(GameServerProcess server, string request)
        {
            // Matches by prefix, so "GET chapter/2/0" also matches a logged line that carries more
            // text after the path, such as a query or body. The list is read while holding its own
            // lock.
            lock (server.Requests) return server.Requests.Any(r => r.StartsWith(request));
        }

        /// <summary>The main page's stage entry: the map of the chapter after the last completed one.</summary>
        static ChapterMap OpenMap(string chapter = "2")
        {
            Touch("tap UI Root/Pages/MainPage/stageEntry");
            // The chapter page can become current before its data has arrived, so the wait also
            // requires the expected ChapterId and a non-null chapterData. Without that, the map
            // returned could still be the previous chapter or have no data yet.
            Assert.True(EngineLoop.RunUntil(() => Current is ChapterMap m && m.ChapterId == chapter && m.chapterData != null, 10));
            return (ChapterMap)Current;
        }

        static T Shown<T>() where T : UnityEngine.Object
        {
            T found = null;
            // The lambda assigns the lookup result to found as it tests it, so the object that
            // ended the wait is returned without a second search. On timeout the assertion message
            // names the type that never appeared.
            Assert.True(EngineLoop.RunUntil(() => (found = UnityEngine.Object.FindObjectOfType<T>()) != null, 10), typeof(T).Name + " never showed");
            return found;
        }

        static bool AlertShows(string text)
        {
            GameObject panel = GameObject.Find("UI Root/UIAlert-Panel");
            // Passing true includes labels on inactive children. The text must match exactly, and
            // these tests pass the alert's key, such as "PurchaseAP". The method returns false
            // when no alert panel exists.
            return panel != null && panel.GetComponentsInChildren<UILabel>(true).Any(l => l.text == text);
        }

        static void Confirm()
        {
            // Runs the engine for 0.3 first so that an alert opened just before is in place when
            // its Confirm button is tapped by path.
            EngineLoop.RunFor(0.3f);
            Touch("tap UI Root/UIAlert-Panel/UIAlert/Buttons/Confirm");
        }

        [Fact]
        public void TheStageEntryOpensTheCurrentChapterWhichPagesAndSwitchesDifficulty()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                StartTests.Start(server);
                ChapterMap map = OpenMap();
                // OpenMap's default chapter "2" is fetched as chapter/2/0; the trailing 0 goes
                // with the normal difficulty, and the hard view below is fetched as chapter/1/1.
                Assert.True(Asked(server, "GET chapter/2/0"));
                Assert.Equal("The Misty Lake", map.Title);
                // Only active icons are compared, so pooled icons that are hidden do not count;
                // chapter 2 shows exactly two stages.
                Assert.Equal(new[] { StageSelectionStatus.StatusCleared, StageSelectionStatus.StatusCurrent },
                    map._stageIcons.Where(i => i.gameObject.activeSelf).Select(i => i.Status));
                // The current stage is open to taps; 4 crowns of the 2 stages' 6 are won.
                Assert.True(map._stageIcons[1].GetComponent<BoxCollider>().enabled);
                Assert.Equal("4/6", map.chapterCrownProgress.progressLabel.text);

                // The left arrow moves to the previous chapter, 1, which is fetched again from the
                // server rather than reused.
                Touch("call UI Root/Pages/ChapterMap/m_ArrowController OnClick_Left");
                Assert.True(EngineLoop.RunUntil(() => Current is ChapterMap m && m.ChapterId == "1" && m.chapterData != null, 10));
                Assert.True(Asked(server, "GET chapter/1/0"));
                Touch("call \"UI Root/Pages/ChapterMap/DifficultButtonBar(Clone)\" HardButtonClick");
                // The wait keys on chapterData.difficulty rather than the chapter id, because the
                // id stays "1" while the data is reloaded for Hard.
                Assert.True(EngineLoop.RunUntil(() => Current is ChapterMap m && m.chapterData != null && m.chapterData.difficulty == ChapterDifficulty.Hard, 10));
                map = (ChapterMap)Current;
                Assert.True(Asked(server, "GET chapter/1/1"));
                // The stage after an uncleared one is locked and takes no taps.
                Assert.Equal(StageSelectionStatus.StatusLocked, map._stageIcons[1].Status);
                Assert.False(map._stageIcons[1].GetComponent<BoxCollider>().enabled);
            }
        }

        [Fact]
        public void AStageIconShowsItsDetailAndTheBattleGoesToFriendSelection()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                StartTests.Start(server);
                OpenMap();
                // The tap lands on the icon clone found at that path, which opens stage 202, as
                // the request check below shows.
                Touch("tap UI Root/Pages/ChapterMap/iconParent/NewStageSelectionIcon(Clone)");
                StageDetailPopup detail = Shown<StageDetailPopup>();
                Assert.True(Asked(server, "GET stage/202"));
                Assert.Equal("Reed Maze", detail.nameLabel.text);
                Assert.Equal("5", detail.needAPLabel.text);
                Assert.Equal(2, detail.rewardGrid.GetComponentsInChildren<RewardIconController>().Length);
                Assert.Equal("UI_Sort_Water", detail.petRestrictionGrid.GetComponentsInChildren<PetRestrictionIcon>()[0].typeIcon.spriteName);
                Assert.Equal("No blue pet in the team", detail.targetLabels[2].text);
                Assert.True(detail.sweepBtn.isEnabled);

                // Pressing battle selects the stage's battle 20201 and hands the same BattleObject
                // to FriendSelectionPage, which the last assertion checks by equality.
                detail.BattleButtonClick();
                Assert.True(EngineLoop.RunUntil(() => Current is FriendSelectionPage, 10));
                Assert.Equal("20201", BattleManager.GetCurrentBattle().BattleId);
                Assert.Equal(BattleManager.GetCurrentBattle(), ((FriendSelectionPage)Current).battle);
            }
        }

        [Fact]
        public void TooLittleApOffersApWhoseRefillGoesOnToTheBattleAndAClosedTimeSlotRefusesIt()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                // Clears any battle left over from an earlier test so that the Assert.Null checks
                // below start from no current battle.
                BattleManager.EndCurrentBattle();
                string closed = "\"timeslot_detail\": {\"type\": 1, \"start_datetime\": \"2020-01-01 00:00:00\", \"end_datetime\": \"2020-01-02 00:00:00\"}, ";
                // Inserts a timeslot_detail object into the server's stage/202.json just before
                // its "ap_require": 8 field; the Replace only takes effect where that exact text,
                // spacing included, is found. This happens before StartTests.Start so the game
                // reads the changed data.
                server.Write("stage/202.json", File.ReadAllText(Path.Combine(server.DataDir, "stage/202.json")).Replace("\"ap_require\": 8,", closed + "\"ap_require\": 8,"));
                StartTests.Start(server);
                OpenMap();
                Touch("tap UI Root/Pages/ChapterMap/iconParent/NewStageSelectionIcon(Clone)");
                StageDetailPopup detail = Shown<StageDetailPopup>();
                // AP is set to 2 after the popup is shown, below what the battle asks, so pressing
                // battle offers an AP purchase instead of starting.
                MainGameController.RunningGame.playerInfo.APAmount = 2;
                detail.BattleButtonClick();
                EngineLoop.RunFor(0.3f);
                Assert.True(AlertShows("PurchaseAP"));
                Assert.Null(BattleManager.GetCurrentBattle());
                // Once the refill has come, the battle goes on, though the popup that asked is gone.
                Confirm();
                Assert.True(EngineLoop.RunUntil(() => Current is FriendSelectionPage, 10));
                // After the refill the player's AP is 65, and the battle has started even though
                // the popup that asked has been closed.
                Assert.Equal(65, MainGameController.RunningGame.playerInfo.APAmount);
                BattleManager.EndCurrentBattle();

                // The stage's second battle, whose only time slot has ended.
                BattleObject second = null;
                // Fetches the stage's battle list through a StageObject parsed from just a
                // stage_id. The callback stores the second entry, index 1, and the following wait
                // polls until it has arrived.
                MainGameController.RunningGame.GetStageBattleList(new StageObject(SimpleJSON.JSON.Parse("{\"stage_id\": \"202\"}")), list => second = list[1]);
                Assert.True(EngineLoop.RunUntil(() => second != null, 10));
                // AP is raised to 25 so that AP cannot be what refuses this battle; only its time
                // slot can.
                MainGameController.RunningGame.playerInfo.APAmount = 25;
                // The popup is built anew from its prefab, because the earlier one is gone, and
                // set up directly with the second battle.
                detail = CommonMethod.ShowPopUpPage(Resources.Load("Prefabs/Pages UI/StageSelection/StageDetailPopup") as GameObject).GetComponent<StageDetailPopup>();
                detail.Setup(second);
                detail.enterBattle(second);
                EngineLoop.RunFor(0.3f);
                Assert.True(AlertShows("battleClosed"));
                Assert.Null(BattleManager.GetCurrentBattle());
            }
        }

        [Fact]
        public void ARedirectedStageIsSweptWithTicketsUnlessItsCrownsAreMissing()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                StartTests.Start(server);
                // Writes a redirect setting that maps item key 3001 (type 6) to a single way:
                // chapter 2, stage 202, battle 20201.
                string setting = Path.Combine(Application.persistentDataPath, "redirect.json");
                File.WriteAllText(setting, "[{\"type\": 6, \"key\": \"3001\", \"ways\": [{\"chapter\": \"2\", \"stage\": \"202\", \"battle\": \"20201\"}]}]");
                // The finally block below reloads RedirectSetting whether or not the assertions
                // pass, so later tests do not keep this setting.
                RedirectSetting.Instance.Load(setting);
                try
                {
                    Utility.ShowAssetRedirect(RewardType.Item, "3001", null);
                    EngineLoop.RunFor(0.3f);
                    // Invokes the first way cell's onClick handler directly with a null argument
                    // rather than tapping it by path.
                    UIEventListener.Get(Shown<RedirectPopup>().wayGrid.transform.GetChild(0).gameObject).onClick(null);
                    BattleSelectionCell cell = null;
                    Assert.True(EngineLoop.RunUntil(() => (cell = UnityEngine.Object.FindObjectOfType<BattleSelectionCell>()) != null && cell.BattleObj != null
                        && cell.NameLabel.text == "Reed Maze", 10));
                    // The missions and restrictions hide the battle button; back at the detail it shows again.
                    cell.SwitchDisplayMode();
                    Assert.False(cell.battleButton.gameObject.activeSelf);
                    cell.SwitchDisplayMode();
                    cell.SwitchDisplayMode();
                    // Starting from the detail view, the first switch hides the battle button, and
                    // two more bring the cell back to Detail with the button shown.
                    Assert.Equal(BattleSelectionCell.DisplayMode.Detail, cell._mode);
                    Assert.True(cell.battleButton.gameObject.activeSelf);
                    cell.OnRaidOneTimeClick();
                    Confirm();
                    RaidResultPopup result = Shown<RaidResultPopup>();
                    Assert.True(Asked(server, "POST battle/battle_sweep"));
                    // The exp label is found by its object name among all labels, inactive ones
                    // included.
                    Assert.Equal("+30", result.GetComponentsInChildren<UILabel>(true).First(l => l.name == "expLabel").text);
                    // Two drops of the same item are one icon.
                    Assert.Equal(2, result.rewardGrid.GetComponentsInChildren<RewardIconController>().Length);
                    // The sweep's drops are added to the player's items, bringing item 9004004 to
                    // 11.
                    Assert.Equal(11, MainGameController.RunningGame.playerInfo.itemDict["9004004"].ItemQTY);

                    // With every crown, the cell's battle sends the player on an expedition.
                    cell.OnCellSelected();
                    Shown<ExpeditionPopupPage>().OnClick_Start();
                    Assert.True(EngineLoop.RunUntil(() => MainGameController.RunningGame.playerInfo.IsExpedition, 10));

                    // Without every crown of the battle, the sweep is refused before any request.
                    MainGameController.RunningGame.playerInfo.MetaNode["battle_mission"]["2"]["20201"] = new Newtonsoft.Json.Linq.JArray("2004");
                    cell.Start();
                    int asked = server.Requests.Count;
                    UIAlert confirm = Utility.lastAlert;
                    cell.OnRaidOneTimeClick();
                    EngineLoop.RunFor(1f);
                    // The last alert is still the same object and the request count has not moved,
                    // so the sweep raised no new confirm alert and sent nothing.
                    Assert.Same(confirm, Utility.lastAlert);
                    Assert.Equal(asked, server.Requests.Count);

                    // Its battle, still uncrowned, is fought once the server has the expedition finished.
                    server.Write("expedition/record.json", "{\"expedition_record\": {\"battle_id\": \"20201\", \"end_time\": 1797552000, \"status\": 1}}");
                    cell.OnCellSelected();
                    Assert.True(EngineLoop.RunUntil(() => Current is FriendSelectionPage, 10));
                    Assert.True(Asked(server, "GET expedition/record"));
                    Assert.Equal("20201", BattleManager.GetCurrentBattle().BattleId);
                }
                finally
                {
                    RedirectSetting.Instance.Load("");
                }
            }
        }

        [Fact]
        public void AnExploreQuestIsDispatchedBoostedAndClaimed()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                StartTests.Start(server);
                Touch("tap UI Root/Pages/MainPage/exploreEntry");
                Assert.True(EngineLoop.RunUntil(() => Current is ExploreMainPage, 10));
                ExploreMainPage page = (ExploreMainPage)Current;
                // The page lists three quests, and its count label reads "2/3" before this test
                // sends one.
                Assert.Equal(3, page.GetComponentsInChildren<ExploreQuestCell>().Length);
                Assert.Equal("2/3", page.countLabel.text);

                page.GetComponentsInChildren<ExploreQuestCell>().First(c => c.status == ExploreQuestCell.Status.NoExplore).OnClickCell();
                Assert.True(EngineLoop.RunUntil(() => Current is ExploreTeamArrangementPage, 10));
                // The title bar's right button auto-fills the team once the page's title bar is in.
                Assert.True(EngineLoop.RunUntil(() => { NavBar.Instance.navTitleBar.OnClick_RightBtn(); return ExploreTeamArrangementPage.instance.exploreBtn.isEnabled; }, 5));
                ExploreTeamArrangementPage.instance.Explore();
                Assert.True(EngineLoop.RunUntil(() => Current is ExploreMainPage && Asked(server, "POST explore/start"), 10));
                // The start request names the team member "p1" that the auto-fill chose.
                Assert.Contains(server.Requests, r => r.StartsWith("POST explore/start") && r.Contains("p1"));
                // Three quests out: no refresh is offered while every team is away.
                page.RefreshExploreQuest();
                Assert.False(AlertShows("refreshQuest"));
                EngineLoop.RunFor(0.3f);

                // The quest just sent is out for an hour (its count may start a second either side).
                ExploreQuestCell cell = null;
                // Finds the exploring cell whose countdown begins with "00:5" or "01:00", which
                // allows its count to start either side of a full hour.
                Assert.True(EngineLoop.RunUntil(() => (cell = page.GetComponentsInChildren<ExploreQuestCell>().FirstOrDefault(c => c.status == ExploreQuestCell.Status.Exploring
                    && (c.timeLabel.text.StartsWith("00:5") || c.timeLabel.text.StartsWith("01:00")))) != null, 3));
                cell.Boost();
                Confirm();
                Assert.True(EngineLoop.RunUntil(() => Asked(server, "POST explore/speed_up"), 10));
                // It ends as the server answers, by the server's clock.
                Assert.True(EngineLoop.RunUntil(() => (cell = page.GetComponentsInChildren<ExploreQuestCell>().FirstOrDefault(c => c.status == ExploreQuestCell.Status.ExploreEnd && c.questLabel.text == "Forest Patrol")) != null, 3));
                // Speeding up costs gems, leaving the player with 290.
                Assert.Equal(290, MainGameController.RunningGame.playerInfo.GemsAmount);
                cell.OnClickCell();
                ExploreRewardPopup reward = Shown<ExploreRewardPopup>();
                // Opening an ended quest sends both a result and a claim request before the reward
                // popup appears.
                Assert.True(Asked(server, "POST explore/result") && Asked(server, "POST explore/claim"));
                Assert.Equal("Forest Patrol", reward.questNameLabel.text);
                Assert.True(reward.successSprite.gameObject.activeSelf);
                // Gold and gems, both with no asset id, stay two rewards.
                Assert.Equal(new[] { "500", "20" }, reward.rewardGrid.GetComponentsInChildren<RewardIconController>().Select(r => r.CommonAmountLabel.text));
                // After the claim, the player's quests include q4 and no longer include q1.
                Assert.Contains("q4", MainGameController.RunningGame.dict_PlayerExploreQuest.Keys);
                Assert.DoesNotContain("q1", MainGameController.RunningGame.dict_PlayerExploreQuest.Keys);
            }
        }

        [Fact]
        public void AnExpeditionIsSentFromTheStageThenSpedUpAndClaimedFromItsMapIcon()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                StartTests.Start(server);
                OpenMap();
                Touch("tap UI Root/Pages/ChapterMap/iconParent/NewStageSelectionIcon(Clone)");
                // On the stage detail, the sweep button opens the expedition popup for this stage,
                // and Start sends the expedition.
                Shown<StageDetailPopup>().SweepButtonClick();
                Shown<ExpeditionPopupPage>().OnClick_Start();
                Assert.True(EngineLoop.RunUntil(() => MainGameController.RunningGame.playerInfo.IsExpedition, 10));

                // Goes back to the main page and opens the map again, so the map is rebuilt with
                // the expedition now active.
                Touch("tap UI Root/NavBar/navBottomBar/iconMain");
                Assert.True(EngineLoop.RunUntil(() => Current is MainPageController, 10));
                ChapterMap map = OpenMap();
                // Single also asserts that the map shows exactly one expedition icon.
                ExpeditionMapIcon icon = map.GetComponentsInChildren<ExpeditionMapIcon>().Single();
                EngineLoop.RunFor(1.2f);
                // An hour out, by the server's clock (its count may start a second either side).
                Assert.Contains(icon.TimeLabel.text.Substring(0, 5), new[] { "00:59", "01:00" });
                icon.PopUpExpedition();
                ExpeditionStatusPopupPage status = Shown<ExpeditionStatusPopupPage>();
                // The record fetched just now has an hour left; its count passes a whole hour with the hour shown.
                Assert.True(EngineLoop.RunUntil(() => status.expeditionCell.CountDownLabel.text == "01:00:00", 3));
                EngineLoop.RunFor(1.2f);
                // The skip cost shown, 180, is the same value later sent as cost=180 in the speed
                // request.
                Assert.Equal("180", status.expeditionCell.SkipRequireLabel.text);
                status.expeditionCell.OnSkip();
                Confirm();
                // status == null uses Unity's overloaded equality, which is true once the popup
                // has been destroyed; it is checked together with the icon's "finish!" label.
                Assert.True(EngineLoop.RunUntil(() => status == null && icon.TimeLabel.text == "finish!", 10));
                Assert.Contains(server.Requests, r => r.StartsWith("POST expedition/speed") && r.Contains("cost=180"));

                icon.PopUpExpedition();
                ExpeditonResultPage result = Shown<ExpeditonResultPage>();
                EngineLoop.RunFor(0.2f);
                Assert.Equal("+30", result.expLabel.text);
                Assert.Equal("+40", result.coinLabel.text);
                // Confirming the result ends the expedition, and its map icon is destroyed, which
                // Unity's == null check at the end detects.
                result.OnClick_Confirm();
                EngineLoop.RunFor(0.2f);
                Assert.False(MainGameController.RunningGame.playerInfo.IsExpedition);
                Assert.True(icon == null);
            }
        }

        [Fact]
        public void TheMapPlaysAStorysMessagesToItsEnd()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                StartTests.Start(server);
                // Sets the static postBattleStory before the map opens, so the map plays its two
                // messages. The "$name" in the first message is replaced with the player's name,
                // "Tester".
                MainGameController.postBattleStory = SimpleJSON.JSON.Parse("{\"messages\": ["
                    + "{\"story_character_position\": \"left\", \"character\": {\"name\": \"Ranger\", \"frontend_name\": \"ranger\"}, \"message\": \"Welcome, $name.\"},"
                    + "{\"story_character_position\": \"right\", \"character\": {\"name\": \"Guide\", \"frontend_name\": \"guide\"}, \"message\": \"The lake is ahead.\"}]}");
                OpenMap();
                StoryPlayer story = MainSceneController.Instance.storyPlayer;
                Assert.True(EngineLoop.RunUntil(() => story.message.message.text == "Welcome, Tester.", 10));
                // The back button stays blocked while the story is showing.
                Assert.True(MainSceneController.Instance.blockBackButton);
                // A tap counts once the message has been up for a moment.
                EngineLoop.RunFor(0.6f);
                // The tap is made 0.6 after the message appeared, because a tap sooner does not
                // count.
                story.StoryNext();
                Assert.True(EngineLoop.RunUntil(() => story.message.message.text == "The lake is ahead.", 10));
                EngineLoop.RunFor(0.6f);
                story.StoryNext();
                Assert.True(EngineLoop.RunUntil(() => !StoryPlayer.isShow && !story.gameObject.activeSelf, 10));
                // After the last message the stored story has been cleared and the back button is
                // no longer blocked.
                Assert.Null(MainGameController.postBattleStory);
                Assert.False(MainSceneController.Instance.blockBackButton);
            }
        }
    }
}
