/*
 * Shows the tower point shop. SetupPage fetches the player's purchase record from the server and
 * SetupShop stores it. SetupProductListWithSortFilter then combines that record with the shop
 * settings to list each product's remaining quantity under the active category filters, and the
 * filter popup opened from the NavBar feeds its choices back into the same rebuild. A click
 * remembers the product and opens a quantity dialog. The confirmed amount is posted to the server,
 * and the reply updates both the stored record and the listed cell before points are redrawn.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using SimpleJSON;
using System.Collections.Generic;
using System.Linq;
using UniRx;

public class PVPTowerShopPage: PageControllerBase {

    /// <summary>
    /// All four categories start selected, so the first listing shows every product type.
    /// </summary>
    protected List<ItemFilterPopup.FilterEnum> current_filterList = new List<ItemFilterPopup.FilterEnum>() { ItemFilterPopup.FilterEnum.Fragment, ItemFilterPopup.FilterEnum.Item, ItemFilterPopup.FilterEnum.Material, ItemFilterPopup.FilterEnum.Glyph };
    protected List<ItemFilterPopup.SortingEnum> current_sortList = new List<ItemFilterPopup.SortingEnum>() { };

    public ShopCellGroup shopCellGroup;
	public UILabel resetTimeLabel;
	public UILabel pointLabel;

    public UnityEngine.GameObject sortFilterPrefab;



    /// <summary>
    /// Latest server shop data; its shop_record maps product keys to purchased counts and is what
    /// each rebuild reads.
    /// </summary>
    private JSONNode shopNode;
	private JSONNode _itemNode;
	
	private ShopItemCell _currentCell;
	private ShopItemData _currentShopItemData;

	public override void pageSignature()
	{
		signature = PageSignature.PVPTowerShop;
	}


    public override void Start()
    {
        base.Start();


        UpdatePointLabel();
        Title = Localization.Get("PVPTowerShop");

        NavBar.Instance.setupTitleBarMode(
            NavBar.TtileBarUIMode._1SortFilterButton,
            sortFilterPrefab,
            Localization.Get("Filter")
        );

        startupTitleUIMode = NavBar.TtileBarUIMode._1SortFilterButton;
        // WillBeBack repeats this setup because the NavBar and its sort-filter button are shared
        // with other pages.
        NavBar.Instance.sortFilterButton.openSortFilter = OpenSortFilterPopup;

        }


    public override void didAppear()
    {
        base.didAppear();
        // Ends a restore that PVPTowerPage.didAppear forwarded here by opening the shop.
        if (MainGameController.RunningGame.RestorePageAction.PageId == RestorePageId.PVP_Tower_Shop) MainGameController.RunningGame.RestorePageActionEnd();

    }

    public override void WillBeBack()
    {

        base.WillBeBack();

        NavBar.Instance.setupTitleBarMode(
            NavBar.TtileBarUIMode._1SortFilterButton,
            sortFilterPrefab,
            Localization.Get("Filter")
        );

        startupTitleUIMode = NavBar.TtileBarUIMode._1SortFilterButton;
        NavBar.Instance.sortFilterButton.openSortFilter = OpenSortFilterPopup;

    }

    public IEnumerator SetupPage() {

        Utility.showLoadingIndicator();
        // The success callback fills the list; both callbacks hide the loading indicator.
        APIRequest.APICall(APIPath.GetPVPTowerShopData, NetworkHandler.HTTP_METHOD_GET, null, (json) =>
        {
            Utility.hideHalfLoadingIndicator();
            SetupShop(json);
        },
        () => Utility.hideHalfLoadingIndicator(), 10f, false);


        // PVPTowerPage waits on this coroutine, so the page is pushed only after the request
        // finishes.
        yield return APIRequester.WaitAPIFinish();


        // Ticks at once and then every second; AddTo ties the subscription to this component so
        // that it stops when the component is destroyed.
        Observable.Timer(System.TimeSpan.FromSeconds(0), System.TimeSpan.FromSeconds(1))
            .Subscribe( s =>
            {
                resetTimeLabel.text = GameTime.Instance.GetDailyResetCountdownString(18000f, false);
            }  )
            .AddTo(this);
        yield return null;
    }


    public void SetupShop(JSONNode node)
	{
		Utility.hideHalfLoadingIndicator();

		shopNode = node;

		// With no data, SetDataList is not called and the grid keeps whatever it showed.
		if (shopNode != null)
		{
            SetupProductListWithSortFilter(current_filterList, null);
        }
	}

	public void SetDataList(List<object> dataList)
	{

        // Sorting happens after filtering, so every rebuild keeps the order from the products'
        // sort fields.
        dataList.Sort(SortReward);
        shopCellGroup.Setup(dataList, OnProductClicked);


    }

    /// <summary>
    /// Preloads the popup with the current selections and makes its close callback rebuild the list
    /// with the new filters.
    /// </summary>
    public void OpenSortFilterPopup(PopupPageContainer popup)
    {
        (popup as ItemFilterPopup).importSortFilterData(current_filterList, current_sortList);
        (popup as ItemFilterPopup).OnSortingFilterColsed = SetupProductListWithSortFilter;
    }
    
    protected void SetupProductListWithSortFilter(List<ItemFilterPopup.FilterEnum> filterList, List<ItemFilterPopup.SortingEnum> sortList) {

        
        // The chosen filters replace the stored ones so the next popup opens with them.
        current_filterList = filterList;

        List<object> dataList = new List<object>();

        JSONNode record_node = shopNode["shop_record"];
        // Without a shop_record node an empty list is shown.
        if (record_node != null) {

            Dictionary<string, int> shop_record = new Dictionary<string, int>();

            foreach (KeyValuePair<string, JSONNode> pair in record_node.JSONDict)
            {
                shop_record[pair.Key] = pair.Value.AsInt;
            }

            foreach(KeyValuePair<string, ShopItemData> entry in ServerSettingManager.Instance.dict_PVPTowerShopSetting)
            {
                // Settings are cloned, so the payment type and remaining count are set on a copy
                // and the shared settings stay as loaded.
                var s = entry.Value.Clone();
                s.itemPayment = ShopItemData.ItemPayment.PVPTowerPoint;
                // Remaining equals limit minus purchases: a limit of 5 with 2 bought leaves 3, and
                // a product absent from the record keeps its full limit.
                s.currentAmount = s.limit - (shop_record.ContainsKey(entry.Key) ? shop_record[entry.Key] : 0);

                

                bool display = false;

                // Pet and god fragments fall under Fragment, level-up items under Material and
                // glyphs under Glyph; other items and any other reward type fall under Item.
                switch(s.rewardData.RewardType)
                {

                    case RewardType.PetFragment:
                    case RewardType.GodFragment:

                        display = current_filterList.Contains(ItemFilterPopup.FilterEnum.Fragment);
                        break;

                    case RewardType.Item:

                        var itemData = ServerSettingManager.Instance.dict_AllItemBaseInfo[s.assetID];
                        // An item that has no base info is shown whatever the filters are.
                        if(itemData == null)
                        {
                            display = true;
                        }
                        else if (itemData.Item_Type == ItemData.ItemType.asc_level_up_item || itemData.Item_Type == ItemData.ItemType.god_level_up_item)
                        {
                            display = current_filterList.Contains(ItemFilterPopup.FilterEnum.Material);
                        }
                        else
                        {
                            display = current_filterList.Contains(ItemFilterPopup.FilterEnum.Item);
                        }
                        break;

                    case RewardType.Glyph:
                        display = current_filterList.Contains(ItemFilterPopup.FilterEnum.Glyph);
                        break;

                    default:
                        display = current_filterList.Contains(ItemFilterPopup.FilterEnum.Item);
                        break;
                }

                if (display)
                {
                    dataList.Add(s);
                }
            }
        }
        SetDataList(dataList);
    }

	private int SortReward(object a, object b)
	{
		// Orders products by the sort field of each one's original JSON, ascending, so sort 3
		// comes before sort 7.
		JSONNode n1 = (JSONNode)(((ShopItemData)a).oriDataObject);
		JSONNode n2 = (JSONNode)(((ShopItemData)b).oriDataObject);

		int sortValue1 = n1["sort"].AsInt;
		int sortValue2 = n2["sort"].AsInt;

		if (sortValue1 > sortValue2)
			return 1;
		else if (sortValue1 < sortValue2)
			return -1;
		else
			return 0;
	}

	public void OnProductClicked(ShopItemCell cell, ShopItemData data)
	{
		_currentShopItemData = data;
		int curAmount = data.currentAmount;
		// Discounted products are charged discountPrice, and all others price.
		int magicNum = data.discount > 0 ? (int)data.discountPrice : (int)data.price;

		// The remaining amount is handed to the dialog; a product with none left only shows the
		// sold-out alert.
		if (data.currentAmount > 0 && curAmount > 0)
		{
			Utility.ShowMultiPurchaseDialog(RewardType.PVPTowerPoint, magicNum, data.rewardData, curAmount, OnConfirmPurchaseClicked);
		}
		else
		{
			PopupAlert.ShowAlertMessage(Localization.Get("sellout"), 2f, "eb3b1e", 10002, false);
			return;
		}
	}

	private void OnConfirmPurchaseClicked(int amount)
	{
		// Uses the product remembered by OnProductClicked; the cost sent is unit price times
		// amount, so 4 at 30 points sends 120.
		int magicNum = _currentShopItemData.discount > 0 ? (int)_currentShopItemData.discountPrice : (int)_currentShopItemData.price;
		Hashtable hash = new Hashtable();
		hash.Add("gift_id", ((JSONNode)_currentShopItemData.oriDataObject)["gift_id"].Value);
		hash.Add("amount", amount);
		hash.Add("cost", magicNum * amount);

		Utility.showLoadingIndicator(false, 0.5f);
		APIRequest.APICall(APIPath.PVPTowerShopPurchaseItem, NetworkHandler.HTTP_METHOD_POST, hash, (response) => 
		{
			SuccessPurchase(amount, response);
		},
		() => Utility.hideHalfLoadingIndicator(), 10f, false);
	}

	private void SuccessPurchase(int amount, JSONNode purchaseNode)
	{
		Utility.hideHalfLoadingIndicator();
		SoundManger.PlaySound(SoundManger.SoundEffectType.func_buy_success);

		// The server's count is written into shopNode so that later rebuilds compute the right
		// remaining amount, while the cell's own data is decremented for the immediate refresh.
		string id = (string)purchaseNode["shop_record"]["gift_id"];
		shopNode["shop_record"][id] = purchaseNode["shop_record"]["count"];
		_currentShopItemData.currentAmount -= amount;

		shopCellGroup.RefreshDisplay();
		UpdatePointLabel();

		PopupAlert.ShowAlertMessage(Localization.Get("popup_exchange_success"), 2f, "FFFFFFFF", 10002, false);
	}

	public void BackPage()
	{
		MainGameController.RunningGame.pageManager.OnBackButtonTapped();
	}

	public void UpdatePointLabel()
	{
		pointLabel.text = MainGameController.RunningGame.playerInfo.PVPTowerPoint.ToString();
	}
}
