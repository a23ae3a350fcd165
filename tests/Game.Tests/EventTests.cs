/*
 * These tests run each event and quest screen through the engine loop against a GameServerProcess
 * whose canned responses are seeded with server.Write, either before StartTests.Start logs in or
 * between steps. Each test reaches its screen by tapping a main-page entry, a marquee or a handler
 * called directly. It waits with EngineLoop.RunUntil, then checks labels, active objects and the
 * request lines the server recorded. The helpers here wrap ShopTests: Touch sends a scripted
 * command, Page<T> waits for a page type, and Asked scans the request log.
 */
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
            // Hands the command string to ShopTests.Touch and returns its reply; the "screen"
            // command's reply is text that later assertions search.
            return ShopTests.Touch(line);
        }

        /// <summary>
        /// Read afresh on each access, so it names whichever page layer the page manager shows at
        /// that moment rather than the one shown when a test began.
        /// </summary>
        internal static PageControllerBase Current
        {
            get { return MainGameController.RunningGame.pageManager._currentDisplayConetentLayer; }
        }

        static bool Asked(GameServerProcess server, string request)
        {
            // Prefix match, so "GET stage/e1" also matches any longer line that starts with it;
            // the list is scanned while holding its own lock.
            lock (server.Requests) return server.Requests.Any(r => r.StartsWith(request));
        }

        internal static T Page<T>() where T : PageControllerBase
        {
            // Fails with the page's type name if it is not on top within the limit of 10 passed to
            // RunUntil.
            Assert.True(EngineLoop.RunUntil(() => Current is T, 10), typeof(T).Name + " never showed");
            // The extra 0.3 of engine time gives the newly shown page frames to run its own setup
            // before the caller reads its fields.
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
                // The single event cell's first star is checked by sprite name.
                Assert.Equal("UI_MapStar_02", cell.Stars[0].spriteName);
                cell.OnClickEvent();
                EventMainPage page = Page<EventMainPage>();
                // The player starts this event at intimacy level 1.
                Assert.Equal("Lv.1", page.intimacyLevelLabel.text);
                // The first entry shows the guide once.
                Assert.Single(page.GetComponentsInChildren<EventGuidePopup>());

                page.OnClickIntimacyButton();
                // Opening the intimacy view builds one bar per level; two bars means levels 1 and
                // 2 are drawn, and the level 2 bar is the one to buy.
                Assert.True(EngineLoop.RunUntil(() => page.GetComponentsInChildren<IntimacyLevelBar>().Length == 2, 10));
                IntimacyLevelBar next = page.GetComponentsInChildren<IntimacyLevelBar>().Single(b => b.barLevel == 2);
                Assert.True(next.upgradeButton.activeSelf);
                next.OnClickUpgradeButton();
                // The label changes only once the upgrade round trip has finished, which is why
                // this waits instead of reading at once.
                Assert.True(EngineLoop.RunUntil(() => page.intimacyLevelLabel.text == "Lv.2", 10));
                // Form's result lists the named fields in the order asked, separated by spaces:
                // event 1, level 2.
                Assert.Contains(server.Requests, r => r.StartsWith("POST pet_event/upgrade_booster") && ShopTests.Form(r, "eventId", "level") == "1 2");
            }
        }

        [Fact]
        public void TooFewGemsForTheNextIntimacyLevelLeadToThePetEventShop()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                string user = Path.Combine(server.DataDir, "auth/login/user.json");
                // Rewrites the login response before start so the player holds 8 gems instead of
                // 320; string Replace changes nothing if the exact text is absent, so the test
                // relies on that spacing.
                server.Write("auth/login/user.json", File.ReadAllText(user).Replace("\"gems\": 320", "\"gems\": 8"));
                StartTests.Start(server);
                Touch("tap UI Root/Pages/MainPage/petEventEntry");
                Page<EventHolidayPage>().GetComponentsInChildren<EventHolidayCell>().Single().OnClickEvent();
                EventMainPage page = Page<EventMainPage>();
                page.OnClickIntimacyButton();
                Assert.True(EngineLoop.RunUntil(() => page.GetComponentsInChildren<IntimacyLevelBar>().Length == 2, 10));
                IntimacyLevelBar next = page.GetComponentsInChildren<IntimacyLevelBar>().Single(b => b.barLevel == 2);
                // Red cost text marks a level the player cannot afford with 8 gems.
                Assert.Equal(Color.red, next.needGiftLabel.color);
                next.OnClickUpgradeButton();
                // With too few gems the upgrade button opens the event shop instead of upgrading.
                EventShopPopup shop = ShopTests.Wait<EventShopPopup>(5);
                // No upgrade_booster request is sent, and the level label below stays at Lv.1.
                Assert.Empty(ShopTests.Sent(server, "pet_event/upgrade_booster"));
                Assert.True(EngineLoop.RunUntil(() => shop.GetComponentsInChildren<EventShopItemCell>().Length == 1, 5));
                Assert.Equal("Lv.1", page.intimacyLevelLabel.text);
            }
        }

        [Fact]
        public void TheCarnivalClaimsAQuestAndBuysFromItsShop()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                // The log-in quest is done and not yet claimed.
                server.Write("quest/get_user_quest_list.json", "{\"quest_list\": {\"101\": {\"quest_id\": 101, \"count\": 1, \"status\": 0}, \"102\": {\"quest_id\": 102, \"count\": 1, \"status\": 0}}}");
                StartTests.Start(server);
                Touch("tap UI Root/Pages/MainPage/carnivalEntry");
                CarnivalMainPage page = Page<CarnivalMainPage>();
                // Waits both for the quest list request and for its two cells, since cells drawn
                // from an earlier list would not yet reflect the seeded statuses.
                Assert.True(EngineLoop.RunUntil(() => Asked(server, "GET quest/get_user_quest_list") && page.GetComponentsInChildren<CarnivalQuestCell>().Length == 2, 10));
                // The quest pool's cells can stand before the page's Setup has drawn the currency.
                Assert.True(EngineLoop.RunUntil(() => page.currencyLabel.text == "120", 10));
                CarnivalQuestCell login = page.GetComponentsInChildren<CarnivalQuestCell>().Single(c => c.description.text == "Log in");
                Assert.True(login.claimButton.gameObject.activeSelf);
                // The server counts the claim in its list from now on.
                server.Write("quest/get_user_quest_list.json", "{\"quest_list\": {\"101\": {\"quest_id\": 101, \"count\": 1, \"status\": 0}, \"102\": {\"quest_id\": 102, \"count\": 1, \"status\": 1}}}");
                // Claiming raises the shown currency from 120 to 140.
                login.Claim();
                Assert.True(EngineLoop.RunUntil(() => page.currencyLabel.text == "140", 10));
                // The cell described "Log in" is the one whose claim carries quest_id 102.
                Assert.Equal("102", ShopTests.Form(ShopTests.Sent(server, "quest/claim_quest_reward").Single(), "quest_id"));
                // Gives the page time to reread the quest list rewritten above before the cell is
                // looked up again by its description.
                EngineLoop.RunFor(0.5f);
                login = page.GetComponentsInChildren<CarnivalQuestCell>().Single(c => c.description.text == "Log in");
                // A claimed quest shows its mask and hides its claim button.
                Assert.True(login.mask.activeSelf);
                Assert.False(login.claimButton.gameObject.activeSelf);

                // One stone is left of three bought already; the dialog's confirm buys it.
                ShopItemCell stone = page.miniShopGrid.GetComponentsInChildren<ShopItemCell>().Single(c => c.priceLabel.text == "40");
                Assert.Equal("2/3", stone.amountLabel.text);
                // Tapping the cell opens the multi-purchase dialog; nothing is bought until its
                // confirm.
                stone.OnClick();
                MultiPurchasePopup popup = ShopTests.Wait<MultiPurchasePopup>();
                popup.OnBtnConfirmClicked();
                Assert.True(EngineLoop.RunUntil(() => page.currencyLabel.text == "60", 10));
                // One of gift 1 from event 1 for a cost of 40, matching the cell's price label.
                Assert.Equal("1 1 1 40", ShopTests.Form(ShopTests.Sent(server, "carnival/store/purchase").Single(), "event_id", "gift_id", "amount", "cost"));
                // The count falls from 2/3 to 1/3 after the one purchase.
                Assert.Equal("1/3", stone.amountLabel.text);
            }
        }

        [Fact]
        public void TheCarnivalShopsFilterPopupHidesTheKindsUnticked()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                StartTests.Start(server);
                Touch("tap UI Root/Pages/MainPage/carnivalEntry");
                Page<CarnivalMainPage>();
                // The "call" command invokes SwitchShopPage on the object at that scene path.
                Touch("call \"UI Root/Pages/CarnivalMainPage\" SwitchShopPage");
                CarnivalShopPage shop = Page<CarnivalShopPage>();
                // Before filtering, the shop shows both of its cells.
                Assert.Equal(2, shop.GetComponentsInChildren<ShopItemCell>().Length);
                // The sort button is waited for because it becomes active in the hierarchy only
                // some frames after the shop page shows.
                Assert.True(EngineLoop.RunUntil(() => NavBar.Instance.navTitleBar.sortBtn.button.gameObject.activeInHierarchy, 10));
                Touch("tap UI Root/NavBar/navTitleBar/sortBtn/button");
                // The stone and the gold are both of the Item kind.
                Touch("tap UI Root/Pages/CarnivalShopPage(Clone)/ItemFilterPopup(Clone)/sortingFilter/Filter_" + (int)ItemFilterPopup.FilterEnum.Item);
                // Closing the popup applies the filter; with the Item toggle changed, neither Item
                // cell remains.
                ShopTests.Wait<ItemFilterPopup>().OnClose();
                Assert.Empty(shop.GetComponentsInChildren<ShopItemCell>());
            }
        }

        [Fact]
        public void TheMoraEventTakesAWineAndRefillsEnergyWithItsItemAndGems()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                StartTests.Start(server);
                Touch("tap UI Root/Pages/MainPage/moraEntry");
                EventMoraMainPage page = Page<EventMoraMainPage>();
                // Before any wine is chosen, the power label shows +1.
                Assert.Equal("+1", page.chosenWinePowerLabel.text);

                page.OnClickChooseWine();
                ShopTests.Wait<EventMoraWineCell>();
                // The wine cell is picked by its item id 3009.
                EventMoraWineCell strong = page.GetComponentsInChildren<EventMoraWineCell>().Single(c => c.cellItem.itemId == "3009");
                Assert.True(strong.chooseBtn.activeSelf);
                strong.OnClickChoose();
                // Choosing it sets the shown choice to 1, raises the power label to +3 and ticks
                // the cell.
                Assert.Equal(1, page.displayChooseWine.Value);
                Assert.Equal("+3", page.chosenWinePowerLabel.text);
                Assert.True(strong.tickGo.activeSelf);

                // Two plum wines held: both go into the refill.
                page.OnClickUseItem();
                EventMoraUseItemPopup popup = ShopTests.Wait<EventMoraUseItemPopup>();
                // Lets the popup finish opening before its slider is driven.
                EngineLoop.RunFor(0.2f);
                popup.MaxQuantity();
                // The change handler is called by hand after moving the slider to its maximum, so
                // the labels are recomputed for that quantity.
                popup.OnSliderValueChange();
                // The two items used together add 10.
                Assert.Equal("10", popup.itemWPAddAmount.text);
                popup.OnConfirmClick();
                // The refill request must complete before energy reads 15.
                Assert.True(EngineLoop.RunUntil(() => page.energyLabel.text == "15", 10));
                // The refill sends event 1 and a count of 2, the maximum set above.
                Assert.Equal("1 2", ShopTests.Form(ShopTests.Sent(server, "pet_event_v2/refill_energy").Single(), "eventId", "count"));
                // Afterwards the player's record for item 3010 holds a quantity of 1.
                Assert.Equal(1, MainGameController.RunningGame.playerInfo.itemDict["3010"].ItemQTY);

                // Gems are asked for once more before they are spent.
                EngineLoop.RunFor(0.5f);
                page.OnClickUseGem();
                popup = ShopTests.Wait<EventMoraUseItemPopup>();
                EngineLoop.RunFor(0.2f);
                // The gem popup opens with a use count of 10.
                Assert.Equal("10", popup.itemUseCount.text);
                popup.OnConfirmClick();
                EngineLoop.RunFor(0.3f);
                // Confirming the popup alone sends nothing; the purchase waits for the alert's
                // confirm below.
                Assert.Empty(ShopTests.Sent(server, "pet_event_v2/purchaseEnergy"));
                Touch("tap UI Root/UIAlert-Panel/UIAlert/Buttons/Confirm");
                // Only after the alert is confirmed does the purchase go out and energy rise to
                // 20.
                Assert.True(EngineLoop.RunUntil(() => page.energyLabel.text == "20", 10));
                // One purchase of energy for event 1 at a cost of 10.
                Assert.Equal("1 1 10", ShopTests.Form(ShopTests.Sent(server, "pet_event_v2/purchaseEnergy").Single(), "event_id", "count", "cost"));
                // The login data holds 320 gems, so spending 10 leaves 310.
                Assert.Equal(310, MainGameController.RunningGame.playerInfo.GemsAmount);
            }
        }

        [Fact]
        public void TheClockTowerListsItsStagesAndItsEventShopSellsForEventPoints()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                // The portal opens once the battle that the settings name (70) is won.
                StartWithClockTower(server);
                ClockTowerChapter tower = OpenClockTower();
                // Opening the tower fetches chapter 997.
                Assert.True(Asked(server, "GET chapter/997/0"));
                EventStageCell[] cells = tower.grid.GetComponentsInChildren<EventStageCell>();
                EventStageCell hall = cells.Single(c => c.StageNameLabel.text == "Bell Hall");
                // One of the day's three runs is made, as the player's record says.
                Assert.Equal("dailyChance 2/3", hall.StageTimeLeftLabel.text);
                // The loft is locked until a key opens it.
                EventStageCell loft = cells.Single(c => c.StageNameLabel.text == "Gear Loft");
                Assert.True(loft.m_LockSprite.gameObject.activeSelf);
                // The locked stage shows a key count of x 1.
                Assert.Equal("x 1", loft.m_KeyLabel.text);

                hall.OnSelected();
                ClockTowerStagePage stage = Page<ClockTowerStagePage>();
                // The stage page shows the player's 300 event points.
                Assert.Equal("300", stage.stageLayer.eventPointLabel.text);
                stage.OnClickShopTab();
                ShopItemCell stone = stage.shopPage.GetComponentsInChildren<ShopItemCell>().Single(c => c.priceLabel.text == "100");
                Assert.Equal("4/5", stone.amountLabel.text);
                stone.OnClick();
                MultiPurchasePopup popup = ShopTests.Wait<MultiPurchasePopup>();
                popup.OnBtnConfirmClicked();
                // A stone priced 100 takes the shown points from 300 to 200.
                Assert.True(EngineLoop.RunUntil(() => stage.stageLayer.eventPointLabel.text == "200", 10));
                // The purchase names setting 1 and an amount of 1.
                Assert.Equal("1 1", ShopTests.Form(ShopTests.Sent(server, "shop/purchase").Single(), "setting_id", "amount"));
                // The stone's count falls from 4/5 to 3/5.
                Assert.Equal("3/5", stone.amountLabel.text);
                // The shop page's own point value matches the label.
                Assert.Equal(200, stage.shopPage.EventPoint);
                // Gold has no limit: no count, never sold out.
                ShopItemCell gold = stage.shopPage.GetComponentsInChildren<ShopItemCell>().Single(c => c.priceLabel.text == "50");
                // Gold's count label is hidden and its sold-out mark is off.
                Assert.False(gold.amountLabel.gameObject.activeSelf);
                Assert.False(gold.soldOut.activeSelf);
            }
        }

        /// <summary>Starts with battle 70 won, which opens the clock tower's banner.</summary>
        static void StartWithClockTower(GameServerProcess server)
        {
            string user = Path.Combine(server.DataDir, "auth/login/user.json");
            // Adds a won battle 70 next to the existing 9002 entry in the login response; as with
            // any Replace, nothing is added if that exact text is missing.
            server.Write("auth/login/user.json", File.ReadAllText(user).Replace("\"9002\": [\"m1\"]", "\"9002\": [\"m1\"], \"70\": [\"m1\"]"));
            StartTests.Start(server);
        }

        /// <summary>The clock tower from the main page's marquee, its stages listed.</summary>
        static ClockTowerChapter OpenClockTower()
        {
            // Waits for three marquees first so that index 2, the one clicked next, exists.
            Assert.True(EngineLoop.RunUntil(() => Current is MainPageController && MainPageController.instance.eventMarquee.marquees.Count == 3, 20));
            MainPageController.instance.eventMarquee.marquees[2].OnClick_Marquee();
            ClockTowerChapter tower = Page<ClockTowerChapter>();
            // The tower is returned only once both stage cells are drawn.
            Assert.True(EngineLoop.RunUntil(() => tower.grid.GetComponentsInChildren<EventStageCell>().Length == 2, 10));
            return tower;
        }

        [Fact]
        public void AClockTowerStageListsItsBattlesAndOneFoughtCountsInTheDaysRuns()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                StartWithClockTower(server);
                OpenClockTower().grid.GetComponentsInChildren<EventStageCell>().Single(c => c.StageNameLabel.text == "Bell Hall").OnSelected();
                ClockTowerStagePage stage = Page<ClockTowerStagePage>();
                BattleSelectionCell battle = null;
                // The cell is stored from inside the predicate, so the one found on the passing
                // check is the one used below.
                Assert.True(EngineLoop.RunUntil(() => (battle = stage.stageLayer.GetComponentsInChildren<BattleSelectionCell>().SingleOrDefault()) != null, 10));
                Assert.True(Asked(server, "GET stage/e1"));
                // The stage's single battle is 99701.
                Assert.Equal("99701", battle.BattleObj.BattleId);

                battle.OnCellSelected();
                // The stage detail popup opened by the selected cell is passed to
                // BattleTests.EnterBattle with true.
                GameSystem_LinkMatch core = BattleTests.EnterBattle(ShopTests.Wait<StageDetailPopup>(), true);
                core.OnClick_AutoBattle();
                Selvotro.BattleEndResult result = null;
                // Auto battle can take many frames, hence the limit of 90; the result is stored
                // inside the predicate, as above.
                Assert.True(EngineLoop.RunUntil(() => (result = UnityEngine.Object.FindObjectOfType<Selvotro.BattleEndResult>()) != null && result.endingButton.activeInHierarchy, 90));
                // The battle end is posted for 99701 before the result screen's button is used.
                Assert.True(Asked(server, "POST battle/99701/end"));
                // Clicks the ending button through its UI Button handlers.
                result.endingButton.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
                // The end's record holds the day's second run.
                Assert.Equal("dailyChance 1/3", OpenClockTower().grid.GetComponentsInChildren<EventStageCell>().Single(c => c.StageNameLabel.text == "Bell Hall").StageTimeLeftLabel.text);
            }
        }

        [Fact]
        public void TheSubspaceMapOpensItsFirstStageShowsItsBoostedPetsAndSellsTicketsForGems()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                // The package purchase answers with a gem total of 240, which the shop label must
                // show at the end.
                server.Write("mall/purchase_package.json", "{\"user\": {\"gems\": 240}}");
                StartTests.Start(server);
                Touch("tap UI Root/Pages/MainPage/subspaceEntry");
                SubspaceStoryMapPage map = Page<SubspaceStoryMapPage>();
                // Two battles sit on the short map's icons from the seventh; the second waits for the first.
                Assert.Equal("1", map.stageIcons[6].stageLabel.text);
                Assert.False(map.stageIcons[6].lockIcon.activeSelf);
                Assert.True(map.stageIcons[7].lockIcon.activeSelf);
                // Hard waits for the last Normal battle.
                map.OnClickHardBtn();
                // The tap on Hard leaves the map on Normal.
                Assert.Equal(SubspaceDifficulty.Normal, map.currentDifficulty);

                // The icon's handler is called with null instead of a real tap.
                map.stageIcons[6].OnClickStageIcon(null);
                StageDetailPopup detail = ShopTests.Wait<StageDetailPopup>();
                // The detail popup opens in Normal mode.
                Assert.Equal("Normal", detail.nowmode);
                detail.OnClose();

                map.OnClickBoosterInfoBtn();
                SubspaceBoostedPetPopup boosted = ShopTests.Wait<SubspaceBoostedPetPopup>();
                // The boosted-pet list fills after the popup opens, so it is waited for.
                Assert.True(EngineLoop.RunUntil(() => boosted.boostedPetGrid.GetComponentsInChildren<SubspaceBoostedPetBar>().Length == 1, 5));
                // The reply from the "screen" command is searched for the quoted text +30%.
                Assert.Contains("\"+30%\"", Touch("screen UI Root/Pages/SubspaceStoryMapPage/SubspaceBoostedPetPopup(Clone)/boostedPetGrid"));
                boosted.OnClose();

                map.OnClickShopBtn();
                SubspaceShopPopup shop = ShopTests.Wait<SubspaceShopPopup>();
                // Gives the shop popup time to lay out its cells.
                EngineLoop.RunFor(0.2f);
                Assert.Single(shop.GetComponentsInChildren<EventPackageBar>());
                EventShopItemCell tickets = shop.GetComponentsInChildren<EventShopItemCell>().Single();
                tickets.OnCellClick();
                EngineLoop.RunFor(0.3f);
                // Buying with gems goes through a confirm alert, tapped by its scene path.
                Touch("tap UI Root/UIAlert-Panel/UIAlert/Buttons/Confirm");
                Assert.True(EngineLoop.RunUntil(() => ShopTests.Sent(server, "mall/purchase_package").Length == 1, 10));
                // Package 14 is the rift-ticket pack, the same id the next test marks as bought
                // out.
                Assert.Equal("14", ShopTests.Form(ShopTests.Sent(server, "mall/purchase_package").Single(), "setting_id"));
                // The gem label takes the 240 from the seeded purchase response.
                Assert.True(EngineLoop.RunUntil(() => shop.gemQtyLabel.text == "240", 10));
            }
        }

        [Fact]
        public void AnEventPackageBoughtUpToItsLimitShowsSoldOut()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                // Both rift-ticket packs allowed are bought; the record comes in with the player's others at the start.
                server.Write("mall/get_user_package_record.json", "{\"user_record\": [{\"package_id\": \"14\", \"purchase_count\": 2}]}");
                StartTests.Start(server);
                Touch("tap UI Root/Pages/MainPage/subspaceEntry");
                Page<SubspaceStoryMapPage>().OnClickShopBtn();
                SubspaceShopPopup shop = ShopTests.Wait<SubspaceShopPopup>();
                EngineLoop.RunFor(0.2f);
                EventShopItemCell tickets = shop.GetComponentsInChildren<EventShopItemCell>().Single();
                // Two bought of a limit of two shows as 2/2 with the sold-out mark active.
                Assert.Equal("Limit: 2/2", tickets.limitLabel.text);
                Assert.True(tickets.soldOut.activeSelf);
            }
        }

        [Fact]
        public void OnlyTheEventsThatRunNowHaveAnEntry()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                // The pet and Mora events of these settings start next year; the subspace one has ended.
                server.Write("pet_event_v2/settings.json", "{\"pet_event\": [{\"id\": 2, \"start_time\": 1830000000, \"end_time\": 1840000000}], \"mora_event\": [{\"event_id\": 2, \"start_time\": 1830000000, \"end_time\": 1840000000}]}");
                // The subspace event's only setting has already ended.
                server.Write("sub_space/settings.json", "{\"settings\": [{\"event_id\": 3, \"start_time\": 1700000000, \"end_time\": 1790000000, \"active\": \"1\"}]}");
                // The subspace settings only add to those held, and a new process holds none.
                SubspaceManager.Reset();
                StartTests.Start(server);
                // Waits for the page to set alreadyAppear, so the entries are read only after it
                // has shown.
                Assert.True(EngineLoop.RunUntil(() => Current is MainPageController m && m.alreadyAppear, 10));
                MainPageController main = (MainPageController)Current;
                Assert.False(main.petEventEntry.gameObject.activeSelf);
                Assert.False(main.moraEntry.gameObject.activeSelf);
                Assert.False(main.subspaceEntry.gameObject.activeSelf);
                // The carnival's settings are not rewritten here, so its entry stays active.
                Assert.True(main.carnivalEntry.gameObject.activeSelf);
            }
        }
    }
}
