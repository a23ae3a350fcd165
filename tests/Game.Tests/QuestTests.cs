/*
 * Drives the quest page and the consecutive top-up event page in a started game against a local
 * game server process, checking cells, labels, badges and the requests the client sends. Each test
 * gets a fresh GameServerProcess and may rewrite one of its JSON replies first, so the client
 * reads the changed data when it logs in or opens the page. The two open helpers start the game,
 * tap an entry on the main page and wait until the page's list holds two cells, so the later
 * assertions see a filled list. Sent requests and their form fields are read through ShopTests
 * helpers.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The quest page and the consecutive top-up event, from the main page's entries.</summary>
    [Collection("engine")]
    public class QuestTests : EngineTest
    {
        /// <summary>
        /// Passes script lines such as "tap path" or "call path method" to the shared driver in
        /// ShopTests, so these tests use the same command syntax.
        /// </summary>
        static string Touch(string line)
        {
            return ShopTests.Touch(line);
        }

        /// <summary>The shown quest cells of the page's daily/achievement list, in order.</summary>
        static QuestCell[] Cells(MissionMainPage page)
        {
            // GetComponentsInChildren returns cells in hierarchy order, which the tests take as
            // display order; by default it skips inactive children, so hidden cells are not
            // counted.
            return page.questScrollModule.GetComponentsInChildren<QuestCell>();
        }

        static QuestCell Cell(MissionMainPage page, string description)
        {
            // Single throws if no cell or more than one cell has this description, so a missing or
            // duplicated quest fails here.
            return Cells(page).Single(c => c.description.text == description);
        }

        static MissionMainPage OpenQuests(GameServerProcess server)
        {
            StartTests.Start(server);
            Touch("tap UI Root/Pages/MainPage/questEntry");
            MissionMainPage page = EventTests.Page<MissionMainPage>();
            // The list fills only after the server's replies arrive; two cells means loading has
            // finished, and a list that never reaches two fails the start.
            Assert.True(EngineLoop.RunUntil(() => Cells(page).Length == 2, 10));
            return page;
        }

        [Fact]
        public void TheQuestPageListsDailyEventAndAchievementQuestsClaimsOneAndThenTheDaysAll()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                MissionMainPage page = OpenQuests(server);
                // The completed quest comes first, with its claim button.
                Assert.Equal(new[] { "Win 3 battles", "Clear 5 stages" }, Cells(page).Select(c => c.description.text));
                Assert.Equal(new[] { "3/3", "2/5" }, Cells(page).Select(c => c.processLabel.text));
                Assert.Equal(new[] { true, false }, Cells(page).Select(c => c.claimButton.gameObject.activeSelf));
                // The day's activity score over the next step's target.
                Assert.Equal("30/60", page.activityLabel.text);

                Cell(page, "Win 3 battles").Claim();
                // The claim adds the quest's activity points to the day's score.
                Assert.True(EngineLoop.RunUntil(() => page.activityLabel.text == "40/60", 10));
                Assert.Equal("1", ShopTests.Form(ShopTests.Sent(server, "reward/get_reward").Single(), "reward_id"));
                Assert.Equal(16300, MainGameController.RunningGame.playerInfo.Gold.Value);
                // Once claimed, the quest sinks below the unclaimed one and is shown masked
                // without its button.
                Assert.Equal(new[] { "Clear 5 stages", "Win 3 battles" }, Cells(page).Select(c => c.description.text));
                Assert.True(Cell(page, "Win 3 battles").mask.activeSelf);
                Assert.False(Cell(page, "Win 3 battles").claimButton.gameObject.activeSelf);

                page.OnTabClicked((int)QuestSetting.QuestType.EventQuest);
                Assert.Equal(new[] { "Win a battle", "Train a companion" },
                    page.eventQuestScrollModule.GetComponentsInChildren<CarnivalQuestCell>().Select(c => c.description.text));
                page.OnTabClicked((int)QuestSetting.QuestType.Achievement);
                Assert.Equal(new[] { "Reach level 10", "Summon 1 pets" }, Cells(page).Select(c => c.description.text));

                // Back on the daily tab, the server claims what is left and its lists say so.
                page.OnTabClicked((int)QuestSetting.QuestType.Daily);
                // Rewritten before the claim-all because the refresh that follows it reads this
                // file: both quests come back finished, at 3/3 and 5/5.
                server.Write("reward/get_user_reward_daily.json", "{\"daily_mission\": [{\"id\": 1, \"reward_id\": 1, \"group_id\": 1, \"count\": 3, \"status\": 2}, {\"id\": 3, \"reward_id\": 3, \"group_id\": 3, \"count\": 5, \"status\": 2}]}");
                page.OnClickClaimAll();
                // The claim under way holds the page's second claim-all back.
                Assert.True(MissionMainPage.isClaimProcess);
                page.OnClickClaimAll();
                Assert.True(EngineLoop.RunUntil(() => Cells(page).All(c => c.mask.activeSelf), 10));
                // Single proves that the two calls sent only one one-click request.
                Assert.Equal("0", ShopTests.Form(ShopTests.Sent(server, "reward/get_rewards_by_one_click").Single(), "reward_type"));
                Assert.Equal(new[] { "3/3", "5/5" }, Cells(page).Select(c => c.processLabel.text));
                // The flag is cleared once the reply is handled, so a later claim-all can run.
                Assert.False(MissionMainPage.isClaimProcess);
            }
        }

        [Fact]
        public void TheDailyBadgeGoesOutOnceNoCompletedQuestOrReachedActivityStepIsLeft()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                // The first activity step (20 points) is claimed already; the second needs 60.
                server.Write("reward/get_user_daily_activity.json", "{\"user_daily_activity\": {\"score\": 30, \"claimed_stage\": 1}}");
                MissionMainPage page = OpenQuests(server);
                // The completed "Win 3 battles" quest lights the daily badge, since a score of 30
                // is below the next step's 60.
                Assert.True(page.dailyBadge.activeSelf);
                Assert.True(page.achievementBadge.activeSelf);
                Assert.False(page.eventQuestBadge.activeSelf);

                Cell(page, "Win 3 battles").Claim();
                // After the claim the score is 40, still short of 60, and no completed quest is
                // left, so the badge goes out.
                Assert.True(EngineLoop.RunUntil(() => !page.dailyBadge.activeSelf, 10));
                Assert.Equal("40/60", page.activityLabel.text);
                // A daily claim leaves the achievement badge alone.
                Assert.True(page.achievementBadge.activeSelf);
            }
        }

        [Fact]
        public void AchievementsAreNotClaimedAllAtOnce()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                MissionMainPage page = OpenQuests(server);
                page.OnTabClicked((int)QuestSetting.QuestType.Achievement);
                // On the achievement tab claim-all sends nothing and never sets the flag, so the
                // achievement's own claim button stays.
                page.OnClickClaimAll();
                EngineLoop.RunFor(1f);
                Assert.Empty(ShopTests.Sent(server, "reward/get_rewards_by_one_click"));
                Assert.False(MissionMainPage.isClaimProcess);
                Assert.True(Cell(page, "Reach level 10").claimButton.gameObject.activeSelf);
            }
        }

        static ConsecutiveEventQuestCell[] ConsecutiveCells(ConsecutiveEventPage page)
        {
            return page.questScrollModule.GetComponentsInChildren<ConsecutiveEventQuestCell>();
        }

        static ConsecutiveEventPage OpenConsecutiveEvent(GameServerProcess server)
        {
            StartTests.Start(server);
            Touch("tap UI Root/Pages/MainPage/consecutiveEntry");
            ConsecutiveEventPage page = EventTests.Page<ConsecutiveEventPage>();
            // The consecutive event page also counts as loaded at two quest cells.
            Assert.True(EngineLoop.RunUntil(() => ConsecutiveCells(page).Length == 2, 10));
            return page;
        }

        [Fact]
        public void TheConsecutiveTopUpShowsItsQuestsProgressAndClaimsAReward()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                ConsecutiveEventPage page = OpenConsecutiveEvent(server);
                // One top-up reached the first quest's target of one, though the record says 0.
                Assert.Equal(new[] { "Top up once", "Top up 3 days" }, ConsecutiveCells(page).Select(c => c.title.text));
                Assert.Equal(new[] { "1/1", "1/3" }, ConsecutiveCells(page).Select(c => c.processLabel.text));
                Assert.Equal(new[] { true, false }, ConsecutiveCells(page).Select(c => c.claimButton.gameObject.activeSelf));
                Assert.Equal("0", page.dailyProgressLabel.text);

                ConsecutiveCells(page)[0].Claim();
                Assert.True(EngineLoop.RunUntil(() => ConsecutiveCells(page)[1].mask.activeSelf, 10));
                // Form joins the asked fields with spaces, in the order given.
                Assert.Equal("ce1 1", ShopTests.Form(ShopTests.Sent(server, "consecutive-event/claim-quest-reward").Single(), "event_id", "quest_id"));
                // The claimed quest moves to the second place and loses its button.
                Assert.Equal("Top up once", ConsecutiveCells(page)[1].title.text);
                Assert.False(ConsecutiveCells(page)[1].claimButton.gameObject.activeSelf);
                // From the login's 320 gems, the reward adds 50.
                Assert.Equal(370, MainGameController.RunningGame.playerInfo.GemsAmount);
                Assert.NotNull(Utility.lastAlert);
            }
        }

        /// <summary>The server's day is its clock's at its timezone (+8); a completed daily top-up of the day before is not today's.</summary>
        [Theory]
        [InlineData(0, true)]
        [InlineData(-1, false)]
        public void ADailyTopUpMadeTodayCountsAsTodaysPurchase(int day, bool today)
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                // Adding 8 hours to UTC gives the server's clock, and Date cuts it to midnight; a
                // day of -1 gives the midnight before, which is not today.
                string lastTopUp = System.DateTime.UtcNow.AddHours(8).Date.AddDays(day).ToString("yyyy-MM-dd HH:mm:ss");
                // Only quest 2's record carries the computed time, so it alone decides the today
                // mark; quest 1's old time has no effect on it.
                server.Write("consecutive-event/user-record.json", "{\"event_quest_record\": {\"ce1\": {"
                    + "\"1\": {\"event_id\": \"ce1\", \"quest_id\": \"1\", \"count\": 1, \"status\": 2, \"last_count_update_time\": \"2026-12-17 10:00:00\"}, "
                    + "\"2\": {\"event_id\": \"ce1\", \"quest_id\": \"2\", \"count\": 3, \"status\": 1, \"last_count_update_time\": \"" + lastTopUp + "\"}}}}");
                ConsecutiveEventPage page = OpenConsecutiveEvent(server);
                // The progress label reads 1 for both cases, so it does not depend on when the
                // last top-up was.
                Assert.Equal("1", page.dailyProgressLabel.text);
                Assert.Equal(today, page.todayPurchasedMark.activeSelf);
                // The quest that can be claimed comes first.
                Assert.Equal(new[] { "Top up 3 days", "Top up once" }, ConsecutiveCells(page).Select(c => c.title.text));
                Assert.Equal(new[] { true, false }, ConsecutiveCells(page).Select(c => c.claimButton.gameObject.activeSelf));
            }
        }
        [Fact]
        public void TheConsecutiveTopUpEntryIsShownOnlyWhileAnEventRuns()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                // The first event ended before today; the second starts in 2028.
                string property = Path.Combine(server.DataDir, "system/property.json");
                string running = "{\"id\": \"ce1\", \"banner_url\": \"event/consecutive_1.png\", \"timeslot_detail\": [{\"type\": 1, \"start_datetime\": \"2026-12-01 00:00:00\", \"end_datetime\": \"2027-12-31 00:00:00\"}]";
                // Checks that the exact text is there, so the Replace below cannot quietly leave
                // the file unchanged.
                Assert.Contains(running, File.ReadAllText(property));
                // Moves the event's end date earlier, so the event is already over when the test
                // runs.
                server.Write("system/property.json", File.ReadAllText(property).Replace(running, running.Replace("2027-12-31", "2026-12-10")));
                StartTests.Start(server);
                Assert.True(EngineLoop.RunUntil(() => EventTests.Current is MainPageController m && m.alreadyAppear, 10));
                MainPageController main = (MainPageController)EventTests.Current;
                Assert.False(main.consecutiveEntry.gameObject.activeSelf);
                // Calling the opener directly while the entry is hidden requests no record and
                // leaves the main page current.
                main.OpenConsecutiveEvent();
                EngineLoop.RunFor(1f);
                Assert.Empty(ShopTests.Sent(server, "consecutive-event/user-record"));
                Assert.Same(main, EventTests.Current);
            }
        }
    }
}
