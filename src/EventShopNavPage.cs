/*
 * Runs the event-point shop for one stage. SetupEventShop stores the stage id, shows the stage's
 * point balance and lists every shop setting whose time slot is open. The list is ordered by each
 * setting's sort value and handed to shopCellGroup. The sort/filter popup rebuilds the same list,
 * keeping only the reward kinds that are ticked. A purchase runs in three steps:
 * OnBtnPurhcaseClicked remembers the chosen cell and setting, OnConfirmPurchaseClicked posts the
 * request, and SuccessPurchase reloads the shared user shop data and refreshes the points and
 * remaining counts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TagParser;
using System.Linq;
using SimpleJSON;

public class EventShopNavPage : MonoBehaviour
{
    [SerializeField]
    protected UILabel m_EventPoint;
    public ClockTowerStagePage stagePage;
    public UI2DSprite eventPointIcon;
    [SerializeField]
    protected UIButtonModule m_BtnRefresh;

    public GameObject sortFilterPrefab;
    public ShopCellGroup shopCellGroup;
    int _eventPoint;
    string _stageID;
    /// <summary>
    /// All four filter kinds start ticked, so the first filtered rebuild shows every category until
    /// the popup changes the list.
    /// </summary>
    protected List<ItemFilterPopup.FilterEnum> current_filterList = new List<ItemFilterPopup.FilterEnum>() { ItemFilterPopup.FilterEnum.Fragment, ItemFilterPopup.FilterEnum.Item, ItemFilterPopup.FilterEnum.Material, ItemFilterPopup.FilterEnum.Glyph };
    protected List<ItemFilterPopup.SortingEnum> current_sortList = new List<ItemFilterPopup.SortingEnum>();

    /// <summary>
    /// A stage with no entry in eventPoints shows 0 points. Setting EventPoint also rewrites the
    /// label, and _stageID must already be set.
    /// </summary>
    void UpdateEventPoint()
    {
        EventPoint =  MainGameController.RunningGame.userEventShopData.eventPoints.ContainsKey(_stageID) ? MainGameController.RunningGame.userEventShopData.eventPoints[_stageID] : 0;
    }

    /// <summary>
    /// Gives the popup the current filter and sort lists and registers setupPetListWithSortFilter
    /// as its close callback, so closing the popup rebuilds the shop.
    /// </summary>
    public void OpenSortFilterPopup(PopupPageContainer popup)
    {
        {
            (popup as ItemFilterPopup).importSortFilterData(current_filterList, current_sortList);
            (popup as ItemFilterPopup).OnSortingFilterColsed = setupPetListWithSortFilter;
        }
    }
    /// <summary>
    /// Keeps the popup's lists for the next time it opens, then rebuilds the list from the
    /// time-open settings, keeping only those whose reward kind matches a ticked filter. Order
    /// still comes from SortReward in SetDataList.
    /// </summary>
    protected void setupPetListWithSortFilter(List<ItemFilterPopup.FilterEnum> filterList, List<ItemFilterPopup.SortingEnum> sortList)
    {
        current_filterList = filterList;
        current_sortList = sortList;

        var dataList = new List<object>();
        UserEventShopData UESD = MainGameController.RunningGame.userEventShopData;
        foreach (var setting in ServerSettingManager.Instance.dict_EventShopContentSetting[_stageID].Where(x => x.timeSlot.inTime(0)))
        {
            var type = setting.item.RewardType;
            var front_show = false;
            switch(type)
            {
                case RewardType.PetFragment:
                case RewardType.GodFragment:
                    front_show = current_filterList.Contains(ItemFilterPopup.FilterEnum.Fragment);
                    break;
                case RewardType.Item:
                    // Items split into Material (material or god_level_up_item types) and Item
                    // (all other types). An item with no base info is always shown.
                    ItemData itemData = ServerSettingManager.Instance.dict_AllItemBaseInfo[setting.item.AssetId];
                    if (itemData == null)
                    {
                        front_show = true;
                        break;
                    }
                    if (itemData.Item_Type == ItemData.ItemType.material || itemData.Item_Type == ItemData.ItemType.god_level_up_item)
                    {
                        front_show = current_filterList.Contains(ItemFilterPopup.FilterEnum.Material);
                    }
                    else
                    {
                        front_show = current_filterList.Contains(ItemFilterPopup.FilterEnum.Item);
                    }
                        break;
                case RewardType.Glyph:
                    front_show = current_filterList.Contains(ItemFilterPopup.FilterEnum.Glyph);
                    break;
                // Any reward type not handled above counts as Item.
                default:
                    front_show = current_filterList.Contains(ItemFilterPopup.FilterEnum.Item);
                    break;
            }  
            if(front_show)
            {
                // With a positive limit the remaining count is the limit minus past purchases
                // (limit 5, bought 2 gives 3). A limit of 0 or less is passed through unchanged.
                var _restCount = setting.limit > 0 ? setting.limit - (UESD.purchaseRecord.ContainsKey(setting.settingId) ? UESD.purchaseRecord[setting.settingId] : 0 ) : setting.limit;
                var assetName = Converter.GetAssetName(setting.item.RewardType, setting.item.AssetId);
                dataList.Add(new ShopItemData(setting, setting.item, ShopItemData.ItemPayment.EventPoint, setting.cost, _restCount, setting.limit, setting.eventId, assetName));
              
            }

        }
        SetDataList(dataList);
    }


    public void Start()
    {

    }

    /// <summary>
    /// Writing this property also updates the on-screen point label.
    /// </summary>
    public int EventPoint
    {
        get { return _eventPoint; }
        set
        {
            _eventPoint = value;
            m_EventPoint.text = _eventPoint + "";
        }
    }

    public void SetupEventShop(string stageID)
    {
        Utility.hideHalfLoadingIndicator();
        // The stage id must be stored before UpdateEventPoint, which reads it.
        _stageID = stageID;
        eventPointIcon.sprite2D = Converter.GetEventPointIcon(stageID);
        UpdateEventPoint();
        var dataList = new List<object>();
        UserEventShopData UESD = MainGameController.RunningGame.userEventShopData;
        foreach(var setting in ServerSettingManager.Instance.dict_EventShopContentSetting[stageID].Where(x => x.timeSlot.inTime(0)))
        {
            var _restCount = setting.limit > 0 ? setting.limit - (UESD.purchaseRecord.ContainsKey(setting.settingId) ? UESD.purchaseRecord[setting.settingId] : 0) : setting.limit;
            var assetName = Converter.GetAssetName(setting.item.RewardType, setting.item.AssetId);
            dataList.Add(new ShopItemData(setting, setting.item, ShopItemData.ItemPayment.EventPoint, setting.cost, _restCount, setting.limit, setting.eventId, assetName));

        }
        SetDataList(dataList);
    }

    /// <summary>
    /// Orders ascending by the setting's sort field. Every entry must be a ShopItemData whose
    /// oriDataObject is an EventShopItemSetting, or the casts fail.
    /// </summary>
    int SortReward(object a, object b)
    {
        EventShopItemSetting setting_a = (EventShopItemSetting)(a as ShopItemData).oriDataObject;
        EventShopItemSetting setting_b = (EventShopItemSetting)(b as ShopItemData).oriDataObject;
        int _order_a = setting_a.sort;
        int _order_b = setting_b.sort;
        if (_order_a > _order_b)
            return 1;
        if (_order_a < _order_b)
            return -1;
        return 0;
    }

    /// <summary>
    /// Sorts the given list in place before the cell group displays it, and wires every cell's
    /// purchase button to OnBtnPurhcaseClicked.
    /// </summary>
    public void SetDataList(List<object> dataList)
    {
        dataList.Sort(SortReward);
        shopCellGroup.Setup(dataList, OnBtnPurhcaseClicked);
    }

    /// <summary>
    /// These three fields carry the chosen purchase from the click, through the confirm dialog, to
    /// the server reply. A later click overwrites them.
    /// </summary>
    ShopItemCell _currentCell;
    ShopItemData _currentShopItemData;

    EventShopItemSetting _currentItemSetting;
    public void OnBtnPurhcaseClicked(ShopItemCell cell, ShopItemData data)
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
        _currentCell = cell;
        _currentShopItemData = data;
        _currentItemSetting = data.oriDataObject as EventShopItemSetting;
        UserEventShopData UESD = MainGameController.RunningGame.userEventShopData;
        var itemLimit = data.limit;
        // A limit of 0 means unlimited, so the remaining count is passed as 0. Otherwise it is the
        // limit minus past purchases: limit 3 with 3 bought gives 0, which shows the sold-out
        // alert.
        var _restCount = itemLimit==0 ? 0 : itemLimit - (UESD.purchaseRecord.ContainsKey(_currentItemSetting.settingId) ? UESD.purchaseRecord[_currentItemSetting.settingId] : 0);
        if (itemLimit == 0 || ( itemLimit >0 && _restCount >0 ))
            Utility.ShowMultiPurchaseDialog(_currentItemSetting.eventId , EventPoint, _currentItemSetting.cost, _currentItemSetting.item, _restCount, OnConfirmPurchaseClicked);
        else
            PopupAlert.ShowAlertMessage(Localization.Get("sellout"), 2.0f, "eb3b1e", 10002);
    }

    /// <summary>
    /// Sends the chosen setting id and the amount from the dialog. The reply goes to
    /// SuccessPurchase, which hides the loading indicator.
    /// </summary>
    void OnConfirmPurchaseClicked(int amount)
    {
        var settingsId = _currentItemSetting.settingId;
        var args = new Hashtable();
        args.Add("setting_id", settingsId);
        args.Add("amount", amount);   
        Utility.showLoadingIndicator(false, 0.5f);
        APIRequest.APICall(APIPath.PurchaseItem, NetworkHandler.HTTP_METHOD_POST, args, (response) =>
        {
            SuccessPurchase(response);
        });


    }

    void SuccessPurchase(JSONNode node)
    {
        Utility.hideHalfLoadingIndicator();
        SoundManger.PlaySound(SoundManger.SoundEffectType.func_buy_success);
        // The shared shop data must be refreshed from the reply first, because the point balance
        // and purchase record below are read from it.
        MainGameController.GetUserEventShopDataCallback(node);
        var UESD = MainGameController.RunningGame.userEventShopData;

        UpdateEventPoint();
        // Mirrors the new balance onto the stage page's own point label.
        stagePage.stageLayer.eventPointLabel.text = EventPoint.ToString();
        // Updates only the remaining count of the bought item. RefreshDisplay then redraws the
        // cells.
        _currentShopItemData.currentAmount = _currentItemSetting.limit > 0 ? _currentItemSetting.limit - (UESD.purchaseRecord.ContainsKey(_currentItemSetting.settingId) ? UESD.purchaseRecord[_currentItemSetting.settingId] : 0) : _currentItemSetting.limit;
        shopCellGroup.RefreshDisplay();
        PopupAlert.ShowAlertMessage(Localization.Get("popup_exchange_success"), 2.0f, "FFFFFFFF", 10002);
    }
}
