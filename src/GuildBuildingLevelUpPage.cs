/*
 * Shows a popup for raising a guild building's level. A material cell lets the player pick how
 * many tickets of one fixed item to donate, and the single button either donates those tickets or,
 * once none are still required, requests the level-up. Setup computes the remaining requirement
 * from the building data and builds the material cell once; the cell reports its selected count
 * through onItemQTYChanged, which keeps it in ticketAmount. ButtonOnClick sends one of two POST
 * requests, guarded by isApi. After a donation it recomputes the requirement and either re-runs
 * Setup or calls itself again to request the level-up; other outcomes report through onQualityUp
 * and close the page or all popups.
 */
using System.Collections;
using SimpleJSON;
using UnityEngine;

public class GuildBuildingLevelUpPage : PopupPageContainer
{
    /// <summary>
    /// Invoked with the guild_meta node after a successful request and with null from the third
    /// callback; it is called without a null check, so it has to be assigned before ButtonOnClick
    /// runs.
    /// </summary>
    public ClosePetQualityPageDelegate onQualityUp;
    [SerializeField] private UILabel lb_Title;
    public GuildBuildingMaterialCell need_material;
    [SerializeField] private UIButton btn_qualityUp;
    [SerializeField] private UILabel lb_qualityBtn;
    [SerializeField] private UILabel lb_close;
    public UILabel lb_RequestAmount;
    public GameObject materialPrefab;
    /// <summary>
    /// Tickets currently selected in the material cell; set to zero again after a successful
    /// donation.
    /// </summary>
    int ticketAmount = 0;
    /// <summary>
    /// Tickets still missing before the level-up can be requested; zero or less means the
    /// requirement is met.
    /// </summary>
    int requestTicketAmount = 0;
    GuildBuildingItem _buildingData;
    /// <summary>
    /// True while a request is in flight; ButtonOnClick returns at once while it is set, and each
    /// callback clears it.
    /// </summary>
    public bool isApi = false;
    public delegate void ClosePetQualityPageDelegate(JSONNode responseObject);
    protected override void Awake()
    {
        base.Awake();
        // 更新文字
        this.lb_qualityBtn.text = Localization.Get("upgrade");
        this.lb_close.text = Localization.Get("close");
        lb_Title.text = Localization.Get("guildBuildingUpgrade");
        // Starts disabled; ButtonUpdate or a quantity change from the cell enables it later.
        btn_qualityUp.isEnabled = false;

    }
    public void Setup(GuildBuildingItem data)
    {
        _buildingData = data;
        PlayerData playerData = MainGameController.RunningGame.playerInfo;
        // The cell is created only on the first Setup; later calls, such as the one after a
        // donation, reuse it and only refresh its item and owned count.
        if (need_material == null)
        {
            need_material = Instantiate(materialPrefab).GetComponent<GuildBuildingMaterialCell>();
            need_material.transform.parent = ContentContainer.transform;
            need_material.transform.localPosition = Vector3.zero;
            need_material.transform.localScale = Vector3.one;
            // Every change in the cell's selection is reported to this page from here on.
            need_material.OnItemQTYChanged = onItemQTYChanged;
            Utility.AddRenderOrder(need_material.gameObject, 300, true);
        }
        ItemData foodData = ServerSettingManager.Instance.dict_AllItemBaseInfo[itemID];
        // The owned count becomes the cell's maximum selection, with zero when the item is not in
        // the inventory.
        need_material.setupItem(foodData, (playerData.itemDict.ContainsKey(foodData.Item_id) ? playerData.itemDict[foodData.Item_id].ItemQTY : 0), false);

        // For example, a final requirement of 50 with 30 tickets already donated leaves
        // requestTicketAmount at 20, and the label shows 30 against 50.
        int requestMaxTicketFinal = Converter.GetGuildBuildingBaseTickect(_buildingData.maxTicket, _buildingData.Level, _buildingData.MaxLevel);
        requestTicketAmount = requestMaxTicketFinal - _buildingData.ticket;
        lb_RequestAmount.text = Localization.Format("guild_building_require", _buildingData.ticket, requestMaxTicketFinal);

        ButtonUpdate();
    }
    /// <summary>
    /// Once the stored selection already reaches the requirement, a change is rejected when the
    /// requirement is zero or the new count is larger than the stored one; the cell is then stepped
    /// back by one with skipExpChangeChecking true, so the correction is not reported back here.
    /// For example, with 5 required and 5 stored, a new count of 6 is undone. Otherwise the count
    /// is stored and the button is enabled only for a positive count.
    /// </summary>
    void onItemQTYChanged(GuildBuildingMaterialCell cell, int qty, bool skipExpChangeChecking, bool fromResponse)
    {
        bool outRange = false;
        if (ticketAmount >= requestTicketAmount)
        {
            if (requestTicketAmount == 0 || ticketAmount < qty)
                outRange = true;
        }
        if (outRange)
        {
            cell.ReduceItem(true);
        }
        else
        {
            ticketAmount = qty;
            btn_qualityUp.isEnabled = (ticketAmount > 0);
        }
    }
    public void ButtonUpdate()
    {
        // A met requirement enables the button as an upgrade button; otherwise it is disabled and
        // labelled for donating until a positive count is chosen.
        bool requestComplete = requestTicketAmount <= 0;
        btn_qualityUp.isEnabled = requestComplete;
        lb_qualityBtn.text = requestComplete ? Localization.Get("upgrade") : Localization.Get("donate");
    }
    string itemID = "7006005";
    public void ButtonOnClick()
    {
        if (isApi)
        {
            return;
        }
        // 音效
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_confirm);
        PlayerData player = MainGameController.RunningGame.playerInfo;
        // Nothing left to donate, so the level-up request is sent with the building ID and its
        // current level.
        if (requestTicketAmount <= 0)
        {
            Hashtable formData = new Hashtable();
            formData.Add("building_id", _buildingData.ID);
            formData.Add("level", _buildingData.Level);
            Utility.showLoadingIndicator(false);
            isApi = true;
            APIRequest reqObj = new APIRequest(APIPath.GuildBuildingLevelUp, NetworkHandler.HTTP_METHOD_POST, formData);
            APIRequester.Instance.SendAPIRequestWithResponse(reqObj,
            (responseObject) =>
            {
                isApi = false;
                Utility.hideHalfLoadingIndicator();
                // 成功更新
                this.onQualityUp.Invoke(responseObject["guild_meta"]);

                // 關閉畫面準備回去強化列表
                onCloseClick();

            },
            (www, apiError) =>
            {
                // Any error removes every popup and, if the navigation page is still showing,
                // reloads the building list from the server.
                isApi = false;
                // 訊息收到
                Utility.hideHalfLoadingIndicator();
                MainGameController.RunningGame.pageManager.removeAllPopupPage();
                if (GuildBuildingNavPage.instance != null)
                {
                    GuildBuildingNavPage.instance.getDetail();
                }
            },
            (updatedObj) =>
            {
                // The update object's meta is applied to both the shared dictionary entry and the
                // local data only when its building_id matches this building; listeners then get
                // null and the page closes.
                Utility.hideHalfLoadingIndicator();
                isApi = false;
                // API要求更新
                if (updatedObj != null && updatedObj["building_meta"] != null && updatedObj["building_meta"]["building_id"].Value == _buildingData.ID)
                {
                    ServerSettingManager.Instance.dict_GuildBuildingsInfo[_buildingData.ID].UpdateMeta(updatedObj["building_meta"]);
                    _buildingData.UpdateMeta(updatedObj["building_meta"]);
                }
                this.onQualityUp.Invoke(null);
                // 關閉畫面準備回去強化列表
                onCloseClick();
            });
        }
        else
        {
            // Donation request: the selected ticket count is sent together with the building ID
            // and level.
            Hashtable formData = new Hashtable();
            formData.Add("building_id", _buildingData.ID);
            formData.Add("amount", ticketAmount);
            formData.Add("level", _buildingData.Level);
            Utility.showLoadingIndicator(false);
            isApi = true;
            APIRequest reqObj = new APIRequest(APIPath.GuildBuildingDonateTicket, NetworkHandler.HTTP_METHOD_POST, formData);
            APIRequester.Instance.SendAPIRequestWithResponse(reqObj,
            (responseObject) =>
            {
                // Each returned building that is known locally gets its meta updated, and
                // _buildingData is switched to the dictionary entry with the same ID so the
                // recomputation below uses fresh values.
                isApi = false;
                // 隱藏遮罩
                Utility.hideHalfLoadingIndicator();
                // 成功更新
                foreach (string k in responseObject["guild_meta"]["meta_value"].Keys)
                {
                    if (ServerSettingManager.Instance.dict_GuildBuildingsInfo.ContainsKey(k))
                    {
                        ServerSettingManager.Instance.dict_GuildBuildingsInfo[k].UpdateMeta(responseObject["guild_meta"]["meta_value"][k]);
                        if (_buildingData.ID == ServerSettingManager.Instance.dict_GuildBuildingsInfo[k].ID)
                        {
                            _buildingData = ServerSettingManager.Instance.dict_GuildBuildingsInfo[k];
                        }
                    }
                }
                this.onQualityUp.Invoke(responseObject["guild_meta"]);

                int excludeCount = 0;
                // The donated tickets are subtracted from the local inventory; the cell is then
                // reset with the new owned count, or zero if the item is not held.
                if (player.itemDict.ContainsKey(itemID)) 
                {
                	player.itemDict[itemID].ItemQTY -= ticketAmount;
                    excludeCount = player.itemDict[itemID].ItemQTY;
                }
                need_material.setupItem(need_material.ItemData, excludeCount, true);
                ticketAmount = 0;

                // If the donation covered the rest, ButtonOnClick runs again and, with isApi
                // already cleared, sends the level-up request at once; otherwise Setup redraws the
                // requirement and button.
                requestTicketAmount = Converter.GetGuildBuildingBaseTickect(_buildingData.maxTicket, _buildingData.Level, _buildingData.MaxLevel) - _buildingData.ticket;
                if (requestTicketAmount <= 0)
                {
                    // 直接再送一次request
                    ButtonOnClick();
                }
                else
                {
                    Setup(_buildingData);
                }

            },
            (www, apiError) =>
            {
                isApi = false;
                Utility.hideHalfLoadingIndicator();
                MainGameController.RunningGame.pageManager.removeAllPopupPage();
                if (GuildBuildingNavPage.instance != null)
                {
                    GuildBuildingNavPage.instance.getDetail();
                }
            },
            (updatedObj) =>
            {
                isApi = false;
                Utility.hideHalfLoadingIndicator();
                // API要求更新
                if (updatedObj != null && updatedObj["building_meta"] != null && updatedObj["building_meta"]["building_id"].Value == _buildingData.ID)
                {
                    ServerSettingManager.Instance.dict_GuildBuildingsInfo[_buildingData.ID].UpdateMeta(updatedObj["building_meta"]);
                    _buildingData.UpdateMeta(updatedObj["building_meta"]);
                }
                this.onQualityUp.Invoke(null);
                // 關閉畫面準備回去強化列表
                onCloseClick();
            });
        }
    }

    /// <summary>
    /// Closes this popup through the base class's OnClose.
    /// </summary>
    new void onCloseClick()
    {
        base.OnClose();
    }
}
