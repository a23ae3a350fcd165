/*
 * Shows one exchange offer as a row of cost icons, an arrow and reward icons, and lets the player
 * trade the cost for the reward. SetupQuestCell stores the offer and rebuilds the row through
 * UpdateCellData. Each cost entry is checked against the player's asset counts. The button goes
 * through a confirmation dialog to ClaimReward, which posts the trade to the server and updates
 * the offer, the local asset counts and the event points from the reply. It then hands the reply
 * to ClaimLevelRewardCallback. MinorUpdateCell and UpdateUserRecord refresh only progress, masks
 * and button state, using icons that UpdateCellData has already built.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using Hashtable = System.Collections.Hashtable;

public class ExchangeItemElement : MonoBehaviour
{
    [SerializeField]
    public UILabel m_Description;

    [SerializeField]
    public UIButtonModule m_BtnModule;

    [SerializeField]
    public UILabel m_ProgressLabel;

    [SerializeField]
    public UISprite m_NewRewardIcon;

    [SerializeField]
    public UISprite m_ClaimedIcon;

    [SerializeField]
    public UISprite m_Mask;
    /// <summary>
    /// Backing fields for IsNewReward and IsComplete, whose setters also update the badge and the
    /// button.
    /// </summary>
    private bool m_IsNewReward;
    private bool m_Completed;
    public UIGrid exchangeGrid;
    public UIGrid rewardGrid;
    public GameObject centerArrow;
    public AddIcon confirmDialogPrefab;
    public UIDragScrollView dragScrollViewArea;
    private ExchangeItemData m_exchangeItemData;
    /// <summary>
    /// Holds the cost icons in the same order as ExchangeDataList, so MinorUpdateCell can reach
    /// icon i by index.
    /// </summary>
    private List<RewardIconController> m_exchangeIconList;
    /// <summary>
    /// Called after a successful trade with the raw server response, the offer's rewards and
    /// whether the offer is now claimed.
    /// </summary>
    public Action<JSONNode, RewardData[], bool> ClaimLevelRewardCallback;
    /// <summary>
    /// Static, so at most one redirect popup is open across all rows; the popup's close delegate
    /// clears it.
    /// </summary>
    private static GameObject redirectPopupObj;

    /// <summary>
    /// Deducts cnt of the given reward type and asset id from the client-side player record;
    /// ClaimReward calls it once per cost entry after the server confirms.
    /// </summary>
    public void ReducePlayerAssetCount(RewardData exchangeData,int cnt)
    {
        MainGameController.RunningGame.playerInfo.ReduceAsset(exchangeData.RewardType, exchangeData.AssetId, cnt);
    }

    private void OnIconClicked(RewardIconController itemIcon)
    {
        // Only items and pet fragments offer a redirect; clicks on any other icon do nothing.
        if (itemIcon.rewardData.RewardType != RewardType.Item &&
            itemIcon.rewardData.RewardType != RewardType.PetFragment)
            return;

        var redirectData = RedirectSetting.Instance.getRedirectDataBy(itemIcon.rewardData.RewardType,
            itemIcon.rewardData.AssetId);

        // A new popup opens only when redirect data exists and no redirect popup is already
        // showing.
        if (redirectData != null && redirectPopupObj == null)
        {
            redirectPopupObj =
                CommonMethod.ShowPopUpPage(Resources.Load("Prefabs/Pages UI/RedirectSys/ItemRedirectPopup") as GameObject,
                    false);
            var popup = redirectPopupObj.GetComponent<RedirectPopup>();
            if (popup != null)
            {
                popup.onCloseDelegate = delegate {
                    redirectPopupObj = null;
                };

                // RestorePageId.None is passed as page_id in the popup's parameter table.
                var parameters = new Hashtable();
                parameters.Add("page_id", RestorePageId.None);
                popup.setupPopup(redirectData, parameters);
                switch (itemIcon.rewardData.RewardType)
                {
                    case RewardType.Coin:
                    case RewardType.Gem:
                    case RewardType.AP:
                    case RewardType.BP:
                    case RewardType.SuccinctStone:
                    case RewardType.Honor:
                    case RewardType.OblationPoint:
                    case RewardType.GuildExp:
                    case RewardType.GuildCoin:
                    case RewardType.EventCurrecny:
                    case RewardType.PVPTowerPoint:
                    case RewardType.DeathMatchPoint:
                        popup.rewardName.text = Localization.Get(itemIcon.rewardData.RewardType + "_title");
                        break;
                    default: break;
                }
            }
        }
    }

    /// <summary>
    /// Returns a display name for the reward, or an empty string for types with no case here, which
    /// makes UpdateCellData drop the name from the description.
    /// </summary>
    private string GetRewardItemName(RewardData rewardData)
    {
        var curName = "";
        switch

            (rewardData.RewardType)
        {
            case RewardType.Coin:
            case RewardType.Gem:
            case RewardType.AP:
            case RewardType.BP:
            case RewardType.SuccinctStone:
            case RewardType.Honor:
            case RewardType.OblationPoint:
            case RewardType.GuildExp:
            case RewardType.GuildCoin:
            case RewardType.EventCurrecny:
            case RewardType.PVPTowerPoint:
                curName = Localization.Get(rewardData.RewardType + "_title");
                break;

            case RewardType.Gold:
                curName = Localization.Get("Gold");
                break;

            case RewardType.PetFragment:
            case RewardType.Pet:
                var petBaseInfo = RewardData.FindPetDataByRewardData(rewardData);
                if (rewardData.RewardType == RewardType.Pet)
                {
                    curName = petBaseInfo.Name;
                }
                else
                {
                    // For pet fragments the localized "_title" text is a format template that
                    // takes the pet's name.
                    curName = String.Format(Localization.Get(rewardData.RewardType + "_title"), petBaseInfo.Name);
                }
                break;

            case RewardType.GodPet:

                var godBaseInfo = RewardData.FindGodDataByRewardData(rewardData);
                if (godBaseInfo != null)
                    curName = String.Format(godBaseInfo.Name);
                break;

            case RewardType.GodFragment:
                var fragmentgodBaseInfo = RewardData.FindGodDataByRewardData(rewardData);
                if (fragmentgodBaseInfo != null)
                {
                    curName = String.Format(Localization.Get(rewardData.RewardType + "_title"),
                        fragmentgodBaseInfo.Name);
                }
                break;

            case RewardType.AccExp:
                var player = MainGameController.RunningGame.playerInfo;
                Mathf.InverseLerp(player.CurrentLevelBaseExp, player.NextLevelBaseExp, player.ExpAmount);
                curName = Localization.Get(rewardData.RewardType + "_title");
                break;

            case RewardType.Item:
                curName = RewardData.FindItemDataByRewardData(rewardData).ItemName;
                break;
            case RewardType.Glyph:
                curName = InfoManagerOf<GlyphInfo>.instance.Get(rewardData.AssetId).name;
                break;
            case RewardType.GameCurrency:
                GameCurrencySetting setting = null;
                // The name stays empty when no game-currency setting exists for this asset id.
                if (ServerSettingManager.Instance.dict_GameCurrencySetting.ContainsKey(rewardData.AssetId))
                {
                    setting = ServerSettingManager.Instance.dict_GameCurrencySetting[rewardData.AssetId];
                }

                if (setting != null)
                {
                    curName = setting.name;
                }

                break;

            case RewardType.Wheel_Chip:
                curName = Localization.Get("wheel_chip_title");
                break;

            case RewardType.Wheel_Coin:
                curName = Localization.Get("wheel_coin_title");
                break;
            case RewardType.SpiritPoint:
                curName = Localization.Get("SpiritPoint_title");
                break;
        }
        return curName;
    }

    /// <summary>
    /// Writes the player's owned count of cost entry item into playerItemCnt and returns true when
    /// it is at least the required Value, e.g. owning 3 against a cost of 5 gives false.
    /// </summary>
    private bool CheckExchangeitemAvailable(int item, ref int playerItemCnt)
    {
        var player = MainGameController.RunningGame.playerInfo;
        playerItemCnt = player.GetAssetCount(m_exchangeItemData.ExchangeDataList[item].RewardType, m_exchangeItemData.ExchangeDataList[item].AssetId);
        return playerItemCnt >= m_exchangeItemData.ExchangeDataList[item].Value;
    }

    /// <summary>
    /// Rebuilds the row from m_exchangeItemData: clears both grids and the icon list, then creates
    /// one icon per cost entry and one per reward entry.
    /// </summary>
    private void UpdateCellData()
    {
        exchangeGrid.RemoveAllChild();
        rewardGrid.RemoveAllChild();
        m_exchangeIconList.Clear();

        if (m_exchangeItemData != null)
        {
            // The description names only the first reward, e.g. "Exchange Gold x500", or "Exchange
            // x500" when no name is found.
            string rewardName = GetRewardItemName(m_exchangeItemData.RewardDataList[0]);
            if (string.IsNullOrEmpty(rewardName))
            {
                m_Description.text = Localization.Get("exchange") + " x" + m_exchangeItemData.RewardDataList[0].Value;
            }
            else
            {
                m_Description.text = Localization.Get("exchange") + " " +
                                     rewardName + " x" +
                                     m_exchangeItemData.RewardDataList[0].Value;
            }
            AdjustProgress(m_exchangeItemData.BoughtCount, m_exchangeItemData.BuyLimit);
            RewardIconController rewardIcon = null;
            // Starts true and is ANDed with each cost check, so one short cost entry disables the
            // trade.
            bool canPlayerExchange = true;
            int dummmy = 0;
            for (var i = 0; i < m_exchangeItemData.ExchangeDataList.Count; i++)
            {
                var itemIcon = ((GameObject)Instantiate(Resources.Load("Prefabs/Common/RewardIconPrefab"))).GetComponent
                    <RewardIconController>();
                bool isCurrentExchangeEnouth = CheckExchangeitemAvailable(i, ref dummmy);
                canPlayerExchange &= isCurrentExchangeEnouth;
                itemIcon.SetupRewardData(m_exchangeItemData.ExchangeDataList[i]);
                itemIcon.transform.parent = exchangeGrid.transform;
                itemIcon.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
                itemIcon._iconClicked = OnIconClicked;
                m_exchangeIconList.Add(itemIcon);
                // A cost the player cannot cover gets its icon masked.
                if (!isCurrentExchangeEnouth)
                    itemIcon.SetMaskEnable(true);
                itemIcon.name = "ExchangeIcon_" + i;
                // Ends up holding the last cost icon, which is used below to place the arrow.
                rewardIcon = itemIcon;
            }

            RewardIconController rewardIconFirst = null;
            for (var i = 0; i < m_exchangeItemData.RewardDataList.Count; i++)
            {
                var itemIcon = ((GameObject)Instantiate(Resources.Load("Prefabs/Common/RewardIconPrefab"))).GetComponent
                    <RewardIconController>();
                itemIcon.SetupRewardData(m_exchangeItemData.RewardDataList[i]);
                itemIcon.transform.parent = rewardGrid.transform;
                itemIcon.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
                itemIcon._iconClicked = OnIconClicked;
                if (i == 0)
                {
                    rewardIconFirst = itemIcon;
                }
                itemIcon.name = "RewardIcon_" + i;

                if (itemIcon.petIcon != null)
                {
                    // Gives reward pet icons a depth of -2.
                    itemIcon.petIcon.setDepth(-2);
                }
            }
            // The grids must be repositioned before the arrow is placed, because the arrow reads
            // the icons' new local positions.
            exchangeGrid.Reposition();
            rewardGrid.Reposition();
            // The arrow goes midway between the last cost icon and the first reward icon, then
            // shifts by (-165, 25); icons at x 0 and x 200 put it at x -65, y +25 from their
            // midpoint.
            centerArrow.transform.localPosition = (rewardIcon.transform.localPosition + rewardIconFirst.transform.localPosition) * (1.0f / 2f) + new Vector3(-165f, 25f, 0f);

            // A claimed offer shows the claimed icon and mask and hides the whole button module.
            m_ClaimedIcon.gameObject.SetActive(m_exchangeItemData.IsClaimed());
            m_BtnModule.gameObject.SetActive(!m_exchangeItemData.IsClaimed());

            // The button is enabled and shown only when the offer can still be bought and every
            // cost is covered.
            m_BtnModule.Btn.isEnabled = (m_exchangeItemData.CanBuy() & canPlayerExchange);
            m_BtnModule.Btn.gameObject.SetActive(m_exchangeItemData.CanBuy() & canPlayerExchange);
            // While unclaimed, the progress label appears exactly when the button is hidden.
            if (!m_exchangeItemData.IsClaimed())
                m_ProgressLabel.gameObject.SetActive(!m_exchangeItemData.CanBuy() || !canPlayerExchange);
            m_Mask.gameObject.SetActive(m_exchangeItemData.IsClaimed());
        }
        else
        {
            // With no offer the row is blanked, the button disabled through IsComplete, and drag
            // scrolling over the row turned off.
            m_Description.text = "";
            IsComplete = false;
            IsNewReward = false;
            dragScrollViewArea.GetComponent<BoxCollider>().enabled = false;
            AdjustProgress(0, 333);
        }
    }

    /// <summary>
    /// Needs UpdateCellData to have run first for the same offer, since it indexes
    /// m_exchangeIconList by cost entry; it updates masks and visibility without rebuilding icons.
    /// </summary>
    public void MinorUpdateCell()
    {
        AdjustProgress(m_exchangeItemData.BoughtCount, m_exchangeItemData.BuyLimit);
        bool canPlayerExchange = true;
        int dummmy = 0;
        for (var i = 0; i < m_exchangeItemData.ExchangeDataList.Count; i++)
        {
            bool isCurrentExchangeEnouth = CheckExchangeitemAvailable(i, ref dummmy);
            // Unlike UpdateCellData, this also clears the mask on costs that have become
            // affordable.
            m_exchangeIconList[i].SetMaskEnable(!isCurrentExchangeEnouth);
            canPlayerExchange &= isCurrentExchangeEnouth;
        }

        m_ClaimedIcon.gameObject.SetActive(m_exchangeItemData.IsClaimed());
        m_BtnModule.gameObject.SetActive(!m_exchangeItemData.IsClaimed());

        m_BtnModule.Btn.isEnabled = (m_exchangeItemData.CanBuy() & canPlayerExchange);
        m_BtnModule.Btn.gameObject.SetActive(m_exchangeItemData.CanBuy() & canPlayerExchange);
        if (!m_exchangeItemData.IsClaimed())
            m_ProgressLabel.gameObject.SetActive(!m_exchangeItemData.CanBuy() || !canPlayerExchange);
        m_Mask.gameObject.SetActive(m_exchangeItemData.IsClaimed());
    }

    void Awake()
    {
        m_exchangeIconList = new List<RewardIconController>();
    }

    void Start()
    {

    }

    /// <summary>
    /// Writes the localized "exchange" text, a line break and the count, e.g. "Exchange\n2/5" for 2
    /// trades made out of 5 allowed.
    /// </summary>
    public void AdjustProgress(int current, int total)
    {
        m_BtnModule.LabelString = Localization.Get("exchange") + "\n" + current + "/" + total;
    }

    public bool IsNewReward
    {
        set
        {
            m_IsNewReward = value;
            m_NewRewardIcon.gameObject.SetActive(m_IsNewReward);
        }
        get
        {
            return m_IsNewReward;
        }
    }

    /// <summary>
    /// Setting this both enables the button and forces its visual state to Normal or Disabled
    /// straight away.
    /// </summary>
    public bool IsComplete
    {
        set
        {
            m_Completed = value;
            m_BtnModule.Btn.isEnabled = m_Completed;
            m_BtnModule.Btn.SetState(m_Completed ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled, true);
        }
        get
        {
            return m_Completed;
        }
    }

    /// <summary>
    /// Entry point for a row: stores the offer and rebuilds all icons and labels.
    /// </summary>
    public void SetupQuestCell(ExchangeItemData exchangeItemData)
    {
        m_exchangeItemData = exchangeItemData;

        UpdateCellData();
    }

    public void OnConfirmExchange()
    {
        if (m_exchangeItemData != null)
        {
            ClaimReward();
        }
    }

    public void OnCancelExchange()
    {

    }

    /// <summary>
    /// Opens a confirmation dialog for the current offer. Both buttons play a sound and destroy the
    /// dialog before running their handler, so confirming starts ClaimReward with the dialog
    /// already gone.
    /// </summary>
    public void OnExchangeClick()
    {

        if (confirmDialogPrefab != null)
        {
            AddIcon dialog = (AddIcon)Instantiate(confirmDialogPrefab);
            dialog.m_exchangeItemData = m_exchangeItemData;
            dialog.CreateSprite();
            dialog.UpdateLocalization();
            dialog.confimBtn.onClick.Add(new EventDelegate(() =>
            {
                SoundManger.PlaySound(SoundManger.SoundEffectType.btn_confirm);
                Destroy(dialog.gameObject);
                OnConfirmExchange();
            }));
            dialog.cancelBtn.onClick.Add(new EventDelegate(() =>
            {
                SoundManger.PlaySound(SoundManger.SoundEffectType.btn_cancel);
                Destroy(dialog.gameObject);
                OnCancelExchange();
            }));
        }

    }

    public void UpdateUserRecord()
    {
        MinorUpdateCell();
    }

    /// <summary>
    /// Shows a loading indicator and posts setting_id to exchange/exchangeItem. Only after the
    /// response does it apply the new bought count and status and deduct each cost.
    /// </summary>
    public void ClaimReward()
    {
        Utility.showLoadingIndicator(false, .5f);
        Hashtable parameters2 = new Hashtable();
        parameters2.Add("setting_id", m_exchangeItemData.SettingId);
        APIRequest.APICall("exchange/exchangeItem", NetworkHandler.HTTP_METHOD_POST,
           parameters2, response =>
           {
               JSONNode userRecordNode = response["user_record"];
               if (userRecordNode != null)
               {

                   // The server's count and status replace the local values rather than being
                   // added to them.
                   m_exchangeItemData.BoughtCount = userRecordNode["count"].AsInt;
                   // The server sends status as an int, cast to StatusType: 0 is NotClaimed and 1
                   // is Claimed.
                   m_exchangeItemData.Status = (StatusType)userRecordNode["status"].AsInt;
                   for (var i = 0; i < this.m_exchangeItemData.ExchangeDataList.Count; i++)
                   {
                       ReducePlayerAssetCount(m_exchangeItemData.ExchangeDataList[i],m_exchangeItemData.ExchangeDataList[i].Value);
                   }                   
               }
               if (response["user_event_shop_currency"] != null)
               {
                   foreach (JSONNode node in response["user_event_shop_currency"].AsArray)
                   {
                       // Each entry overwrites the stored point balance for its event id with the
                       // amount from the server.
                       MainGameController.RunningGame.userEventShopData.eventPoints[node["event_id"]] =
                            node["amount"].AsInt;
                   }
               }
               // The row does not refresh itself here; any refresh after a trade depends on this
               // callback.
               if (ClaimLevelRewardCallback != null)
                   ClaimLevelRewardCallback.Invoke(response, m_exchangeItemData.RewardDataList.ToArray(), m_exchangeItemData.IsClaimed());
           }, Utility.hideHalfLoadingIndicator, 10f, false, false, false, null);

    }

    public int SettingId
    {
        get { return m_exchangeItemData.SettingId; }
    }

    /// <summary>
    /// Declaration order sets the values 0 and 1 that the server status is cast from.
    /// </summary>
    public enum StatusType
    {
        NotClaimed,
        Claimed,
    }
}
