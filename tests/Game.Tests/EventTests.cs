using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The events and quests, each from the main page's entries as the Player reaches them.</summary>
    [Collection("engine")]
    public class EventTests : EngineTest
    {
        static string Touch(string line)
        {
            return ShopTests.Touch(line);
        }

        static PageControllerBase Current
        {
            get { return MainGameController.RunningGame.pageManager._currentDisplayConetentLayer; }
        }

        static bool Asked(GameServerProcess server, string request)
        {
            lock (server.Requests) return server.Requests.Any(r => r.StartsWith(request));
        }

        static T Page<T>() where T : PageControllerBase
        {
            Assert.True(EngineLoop.RunUntil(() => Current is T, 10), typeof(T).Name + " never showed");
            EngineLoop.RunFor(0.3f);
            return (T)Current;
        }

        [Fact]
        public void APetEventOpensFromTheMainPageAndItsIntimacyLevelRises()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                StartTests.Start(server);
                Touch("tap UI Root/Pages/MainPage/petEventEntry");
                EventHolidayPage list = Page<EventHolidayPage>();
                EventHolidayCell cell = list.GetComponentsInChildren<EventHolidayCell>().Single();
                Assert.Equal("UI_MapStar_02", cell.Stars[0].spriteName);
                cell.OnClickEvent();
                EventMainPage page = Page<EventMainPage>();
                Assert.Equal("Lv.1", page.intimacyLevelLabel.text);
                // The first entry shows the guide once.
                Assert.Single(page.GetComponentsInChildren<EventGuidePopup>());

                page.OnClickIntimacyButton();
                Assert.True(EngineLoop.RunUntil(() => page.GetComponentsInChildren<IntimacyLevelBar>().Length == 2, 10));
                IntimacyLevelBar next = page.GetComponentsInChildren<IntimacyLevelBar>().Single(b => b.barLevel == 2);
                Assert.True(next.upgradeButton.activeSelf);
                next.OnClickUpgradeButton();
                Assert.True(EngineLoop.RunUntil(() => page.intimacyLevelLabel.text == "Lv.2", 10));
                Assert.Contains(server.Requests, r => r.StartsWith("POST pet_event/upgrade_booster") && ShopTests.Form(r, "eventId", "level") == "1 2");
            }
        }
    }
}
