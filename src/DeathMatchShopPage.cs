/*
 * Builds the shop's goods on each request of the shop record. Each setting entry is cloned, priced
 * in death-match points and given its remaining count, and only the kinds the filter keeps are
 * shown. A tap checks the stock and opens the multi-purchase dialog. A confirmed purchase posts
 * the order, stores the returned count and rebuilds the list.
 */
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// The death-match reward shop tab: the goods of the death-match shop settings with what is left
/// of each after the player's purchases (the shop record), bought with death-match points; keeps
/// the filter and sort chosen in the sort/filter popup.
/// </summary>
public class DeathMatchShopPage : MonoBehaviour
{
    /// <summary>
    /// Starts with all four kinds FilterOf can return, so at first every item is shown.
    /// </summary>
    public List<ItemFilterPopup.FilterEnum> current_filterList = new List<ItemFilterPopup.FilterEnum>() { ItemFilterPopup.FilterEnum.Fragment, ItemFilterPopup.FilterEnum.Item, ItemFilterPopup.FilterEnum.Material, ItemFilterPopup.FilterEnum.Glyph };
    public List<ItemFilterPopup.SortingEnum> current_sortList = new List<ItemFilterPopup.SortingEnum>();

    public ShopCellGroup shopCellGroup;
    public UILabel pointLabel;

    /// <summary>
    /// Purchased count per shop key. It is null until the first reply arrives, and ShowGoods does
    /// nothing until then.
    /// </summary>
    Dictionary<string, int> shopRecord;
    ShopItemData currentItem;

    public void OpenSortFilterPopup(PopupPageContainer popup)
    {
        ItemFilterPopup filter = popup as ItemFilterPopup;
        if (filter == null) return;
        filter.importSortFilterData(current_filterList, current_sortList);
        // Closing the popup replaces both lists and redraws the goods.
        filter.OnSortingFilterColsed = (f, s) =>
        {
            current_filterList = f;
            current_sortList = s;
            ShowGoods();
        };
    }

    /// <summary>Each time the tab shows, the shop record is asked for anew.</summary>
    void OnEnable()
    {
        APIRequest.APICall(APIPath.GetDeathMatchShopData, NetworkHandler.HTTP_METHOD_GET, null, json =>
        {
            shopRecord = new Dictionary<string, int>();
            if (json["shop_record"] != null)
            {
                foreach (KeyValuePair<string, JSONNode> pair in json["shop_record"].JSONDict)
                {
                    shopRecord[pair.Key] = pair.Value.AsInt;
                }
            }
            // The record is stored even when the page was destroyed before the reply came; only
            // the redraw is skipped.
            if (this != null) ShowGoods();
        });
    }

    /// <summary>The goods whose kind the filter keeps, in the settings' order.</summary>
    void ShowGoods()
    {
        if (shopRecord == null) return;
        List<object> goods = new List<object>();
        foreach (KeyValuePair<string, ShopItemData> entry in ServerSettingManager.Instance.dict_DeathMatchShopSetting)
        {
            // Cloned so that setting the payment and remaining count leaves the shared settings
            // entry unchanged.
            ShopItemData item = entry.Value.Clone();
            item.itemPayment = ShopItemData.ItemPayment.DeathMatchPoint;
            // For example, limit 5 with 2 bought gives 3 left; a key missing from the record gives
            // the full 5.
            item.currentAmount = item.limit - (shopRecord.ContainsKey(entry.Key) ? shopRecord[entry.Key] : 0);
            if (current_filterList.Contains(FilterOf(item.rewardData)))
            {
                goods.Add(item);
            }
        }
        shopCellGroup.Setup(goods, OnProductClicked);
        pointLabel.text = MainGameController.RunningGame.playerInfo.DeathMatchPoint.ToString();
    }

    static ItemFilterPopup.FilterEnum FilterOf(RewardData reward)
    {
        switch (reward.RewardType)
        {
            case RewardType.PetFragment:
            case RewardType.GodFragment:
                return ItemFilterPopup.FilterEnum.Fragment;
            case RewardType.Glyph:
                return ItemFilterPopup.FilterEnum.Glyph;
            case RewardType.Item:
                ItemData item;
                // Items whose base info has the asc or god level-up type count as Material. An
                // unknown asset id or any other type falls back to Item.
                if (ServerSettingManager.Instance.dict_AllItemBaseInfo.TryGetValue(reward.AssetId, out item) && item != null
                    && (item.Item_Type == ItemData.ItemType.asc_level_up_item || item.Item_Type == ItemData.ItemType.god_level_up_item))
                {
                    return ItemFilterPopup.FilterEnum.Material;
                }
                return ItemFilterPopup.FilterEnum.Item;
            default:
                return ItemFilterPopup.FilterEnum.Item;
        }
    }

    public void OnProductClicked(ShopItemCell cell, ShopItemData data)
    {
        currentItem = data;
        // Sold-out goods only raise an alert, and no dialog opens.
        if (data.currentAmount <= 0)
        {
            PopupAlert.ShowAlertMessage(Localization.Get("sellout"), 2f, "eb3b1e", 10002, false);
            return;
        }
        // A discount above 0 uses discountPrice in place of price.
        int price = data.discount > 0 ? (int)data.discountPrice : (int)data.price;
        // The remaining count is passed to the dialog together with the unit price.
        Utility.ShowMultiPurchaseDialog(RewardType.DeathMatchPoint, price, data.rewardData, data.currentAmount, OnConfirmPurchaseClicked);
    }

    /// <summary>Buys amount of the chosen goods; the answer carries the player (its points) and the goods' new count.</summary>
    void OnConfirmPurchaseClicked(int amount)
    {
        // Held in a local so the reply updates the goods that were confirmed, even if currentItem
        // changes before it arrives.
        ShopItemData item = currentItem;
        int price = item.discount > 0 ? (int)item.discountPrice : (int)item.price;
        Hashtable param = new Hashtable();
        param.Add("gift_id", item.itemId.ToString());
        param.Add("amount", amount);
        // The total cost is sent, for example a price of 120 times an amount of 3 gives 360.
        param.Add("cost", price * amount);
        APIRequest.APICall(APIPath.DeathMatchShopPurchaseItem, NetworkHandler.HTTP_METHOD_POST, param, json =>
        {
            SoundManger.PlaySound(SoundManger.SoundEffectType.func_buy_success);
            // The count from the reply replaces the stored one, so the next ShowGoods recomputes
            // what is left.
            shopRecord[item.itemId.ToString()] = json["shop_record"]["count"].AsInt;
            ShowGoods();
            PopupAlert.ShowAlertMessage(Localization.Get("popup_exchange_success"), 2f, "FFFFFFFF", 10002, false);
        });
    }
}
