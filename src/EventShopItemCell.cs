/*
 * Shows one purchasable event package in a shop list and runs its purchase. SetData fills the
 * labels and marks the cell sold out once the recorded purchase count reaches a non-zero limit. It
 * also loads the banner and builds the PayPack that OnCellClick later hands to PayKit. After a
 * payment succeeds, the purchase records are refreshed from the response and a reward popup lists
 * the package rewards. Closing that popup calls the callback given to SetData, so the owner can
 * rebuild its lists.
 */
using System;
using SimpleJSON;
using UnityEngine;

public class EventShopItemCell : MonoBehaviour
{
	private Action AfterPurchase;

    public Payable payItem;

	public MallPackageSetting package;

	public UILabel packageNameLabel;

	public UILabel priceLabel;

	public UILabel limitLabel;

	public ImageFromFile imageLoader;

	private bool isPurchase;

	public GameObject soldOut;

	/// <summary>
	/// Set only by SetData; while true, OnCellClick does nothing.
	/// </summary>
	private bool isSoldOut;

	public void SetData(MallPackageSetting mallPackageSetting, Action AfterPurchase)
	{
		package = mallPackageSetting;
		this.AfterPurchase = AfterPurchase;
		PurchasedPackage purchasedPackage = package.FindPurchaseRecord();
		packageNameLabel.text = package.name;
		priceLabel.text = package.price.ToString();
		// A purchaseLimit of 0 means no limit, so the limit label is hidden. Example: limit 3 with
		// a record of 3 purchases shows "Limit: 3/3" plus the sold-out overlay, and with no record
		// the count shows 0.
		if (package.purchaseLimit != 0)
		{
			limitLabel.text = string.Format("Limit: {0}/{1}", purchasedPackage?.purchaseCount ?? 0, package.purchaseLimit);
			if (purchasedPackage != null && purchasedPackage.purchaseCount >= package.purchaseLimit)
			{
				soldOut.SetActive(value: true);
				isSoldOut = true;
			}
		}
		else
		{
			limitLabel.gameObject.SetActive(value: false);
		}
		// The banner is skipped when its path is null, empty or the literal text "null".
		if (package.bannerPath != null && package.bannerPath != "" && package.bannerPath != "null")
		{
			imageLoader.LoadTex(package.bannerPath);
		}

        payItem = new PayPack()
        {
            // payment Info
            id = package.id,
            name = package.name,
            price = package.price,
            productId = package.productId,
            
            // ads info
            adjustTrackToken = package.adjustToken,
            adjustPrice = package.adjustPrice,
            iconPath = package.iconUrl,

            isPayCash = (package.costType == RewardType.RealMoney),
            currencyType = package.currencyType
        };
	}

	public void OnCellClick()
	{
		if (!isSoldOut)
		{
			SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
			// The dialog is given the gem asset type and the price cast to int, and the payment
			// itself starts only from its confirm callback.
			Utility.ShowConfirmPurchaseDialog(Localization.Get("popup_purchase_confirm"), Localization.Format("purchaseEventPackage", payItem.name), RewardType.Gem, (int)payItem.price, "", delegate
			{
                PayKit.PayForIt(payItem, delegate (JSONNode response)
                {
                    if (response["user_record"] != null)
                    {
                        // The new purchase records are read before the owner refreshes, so the
                        // rebuilt cells see the updated counts.
                        MainGameController.ReadPackagePurchaseRecords(MainGameController.RunningGame.packageNormal, response["user_record"]);
                    }
					MailClaimAllPopup component = CommonMethod.ShowPopUpPage(Resources.Load("Prefabs/Pages UI/MailBox/MailClaimAllPopup") as GameObject, MainSceneController.Instance == null).GetComponent<MailClaimAllPopup>();
                    component.InitPage();
                    component.SetAllMailRewards(package.node, "reward_list");
					// The owner's refresh runs only when the reward popup closes, not at the
					// moment payment succeeds.
					component.onCloseDelegate = delegate
					{
						AfterPurchase();
					};
                },delegate
				{
					
				});
            }, delegate
			{
				
			});
		}
	}
}
