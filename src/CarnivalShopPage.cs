/*
 * The full carnival shop page. It lists every item for the current event, keeps the items whose
 * reward type passes the chosen filters, and orders them by their sort field. Start and WillBeBack
 * set up the title bar's filter button. The filter popup sends the new filter list back to
 * SetupProductListWithSortFilter, which rebuilds the list. Purchases go through CarnivalManager,
 * which calls this page's SuccessPurchase once it has registered itself.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using SimpleJSON;

public class CarnivalShopPage : PageControllerBase
{
    #region inspector
    public ShopCellGroup shopCellGroup;
    public UILabel resetTimeLabel;
    public UILabel pointLabel;
    public UI2DSprite currencyIcon;
    public GameObject sortFilterPrefab;
    #endregion

    private ShopItemCell _currentCell;
    private ShopItemData _currentShopItemData;

    /// <summary>
    /// All four filters start selected, so every item is shown at first.
    /// </summary>
    protected List<ItemFilterPopup.FilterEnum> current_filterList = new List<ItemFilterPopup.FilterEnum>()
        { ItemFilterPopup.FilterEnum.Fragment, ItemFilterPopup.FilterEnum.Item, ItemFilterPopup.FilterEnum.Material, ItemFilterPopup.FilterEnum.Glyph};

    /// <summary>
    /// Handed to the filter popup, but SetupProductListWithSortFilter does not read the sort list.
    /// </summary>
    protected List<ItemFilterPopup.SortingEnum> current_sortList = new List<ItemFilterPopup.SortingEnum>();

    public override void pageSignature() {
        signature = PageSignature.CarnivalShopPage;
    }

    public override void Start() {
        base.Start();
        UpdatePointLabel();
        Title = Localization.Get("Carnival_Shop");
        NavBar.Instance.setupTitleBarMode(NavBar.TtileBarUIMode._1SortFilterButton, sortFilterPrefab, Localization.Get("Filter"), false);
        startupTitleUIMode = NavBar.TtileBarUIMode._1SortFilterButton;
        NavBar.Instance.sortFilterButton.openSortFilter = OpenSortFilterPopup;

		currencyIcon.sprite2D = AssetsManager.CreateSpriteFromDocumentPath(ServerSettingManager.Instance.dict_GameCurrencySetting[CarnivalManager.instance.setting.currencyId].iconPath, true);
        var wheelEvent = WheelEventManager.Instance.GetCurrentEvent();
        // Fetches the wheel record when a wheel event is in its time slot, as the mini shop
        // purchase flow also does.
        if(!string.IsNullOrEmpty(wheelEvent.id) && wheelEvent.timeSlot.inTime()) {
			//Update Wheel 
			Hashtable postData = new Hashtable();
			postData.Add("type", (int)WheelEventManager.Instance.GetCurrentEvent().wheelType);
			APIRequest.APICall(APIPath.QueryUserWheelRecord, NetworkHandler.HTTP_METHOD_GET, postData,
				(response) => {
				MainGameController.RunningGame.playerInfo.WheelRecord = new UserWheelData(response["user_record"]);
			},() => {
			});
		}
    }

	public override void didAppear(){
		base.didAppear();
		if (MainGameController.RunningGame.RestorePageAction.PageId == RestorePageId.PVP_Tower_Shop) {
			MainGameController.RunningGame.RestorePageActionEnd ();
		}
	}

    public override void WillBeBack() {
        base.WillBeBack();
        NavBar.Instance.setupTitleBarMode(NavBar.TtileBarUIMode._1SortFilterButton, sortFilterPrefab, Localization.Get("Filter"), false);
        startupTitleUIMode = NavBar.TtileBarUIMode._1SortFilterButton;
        NavBar.Instance.sortFilterButton.openSortFilter = OpenSortFilterPopup;
        // Registers again because the main page may have taken the single purchase callback slot
        // in the meantime.
        CarnivalManager.instance.successPurchaseCallBack = SuccessPurchase;
    }

	#region product

	public void SetupShop(JSONNode node) {
		Utility.hideHalfLoadingIndicator();
		CarnivalManager.instance.successPurchaseCallBack = SuccessPurchase;
		// The node argument is not read. Items come from GetShopDict, and remaining amounts come
		// from the manager's record.
		SetupProductListWithSortFilter(current_filterList, null);
	}

    public void SetDataList(List<object> dataList) {
        dataList.Sort(SortReward);
        shopCellGroup.Setup(dataList, CarnivalManager.instance.OnProductClicked);
    }

    public void OpenSortFilterPopup(PopupPageContainer popup) {
		(popup as ItemFilterPopup).importSortFilterData(current_filterList, current_sortList);
        (popup as ItemFilterPopup).OnSortingFilterColsed = SetupProductListWithSortFilter;
    }

    protected void SetupProductListWithSortFilter(List<ItemFilterPopup.FilterEnum> filterList, List<ItemFilterPopup.SortingEnum> sortList) {
		current_filterList = filterList;
		List<object> dataList = new List<object>();
		foreach (var item in CarnivalManager.instance.GetShopDict()) {
			ShopItemData temp = new ShopItemData(item.Value); ;
			bool canPush = false;
			// Fragments are shown only under the Fragment filter and glyphs only under Glyph.
			// Items split into Material and Item, and every other reward type falls under the Item
			// filter.
			switch (temp.rewardData.RewardType) {
			case RewardType.PetFragment:
			case RewardType.GodFragment:
				canPush = current_filterList.Contains(ItemFilterPopup.FilterEnum.Fragment);
				break;
			case RewardType.Item:

				ItemData itemData = ServerSettingManager.Instance.dict_AllItemBaseInfo[temp.assetID];
				// An item with no base info is always shown, whatever the filters.
				if (itemData == null) {
					canPush = true;
				} else if (itemData.Item_Type == ItemData.ItemType.food_item || itemData.Item_Type == ItemData.ItemType.god_level_up_item) {
					canPush = current_filterList.Contains(ItemFilterPopup.FilterEnum.Material);
				} else {
					canPush = current_filterList.Contains(ItemFilterPopup.FilterEnum.Item);
				}
				break;
			case RewardType.Glyph:
				canPush = current_filterList.Contains(ItemFilterPopup.FilterEnum.Glyph);
				break;
			default:
				canPush = current_filterList.Contains(ItemFilterPopup.FilterEnum.Item);
				break;
			}
			if (canPush)
				dataList.Add(temp);
		}
		SetDataList(dataList);
	}

	/// <summary>
	/// Orders items by ascending sort value. Equal values return 0, so List.Sort may place them in
	/// any order.
	/// </summary>
	int SortReward(object a, object b) {
		ShopItemData data1 = a as ShopItemData;
		ShopItemData data2 = b as ShopItemData;

		int thep1 = (data1.oriDataObject as CarnivalShopItem).sort;
		int thep2 = (data2.oriDataObject as CarnivalShopItem).sort;

		if (thep1 > thep2) {
			return 1;
		} else if (thep1 < thep2) {
			return -1;
		} else {
			return 0;
		}
	}
    #endregion

    #region purchase
    void SuccessPurchase() {
        // Redraws the existing cells instead of rebuilding the list, so the filter and order stay
        // as they were.
        shopCellGroup.RefreshDisplay();
        UpdatePointLabel();
    }
#endregion

    public void BackPage() {
        MainGameController.RunningGame.pageManager.OnBackButtonTapped();
    }

    public void UpdatePointLabel() {
        pointLabel.text = CarnivalManager.instance.currency.ToString();
    }
}
