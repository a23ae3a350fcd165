using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// The running exchange event's page: one ExchangeItemElement row per offer, in the server's
/// order. The player's bought count and status of each offer come from the exchange record, asked
/// for before the page opens. A trade shows its rewards in the reward popup and refreshes every
/// row, as the items it spent may be the cost of another row.
/// </summary>
public class ExchangePage : PageControllerBase
{
    public UIGrid grid;
    public GameObject exchangeItemPrefab;
    public ImageFromFile banner;

    private List<ExchangeItemElement> m_rows = new List<ExchangeItemElement>();

    public override void pageSignature()
    {
        signature = PageSignature.ExchangePage;
    }

    public override void Awake()
    {
        base.Awake();
        title = Localization.Get("exchange");
    }

    /// <summary>The first exchange event whose time slot is running, or null when none is.</summary>
    public static ExchangeItemSetting CurrentEvent()
    {
        Dictionary<int, ExchangeItemSetting> settings = ServerSettingManager.Instance.dict_AllExchangeItemSettings;
        if (settings == null)
        {
            return null;
        }
        return settings.Values.FirstOrDefault(s => s.ExchangeSettings.ExchangeSettingTimeSlot.inTime());
    }

    /// <summary>
    /// Copies the player's record of each offer ("user_record": setting id, count, status) onto
    /// the offers it names.
    /// </summary>
    public static void ApplyUserRecord(JSONNode record)
    {
        if (record == null)
        {
            return;
        }
        foreach (JSONNode node in record.Childs)
        {
            ExchangeItemData offer;
            if (ServerSettingManager.Instance.dict_AllExchangeItemData.TryGetValue(node["setting_id"].AsInt, out offer))
            {
                offer.BoughtCount = node["count"].AsInt;
                offer.Status = (ExchangeItemElement.StatusType)node["status"].AsInt;
            }
        }
    }

    /// <summary>Builds a row for each offer of setting.</summary>
    public void Setup(ExchangeItemSetting setting)
    {
        banner.LoadTex(setting.ExchangeSettings.GetBannerUrl);
        foreach (ExchangeItemData offer in setting.ExchangeItemDataList)
        {
            ExchangeItemElement row = Instantiate(exchangeItemPrefab, grid.transform).GetComponent<ExchangeItemElement>();
            row.name = "ExchangeItem_" + offer.SettingId;
            row.ClaimLevelRewardCallback = OnExchanged;
            EventDelegate.Add(row.m_BtnModule.Btn.onClick, row.OnExchangeClick);
            row.SetupQuestCell(offer);
            m_rows.Add(row);
        }
        grid.Reposition();
    }

    void OnExchanged(JSONNode response, RewardData[] rewards, bool claimed)
    {
        Utility.hideHalfLoadingIndicator();
        SoundManger.PlaySound(SoundManger.SoundEffectType.func_buy_success);
        foreach (ExchangeItemElement row in m_rows)
        {
            row.UpdateUserRecord();
        }
        Utility.ShowRewardListPopup(rewards);
    }
}
