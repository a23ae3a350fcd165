/*
 * Shows a guild building's upgrade popup: it lists the materials the building needs, lets the
 * player pick quantities to donate as building experience, and then either sends the donation or
 * opens a level-up popup. SetupData must run first, because it creates one material cell per entry
 * in the building's MaterialList and hooks each cell's quantity changes to onItemQTYChanged.
 * onItemQTYChanged records the choices in _selectedItems, previews the added experience, and
 * refreshes the button through UpdateButton. btn_confirmClicked sends the request, and
 * levelupResponse applies the server result to the shared building settings, refreshes every cell
 * and plays an effect.
 */
using System;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using Spine.Unity;
using SimpleJSON;
using UnityEngine;

public class GuildBuildingUpgradePage : PopupPageContainer
{
    public delegate void ClosePetQualityPageDelegate(GuildBuildingItem newData);
    /// <summary>
    /// Called from levelupResponse after the building cell and the material cells have been
    /// refreshed, and is passed this page's building data.
    /// </summary>
    public ClosePetQualityPageDelegate onQualityUp;

    [SerializeField]
    private UILabel lb_Title;
    [SerializeField]
    private UIScrollView _scrollView;
    [SerializeField]
    private UIButton btn_qualityUp;
    [SerializeField]
    protected List<GuildBuildingMaterialCell> need_materialList = new List<GuildBuildingMaterialCell>();
    [SerializeField]
    private UIGrid _listGrid;
    [SerializeField]
    private UILabel lb_qualityBtn;
    [SerializeField]
    private UILabel lb_close;
    [SerializeField]
    private GameObject _listCellPrefab;
    [SerializeField]
    private GuildBuildingCell _buildingCell;

    public UILabel levelMaxLabel;
    public GameObject levelUpPopupPrefab;

    protected GuildBuildingItem _buildingData;
    /// <summary>
    /// Maps an item id to the quantity the player has selected. An entry is removed when its
    /// quantity drops to zero, so only positive choices are summed or sent.
    /// </summary>
    private Dictionary<string, int> _selectedItems = new Dictionary<string, int>();

    /// <summary>
    /// Set while a donation request is in flight so that btn_confirmClicked ignores further clicks.
    /// Each of the request's three callbacks clears it again.
    /// </summary>
    public bool isApi = false;

    protected override void Awake()
    {
        base.Awake();
        lb_qualityBtn.text = Localization.Get("upgrade");
        lb_close.text = Localization.Get("close");
        lb_Title.text = Localization.Get("guildBuildingUpgrade");
        // The button stays disabled until SetupData calls UpdateButton with real data.
        btn_qualityUp.isEnabled = false;
    }

    protected override void Start()
    {
        base.Start();
        this._scrollView.ResetPosition();
    }

