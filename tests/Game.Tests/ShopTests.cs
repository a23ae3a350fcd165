/*
 * Drives summon, shop, package, welfare, sign-in and payment flows end to end. Each test writes or
 * edits answers on a GameServerProcess, starts the game through StartTests.Start, and acts through
 * Player commands sent by Touch or through direct page-method calls. It then checks both the
 * on-screen state and the requests the server logged. Touch captures what Player.Run prints, Sent
 * and Form pick logged requests by route and read fields of their form, Wait finds an active
 * component of a type, and Confirm taps the alert's confirm button. Edits to answer files must
 * come before the start to be read by it; a later server.Write changes the answer to the next call
 * of that route.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Summon, shop, payment and welfare, from the start as the Player drives them.</summary>
    [Collection("engine")]
    public class ShopTests : EngineTest
    {
        /// <summary>
        /// Runs one Player command line and returns what it printed, by pointing Console.Out at a
        /// StringWriter for the call; the finally block restores the previous writer even if Run
        /// throws. The screen command's dump comes back this way, and callers search it with
        /// Contains.
        /// </summary>
        internal static string Touch(string line)
        {
            StringWriter output = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(output);
            try { Player.Run(line); }
            finally { Console.SetOut(console); }
            return output.ToString();
        }

        /// <summary>Waits for a shown T (enabled or not, as a popup that stops its own Update is).</summary>
        internal static T Wait<T>(float seconds = 10) where T : Component
        {
            // Captured by the lambda, so the match from the last successful check is what gets
            // returned.
            T found = null;
            // FindObjectsOfTypeAll also returns disabled components, and the activeInHierarchy
            // filter keeps only those in the shown hierarchy; on timeout the message names the
            // type.
            Assert.True(EngineLoop.RunUntil(() => (found = Resources.FindObjectsOfTypeAll<T>().FirstOrDefault(t => t.gameObject.activeInHierarchy)) != null, seconds), typeof(T).Name + " never appeared");
            return found;
        }

        /// <summary>
        /// Every logged request whose second space-separated field equals the route, copied out
        /// under the log's lock so the array stays fixed as later requests arrive.
        /// </summary>
        internal static string[] Sent(GameServerProcess server, string route)
        {
            lock (server.Requests) return server.Requests.Where(r => r.Split(' ')[1] == route).ToArray();
        }

        /// <summary>The values of keys in a printed request's form, space-separated.</summary>
        internal static string Form(string request, params string[] keys)
        {
            // The third space-separated field is the url-encoded form: pairs are split on & and =,
            // and values are unescaped. A key repeated within one form makes ToDictionary throw.
            Dictionary<string, string> form = request.Split(' ')[2].Split('&').Select(p => p.Split('=')).ToDictionary(p => p[0], p => Uri.UnescapeDataString(p[1]));
            // Keys absent from the form give "-"; for example, "store_id=1&item_id=101&amount=3"
            // read with store_id, item_id and amount yields "1 101 3".
            return string.Join(" ", keys.Select(k => form.TryGetValue(k, out string v) ? v : "-"));
        }

        static void Confirm()
        {
            // Waits half a second for the alert to appear before its confirm button is tapped.
            EngineLoop.RunFor(0.5f);
            Touch("tap UI Root/UIAlert-Panel/UIAlert/Buttons/Confirm");
        }

        static void Draw(string method, bool confirm)
        {
            // Calls the named SummonPage method, then confirms the cost alert when the draw asks
            // for one.
            Touch("call UI Root/Pages/SummonPage " + method);
            if (confirm) Confirm();
            // Results are allowed up to 15 seconds to appear.
            SummonResultController result = Wait<SummonResultController>(15);
            // Clicks confirm on each check until the result controller is destroyed, so the next
            // draw starts from the summon page.
            Assert.True(EngineLoop.RunUntil(() => { result.OnConfirmClicked(); return result == null; }, 10));
        }

        [Fact]
        public void TheSummonPageDrawsFreeThenByTicketGemsTenAndGold()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                string login = File.ReadAllText(Path.Combine(server.DataDir, "auth/login/user.json"));
                // The login is edited to allow a free draw instead of naming when the next free
                // draw comes.
                server.Write("auth/login/user.json", login.Replace("\"next_free_draw\": 1797552090", "\"can_free_draw\": true"));
                string draw = File.ReadAllText(Path.Combine(server.DataDir, "gachapon/draw.json"));
                // The first answer's qty goes from 0 to 1; the unedited answer is written back
                // after the free draw for the later draws.
                server.Write("gachapon/draw.json", draw.Replace("\"qty\": 0", "\"qty\": 1"));
                StartTests.Start(server);
                Touch("tap UI Root/NavBar/navBottomBar/iconSummon");
                // Waits until the page manager's current layer is the summon page.
                Assert.True(EngineLoop.RunUntil(() => MainGameController.RunningGame.pageManager._currentDisplayConetentLayer is SummonPageController, 10));
                PlayerData player = MainGameController.RunningGame.playerInfo;
                // The free draw asks for no confirmation.
                Draw("OnBtnSingleDrawClicked", false);
                Assert.False(player.CanFreeDraw);
                // Gems are checked both in the player data and in the top bar's text.
                Assert.Equal(290, player.GemsAmount);
                Assert.Equal("290", NavBar.Instance.navTopBar.gems.text);
                server.Write("gachapon/draw.json", draw);
                Draw("OnBtnSingleDrawClicked", true);
                Draw("OnBtnSingleDrawClicked", true);
                Draw("OnBtnMultiDrawClicked", true);
                // Switches the summon page to machine 2 for the last draw.
                Touch("call UI Root/Pages/SummonPage SetupMachine 2");
                Draw("OnBtnSingleDrawClicked", true);
                // The five draws are logged in order as cost_type, id and type: the free draw, the
                // two paid single draws, the ten draw, then machine 2's single draw.
                Assert.Equal(new[] { "2 1 once", "1 1 once", "0 1 once", "0 1 ten", "0 2 once" }, Sent(server, "gachapon/draw").Select(r => Form(r, "cost_type", "id", "type")));
            }
        }

        [Fact]
        public void ADrawPaidWithAStoneShowsItsResultsToAPlayerWithoutTickets()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                // A player without summon tickets; machine 2's single draw is paid with an evolution stone.
                string stone = "{\"asset_type\": 6, \"asset_id\": \"3001\", \"value\": 1}";
                string login = File.ReadAllText(Path.Combine(server.DataDir, "auth/login/user.json"));
                // Removes the summon ticket entry from the login's items.
                server.Write("auth/login/user.json", login.Replace("{\"item_id\": \"4001006\", \"qty\": 1}, ", ""));
                string machines = File.ReadAllText(Path.Combine(server.DataDir, "system/get_gachapon_settings.json"));
                // Machine 2's cost becomes the stone.
                server.Write("system/get_gachapon_settings.json", machines.Replace("{\"asset_type\": 2, \"value\": 1000}", stone));
                string draw = File.ReadAllText(Path.Combine(server.DataDir, "gachapon/draw.json"));
                // The draw answer spends the stone and no longer lists the ticket item.
                server.Write("gachapon/draw.json", draw.Replace("{\"asset_type\": 1, \"value\": 30}", stone).Replace("{\"item_id\": \"4001006\", \"qty\": 0}", ""));
                StartTests.Start(server);
                Touch("tap UI Root/NavBar/navBottomBar/iconSummon");
                Assert.True(EngineLoop.RunUntil(() => MainGameController.RunningGame.pageManager._currentDisplayConetentLayer is SummonPageController, 10));
                Touch("call UI Root/Pages/SummonPage SetupMachine 2");
                Draw("OnBtnSingleDrawClicked", true);
                // Item 3001's quantity, and the absence of the ticket, are read from the player's
                // items after the result closes.
                Assert.Equal(4, MainGameController.RunningGame.playerInfo.itemDict["3001"].ItemQTY);
                Assert.False(MainGameController.RunningGame.playerInfo.itemDict.ContainsKey("4001006"));
            }
        }

        [Fact]
        public void ADrawOnAnExpiredMachineSaysSoAndOpensTheSummonPageAnew()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                // Every draw answers with error code 11024.
                server.Write("gachapon/draw.json", "{\"error\": {\"code\": 11024, \"message\": \"expired\"}}");
                StartTests.Start(server);
                PagesManager pages = MainGameController.RunningGame.pageManager;
                Touch("tap UI Root/NavBar/navBottomBar/iconSummon");
                Assert.True(EngineLoop.RunUntil(() => pages._currentDisplayConetentLayer is SummonPageController, 10));
                // Kept so it can be shown later that a new summon page replaced this one.
                PageControllerBase first = pages._currentDisplayConetentLayer;
                Touch("call UI Root/Pages/SummonPage OnBtnMultiDrawClicked");
                Confirm();
                // The alert carries the localized text for code 11024.
                Assert.True(EngineLoop.RunUntil(() => Utility.lastAlert != null && Utility.lastAlert.messageLabel.text == Localization.Get("11024_OPENING_TIME_EXPIRED"), 10));
                Touch("tap UI Root/UIAlert-Panel/UIAlert/Buttons/Confirm");
                // Confirming the alert opens a summon page instance other than the first one, and
                // no result controller is left.
                Assert.True(EngineLoop.RunUntil(() => pages._currentDisplayConetentLayer is SummonPageController && pages._currentDisplayConetentLayer != first, 10));
                Assert.Null(UnityEngine.Object.FindObjectOfType<SummonResultController>());
            }
        }

        [Fact]
        public void TheResultPagesShowAPetThenRevealTheCardsAndDrawTenAgain()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                StartTests.Start(server);
                PagesManager pages = MainGameController.RunningGame.pageManager;
                Touch("tap UI Root/NavBar/navBottomBar/iconSummon");
                Assert.True(EngineLoop.RunUntil(() => pages._currentDisplayConetentLayer is SummonPageController, 10));
                SummonPageController summon = (SummonPageController)pages._currentDisplayConetentLayer;
                // Plays the single result for pet 1001 without a server call; the pet detail page
                // shows first.
                summon.PlayResultAnimation("1001", false, 0);
                Assert.True(EngineLoop.RunUntil(() => pages._currentDisplayConetentLayer is PetDetailPage_v2, 10));
                Touch("tap UI Root/Pages/PetDetailPage/skipBtn");
                // Skipping the detail brings up the single result popup.
                Wait<SummonResultPopup>();

                // Two results, a pet and 500 gold, go to the multi-result page.
                summon.PlayResultAnimation(new List<SummonPetData> { new SummonPetData(RewardType.Pet, "1002", 1), new SummonPetData(RewardType.Gold, "gold", 500) });
                Assert.True(EngineLoop.RunUntil(() => pages._currentDisplayConetentLayer is SummonMultiResultPage, 10));
                SummonMultiResultPage multi = (SummonMultiResultPage)pages._currentDisplayConetentLayer;
                Assert.Equal("2multiDraw", multi.m_Title.text);
                // Tapping the page reveals the cards, opening the detail page for the one pet
                // result.
                multi.OnPageClicked();
                Assert.True(EngineLoop.RunUntil(() => pages._currentDisplayConetentLayer is PetDetailPage_v2, 10));
                Touch("tap UI Root/Pages/PetDetailPage/skipBtn");
                // The redraw button shows only after the detail is skipped.
                Assert.True(EngineLoop.RunUntil(() => multi.m_BtnRedraw.gameObject.activeSelf, 10));
                multi.OnRedrawClicked();
                Confirm();
                // A new multi-result page, not the old one, shows the redraw's results.
                Assert.True(EngineLoop.RunUntil(() => pages._currentDisplayConetentLayer is SummonMultiResultPage page && page != multi, 15));
                // Only the redraw reached the server; the two animations played earlier sent no
                // draw.
                Assert.Equal("ten", Form(Sent(server, "gachapon/draw").Single(), "type"));
            }
        }

        [Fact]
        public void AGachaBannerClaimsItsGuaranteeAndDrawsIntoItsResultPageAgain()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                StartTests.Start(server);
                // The banner is a scene's component: the scene makes it and sets it up.
                GachaBanner banner = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/PageControllers/SummonPage/GachaBanner") as GameObject).GetComponent<GachaBanner>();
                // A board widget is added and the period label moved under it, as the banner's
                // scene would have done before SetupBanner.
                UIWidget board = NGUITools.AddChild<UIWidget>(banner.gameObject);
                banner.timePeriodLabel.transform.parent = board.transform;
                // Sets the banner up for gacha 1, with null as the second argument.
                banner.SetupBanner(1, null);
                // The progress reads full before the claim.
                Assert.Equal("100/100", banner.progressLabel.text);
                // Claiming the treasure box resets gacha 1's point to 0, and the label follows.
                banner.OnTrestureBoxClicked();
                Assert.True(EngineLoop.RunUntil(() => GachaManager.Instance.GetRecordOf(1).point.Value == 0, 10));
                Assert.Equal("0/100", banner.progressLabel.text);
                banner.GachaTenClicked();
                Confirm();
                GachaResultPage page = Wait<GachaResultPage>();
                Assert.True(EngineLoop.RunUntil(() => page.againBtn.gameObject.activeSelf, 10));
                // The result grid holds two result icons.
                Assert.Equal(2, page.resultGrid.GetComponentsInChildren<SummonResultIcon>().Length);
                page.OnAgainClicked();
                Confirm();
                // The again button sends a second draw.
                Assert.True(EngineLoop.RunUntil(() => Sent(server, "gachapon/draw").Length == 2, 10));
                // Both draws are ten draws with cost_type 0.
                Assert.All(Sent(server, "gachapon/draw"), r => Assert.Equal("ten 0", Form(r, "type", "cost_type")));
            }
        }

        [Fact]
        public void TheShopSellsStoreItemsForGoldRestocksForGemsAndLeavesARealMoneyGemPurchaseUnpaid()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                StartTests.Start(server);
                Touch("tap UI Root/NavBar/navBottomBar/iconShop");
                const string cell = "UI Root/Pages/Shop/storeTab/grid/Cell1/";
                // Label texts appear quoted in the screen dump, so "4/5" cannot match inside a
                // longer text such as 14/5.
                Assert.True(EngineLoop.RunUntil(() => Touch("screen " + cell + "amountLabel").Contains("\"4/5\""), 10));
                Assert.Contains("\"800\"", Touch("screen " + cell + "priceLabel"));
                // The tap path is the cell itself, without the trailing slash.
                Touch("tap " + cell.TrimEnd('/'));
                MultiPurchasePopup popup = Wait<MultiPurchasePopup>();
                // Two adds raise the amount from 1 to 3, the amount the logged purchase carries.
                popup.OnBtnAddClicked();
                popup.OnBtnAddClicked();
                popup.OnBtnConfirmClicked();
                // N0 formats with the current culture's group separator, matching the bar's text.
                Assert.True(EngineLoop.RunUntil(() => NavBar.Instance.navTopBar.coins.text == 14200.ToString("N0"), 10));
                // Exactly one purchase is logged: store 1, item 101, amount 3.
                Assert.Equal("1 101 3", Form(Sent(server, "store/purchase").Single(), "store_id", "item_id", "amount"));
                Assert.Contains("\"2/5\"", Touch("screen " + cell + "amountLabel"));

                // Restocking asks for confirmation, then refills the cell to 5/5.
                Touch("call UI Root/Pages/Shop OnClick_RefreshStore");
                Confirm();
                Assert.True(EngineLoop.RunUntil(() => Touch("screen " + cell + "amountLabel").Contains("\"5/5\""), 10));
                Assert.Equal("300", NavBar.Instance.navTopBar.gems.text);

                Touch("call UI Root/Pages/Shop OnClick_GemTab");
                // Cell 2 of the gem tab is a real-money purchase: it ends in the cancel alert, its
                // purchase_gem order goes out with setting 2, no transaction is collected, and
                // gems stay at 300.
                Touch("tap UI Root/Pages/Shop/gemTab/grid/Cell2");
                Assert.True(EngineLoop.RunUntil(() => Utility.lastAlert != null && Utility.lastAlert.messageLabel.text == Localization.Get("payment_cancel_context"), 10));
                Assert.Equal("2", Form(Sent(server, "mall/purchase_gem").Single(), "setting_id"));
                Assert.Empty(Sent(server, "mall/collect_transaction"));
                Assert.Equal("300", NavBar.Instance.navTopBar.gems.text);
            }
        }

        /// <summary>
        /// Waits for the main page's marquee to hold three banners, then opens the one at the given
        /// index.
        /// </summary>
        static void OpenBanner(int index)
        {
            Assert.True(EngineLoop.RunUntil(() => MainPageController.instance.eventMarquee.marquees.Count == 3, 10));
            MainPageController.instance.eventMarquee.marquees[index].OnClick_Marquee();
        }

        [Fact]
        public void APackageFromTheMarqueesListIsBoughtForGemsAndARealMoneyOneStaysUnpaid()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                // The package purchase answers with the new gem total.
                server.Write("mall/purchase_package.json", "{\"user\": {\"gems\": 270}}");
                StartTests.Start(server);
                PagesManager pages = MainGameController.RunningGame.pageManager;
                OpenBanner(1);
                // The list must have appeared and built both banners before they are read.
                Assert.True(EngineLoop.RunUntil(() => pages._currentDisplayConetentLayer is PackageListPage list && list.alreadyAppear && list.GetComponentsInChildren<PackageBanner>().Length == 2, 10));
                PackageBanner[] banners = pages._currentDisplayConetentLayer.GetComponentsInChildren<PackageBanner>();
                // The banners, in order, carry packages 11 and 13.
                Assert.Equal(new[] { 11, 13 }, banners.Select(b => b.packageSetting.id));

                // Opens package 13, a gem package priced at 50.
                banners[1].ShowPackageDetail();
                PackageDetailPopup popup = Wait<PackageDetailPopup>();
                Assert.Equal("50", popup.priceLabel.text);
                popup.PurchasePackage();
                Confirm();
                // The popup is destroyed or hidden once the purchase goes through.
                Assert.True(EngineLoop.RunUntil(() => popup == null || !popup.gameObject.activeSelf, 10));
                Assert.Equal("270", NavBar.Instance.navTopBar.gems.text);
                Assert.Equal("13", Form(Sent(server, "mall/purchase_package").Single(), "setting_id"));
                // The start's record, the list's and the one after the purchase.
                Assert.Equal(3, Sent(server, "mall/get_user_package_record").Length);
                // The closed popup shows the package's rewards; closing them redraws the list from the new record.
                MailClaimAllPopup rewards = Wait<MailClaimAllPopup>();
                // The first reward row shows 5000.
                Assert.Contains("\"5000\"", Touch("screen UI Root/Pages/PackageListPage(Clone)/MailClaimAllPopup(Clone)/m_ScrollModule/_listGrid/Element0"));
                // The record is changed before the rewards close, so the redrawn list reads a
                // purchase count of 2.
                server.Write("mall/get_user_package_record.json", "{\"user_record\": [{\"package_id\": \"13\", \"purchase_count\": 2}]}");
                rewards.OnClose();
                // The old banner is destroyed and two new ones built; banners is reassigned inside
                // the condition for use below.
                Assert.True(EngineLoop.RunUntil(() => banners[1] == null && (banners = pages._currentDisplayConetentLayer.GetComponentsInChildren<PackageBanner>()).Length == 2, 10));
                Assert.Equal(2, MainGameController.RunningGame.packageNormal["13"].purchaseCount);

                // The purchase now answers with a transaction id, the shape of a real-money order.
                server.Write("mall/purchase_package.json", "{\"transaction_id\": \"t2001\"}");
                banners[0].ShowPackageDetail();
                // Wait returns any active popup, so the loop repeats until the one found is for
                // package 11.
                Assert.True(EngineLoop.RunUntil(() => (popup = Wait<PackageDetailPopup>()).payItem.id == 11, 10));
                Assert.True(popup.payItem.isPayCash);
                // The starter pack's extra value and original cost are shown on their badges.
                Assert.True(popup.extraValueLabel.transform.parent.gameObject.activeInHierarchy);
                Assert.Equal("x200", popup.extraValueLabel.text);
                Assert.True(popup.oriCostLabel.transform.parent.gameObject.activeInHierarchy);
                popup.PurchasePackage();
                Assert.True(EngineLoop.RunUntil(() => Utility.lastAlert != null && Utility.lastAlert.messageLabel.text == Localization.Get("payment_cancel_context"), 10));
                // After the cancel, the popup is no longer purchasing and its button is enabled
                // again; gems are unchanged.
                Assert.False(popup.isPurchase);
                Assert.True(popup.purchaseBtn.isEnabled);
                Assert.Equal("270", NavBar.Instance.navTopBar.gems.text);
            }
        }

        [Fact]
        public void TheWelfarePageClaimsALevelRewardCollectsAMonthCardAndSellsThePeriodPackage()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                StartTests.Start(server);
                OpenBanner(0);
                // Banner 0 opens the welfare page, where the level-reward tab becomes current
                // first.
                WelfarePage welfare = Wait<WelfarePage>();
                Assert.True(EngineLoop.RunUntil(() => welfare.Current is Welfare_LevelReward, 10));
                const string level = "UI Root/Pages/WelfarePage(Clone)/Welfare_LevelReward/scrollModule/_listGrid/";
                // Element 0 shows 10/10 once its progress has been filled in.
                Assert.True(EngineLoop.RunUntil(() => Touch("screen " + level + "Element0").Contains("10/10"), 10));
                Touch("tap " + level + "Element0/claimButton/m_Button");
                // The claim adds gems, marks mission 1 Collected in the settings table, and
                // element 1 then shows its collected mark.
                Assert.True(EngineLoop.RunUntil(() => NavBar.Instance.navTopBar.gems.text == "370", 10));
                Assert.Equal(LevelMissionData.MissionStatus.Collected, ServerSettingManager.Instance.dict_AllLevelMissionData[1].Status);
                Assert.Contains("collectedMark", Touch("screen " + level + "Element1"));

                welfare.SelectSub(welfare.subPages[1]);
                // The tab is current before its PageIn has set the cards up: wait for the cards themselves.
                Assert.True(EngineLoop.RunUntil(() => welfare.Current is Welfare_MonthlyCard c && c.goldenMonthlyCard.nameLabel.text == "Golden Card", 10));
                Welfare_MonthlyCard cards = (Welfare_MonthlyCard)welfare.Current;
                // The normal card can be collected, the golden card's collect button is hidden,
                // and HadNew reports the uncollected card.
                Assert.True(cards.monthlyCard.collectBtn.isEnabled);
                Assert.False(cards.goldenMonthlyCard.collectBtn.gameObject.activeSelf);
                Assert.True(Welfare_MonthlyCard.HadNew());
                // Collecting adds gems, disables the button and clears HadNew.
                cards.monthlyCard.OnCollectClicked();
                Assert.True(EngineLoop.RunUntil(() => NavBar.Instance.navTopBar.gems.text == "420", 10));
                Assert.False(cards.monthlyCard.collectBtn.isEnabled);
                Assert.False(Welfare_MonthlyCard.HadNew());
                // The golden card is a real-money subscription: it ends in the cancel alert after
                // mall/subscribe is sent with setting 2.
                cards.goldenMonthlyCard.OnBuyClicked();
                Assert.True(EngineLoop.RunUntil(() => Utility.lastAlert != null && Utility.lastAlert.messageLabel.text == Localization.Get("payment_cancel_context"), 10));
                Assert.Equal("2", Form(Sent(server, "mall/subscribe").Single(), "setting_id"));

                welfare.SelectSub(welfare.subPages[2]);
                Assert.True(EngineLoop.RunUntil(() => welfare.Current is Welfare_Package, 10));
                EventPackageBar bar = null;
                // Bars are built after the tab becomes current, so the first one is waited for.
                Assert.True(EngineLoop.RunUntil(() => (bar = welfare.Current.GetComponentsInChildren<EventPackageBar>().FirstOrDefault()) != null, 10));
                Assert.Equal("Daily Deal", bar.packageNameLabel.text);
                // The period package is bought for gold: the bar's click sends setting 21 and
                // records one purchase.
                bar.OnCellClick();
                Assert.True(EngineLoop.RunUntil(() => NavBar.Instance.navTopBar.coins.text == 16300.ToString("N0"), 10));
                Assert.Equal("21", Form(Sent(server, "mall/period_package/purchase").Single(), "setting_id"));
                Assert.Equal(1, MainGameController.RunningGame.packagePeriod["21"].purchaseCount);
            }
        }

        [Fact]
        public void TheWelfarePackagesWeeklyTabShowsTheWeeklyPackages()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                // The weekly deal needs no other package bought first.
                string settings = Path.Combine(server.DataDir, "system/property.json");
                // Sets the weekly deal's unlocked_by to 0 in the property data.
                server.Write("system/property.json", File.ReadAllText(settings).Replace("\"unlocked_by\": 21", "\"unlocked_by\": 0"));
                StartTests.Start(server);
                OpenBanner(0);
                WelfarePage welfare = Wait<WelfarePage>();
                // The tab is taken once the first one has shown.
                Assert.True(EngineLoop.RunUntil(() => Touch("tap UI Root/Pages/WelfarePage(Clone)/tabGrid/Tab2") != null && welfare.Current is Welfare_Package, 10));
                const string package = "UI Root/Pages/WelfarePage(Clone)/Welfare_Package/";
                Assert.True(EngineLoop.RunUntil(() => Touch("screen " + package + "scrollModule/_listGrid").Contains("Daily Deal"), 10));
                // Switching to the Weekly tab shows the weekly deal in the list.
                Touch("tap " + package + "TabBar/Weekly/Button");
                Assert.Contains("\"Weekly Deal\"", Touch("screen " + package + "scrollModule/_listGrid"));
            }
        }

        [Fact]
        public void AfterLoginTheSignInClaimsTodayAndTheFinalRewardAndAnOnlineRewardIsClaimedOverChat()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                StartTests.Start(server);
                // The sign-in popup opens by itself after login.
                DailySignInPopup signIn = Wait<DailySignInPopup>();
                // The first close claims today's reward: gems rise, the request for group 1 is
                // logged, the count reads 11, and no further sign-in is possible at the current
                // server time.
                signIn.OnClose();
                Assert.True(EngineLoop.RunUntil(() => NavBar.Instance.navTopBar.gems.text == "330", 10));
                Assert.Equal("1", Form(Sent(server, "sign_in/get_sign_in_reward").Single(), "group_id"));
                SignInRecord record = MainGameController.RunningGame.playerInfo.playerDailySignInRecord;
                Assert.Equal("11", record.count);
                Assert.False(record.canSign(GameTime.Instance.ServerTime));
                // The popup is still expected after a second close, and is gone half a second
                // after a third.
                signIn.OnClose();
                Assert.NotNull(signIn);
                signIn.OnClose();
                EngineLoop.RunFor(0.5f);
                Assert.True(signIn == null);

                MainPageController main = MainPageController.instance;
                // The online reward is claimed over chat, so the socket must have registered
                // first.
                Assert.True(EngineLoop.RunUntil(() => ChatSocket.Instance.isRegistered, 10));
                // Claiming the first online reward adds coins, advances event o1 to step 1, turns
                // that button's reward to gems and hides the second button.
                main.OnClick_OnlineReward(main.onlineRewardBtns[0]);
                Assert.True(EngineLoop.RunUntil(() => NavBar.Instance.navTopBar.coins.text == 16300.ToString("N0"), 10));
                Assert.Equal(1, OnlineRewardManager.instance.GetEventStatus("o1").completedStep);
                Assert.Equal(RewardType.Gem, main.onlineRewardBtns[0].rewardIcon.rewardData.RewardType);
                Assert.False(main.onlineRewardBtns[1].gameObject.activeSelf);
            }
        }

        /// <summary>
        /// Reads the price label from the popup's m_LabelPrice child.
        /// </summary>
        static string Price(MultiPurchasePopup popup)
        {
            return popup.transform.Find("m_LabelPrice").GetComponent<UILabel>().text;
        }

        [Fact]
        public void TheMarqueeTheHeldIconsTipAndTheMultiPurchaseRules()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                StartTests.Start(server);
                MainPageEventMarquee marquee = MainPageController.instance.eventMarquee;
                Assert.True(EngineLoop.RunUntil(() => marquee.marquees.Count == 3, 10));
                // The first of three dots is lit at the start.
                Assert.Equal(new[] { "Dot_On", "Dot_Off", "Dot_Off" }, marquee.points.Select(p => p.spriteName));
                // It turns by itself every five seconds, the way round from the first banner to the last.
                Assert.True(EngineLoop.RunUntil(() => marquee.points[2].spriteName == "Dot_On", 7));
                Assert.Equal(new[] { "Dot_Off", "Dot_Off", "Dot_On" }, marquee.points.Select(p => p.spriteName));
                // The third banner's timer starts with the localized time-left text.
                Assert.StartsWith(Localization.Get("battleBeforeEndTime"), marquee.marquees[2].timer.text);

                // A held reward icon shows its name and description until let go.
                Touch("tap UI Root/NavBar/navBottomBar/iconShop");
                const string icon = "UI Root/Pages/Shop/storeTab/grid/Cell1/rewardIcon";
                // Waits until the icon's screen dump shows itemBound.
                Assert.True(EngineLoop.RunUntil(() => Touch("screen " + icon).Contains("itemBound"), 10));
                // Holding the icon shows the shared tooltip with the item's name and description;
                // releasing it destroys the tooltip.
                Touch("press " + icon);
                Assert.True(EngineLoop.RunUntil(() => ToolTip.sharedToolTip != null && ToolTip.sharedToolTip.isShown, 5));
                Assert.Equal(("Evolution Stone", "Raises a pet's quality."), (ToolTip.sharedToolTip.lb_title.text, ToolTip.sharedToolTip.lb_message.text));
                Touch("release " + icon);
                Assert.True(EngineLoop.RunUntil(() => ToolTip.sharedToolTip == null, 5));

                // 320 gems buy at most three at 100; a cap of two stops the count; renewals cost more each time.
                int bought = 0;
                // Gem price 100 with a cap of 5: with 320 gems, four adds stop at 3, shown as 3/5
                // with price 300, and confirm reports 3.
                MultiPurchasePopup popup = Utility.ShowMultiPurchaseDialog(RewardType.Gem, 100, new RewardData(RewardType.Item, "3001", 1), 5, n => bought = n);
                for (int i = 0; i < 4; i++) popup.OnBtnAddClicked();
                Assert.Equal((3, "3/5"), (popup.TotalPurchaseAmount, popup.purchaseAmountLabel.text));
                Assert.Contains("300", Price(popup));
                popup.OnBtnConfirmClicked();
                Assert.Equal(3, bought);
                // Gold price 10 with a cap of 2: two adds reach 2/2.
                popup = Utility.ShowMultiPurchaseDialog(RewardType.Gold, 10, new RewardData(RewardType.Item, "3001", 1), 2, n => bought = n);
                popup.OnBtnAddClicked();
                popup.OnBtnAddClicked();
                Assert.Equal("2/2", popup.purchaseAmountLabel.text);
                // Set up again with other arguments, the shown price includes 70; cancel closes
                // the popup without buying.
                popup.SetupPageData(RewardType.Gem, 0, new RewardData(RewardType.Item, "3001", 1), 0, 10, 2);
                Assert.Contains("70", Price(popup));
                popup.OnBtnCancelClicked();
            }
        }

        /// <summary>
        /// Waits up to 30 seconds for an alert whose text is exactly the file count, then sends
        /// OnClick to its confirm button as an NGUI click would.
        /// </summary>
        static void ConfirmDownload(int files)
        {
            Assert.True(EngineLoop.RunUntil(() => Utility.lastAlert != null && Utility.lastAlert.messageLabel.text == files + " files to download.", 30));
            Utility.lastAlert.buttonConfirm.gameObject.SendMessage("OnClick");
        }

        [Fact]
        public void TheLandingDownloadsTheListedAssetsUnderItsCoverAndTheNameEditorFiltersABannedWord()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                // Two assets are listed, each at version "1".
                server.Write("system/assets.json", "{\"url\": \"http://game-api.example/assets/\", \"assets\": {\"/ban.txt\": \"1\", \"/loading.conf\": \"1\"}}");
                // Boots directly rather than through StartTests.Start, since the download alert
                // has to be confirmed during the start.
                EngineLoop.Boot(typeof(MainGameController).Assembly);
                ConfirmDownload(2);
                Assert.True(EngineLoop.RunUntil(() => MainPageController.instance != null && MainPageController.instance.alreadyAppear, 60));
                // The downloaded file is stored under the document path.
                Assert.True(File.Exists(AssetsManager.DocumentPath("/ban.txt")));
                // The logged percents are sorted as numbers, because as strings "100" would sort
                // before "50".
                Assert.Equal(new[] { "10", "50", "90", "100" }, Sent(server, "log/client").Select(r => Form(r, "percent")).OrderBy(int.Parse));

                Touch("call UI Root/NavBar/navTopBar OnClick_Bar");
                TextEditorPopup editor = Wait<TextEditorPopup>();
                string input = "\"UI Root/Pages/MainPage/TextEditorPopup(Clone)/_input\" ";
                // Typing a text that contains a banned word replaces the input with the localized
                // default.
                Touch("type " + input + "Oh, He-ck!");
                Assert.Equal(Localization.Get("chat_banword_default"), editor._input.value);
                // A clean name is typed, confirmed and sent; the bar then shows it, and the editor
                // closes within a second.
                Touch("type " + input + "Rena");
                editor.OnConfirm();
                Confirm();
                Assert.True(EngineLoop.RunUntil(() => NavBar.Instance.navTopBar.playerName.text == "Rena", 10));
                Assert.Equal("Rena", Form(Sent(server, "user/change_name").Single(), "name"));
                Assert.True(EngineLoop.RunUntil(() => editor == null, 1));

                // A changed file is downloaded again at the next start, under the cover of the pets the first download listed.
                server.Write("system/assets.json", "{\"url\": \"http://game-api.example/assets/\", \"assets\": {\"/ban.txt\": \"2\", \"/loading.conf\": \"1\"}}");
                // Only ban.txt changed version, so restarting the running game repeats the landing
                // and lists one file.
                MainGameController.ResetRunningGame();
                ConfirmDownload(1);
                DownloadCover cover = null;
                Assert.True(EngineLoop.RunUntil(() => (cover = Resources.FindObjectsOfTypeAll<DownloadCover>().FirstOrDefault()) != null, 10));
                // The cover shows two dots, and one of the two pets' name keys.
                Assert.Equal(2, cover.dots.Count);
                Assert.Contains(cover.petName.text, new[] { "pet_name_1001", "pet_name_1002" });
            }
        }

        [Fact]
        public void EachPlatformsPayKitOpensTheOrderAndTakesItsSdksUnpaidPath()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                StartTests.Start(server);
                // Each platform's kit is installed as PayKit.Instance in turn.
                PayKit[] kits = { H365Paykit.Instance, H365ENPaykit.Instance, JsGamePaykit.Instance };
                try
                {
                    foreach (PayKit kit in kits)
                    {
                        PayKit.Instance = kit;
                        bool paid = false, failed = false;
                        // The previous alert is kept so that a newly raised one can be told apart
                        // from it.
                        UIAlert before = Utility.lastAlert;
                        PayKit.PayForIt(new PayGems { id = 1, name = "60 Gems", price = 120, productId = "gem60", isPayCash = true }, r => paid = true, () => failed = true);
                        // Either the failure callback or a new alert ends each attempt; on a
                        // timeout, the message names the kit's type.
                        Assert.True(EngineLoop.RunUntil(() => failed || Utility.lastAlert != before, 10), kit.GetType().Name);
                        Assert.False(paid);
                    }
                }
                finally
                {
                    // Cleared in finally so no later test inherits a platform kit, even after a
                    // failure.
                    PayKit.Instance = null;
                }
                // Each kit sent one order, none was collected, and gems stay at 320.
                Assert.Equal(3, Sent(server, "mall/purchase_gem").Length);
                Assert.Empty(Sent(server, "mall/collect_transaction"));
                Assert.Equal("320", NavBar.Instance.navTopBar.gems.text);
            }
        }
    }
}
