using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// One package row of an event or welfare list: name, price, purchase limit and sold-out state.
/// A tap buys it through PayKit (a free period package skips the confirmation); the new
/// purchase records are read from the answer, the rewards are shown, and closing that popup calls
/// the owner's callback so it can rebuild its list.
/// </summary>
public class EventPackageBar : MonoBehaviour
{
    public UILabel packageNameLabel;
    public UILabel priceLabel;
    public UILabel limitLabel;
    public ImageFromFile imageLoader;
    public GameObject soldOut;

    public Payable payItem;

    Action afterPurchase;
    JSONNode packageNode;
    RewardType costType;
    bool isFree;
    bool isSoldOut;
    Dictionary<string, PurchasedPackage> records;

    /// <summary>
    /// A mall package of an event shop; drags on the bar scroll the list clipped by listPanel.
    /// </summary>
    public void SetData(MallPackageSetting package, Action afterPurchase, UIPanel listPanel)
    {
        if (listPanel != null)
        {
            UIDragScrollView drag = GetComponent<UIDragScrollView>();
            if (drag != null)
            {
                drag.scrollView = listPanel.GetComponent<UIScrollView>();
            }
        }
        payItem = new PayPack()
        {
            id = package.id,
            name = package.name,
            price = package.price,
            productId = package.productId,
            adjustTrackToken = package.adjustToken,
            adjustPrice = package.adjustPrice,
            iconPath = package.iconUrl,
            isPayCash = (package.costType == RewardType.RealMoney),
            currencyType = package.currencyType
        };
        Show(afterPurchase, package.node, package.costType, false, package.bannerPath, package.FindPurchaseRecord(), package.purchaseLimit, MainGameController.RunningGame.packageNormal);
    }

    /// <summary>
    /// A daily, weekly or monthly package of the welfare page.
    /// </summary>
    public void SetData(MallPeriodPackageSetting package, Action afterPurchase)
    {
        payItem = new PayPeriodPack()
        {
            id = package.id,
            name = package.name,
            price = package.price,
            productId = package.productId,
            adjustTrackToken = package.adjustToken,
            adjustPrice = package.adjustPrice,
            iconPath = package.iconUrl,
            isPayCash = (package.costType == RewardType.RealMoney),
            currencyType = package.currencyType
        };
        Show(afterPurchase, package.node, package.costType, package.isFree, package.bannerPath, package.FindPurchaseRecord(), package.purchaseLimit, MainGameController.RunningGame.packagePeriod);
    }

    /// <summary>
    /// A limit of 0 means unlimited (no limit label); the bar is sold out once the recorded count
    /// reaches a non-zero limit.
    /// </summary>
    void Show(Action afterPurchase, JSONNode node, RewardType costType, bool isFree, string bannerPath, PurchasedPackage record, int purchaseLimit, Dictionary<string, PurchasedPackage> records)
    {
        this.afterPurchase = afterPurchase;
        packageNode = node;
        this.costType = costType;
        this.isFree = isFree;
        this.records = records;
        packageNameLabel.text = payItem.name;
        priceLabel.text = payItem.price.ToString();
        int bought = record != null ? record.purchaseCount : 0;
        isSoldOut = purchaseLimit != 0 && bought >= purchaseLimit;
        soldOut.SetActive(isSoldOut);
        limitLabel.gameObject.SetActive(purchaseLimit != 0);
        if (purchaseLimit != 0)
        {
            limitLabel.text = string.Format("Limit: {0}/{1}", bought, purchaseLimit);
        }
        if (!string.IsNullOrEmpty(bannerPath) && bannerPath != "null")
        {
            imageLoader.LoadTex(bannerPath);
        }
    }

    public void OnCellClick()
    {
        if (isSoldOut || payItem == null)
        {
            return;
        }
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
        if (isFree)
        {
            Buy();
            return;
        }
        Utility.ShowConfirmPurchaseDialog(Localization.Get("popup_purchase_confirm"), Localization.Format("purchaseEventPackage", payItem.name), costType, (int)payItem.price, "", Buy, null);
    }

    void Buy()
    {
        PayKit.PayForIt(payItem, delegate(JSONNode response)
        {
            if (response["user_record"] != null)
            {
                MainGameController.ReadPackagePurchaseRecords(records, response["user_record"]);
            }
            MailClaimAllPopup popup = CommonMethod.ShowPopUpPage(Resources.Load("Prefabs/Pages UI/MailBox/MailClaimAllPopup") as GameObject, MainSceneController.Instance == null).GetComponent<MailClaimAllPopup>();
            popup.InitPage();
            popup.SetAllMailRewards(packageNode, "reward_list");
            popup.onCloseDelegate = delegate
            {
                if (afterPurchase != null)
                {
                    afterPurchase();
                }
            };
        });
    }
}