    /// <summary>
    /// Runs as a coroutine so that a long material list is built over several frames instead of
    /// blocking one frame. The grid is shown only while the building is below the cap from
    /// GuildLevel; otherwise the max-level label is shown.
    /// </summary>
    public IEnumerator SetupData(GuildBuildingItem buildingData)
    {
        this._buildingData = buildingData;
        this._buildingCell.ImportData(buildingData);

        PlayerData player = MainGameController.RunningGame.playerInfo;
        Utility.showLoadingIndicator(false, 0.1f);

        if (_buildingData.Level < GuildLevel())
        {
            levelMaxLabel.gameObject.SetActive(false);
            _listGrid.gameObject.SetActive(true);

            for (int i = 0; i < buildingData.MaterialList.Count; i++)
            {
                GameObject cellBase = Instantiate<GameObject>(this._listCellPrefab);
                cellBase.transform.parent = _listGrid.gameObject.transform;
                cellBase.transform.localPosition = Vector3.zero;
                cellBase.transform.localScale = Vector3.one;

                GuildBuildingMaterialCell cell = cellBase.GetComponent<GuildBuildingMaterialCell>();
                ItemData data = buildingData.MaterialList[i];

                int playerItemQty = 0;
                if (player.itemDict.ContainsKey(data.Item_id))
                {
                    playerItemQty = player.itemDict[data.Item_id].ItemQTY;
                    // Each earlier list entry with the same item id lowers the shown owned
                    // quantity by that earlier entry's required amount. For example, owning 10 of an item
                    // needed 3 per entry, the second entry shows 7.
                    for (int j = 0; j < i; j++)
                    {
                        if (buildingData.MaterialList[j].Item_id.Equals(data.Item_id))
                        {
                            playerItemQty -= buildingData.MaterialList[j].ItemQTY;
                        }
                    }
                }

                cell.setupItem(data, playerItemQty, false);
                need_materialList.Add(cell);
                // Every later quantity change on this cell goes through onItemQTYChanged, which
                // can push the quantity back down with ReduceItem.
                cell.OnItemQTYChanged = this.onItemQTYChanged;
                _listGrid.enabled = true;
                _listGrid.Reposition();
                // Yields after cells 5, 10, 15 and so on, but not after cell 0, so about five
                // cells are created per frame.
                if (i % 5 == 0 && i > 0)
                {
                    yield return new WaitForEndOfFrame();
                }
            }
            _listGrid.enabled = true;
            _listGrid.Reposition();
        }
        else
        {
            _listGrid.gameObject.SetActive(false);
            levelMaxLabel.gameObject.SetActive(true);
        }

        UpdateButton();
        Utility.hideHalfLoadingIndicator();
    }

    /// <summary>
    /// Returns the level cap for this building. The cap is the lobby building's level, or the
    /// guild's rank when the lobby is still at level 0. The lobby building itself gets 999, so it
    /// is never held back by its own level. A building already at MaxLevel gets 1, so every Level
    /// &lt; GuildLevel() check fails for any level of 1 or more.
    /// </summary>
    public int GuildLevel()
    {
        GuildBuildingItem guild = ServerSettingManager.Instance.dict_GuildBuildingsInfo[GuildBuildingItem.GUILD_BUILDING_LOBBY_ID];
        int lv = guild.Level == 0 ? GuildPageCotorller.instance.guildData.GuildRank : guild.Level;

        if (_buildingData.ID == GuildBuildingItem.GUILD_BUILDING_LOBBY_ID)
        {
            lv = 999;
        }
        if (_buildingData.Level == _buildingData.MaxLevel)
        {
            lv = 1;
        }
        return lv;
    }

    public void UpdateButton()
    {
        // When true, the building still needs experience, so the button donates; when false, the
        // experience threshold is reached and the button upgrades.
        bool flag = _buildingCell.GuildBuildingData.EXP < _buildingCell.NextLevelBaseExp();
        int referValue = 0;
        long pendEXP = 0;
        foreach (KeyValuePair<string, int> item in _selectedItems)
        {
            // Takes the last three characters of the item id as a number, and TryParse leaves 0
            // when they are not digits. Each selected unit adds that number times 5. For example,
            // an id ending in "120" with 2 selected adds 120 * 5 * 2 = 1200.
            Int32.TryParse(item.Key.Substring(item.Key.Length - 3, 3), out referValue);
            pendEXP += referValue * 5 * _selectedItems[item.Key];
        }

        // In donate mode, something must be selected. In upgrade mode, no selection is needed. In
        // both modes the building must be below its level cap.
        btn_qualityUp.isEnabled = (!flag || flag && pendEXP > 0) && _buildingData.Level < GuildLevel();
        lb_qualityBtn.text = flag ? Localization.Get("donate") : Localization.Get("upgrade");
    }

