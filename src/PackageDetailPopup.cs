/*
 * Fills a popup from one mall package and runs its purchase. SetData must run first: it stores the
 * package, builds reward icons and price labels, and builds the pay item that PurchasePackage
 * later uses. Update refreshes the countdown every frame until the offer has no end or runs out. A
 * successful purchase refreshes the player's package records and shows a reward result popup, and
 * closing that popup calls the success callback. ShowPackages takes queued package ids one at a
 * time and passes itself as both the success and close callbacks, so the popups follow one another
 * until the queue is empty.
 */
using System;
using System.Collections;
using SimpleJSON;
using UnityEngine;

public class PackageDetailPopup : PopupPageContainer
{
    public UIScrollView rewardScrollView;
    public UIGrid rewardGrid;
    public UILabel oriCostLabel;
    public UILabel extraValueLabel;
    public UILabel realMoneyPriceLabel;
    public UILabel priceLabel;
    public UILabel timeLeftLabel;
    public UILabel buyLimitLabel;
    public ImageLoader imageloader;
    /// <summary>
    /// Called only from CloseResultAfter, after the result popup is closed, not when the payment
    /// returns.
    /// </summary>
    private Action _onPurchaseSuccess;
    private MallPackageSetting _package;
    public Payable payItem;
    public GameObject claimRewardResultPrefab;
    public UIButton purchaseBtn;
    public UIButton cancelBtn;
    public UILabel vipExpLabel;
    /// <summary>
    /// Set while a payment is in progress so that PurchasePackage ignores further taps; the
    /// payment's failure callback clears it again.
    /// </summary>
    public bool isPurchase;

