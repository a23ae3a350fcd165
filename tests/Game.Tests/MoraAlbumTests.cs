/*
 * Tests the Mora event's match and the pet event's album, each with a fresh GameServerProcess,
 * starting from the main page's entries. Mora tests choose a wine, start a match and read the
 * result from UIAlerts found by title, using the local Alert helper. They then check the
 * start_game request's fields and the player's gold, items and energy. Album tests open the event
 * through the holiday list with OpenPetEvent and check each album box's type. They also check what
 * the album panel shows for a claimed CG, and for a Spine artwork once the intimacy level is
 * raised.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The Mora event's match and the pet event's album, from the main page's entries.</summary>
    [Collection("engine")]
    public class MoraAlbumTests : EngineTest
    {
        static string Touch(string line)
        {
            return ShopTests.Touch(line);
        }

        /// <summary>
        /// Polls every UIAlert for an active one with the given title; the lambda stores the match
        /// in alert so it can be returned. After 10 the assertion fails with the title in its
        /// message.
        /// </summary>
        static UIAlert Alert(string title)
        {
            UIAlert alert = null;
            Assert.True(EngineLoop.RunUntil(() => (alert = Object.FindObjectsOfType<UIAlert>().FirstOrDefault(a => a.gameObject.activeInHierarchy && a.titleLabel.text == title)) != null, 10), title + " never showed");
            return alert;
        }

        [Fact]
        public void AMoraMatchIsPlayedWithTheChosenWineAndItsRewardsShow()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                StartTests.Start(server);
                Touch("tap UI Root/Pages/MainPage/moraEntry");
                EventMoraMainPage page = EventTests.Page<EventMoraMainPage>();
                // The player's record, asked for as the page opens, holds the energy shown.
                Assert.Equal("10", page.energyLabel.text);
                page.OnClickChooseWine();
                ShopTests.Wait<EventMoraWineCell>();
                // Single fails unless exactly one wine cell holds item 3009; choosing it sets the
                // wine that the start request will name.
                page.GetComponentsInChildren<EventMoraWineCell>().Single(c => c.cellItem.itemId == "3009").OnClickChoose();

                page.OnClickStartGame();
                UIAlert rewards = Alert("getReward");
                // The match is started with event 1 and the chosen wine, 3009.
                Assert.Equal("1 3009", ShopTests.Form(ShopTests.Sent(server, "pet_event_v2/start_game").Single(), "event_id", "item_id"));
                // The reward alert lists one reward per line, compared in order.
                Assert.Equal(new[] { "Gold x100", "Item 3009 x1" }, rewards.messageLabel.text.Split('\n'));
                // One match costs one energy: 10 becomes 9.
                Assert.Equal("9", page.energyLabel.text);
                // Gold is 15800 plus the 100 reward.
                Assert.Equal(15900, MainGameController.RunningGame.playerInfo.Gold.Value);
                // The login data holds two of item 3009, and the reward adds one, giving 3.
                Assert.Equal(3, MainGameController.RunningGame.playerInfo.itemDict["3009"].ItemQTY);
            }
        }

        static EventMainPage OpenPetEvent()
        {
            Touch("tap UI Root/Pages/MainPage/petEventEntry");
            // Single asserts that the holiday page lists exactly one event before it is opened.
            EventTests.Page<EventHolidayPage>().GetComponentsInChildren<EventHolidayCell>().Single().OnClickEvent();
            return EventTests.Page<EventMainPage>();
        }

        [Fact]
        public void ThePetEventsAlbumOpensAClaimedArtworkOfItsPet()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                StartTests.Start(server);
                EventMainPage page = OpenPetEvent();
                EventAlbumBox[] boxes = page.albumGrid.GetComponentsInChildren<EventAlbumBox>();
                // The album holds three boxes: the first claimed as a CG, the other two unclaimed.
                Assert.Equal(new[] { EventAlbumBox.AlbumItemType.CG, EventAlbumBox.AlbumItemType.UnClaimedCgOrSpine, EventAlbumBox.AlbumItemType.UnClaimedCgOrSpine }, boxes.Select(b => b.itemType));
                // The claimed box belongs to pet 1002.
                Assert.Equal("1002", boxes[0].pet.pet_id);

                boxes[0].OnBoxClick();
                EventAlbumPanel panel = EventTests.Page<EventAlbumPanel>();
                Assert.True(panel.cgTexture.gameObject.activeSelf);
                // The panel shows the CG texture, and its texture name must be "01".
                Assert.Equal("01", panel.cgTexture.mainTexture.name);
            }
        }

        [Fact]
        public void AMatchOfAnEndedMoraEventShowsItsOwnMessageAndNoRewards()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                // The start_game answer is replaced by an error carrying code 11024.
                server.Write("pet_event_v2/start_game.json", "{\"error\": {\"code\": 11024, \"message\": \"expired\"}}");
                StartTests.Start(server);
                Touch("tap UI Root/Pages/MainPage/moraEntry");
                EventMoraMainPage page = EventTests.Page<EventMoraMainPage>();
                page.OnClickStartGame();
                // The error is shown in a notice alert as the message key the game builds for that
                // code.
                Assert.Equal("11024_OPENING_TIME_EXPIRED", Alert("notice").messageLabel.text);
                // No wine was chosen here, yet the request still names item 3010 for event 1.
                Assert.Equal("1 3010", ShopTests.Form(ShopTests.Sent(server, "pet_event_v2/start_game").Single(), "event_id", "item_id"));
                // The short run gives any reward alert time to appear; none may, and the energy
                // stays at 10.
                EngineLoop.RunFor(0.3f);
                Assert.DoesNotContain(Object.FindObjectsOfType<UIAlert>(), a => a.gameObject.activeInHierarchy && a.titleLabel.text == "getReward");
                Assert.Equal("10", page.energyLabel.text);
            }
        }

        [Fact]
        public void AWineOutOfStockIsNotBroughtToTheMatchButLeadsToTheShop()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                string user = Path.Combine(server.DataDir, "auth/login/user.json");
                // Replace needs the exact text, spacing included; if the fragment is missing the
                // file is written back unchanged and the wine keeps its stock.
                server.Write("auth/login/user.json", File.ReadAllText(user).Replace("{\"item_id\": \"3009\", \"qty\": 2}", "{\"item_id\": \"3009\", \"qty\": 0}"));
                StartTests.Start(server);
                Touch("tap UI Root/Pages/MainPage/moraEntry");
                EventMoraMainPage page = EventTests.Page<EventMoraMainPage>();
                page.OnClickChooseWine();
                ShopTests.Wait<EventMoraWineCell>();
                EventMoraWineCell strong = page.GetComponentsInChildren<EventMoraWineCell>().Single(c => c.cellItem.itemId == "3009");
                // A count of zero is drawn in this exact colour, given as RGB 234, 82, 87 over
                // 255.
                Assert.Equal(new Color(234f / 255f, 82f / 255f, 87f / 255f), strong.WineCount.color);
                strong.OnClickChoose();
                // Choosing the empty wine leaves the chosen wine at 0 and sends the player to the
                // shop page, which Page waits for.
                Assert.Equal(0, page.displayChooseWine.Value);
                EventTests.Page<ShopController>();
            }
        }

        [Fact]
        public void ALockedArtworkIgnoresTheTapUntilTheIntimacyLevelReachesIt()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                StartTests.Start(server);
                EventMainPage page = OpenPetEvent();
                // The second box, index 1, is still unclaimed at this point.
                EventAlbumBox spine = page.albumGrid.GetComponentsInChildren<EventAlbumBox>()[1];
                spine.OnBoxClick();
                EngineLoop.RunFor(0.5f);
                // The tap changes nothing: the event page is still the current content layer after
                // half a second.
                Assert.Same(page, MainGameController.RunningGame.pageManager._currentDisplayConetentLayer);

                page.OnClickIntimacyButton();
                // The intimacy view is ready once two level bars are present; the bar for level 2
                // is the one upgraded.
                Assert.True(EngineLoop.RunUntil(() => page.GetComponentsInChildren<IntimacyLevelBar>().Length == 2, 10));
                page.GetComponentsInChildren<IntimacyLevelBar>().Single(b => b.barLevel == 2).OnClickUpgradeButton();
                Assert.True(EngineLoop.RunUntil(() => page.intimacyLevelLabel.text == "Lv.2", 10));
                // After the level label reads Lv.2, the short run lets the album rebuild before
                // its boxes are read again.
                EngineLoop.RunFor(0.3f);
                EventAlbumBox[] boxes = page.albumGrid.GetComponentsInChildren<EventAlbumBox>();
                // Only the second box turns into a Spine; the third stays unclaimed.
                Assert.Equal(new[] { EventAlbumBox.AlbumItemType.CG, EventAlbumBox.AlbumItemType.Spine, EventAlbumBox.AlbumItemType.UnClaimedCgOrSpine }, boxes.Select(b => b.itemType));

                boxes[1].OnBoxClick();
                EventAlbumPanel panel = EventTests.Page<EventAlbumPanel>();
                // For a Spine the CG texture is switched off and exactly one object under
                // spineRoot has a name starting with Pet1002_02.
                Assert.False(panel.cgTexture.gameObject.activeSelf);
                Assert.Single(panel.spineRoot.GetComponentsInChildren<Transform>(), t => t.name.StartsWith("Pet1002_02"));
            }
        }
    }
}