    /// <summary>
    /// The first check uses the selection from before this change. Once current experience plus the
    /// pending amount reaches the next level's base, only decreases are accepted: a new item, or a
    /// quantity larger than the stored one, is pushed back with ReduceItem and nothing is recorded.
    /// </summary>
    private void onItemQTYChanged(GuildBuildingMaterialCell cell, int qty, bool skipExpChangeChecking, bool fromResponse)
    {
        if ((_buildingCell.GuildBuildingData.EXP + calculateTotalAddedExp()) >= _buildingCell.NextLevelBaseExp())
        {
            if (!_selectedItems.ContainsKey(cell.ItemData.Item_id) || _selectedItems[cell.ItemData.Item_id] < qty)
            {
                cell.ReduceItem(true);
                return;
            }
        }

        _selectedItems[cell.ItemData.Item_id] = qty;
        if (_selectedItems[cell.ItemData.Item_id] == 0)
        {
            _selectedItems.Remove(cell.ItemData.Item_id);
        }

        if (!skipExpChangeChecking)
        {
            // A response-driven change previews 0 added experience instead of the selection total.
            // If the cell rejects the preview, the cell lowers its quantity again.
            if (!_buildingCell.AddExpPreview(fromResponse ? 0L : calculateTotalAddedExp()))
                cell.ReduceItem(true);
        }

        UpdateButton();
    }

    /// <summary>
    /// Sums the same per-unit value as UpdateButton, using the last three digits times 5 times the
    /// quantity. It also sets the button's enabled state as a side effect, but does not change the
    /// button text.
    /// </summary>
    private long calculateTotalAddedExp()
    {
        int referValue = 0;
        long pendEXP = 0;
        foreach (KeyValuePair<string, int> item in _selectedItems)
        {
            Int32.TryParse(item.Key.Substring(item.Key.Length - 3, 3), out referValue);
            pendEXP += referValue * 5 * _selectedItems[item.Key];
        }

        bool flag = _buildingCell.GuildBuildingData.EXP < _buildingCell.NextLevelBaseExp();
        btn_qualityUp.isEnabled = (!flag || flag && pendEXP > 0) && _buildingData.Level < GuildLevel();
        return pendEXP;
    }

    public void btn_confirmClicked()
    {
        if (isApi) return;
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_confirm);

        // When the experience threshold is already reached, no donation is sent. The level-up
        // popup is opened instead, and its own callback runs levelupResponse.
        if (_buildingCell.GuildBuildingData.EXP >= _buildingCell.NextLevelBaseExp())
        {
            GameObject popup = CommonMethod.ShowPopUpPage(levelUpPopupPrefab, false);
            GuildBuildingLevelUpPage levelUpPage = popup.GetComponent<GuildBuildingLevelUpPage>();
            if (levelUpPage != null)
            {
                levelUpPage.Setup(_buildingData);
                levelUpPage.onQualityUp = delegate (JSONNode responseObject)
                {
                    StartCoroutine(levelupResponse(responseObject));
                };
            }

            return;
        }

        // Builds the body {"building_id": id, "items": [{"item_id": key, "value": qty}, ...]} and
        // wraps it under the "data" key of the request table.
        JSONNode Jdata = JSON.Parse("{}");
        Jdata.Add("building_id", new JSONData(_buildingData.ID));
        JSONNode items = JSON.Parse("[]");
        foreach (KeyValuePair<string, int> item in _selectedItems)
        {
            JSONNode temp = JSON.Parse("{}");
            temp.Add("item_id", new JSONData(item.Key));
            temp.Add("value", new JSONData(item.Value));
            items.Add(temp);
        }

        Jdata.Add("items", items);
        Hashtable data = new Hashtable();
        data.Add("data", Jdata);

        isApi = true;
        Utility.showLoadingIndicator(false, 0);

