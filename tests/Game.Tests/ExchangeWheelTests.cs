/*
 * Drives the exchange page and the lucky wheel page against a fresh GameServerProcess per test, by
 * tapping UI paths and letting EngineLoop run until a condition holds or a time runs out. A test
 * may overwrite a route's JSON answer with Write before StartTests.Start, then opens its page from
 * the main page entry. Each test checks two things: the labels and buttons the page shows, and the
 * form fields of the requests the server logged, read through the ShopTests helpers Sent and Form.
 * The class is in the "engine" collection, so its tests do not run alongside other tests in that
 * collection.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The exchange event and the lucky wheel, each from its main-page entry as the Player reaches it.</summary>
    [Collection("engine")]
    public class ExchangeWheelTests : EngineTest
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this reflection write of null into the
        /// non-public static _instance field runs before every test here. If the field were
        /// renamed, GetField would return null and SetValue would throw a NullReferenceException.
        /// </summary>
        public ExchangeWheelTests()
        {
            // A new process starts with no wheel records or wheel-shop purchases kept from an earlier start.
            typeof(WheelEventManager).GetField("_instance", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
        }

        /// <summary>
        /// Forwards a scripted input line to ShopTests.Touch and returns whatever string it yields.
        /// </summary>
        static string Touch(string line)
        {
            return ShopTests.Touch(line);
        }

        /// <summary>
        /// Single throws when no row or more than one row carries the setting id, so a missing or
        /// duplicated offer fails the test here and not later.
        /// </summary>
        static ExchangeItemElement Row(ExchangePage page, int settingId)
        {
            return page.GetComponentsInChildren<ExchangeItemElement>().Single(r => r.SettingId == settingId);
        }

        /// <summary>
        /// Waits through ShopTests.Wait for a UIAlert and returns only its message text, which the
        /// tests compare whole.
        /// </summary>
        static string Alert()
        {
            UIAlert alert = ShopTests.Wait<UIAlert>();
            return alert.messageLabel.text;
        }

        [Fact]
        public void AnExchangeTradesItemsForEventPoints()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                // The trade's answer also brings the five herb teas that the tea offer asks.
                server.Write("exchange/exchangeItem/11.json", "{\"user_record\": {\"setting_id\": 11, \"count\": 2, \"status\": 0}, \"user_event_shop_currency\": [{\"event_id\": \"e1\", \"amount\": 310}], \"user\": {\"items\": [{\"item_id\": \"3007\", \"qty\": 5}]}}");
                // The answer file is written before StartTests.Start, so it is already in place
                // when the game starts and first talks to the server.
                StartTests.Start(server);
                Touch("tap UI Root/Pages/MainPage/exchangeEntry");
                ExchangePage page = EventTests.Page<ExchangePage>();
                // Opening the page sends exactly one record request; Single fails on zero or
                // several, and the event_id field must be x1.
                Assert.Equal("x1", ShopTests.Form(ShopTests.Sent(server, "event/get_exchange_event_record").Single(), "event_id"));
                ExchangeItemElement tea = Row(page, 12);
                // Before the trade no teas are held, so the tea row's button object is switched
                // off itself, not just hidden by a parent.
                Assert.False(tea.m_BtnModule.Btn.gameObject.activeSelf);
                ExchangeItemElement cake = Row(page, 11);
                // One trade of three made; three honey cakes held, two asked.
                Assert.Equal("exchange\n1/3", cake.m_BtnModule.LabelString);
                // activeInHierarchy also requires every parent to be active, so this proves the
                // cake button is really on screen.
                Assert.True(cake.m_BtnModule.Btn.gameObject.activeInHierarchy);

                // The row's button only opens a confirmation dialog; the assertion two lines down
                // proves no exchange request leaves before confirmation.
                Touch("tap UI Root/Pages/ExchangePage/grid/ExchangeItem_11/m_BtnModule/m_Button");
                Assert.True(EngineLoop.RunUntil(() => GameObject.Find("ExchangeConfirmDialog(Clone)") != null, 5));
                Assert.Empty(ShopTests.Sent(server, "exchange/exchangeItem"));
                Touch("tap ExchangeConfirmDialog(Clone)/confimBtn");
                // The wait ends once the event points for e1 equal the 310 given in the written
                // answer's user_event_shop_currency list.
                Assert.True(EngineLoop.RunUntil(() => MainGameController.RunningGame.userEventShopData.eventPoints["e1"] == 310, 10));
                // The setting_id in the confirmed request names the cake offer, 11.
                Assert.Equal("11", ShopTests.Form(ShopTests.Sent(server, "exchange/exchangeItem").Single(), "setting_id"));
                Assert.Equal("EventCurrecny e1 x10", Alert());
                // The held count of item 3006 is read straight from the player's item dictionary
                // after the trade's answer is applied.
                Assert.Equal(1, MainGameController.RunningGame.playerInfo.itemDict["3006"].ItemQTY);
                // The one cake left is too few for another trade.
                Assert.Equal("exchange\n2/3", cake.m_BtnModule.LabelString);
                // With the trade count now 2 of 3 but too few cakes, the button is switched off
                // and the progress label takes its place.
                Assert.False(cake.m_BtnModule.Btn.gameObject.activeSelf);
                Assert.True(cake.m_ProgressLabel.gameObject.activeSelf);
                // The teas now held cover the tea offer: its button shows, enabled, and its trade goes through.
                Assert.True(tea.m_BtnModule.Btn.gameObject.activeSelf);
                Assert.True(tea.m_BtnModule.Btn.isEnabled);
                Touch("tap UI Root/Pages/ExchangePage/grid/ExchangeItem_12/m_BtnModule/m_Button");
                Assert.True(EngineLoop.RunUntil(() => GameObject.Find("ExchangeConfirmDialog(Clone)") != null, 5));
                Touch("tap ExchangeConfirmDialog(Clone)/confimBtn");
                // Sent returns the logged exchange requests in order, so a length of 2 means the
                // tea trade went out after the cake trade.
                Assert.True(EngineLoop.RunUntil(() => ShopTests.Sent(server, "exchange/exchangeItem").Length == 2, 10));
                // Index 1 is the second exchange request, the tea trade, whose setting_id must be
                // 12.
                Assert.Equal("12", ShopTests.Form(ShopTests.Sent(server, "exchange/exchangeItem")[1], "setting_id"));
            }
        }

        [Fact]
        public void AnOfferAtItsLimitOrShortOfItsCostHasNoTradeButton()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                // All three trades of the honey cake offer are made; the herb tea offer asks five teas, none held.
                server.Write("event/get_exchange_event_record.json", "{\"user_record\": [{\"setting_id\": 11, \"count\": 3, \"status\": 0}, {\"setting_id\": 12, \"count\": 0, \"status\": 0}]}");
                StartTests.Start(server);
                Touch("tap UI Root/Pages/MainPage/exchangeEntry");
                ExchangePage page = EventTests.Page<ExchangePage>();

                ExchangeItemElement cake = Row(page, 11);
                Assert.Equal("exchange\n3/3", cake.m_BtnModule.LabelString);
                // At its limit (3/3) the cake offer shows no button; only the progress label
                // remains.
                Assert.False(cake.m_BtnModule.Btn.gameObject.activeSelf);
                Assert.True(cake.m_ProgressLabel.gameObject.activeSelf);

                ExchangeItemElement tea = Row(page, 12);
                // The tea offer fails for a different reason, its cost, yet shows the same result:
                // no button, progress label shown.
                Assert.False(tea.m_BtnModule.Btn.gameObject.activeSelf);
                Assert.True(tea.m_ProgressLabel.gameObject.activeSelf);
            }
        }

        [Fact]
        public void TheWheelSpinsOnTheServerAndItsShopSellsForWheelCoins()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                StartTests.Start(server);
                Touch("tap UI Root/Pages/MainPage/wheelEntry");
                WheelPage page = EventTests.Page<WheelPage>();
                // With the default data the wheel holds two reward slots, the player has 5 chips,
                // and one free draw is left.
                Assert.Equal(2, page.slotGrid.GetComponentsInChildren<RewardIconController>().Length);
                Assert.Equal("5", page.chipLabel.text);
                Assert.Equal("1/1", page.freeDrawLabel.text);
                // While a free draw remains the single-spin cost reads 0; after it is used the
                // label shows 1.
                Assert.Equal("0", page.singleCostLabel.text);

                // The free draw: no chip spent, a wheel coin back.
                Touch("call \"UI Root/Pages/WheelPage\" OnClickSpin");
                // The free draw counter falling to 0/1 marks the server's spin answer as applied.
                Assert.True(EngineLoop.RunUntil(() => page.freeDrawLabel.text == "0/1", 10));
                // The expected string lists id, cost and multi in that order: wheel 1, cost 0 for
                // the free draw, and 0 for a single spin.
                Assert.Equal("1 0 0", ShopTests.Form(ShopTests.Sent(server, "wheel/spin").Single(), "id", "cost", "multi"));
                // The reward the server picked is the player's.
                PlayerData player = MainGameController.RunningGame.playerInfo;
                // The server picks the reward, so the alert and balances must match one of two
                // outcomes: 1000 gold gives 15800 + 1000 = 16800 with gems still 320, or 50 gems
                // gives 320 + 50 = 370 with gold still 15800.
                Assert.Contains(Alert() + " " + player.Gold.Value + " " + player.GemsAmount, new[] { "Gold x1000 16800 320", "Gem x50 15800 370" });
                // The chip count stays at 5 because the free draw costs no chip.
                Assert.Equal("5", page.chipLabel.text);
                Assert.Equal("13", page.coinLabel.text);
                Assert.Equal("1", page.singleCostLabel.text);

                // The cell is found by its shown name; Single fails if the shop lists the stone
                // twice or not at all.
                ShopItemCell stone = page.shopCellGroup.GetComponentsInChildren<ShopItemCell>().Single(c => c.nameLabel.text == "Evolution Stone");
                // The amount label drops from 2/3 to 1/3 after one purchase, as the later wait
                // shows.
                Assert.Equal("2/3", stone.amountLabel.text);
                stone.OnClick();
                MultiPurchasePopup popup = ShopTests.Wait<MultiPurchasePopup>();
                // The popup shows the 13 wheel coins held, which it spends from.
                Assert.Equal("13", popup.currencyLabel.text);
                popup.OnBtnConfirmClicked();
                // 13 coins less the stone's cost of 5 leaves 8.
                Assert.True(EngineLoop.RunUntil(() => page.coinLabel.text == "8", 10));
                // The purchase names wheel 1, setting 1, an amount of 1 and the cost of 5 that was
                // taken off the coins.
                Assert.Equal("1 1 1 5", ShopTests.Form(ShopTests.Sent(server, "wheel/shop_purchase").Single(), "wheel_id", "setting_id", "amount", "cost"));
                Assert.True(EngineLoop.RunUntil(() => stone.amountLabel.text == "1/3", 5));
                // The bought stone lands in the player's item dictionary under 3001.
                Assert.Equal(6, player.itemDict["3001"].ItemQTY);
            }
        }

        [Fact]
        public void TheWheelShopKeepsItsLimitAndAsksForEnoughWheelCoins()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                // All three evolution stones are bought; one wheel coin is held.
                server.Write("wheel/shop_record/1.json", "{\"user_shop_record\": {\"1\": {\"setting_id\": \"1\", \"purchase_count\": 3}, \"2\": {\"setting_id\": \"2\", \"purchase_count\": 4}}}");
                // The wheel record is overwritten so the player starts with 1 coin, 5 chips and
                // one free draw.
                server.Write("wheel/record/0.json", "{\"user_record\": {\"type\": 0, \"coin\": 1, \"chip\": 5, \"free_draw\": 1}}");
                StartTests.Start(server);
                Touch("tap UI Root/Pages/MainPage/wheelEntry");
                WheelPage page = EventTests.Page<WheelPage>();
                // The shop cells fill in after the page opens, so the test waits until both are
                // present before using them.
                Assert.True(EngineLoop.RunUntil(() => page.shopCellGroup.GetComponentsInChildren<ShopItemCell>().Length == 2, 5));
                ShopItemCell stone = page.shopCellGroup.GetComponentsInChildren<ShopItemCell>().Single(c => c.nameLabel.text == "Evolution Stone");
                // The sold-out marker replaces a count for the stone at its limit.
                Assert.True(stone.soldOut.activeSelf);
                stone.OnClick();
                // The short run gives a popup time to appear, so its absence means something.
                EngineLoop.RunFor(0.3f);
                // FindObjectsOfTypeAll also finds inactive and template objects, so only a popup
                // active in the hierarchy counts as opened.
                Assert.DoesNotContain(Resources.FindObjectsOfTypeAll<MultiPurchasePopup>(), p => p.gameObject.activeInHierarchy);

                // Gold has no limit, but two coins are asked for it.
                ShopItemCell gold = page.shopCellGroup.GetComponentsInChildren<ShopItemCell>().Single(c => c.priceLabel.text == "2");
                // An unlimited item shows 999 as its amount.
                Assert.Equal("999", gold.amountLabel.text);
                gold.OnClick();
                MultiPurchasePopup popup = ShopTests.Wait<MultiPurchasePopup>();
                // The short run lets the popup fill its labels before they are read.
                EngineLoop.RunFor(0.2f);
                Assert.Equal("1", popup.currencyLabel.text);
                // With 1 coin held and 2 needed, the popup's confirm button is disabled, and no
                // shop purchase request is logged.
                Assert.False(popup.GetComponentsInChildren<UIButton>().Single(b => b.name == "m_BtnConfirm").isEnabled);
                Assert.Empty(ShopTests.Sent(server, "wheel/shop_purchase"));
            }
        }

        [Fact]
        public void AMultiSpinCostsTenSpinsLessItsDiscountAndTooFewChipsOpenTheChipPurchase()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                StartTests.Start(server);
                Touch("tap UI Root/Pages/MainPage/wheelEntry");
                WheelPage page = EventTests.Page<WheelPage>();
                // Ten spins of one chip, 10% off: nine chips, five held.
                Assert.Equal("9", page.multiCostLabel.text);
                // With 5 chips and a cost of 9, the multi spin opens the chip purchase popup
                // instead of spinning; no spin request is logged.
                page.OnClickMultiSpin();
                MultiPurchasePopup popup = ShopTests.Wait<MultiPurchasePopup>();
                Assert.Empty(ShopTests.Sent(server, "wheel/spin"));
                // The popup shows the 5 chips held.
                Assert.Equal("5", popup.playerItemAmountLabel.text);
                // The popup's amount starts at 1, so three add taps raise it to 4, the amount the
                // purchase request carries.
                popup.OnBtnAddClicked();
                popup.OnBtnAddClicked();
                popup.OnBtnAddClicked();
                popup.OnBtnConfirmClicked();
                // 5 chips held plus 4 bought gives the 9 a multi spin needs.
                Assert.True(EngineLoop.RunUntil(() => page.chipLabel.text == "9", 10));
                // Type 0, amount 4 and cost 40 mean 10 gems per chip; the gems fall from the 320
                // held to 280.
                Assert.Equal("0 4 40", ShopTests.Form(ShopTests.Sent(server, "wheel/purchase").Single(), "type", "amount", "cost"));
                Assert.Equal(280, MainGameController.RunningGame.playerInfo.GemsAmount);

                // 9 chips now exactly cover the cost of 9, so this time the spin goes to the
                // server and the chips fall to 0.
                page.OnClickMultiSpin();
                Assert.True(EngineLoop.RunUntil(() => page.chipLabel.text == "0", 10));
                // The request carries a cost of 9 with multi set to 1, instead of ten single
                // spins.
                Assert.Equal("9 1", ShopTests.Form(ShopTests.Sent(server, "wheel/spin").Single(), "cost", "multi"));
                // The reward alert holds one line per spin, ten lines in all.
                Assert.Equal(10, Alert().Split('\n').Length);
                Assert.Equal("22", page.coinLabel.text);
                // The free draw is kept for a single spin.
                Assert.Equal("1/1", page.freeDrawLabel.text);
            }
        }
    }
}
