/*
 * Shows one event shop item with its name, description, cost and remaining purchases, and handles
 * buying it. SetupEleData stores the setting and draws the cell. A purchase click checks points
 * and the remaining count, then opens the multi-purchase dialog, and the chosen amount is posted
 * to the server. On success the response is handed to the shared shop data, the cell is redrawn
 * and the owner's EndOfTranUpdate runs; on failure the cell is only redrawn.
 */
using System.Collections;
using SimpleJSON;
using UnityEngine;

public class EventShopElement : ListEleBase
{
    #region Delegates

    public delegate void GuildShopEndofTranDelegate();

    #endregion

    /// <summary>
    /// Optional callback that runs after a successful purchase and redraw; it may be null.
    /// </summary>
    public GuildShopEndofTranDelegate EndOfTranUpdate;
    [SerializeField] protected RewardIconController m_ItemIcon;

    [SerializeField] protected UILabel m_LabItemName;

    [SerializeField] protected UILabel m_LabelDescription;
    [SerializeField] protected UILabel m_LabRemain;

    public UIButton purchaseBtn;
    public UILabel costLabel;
    public UI2DSprite eventPointIcon;

    private EventShopItemSetting itemSetting;
    private int cost;

    /// <summary>
    /// Sums value*cost + (value-1)*cost + ... + 1*cost, which equals cost*value*(value+1)/2: value
    /// 3 with cost 10 gives 30+20+10 = 60. Values of 1 or below return value*cost without
    /// recursing.
    /// </summary>
    int MonthlyCost(int value, int cost)
    {
        if (value > 1)
        {
            return value * cost + MonthlyCost(value - 1, cost);
        }
        else
        {
            return value * cost;
        }
    }

    private void SuccessPurchase(JSONNode node)
    {
        Utility.hideHalfLoadingIndicator();
        SoundManger.PlaySound(SoundManger.SoundEffectType.func_buy_success);
        // Handled before UpdateCellData, so the redraw comes after the response has been
        // processed.
        MainGameController.GetUserEventShopDataCallback(node);
        UpdateCellData();

        if (EndOfTranUpdate != null)
            EndOfTranUpdate();

        PopupAlert.ShowAlertMessage(Localization.Get("popup_exchange_success"), 2, "FFFFFFFF");
    }

    /// <summary>
    /// Also the failure callback of the purchase request, so on error it hides the indicator and
    /// redraws from the stored setting.
    /// </summary>
    void UpdateCellData()
    {
        Utility.hideHalfLoadingIndicator();
        SetupEleData(itemSetting);
    }

    void Awake()
    {
    }

    void Start()
    {
    }

    //외부에서 생성함수를 불러서 아이템을 초기화 시켜줄때 호출한다.
    public void SetupEleData(EventShopItemSetting itemSetting)
    {
        m_LabItemName.text = "";
        var userEventShopData = MainGameController.RunningGame.userEventShopData;

        this.itemSetting = itemSetting;

        if (eventPointIcon.sprite2D == null) eventPointIcon.sprite2D = Converter.GetEventPointIcon(itemSetting.eventId);

        if (itemSetting != null)
        {
            RewardData itemData = itemSetting.item;

            // When no icon is assigned, one is built from the prefab once, parented to this cell
            // and placed at the left; later calls reuse it.
            if (m_ItemIcon == null)
            {
                m_ItemIcon = (Instantiate(Resources.Load("Prefabs/Common/RewardIconPrefab")) as GameObject)
                    .GetComponent<RewardIconController>();
                m_ItemIcon.transform.parent = this.transform;
                m_ItemIcon.transform.localPosition = new Vector3(-234, 0, 0);
                m_ItemIcon.transform.localScale = new Vector3(0.85f, 0.85f, 0.85f);
            }

            m_ItemIcon.SetupRewardData(itemData);
            m_ItemIcon.setDepth(20);

            m_LabelDescription.text = itemData.Setting != null ? ((ItemData)itemData.Setting).Description : "";
            m_LabItemName.text = Converter.GetAssetName(itemData.RewardType, itemData.AssetId);
            costLabel.text = itemSetting.cost.ToString();

            int limit = itemSetting.limit;
            // Purchases already made for this setting; a setting with no record counts as 0.
            int count = userEventShopData.purchaseRecord.ContainsKey(itemSetting.settingId)
                ? userEventShopData.purchaseRecord[itemSetting.settingId]
                : 0;

            // A limit of 0 or less means unlimited and shows no text; otherwise shows
            // remaining/limit, e.g. limit 5 with 2 bought shows 3/5.
            m_LabRemain.text = limit <= 0 ? "" : m_LabRemain.text = (limit - count).ToString() + '/' + limit;


            // The button is white and normal when purchases remain (or the item is unlimited) and
            // eventPoint exceeds cost; otherwise it is grey and disabled.
            if (((limit <= 0) || (limit > 0 && limit > count)) && eventPoint > cost)
            {
                purchaseBtn.defaultColor = purchaseBtn.hover = purchaseBtn.pressed = Color.white;
                purchaseBtn.SetState(UIButtonColor.State.Normal, false);
            }
            else
            {
                purchaseBtn.defaultColor = purchaseBtn.hover = purchaseBtn.pressed = new Color(0.5f, 0.5f, 0.5f, 1f);
                purchaseBtn.SetState(UIButtonColor.State.Disabled, true);
            }
        }
    }

    private int eventPoint = 1000;

    public void OnBtnPurhcaseClicked()
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
        if (cost > eventPoint)
        {
            Utility.ShowAlertMessageBox(Localization.Get("notice"), Localization.Get("eventPointNotEnough"), "");
            return;
        }

        var userEventShopData = MainGameController.RunningGame.userEventShopData;

        int limit = itemSetting.limit;
        int count = userEventShopData.purchaseRecord.ContainsKey(itemSetting.settingId)
            ? userEventShopData.purchaseRecord[itemSetting.settingId]
            : 0;
        // limit now holds the remaining purchases: limit 5 with 2 bought gives 3.
        limit = limit - count;

        // The dialog opens only when more than one purchase remains, and it reports the chosen
        // amount to OnConfirmPurchaseClicked.
        if (limit > 1)
            Utility.ShowMultiPurchaseDialog(itemSetting.eventId, eventPoint, itemSetting.cost,
                m_ItemIcon.MyRewardData, limit, OnConfirmPurchaseClicked);
    }

    void OnConfirmPurchaseClicked(int amount)
    {
        int settingId = itemSetting.settingId;

        // Body of the POST: the setting id and the amount chosen in the dialog.
        Hashtable request = new Hashtable();
        request.Add("setting_id", settingId);
        request.Add("amount", amount);

        Utility.showLoadingIndicator(false);
        APIRequest.APICall(APIPath.PurchaseItem, NetworkHandler.HTTP_METHOD_POST, request, SuccessPurchase,
            UpdateCellData);
    }
}