        APIRequest request2 = new APIRequest(APIPath.GuildBuildingUpdate, NetworkHandler.HTTP_METHOD_POST, data);
        APIRequester.Instance.SendAPIRequestWithResponse(request2, delegate (JSONNode responseObject)
        {
            UserActivityStream.Instance.GuildBuildingUp(_buildingData.ID, _selectedItems);
            StartCoroutine(levelupResponse(responseObject));
            isApi = false;
        }, delegate (WWW www, APIError apiError)
        {
            Utility.hideHalfLoadingIndicator();
            MainGameController.RunningGame.pageManager.removeAllPopupPage();

            if (GuildBuildingNavPage.instance != null)
            {
                GuildBuildingNavPage.instance.getDetail();
            }
            isApi = false;
        },
        delegate (JSONNode UpdatedObj)
        {
            Utility.hideHalfLoadingIndicator();

            if (GuildBuildingNavPage.instance != null)
            {
                GuildBuildingNavPage.instance.getDetail();
            }
            isApi = false;
        },
        10);
    }

    /// <summary>
    /// Runs after a donation or a level-up. It records the level before the update and merges every
    /// building's "meta_value" entry into ServerSettingManager's shared dictionary. It then
    /// rebuilds the building cell from that dictionary, so the cell shows the server's values
    /// rather than the local preview.
    /// </summary>
    protected IEnumerator levelupResponse(JSONNode responseObject)
    {
        int beforeLv = _buildingCell.GuildBuildingData.Level;

        if (responseObject != null && responseObject["meta_value"] != null)
        {
            foreach (string key in responseObject["meta_value"].Keys)
            {
                if (ServerSettingManager.Instance.dict_GuildBuildingsInfo.ContainsKey(key))
                {
                    ServerSettingManager.Instance.dict_GuildBuildingsInfo[key].UpdateMeta(responseObject["meta_value"][key]);
                }
            }
        }
        _buildingCell.ImportData(ServerSettingManager.Instance.dict_GuildBuildingsInfo[_buildingData.ID]);
        {
            Stopwatch watch = new Stopwatch();
            PlayerData player = MainGameController.RunningGame.playerInfo;
            // Needs a cell in need_materialList for each material index, which SetupData creates
            // only when the building was below its cap. Each cell is refreshed with the player's
            // current owned quantity.
            for (int i = 0; i < _buildingData.MaterialList.Count; i++)
            {
                watch.Start();
                GuildBuildingMaterialCell cell = need_materialList[i];
                ItemData data = _buildingData.MaterialList[i];
                int playerItemQty = 0;

                if (player.itemDict.ContainsKey(data.Item_id))
                {
                    playerItemQty = player.itemDict[data.Item_id].ItemQTY;
                }

                cell.setupItem(data, playerItemQty, true);
                // The stopwatch keeps running across iterations (Start on a running watch has no
                // effect) and is zeroed only after a yield. This makes the coroutine give up the
                // frame once about 10 ms of work has built up.
                if (watch.ElapsedMilliseconds >= 10)
                {
                    yield return new WaitForEndOfFrame();
                    watch.Reset();
                }
            }
        }
        _buildingCell.ResetCurrentEXP();
        if (onQualityUp != null)
        {
            onQualityUp(_buildingData);
        }

        GameObject eff = null;
        string animName = string.Empty;
        // A level increase plays the burst effect and the level-up sound; otherwise the
        // experience-gain effect and sound are used. The two prefabs are given differently cased
        // animation names.
        if (_buildingCell.GuildBuildingData.Level > beforeLv)
        {
            eff = (GameObject)Instantiate(Resources.Load("Prefabs/Other/LvUp_Burst"));
            animName = "Play";
            SoundManger.PlaySound(SoundManger.SoundEffectType.func_guild_buildingLevelUp);
        }
        else
        {
            eff = (GameObject)Instantiate(Resources.Load("Prefabs/Other/LvUp"));
            animName = "play";
            SoundManger.PlaySound(SoundManger.SoundEffectType.func_guild_buildingEXP);
        }

        UpdateButton();
        eff.transform.parent = _buildingCell.IconSprite.gameObject.transform;
        eff.transform.localScale = Vector3.one;
        eff.transform.localPosition = Vector3.zero;
        Utility.ResetRenderOrder(eff, 211, true);

        SkeletonAnimation sp = eff.GetComponentInChildren<SkeletonAnimation>();
        if (sp != null)
        {
            sp.state.SetAnimation(0, animName, false);
            // The effect is destroyed after 4 seconds only when a SkeletonAnimation was found on
            // it.
            Destroy(eff, 4f);
        }

        Utility.hideHalfLoadingIndicator();
    }
}
