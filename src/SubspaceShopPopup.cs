/*
 * Builds the event shop popup. Start shows gem and gift counts, subscribes to player info updates
 * and, when an event id was assigned, instantiates one shop cell per gem package and one bar per
 * gold package. It keeps them in pools whose order matches the package lists. Every cell gets
 * AfterPurchase as its callback, which refetches both lists and rebinds the pooled cells by index,
 * and OnClose removes the update subscription.
 */
using System;
using System.Collections.Generic;
using GameEngine_Battle;
using UnityEngine;
using UnityEngine.UI;

public class SubspaceShopPopup : PopupPageContainer {

	public int eventId = -1;
	public RewardType eventItemType;
	public string eventItemId;
	public string playerGiftQty;
	public List<object> gemPackages;
	public List<object> goldPackages;

	public UILabel gemQtyLabel;
	public AssetIconModule giftIcon;
	public UILabel giftQtyLabel;
	public UILabel packageTitle;
	public GameObject shopItemCell;
	public GameObject packageBar;
	public UIGrid shopPoolGrid;
	public UIGrid packageGrid;
	public UISprite packageBG;
	public UITable table;
	public UIPanel packageViewPanel;
	public UIScrollView scrollView;
	private List<GameObject> shopPool = new List<GameObject>();
	private List<GameObject> packagePool = new List<GameObject>();

	protected override void Start()
	{
		base.Start();

		TitleLabel.text = Localization.Get("shop");
		packageTitle.text = Localization.Get("EventPackageShop");
		giftIcon.SetAsset(eventItemType, eventItemId);
		SetPlayerInfoLabel();
		MainGameController.RunningGame.playerInfo.OnUpdateInfo += SetPlayerInfoLabel;

		// The subscription is made before this early return, so OnClose always has a handler to
		// remove; with the default id of -1 no packages are built.
		if (eventId == -1) {
			return;
		}
		
		shopItemCell = Resources.Load("Prefabs/Event/EventShopCell") as GameObject;
		foreach (var package in gemPackages) {
			GameObject item = UnityEngine.Object.Instantiate(shopItemCell, shopPoolGrid.transform);
			UpdateShopCell(item, package);
			shopPoolGrid.Reposition();
			shopPool.Add(item);
		}

		packageBar = Resources.Load("Prefabs/Event/EventPackageBar") as GameObject;
		foreach (var package in goldPackages) {
			GameObject item = UnityEngine.Object.Instantiate(packageBar, packageGrid.transform);
			UpdatePackageBar(item, package);
			packageGrid.Reposition();
			packagePool.Add(item);
		}

		// Each bar is given 120 units plus a 40 margin, so three bars make the background 400
		// high; the table and scroll view are laid out again after the size changes.
		packageBG.height = packagePool.Count * 120 + 40;
		table.Reposition();
		scrollView.ResetPosition();
	}

	public override void OnClose()
	{
		base.OnClose();
		MainGameController.RunningGame.playerInfo.OnUpdateInfo -= SetPlayerInfoLabel;
	}

	public void SetPlayerInfoLabel()
	{
		var player = MainGameController.RunningGame.playerInfo;
		gemQtyLabel.text = player.GemsAmount.ToString();
		giftQtyLabel.text = playerGiftQty;
	}

	private void UpdateShopCell(GameObject go, object data) {
		EventShopItemCell cell = go.GetComponent<EventShopItemCell>();
		// The cast throws if a package entry is not a MallPackageSetting.
		cell.SetData((MallPackageSetting)data, AfterPurchase);
	}
	
	private void UpdatePackageBar(GameObject go, object data) {
		EventPackageBar cell = go.GetComponent<EventPackageBar>();
		cell.SetData((MallPackageSetting)data, AfterPurchase, packageViewPanel);
	}

	public void OnAddGemButtonClick() {
		NavBar.Instance.navTopBar.OnClick_BuyGems();
	}

	public void AfterPurchase() {
		this.gemPackages = SubspaceManager.GetGemPackage();
		this.goldPackages = SubspaceManager.GetNutakuGoldPackage();
		this.SetPlayerInfoLabel();
		// Existing cells are rebound by position and none are added or removed, so the refreshed
		// lists need at least as many entries as each pool.
		for (int i = 0; i < shopPool.Count; i++) {
			UpdateShopCell(shopPool[i], gemPackages[i]);
		}
		for (int i = 0; i < packagePool.Count; i++) {
			UpdatePackageBar(packagePool[i], goldPackages[i]);
		}
	}
}
