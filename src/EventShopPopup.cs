/*
 * Event shop popup holding two scroll lists fed by EventManager: gem packages drawn as
 * EventShopItemCell and gold packages drawn as EventPackageBar. Start closes the popup when no
 * event is running, and otherwise sets the gift icon and balances, then starts each pool and gives
 * it its data. Every cell receives AfterPurchase, which rereads the balances and resets both lists
 * so that counts and sold-out states follow the new purchase records.
 */
using System.Collections.Generic;
using UnityEngine;

public class EventShopPopup : PopupPageContainer
{
	public UILabel gemQtyLabel;

	public AssetIconModule giftIcon;

	public UILabel giftQtyLabel;

	public List<object> gemPackages;

	public UIScrollModule shopItemCellScrollModule;

	public UILabel packageTitle;

	public List<object> goldPackages;

	public UIScrollModule packageBarScrollModule;

	public UILabel emptyLabel;

	protected override void Start()
	{
		base.Start();
		TitleLabel.text = Localization.Get("shop");
		packageTitle.text = Localization.Get("EventPackageShop");
		emptyLabel.text = Localization.Get("pet_event_package_empty");
		// An id of -1 means no event is running, and returning here skips all list setup.
		if (EventManager.CurrentEventId() == -1)
		{
			OnClose();
			return;
		}
		giftIcon.SetAsset((RewardType)EventManager.CurrentEventSetting().eventExpItemType, EventManager.CurrentEventSetting().eventExpItemId.ToString());
		SetPlayerInfoLabel();
		gemPackages = EventManager.GetGemPackage();
		StartCoroutine(shopItemCellScrollModule.initPool(3, UpdateShopCell));
		SetShopItemData();
		goldPackages = EventManager.GetLansaviaGoldPackage();
		StartCoroutine(packageBarScrollModule.initPool(3, UpdatePackageBar));
		SetPackageData();
	}

	public void SetPlayerInfoLabel()
	{
		PlayerData playerInfo = MainGameController.RunningGame.playerInfo;
		gemQtyLabel.text = playerInfo.GemsAmount.ToString();
		giftQtyLabel.text = EventManager.Instance.PlayerGiftQty().ToString();
	}

	public void SetShopItemData()
	{
		shopItemCellScrollModule.SetDataList(gemPackages);
	}

	public void SetPackageData()
	{
		packageBarScrollModule.SetDataList(goldPackages);
		// The empty message follows only the gold package list; the gem list has no such message.
		emptyLabel.gameObject.SetActive(goldPackages.Count == 0);
	}

	private void UpdateShopCell(GameObject go, object data)
	{
		go.GetComponent<EventShopItemCell>().SetData((MallPackageSetting)data, AfterPurchase);
	}

	private void UpdatePackageBar(GameObject go, object data)
	{
		go.GetComponent<EventPackageBar>().SetData((MallPackageSetting)data, AfterPurchase, null);
	}

	public void OnAddGemButtonClick()
	{
		NavBar.Instance.navTopBar.OnClick_BuyGems();
	}

	public void AfterPurchase()
	{
		SetPlayerInfoLabel();
		SetShopItemData();
		SetPackageData();
	}
}