    /// <summary>
    /// Expects package to be non-null; every reward adds a new icon to rewardGrid.
    /// </summary>
    public void SetData(MallPackageSetting package, Action onPurchaseSuccess)
    {
        this._package = package;
        this._onPurchaseSuccess = onPurchaseSuccess;
        if ((this._package.bgPath != null) && (this._package.bgPath != string.Empty) && (this._package.bgPath != "null"))
        {
            this.imageloader.LoadImage(this._package.bgPath, 0, 0);
        }
        if (this._package.extraValue > 0)
        {
            this.extraValueLabel.transform.parent.gameObject.SetActive(true);
            this.extraValueLabel.text = "x" + this._package.extraValue;
        }
        else
        {
            this.extraValueLabel.transform.parent.gameObject.SetActive(false);
        }
        if (this._package.oriCost > 0)
        {
            this.oriCostLabel.transform.parent.gameObject.SetActive(true);
            this.oriCostLabel.text = Localization.Get("oriCost").Replace("@num", this._package.oriCost.ToString());
        }
        else
        {
            this.oriCostLabel.transform.parent.gameObject.SetActive(false);
        }
        // Each icon is scaled to 1.1 and named by its index, so a package with three rewards
        // yields RewardIcon_0 to RewardIcon_2.
        for (int i = 0; i < package.rewards.Count; i++)
        {
            RewardIconController component = (UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Common/RewardIconPrefab")) as GameObject).GetComponent<RewardIconController>();
            component.SetupRewardData(package.rewards[i]);
            component.transform.parent = this.rewardGrid.transform;
            component.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
            component.name = "RewardIcon_" + i;
            Utility.AddRenderOrder(component.gameObject, 400, true);
        }
        // Exactly one price label is shown: the gem label for Gem cost, the real-money label for
        // any other cost type.
        if (this._package.costType == RewardType.Gem)
        {
            this.priceLabel.gameObject.SetActive(true);
            this.realMoneyPriceLabel.gameObject.SetActive(false);
            this.priceLabel.text = this._package.price.ToString();
        }
        else
        {
            this.priceLabel.gameObject.SetActive(false);
            this.realMoneyPriceLabel.gameObject.SetActive(true);
            // The "#0" format rounds to a whole number, so a converted 4.6 is shown as 5 between
            // the currency prefix and the platform suffix.
            this.realMoneyPriceLabel.text = Converter.GetCurrency() + Converter.TransCurrency(package.price.ToString()).ToString("#0") + QTGamePlatformFlowSingleton.Instance.GetCurrencySuffix();
        }
        if (this.vipExpLabel != null)
        {
            this.vipExpLabel.text = "VIP EXP +" + this._package.vipExp;
        }
        // isPayCash is true only for RealMoney cost; PurchasePackage uses it to choose a direct
        // payment or a gem confirmation dialog.
        this.payItem = new PayPack { 
            id = package.id, 
            name = package.name, 
            price = package.price, 
            productId = package.productId, 
            adjustTrackToken = package.adjustToken, 
            adjustPrice = package.adjustPrice, 
            iconPath = package.iconUrl, 
            isPayCash = this._package.costType == RewardType.RealMoney, 
            currencyType = package.currencyType
        };
        // The limit text is only built when the label is active in the hierarchy, so a package
        // with a purchaseLimit of 0 skips it.
        this.buyLimitLabel.gameObject.SetActive(package.purchaseLimit > 0);
        if (this.buyLimitLabel.gameObject.activeInHierarchy)
        {
            PurchasedPackage package2 = package.FindPurchaseRecord();
            string str = string.Empty;
            if (package.HasEnd())
            {
                PlayerData.Timeslot.Period period = package.GetNext(false);
                if ((period != null) && (period.type == PlayerData.Timeslot.PeriodType.EVERYDAY))
                {
                    str = str + Localization.Get("Today");
                }
            }
            // Passes the number already bought (0 when there is no purchase record) and the limit;
            // with 2 of 5 bought the arguments are 2 and 5, after a "Today" prefix for an
            // every-day period.
            str = str + Localization.Format("purchaseLimitLeft", new object[] { (package2 != null) ? package2.purchaseCount : 0, package.purchaseLimit });
            this.buyLimitLabel.text = str;
        }
        this.rewardGrid.Reposition();
        this.rewardGrid.transform.localPosition = new Vector3(this.rewardGrid.transform.localPosition.x, this.rewardGrid.transform.localPosition.y, -300f);
        // Centres the horizontal scroll bar over the reward row.
        this.rewardScrollView.horizontalScrollBar.value = 0.5f;
        // First-purchase offers show a "go to purchase" text in place of the price and hide the
        // currency icon.
        if (this._package.packageType == MallPackageSetting.PackageType.FristPurchase)
        {
            this.realMoneyPriceLabel.text = Localization.Get("goToPurchase");
            Transform transform = this.realMoneyPriceLabel.transform.Find("currencyIcon");
            if (transform != null)
            {
                transform.gameObject.SetActive(false);
            }
            PageControllerBase page = MainGameController.RunningGame.pageManager._currentDisplayConetentLayer;
            // When the shop or the package list is already on screen, the purchase button is
            // hidden and the cancel button is moved to the centre.
            if ((page is ShopController) || (page is PackageListPage))
            {
                this.purchaseBtn.gameObject.SetActive(false);
                this.cancelBtn.transform.localPosition = new Vector3(0f, this.cancelBtn.transform.localPosition.y, 0f);
            }
            base.onCloseDelegate += () => {
                UserActivityStream.Instance.CloseFirstPurchasePopup("Close");
            };
        }
    }

    protected override void Update()
    {
        base.Update();
        this.UpdateTimeLeftLabel();
    }

    /// <summary>
    /// Shows the remaining time while it is above zero; once it reaches zero, or the package has no
    /// end, it disables this component, which stops Update from calling it again.
    /// </summary>
    public void UpdateTimeLeftLabel()
    {
        if (this._package.HasEnd())
        {
            TimeSpan span = this._package.GetRemainTime(false);
            if (span.CompareTo(TimeSpan.Zero) > 0)
            {
                // With 3725 seconds left, TimeLeftString gets 3725, and its text is wrapped in an
                // NGUI colour tag before it goes into the localized string.
                this.timeLeftLabel.text = Localization.Format("purchasTimeLeft", new object[] { "[FAE671]" + Utility.TimeLeftString((long) span.TotalSeconds) + "[-]" });
            }
            else
            {
                this.timeLeftLabel.text = Localization.Get("Timeup");
                base.enabled = false;
            }
            this.timeLeftLabel.gameObject.SetActive(true);
        }
        else
        {
            this.timeLeftLabel.text = string.Empty;
            this.timeLeftLabel.gameObject.SetActive(false);
            base.enabled = false;
        }
    }

    /// <summary>
    /// Both buttons are disabled for the duration of the payment so the popup cannot be closed or
    /// paid twice.
    /// </summary>
    private void DirectPurchase()
    {
        this.isPurchase = true;
        this.purchaseBtn.isEnabled = false;
        this.cancelBtn.isEnabled = false;
        PayKit.PayForIt<Payable>(this.payItem, delegate (JSONNode response) {
            PackageDetailPopup popup = this;
            // On success the player's package records are fetched again before the popup closes.
            MainGameController.GetUserPackageRecord(delegate {
                this.OnClose();
                popup.onCloseDelegate = new OnCloseDelegate(this.PurchasePackageAfter);
            }, null);
        }, delegate {
            // The failure callback undoes the lock so the player can retry or cancel.
            this.isPurchase = false;
            this.purchaseBtn.isEnabled = true;
            this.cancelBtn.isEnabled = true;
        }, false);
    }

    /// <summary>
    /// There are three exclusive paths: first-purchase offers only log a click and go to the shop,
    /// packages above the player's progression level only show a requirement tip, and other
    /// packages are paid.
    /// </summary>
    public void PurchasePackage()
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
        if (this._package.packageType == MallPackageSetting.PackageType.FristPurchase)
        {
            Hashtable args = new Hashtable {
                { 
                    "action",
                    "userorbit"
                }
            };
            // Builds the log body
            // {"module":"firstCharge","action":"click","param":{"item":"firstCharge&click"}} and
            // sends it by POST with action "userorbit".
            JSONNode data = JSONNode.Parse("{}");
            data.Add("module", "firstCharge");
            data.Add("action", "click");
            JSONNode data2 = JSONNode.Parse("{}");
            data2.Add("item", "firstCharge&click");
            data.Add("param", data2);
            args["data"] = data;
            APIRequest.APICall(APIPath.GuideLog, NetworkHandler.HTTP_METHOD_POST, args, null, null, 10f, true, false, false, null);
            UserActivityStream.Instance.CloseFirstPurchasePopup("Go to Shop");
            MainSceneController.Instance.OnClick_PageShop();
        }
        else if ((this._package != null) && (this._package.progressionLevel > MainGameController.RunningGame.playerInfo.progressionLevel))
        {
            Utility.ShowConfirmDialog(Localization.Get(string.Empty), string.Format(Localization.Get("vip_condition_requirement_tip"), this._package.progressionLevel - 1), null, null, false, false);
        }
        else if ((this.payItem != null) && !this.isPurchase)
        {
            if (this.payItem.isPayCash)
            {
                this.DirectPurchase();
            }
            else
            {
                Utility.ShowConfirmPurchaseDialog(Localization.Get("popup_purchase_confirm"), string.Format(Localization.Get("purchaseEventPackage"), this.payItem.name), RewardType.Gem, (int) this.payItem.price, string.Empty, delegate {
                    this.DirectPurchase();
                }, null, true, string.Empty);
            }
        }
    }

