using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using UniRx;
using UnityEngine;

/// <summary>
/// The running lucky-wheel event's page: the wheel's slots, the player's chips, wheel coins and
/// free draws, a single and a multi spin, token (chip) buying with gems, and the wheel shop, whose
/// goods are paid with wheel coins. The server picks each spin's slots and answers the rewards,
/// shown in the reward popup, with the player's wheel record after the spin.
/// </summary>
public class WheelPage : PageControllerBase
{
    /// <summary>How many spins a multi spin makes.</summary>
    public const int MultiSpinCount = 10;

    public UIGrid slotGrid;
    public UILabel chipLabel;
    public UILabel coinLabel;
    public UILabel freeDrawLabel;
    public UILabel singleCostLabel;
    public UILabel multiCostLabel;
    public ShopCellGroup shopCellGroup;
    public ImageFromFile banner;

    private WheelEventSetting m_event;
    private ShopItemData m_currentShopItem;

    public override void pageSignature()
    {
        signature = PageSignature.WheelPage;
    }

    public override void Awake()
    {
        base.Awake();
        title = Localization.Get("wheel");
    }

    /// <summary>The wheel's player record (chips, coins, free draws) of the event's wheel type.</summary>
    public UserWheelData Record
    {
        get { return m_event.wheelType.GetUserRecord(); }
    }

    /// <summary>
    /// A single spin is free while free draws are left, else it costs the event's spin cost; a
    /// multi spin costs MultiSpinCount spins less the wheel's multi discount (percent).
    /// </summary>
    public int SpinCost(bool isMulti)
    {
        if (!isMulti)
        {
            return Record.freeDraw.Value > 0 ? 0 : m_event.spinCost;
        }
        return m_event.spinCost * MultiSpinCount * (100 - m_event.wheelType.GetWheelSetting().multi_discount) / 100;
    }

    /// <summary>Shows event's slots and shop, and the labels of the player's record as it changes.</summary>
    public void Setup(WheelEventSetting wheelEvent)
    {
        m_event = wheelEvent;
        banner.LoadTex(wheelEvent.bannerUrl);
        foreach (WheelRewardSetting slot in wheelEvent.GetRewardList())
        {
            RewardIconController icon = ((GameObject)Instantiate(Resources.Load("Prefabs/Common/RewardIconPrefab"))).GetComponent<RewardIconController>();
            icon.SetupRewardData(slot.reward);
            icon.transform.parent = slotGrid.transform;
            icon.name = "Slot_" + slot.slot;
        }
        slotGrid.Reposition();
        Record.chip.Subscribe(chip => chipLabel.text = chip.ToString()).AddTo(this);
        Record.coin.Subscribe(coin => coinLabel.text = coin.ToString()).AddTo(this);
        Record.freeDraw.Subscribe(free =>
        {
            freeDrawLabel.text = free + "/" + wheelEvent.freeDraw;
            singleCostLabel.text = SpinCost(false).ToString();
        }).AddTo(this);
        multiCostLabel.text = SpinCost(true).ToString();
        UpdateShop();
    }

    /// <summary>The record answered by the server, kept as the wheel's and as the player's (which the purchase popup reads).</summary>
    void ApplyRecord(UserWheelData record)
    {
        Record.Update(record);
        MainGameController.RunningGame.playerInfo.WheelRecord.Update(record);
    }

    public void OnClickSpin()
    {
        Spin(false);
    }

    public void OnClickMultiSpin()
    {
        Spin(true);
    }

    /// <summary>With too few chips for the spin, the token purchase opens instead.</summary>
    void Spin(bool isMulti)
    {
        int cost = SpinCost(isMulti);
        if (Record.chip.Value < cost)
        {
            PopupAlert.ShowAlertMessage(Localization.Get("popup_no_enough"), 2f, "ff0000");
            OnClickBuyToken();
            return;
        }
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_confirm);
        Utility.showLoadingIndicator(false, .5f);
        WheelService.instance.Spin(isMulti, int.Parse(m_event.id), cost).Subscribe(result =>
        {
            Utility.hideHalfLoadingIndicator();
            ApplyRecord(result.userRecord);
            Utility.ShowRewardListPopup(result.rewards.ToArray());
        }, error => Utility.hideHalfLoadingIndicator());
    }

    /// <summary>Chips bought with gems, at the wheel's token cost each.</summary>
    public void OnClickBuyToken()
    {
        int tokenCost = m_event.wheelType.GetWheelSetting().tokenCost;
        Utility.ShowMultiPurchaseDialog(RewardType.Gem, tokenCost, new RewardData(RewardType.Wheel_Chip, "", 1), 0, amount =>
        {
            int cost = tokenCost * amount;
            Utility.showLoadingIndicator(false, .5f);
            WheelService.instance.PurchaseToken(m_event.wheelType, amount, cost).Subscribe(record =>
            {
                Utility.hideHalfLoadingIndicator();
                ApplyRecord(record);
            }, error => Utility.hideHalfLoadingIndicator());
        });
    }

    #region Wheel shop
    /// <summary>The wheel shop's goods, each with what is left of its limit after the player's purchases.</summary>
    void UpdateShop()
    {
        WheelService.instance.QueryUserPurchaseRecord(m_event.id).Subscribe(record =>
        {
            List<object> dataList = new List<object>();
            foreach (ShopItemData item in m_event.GetShopList())
            {
                ShopItemData s = item.Clone();
                int bought;
                record.TryGetValue(s.itemId.ToString(), out bought);
                // As the carnival's goods: no limit leaves 999 to buy.
                s.currentAmount = s.limit > 0 ? s.limit - bought : 999;
                dataList.Add(s);
            }
            shopCellGroup.Setup(dataList, OnShopItemClicked);
        }, error => { });
    }

    void OnShopItemClicked(ShopItemCell cell, ShopItemData data)
    {
        m_currentShopItem = data;
        if (data.currentAmount > 0)
        {
            Utility.ShowMultiPurchaseDialog(RewardType.Wheel_Coin, (int)data.price, data.rewardData, data.currentAmount, OnConfirmShopPurchase);
        }
        else
        {
            PopupAlert.ShowAlertMessage(Localization.Get("sellout"), 2f, "eb3b1e");
        }
    }

    void OnConfirmShopPurchase(int amount)
    {
        Hashtable data = new Hashtable();
        data.Add("wheel_id", m_event.id);
        data.Add("setting_id", m_currentShopItem.itemId);
        data.Add("amount", amount);
        data.Add("cost", (int)m_currentShopItem.price * amount);
        Utility.showLoadingIndicator(false, .5f);
        APIRequest.APICall(APIPath.WheelShopPurchase, NetworkHandler.HTTP_METHOD_POST, data, response =>
        {
            Utility.hideHalfLoadingIndicator();
            SoundManger.PlaySound(SoundManger.SoundEffectType.func_buy_success);
            foreach (JSONNode item in response["user_shop_record"].Childs)
            {
                WheelEventManager.Instance.UpdatePurchaseRecord(m_event.id, item["setting_id"], item["purchase_count"].AsInt);
            }
            ApplyRecord(new UserWheelData(response["user_record"]));
            UpdateShop();
            RewardData goods = m_currentShopItem.rewardData;
            Utility.ShowRewardListPopup(new[] { new RewardData(goods.RewardType, goods.AssetId, goods.Value * amount) });
        }, Utility.hideHalfLoadingIndicator);
    }
    #endregion
}