    public void PurchasePackageAfter()
    {
        // The second argument is true only when no MainSceneController instance exists.
        GameObject page = CommonMethod.ShowPopUpPage(this.claimRewardResultPrefab, MainSceneController.Instance == null);
        MailClaimAllPopup component = page.GetComponent<MailClaimAllPopup>();
        component.InitPage();
        // Rewards are read from the "reward_list" entry of the package's node.
        component.SetAllMailRewards(this._package.node, "reward_list");
        component.onCloseDelegate = new OnCloseDelegate(this.CloseResultAfter);
    }

    public void CloseResultAfter()
    {
        if (this._onPurchaseSuccess != null)
        {
            this._onPurchaseSuccess();
        }
    }

    /// <summary>
    /// Each call takes one id from the queue, so when an id does not parse or has no package
    /// setting it is dropped, and no further popup is opened from that call.
    /// </summary>
    public static void ShowPackages()
    {
        if ((Config.PopUpPackageID != null) && (Config.PopUpPackageID.Count > 0))
        {
            string key = Config.PopUpPackageID.Dequeue();
            int result = -1;
            if ((int.TryParse(key, out result) && ServerSettingManager.Instance.dict_MallPackageSetting.ContainsKey(result)) && (ServerSettingManager.Instance.dict_MallPackageSetting[result] != null))
            {
                GameObject prefab = Resources.Load<GameObject>("Prefabs/Pages UI/Shop/PackageDetailPopup");
                if (prefab != null)
                {
                    PackageDetailPopup popup;
                    GameObject pageOBj = CommonMethod.ShowPopUpPage(prefab, false);
                    if (pageOBj != null)
                    {
                        popup = pageOBj.GetComponent<PackageDetailPopup>();
                        if (popup != null)
                        {
                            popup.SetData(ServerSettingManager.Instance.dict_MallPackageSetting[result], new Action(PackageDetailPopup.ShowPackages));
                            // Assigning the close delegate replaces any handler that SetData
                            // added, so closing this popup opens the next queued package.
                            popup.onCloseDelegate = new OnCloseDelegate(PackageDetailPopup.ShowPackages);
                        }
                    }
                }
            }
        }
    }
}
