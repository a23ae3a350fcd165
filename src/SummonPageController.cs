/*
 * Runs the summon page, where the player picks a draw machine and pays for a single or ten-count
 * draw. PrepareCatalog lists the machines open at server time, and SetupMachine loads the chosen
 * one's banners, button layout, costs and free-draw countdown. A draw click opens a confirm
 * dialog, then OnConfirmSummonClick posts the parameters from GetSummonParam, and the success path
 * spawns a result object. That object's close callback restores the page. summonAnimationGo is
 * shared state: while it is non-null, the page lifecycle hooks skip machine setup and base
 * appearance logic. SummonPetData turns one reward into a pet ID, a god flag and a fragment count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class SummonPageController : PageControllerBase
{
	public ImageFromFile bgLoader;
	
    [SerializeField]
    protected CarouselSlider m_CarouselSlider;
    [SerializeField]
    protected UILabel m_TicketRemain;
    [SerializeField]
    protected UILabel m_FreeDrawCountDown;
    [SerializeField]
    protected PurchaseButtonModule m_BtnSingle;
    [SerializeField]
    protected PurchaseButtonModule m_BtnMulti;
    [SerializeField]
    GameObject _summonResultPrefab;
	[SerializeField]
	GameObject _summonResultPrefab2;
	
	[SerializeField]
	GameObject _summonResultPopup;
	
    [SerializeField]
    protected CatalogMenu m_Catalog;
    [SerializeField]
    protected GameObject _btnMulti;
    [SerializeField]
    protected GameObject _btnSingleDraw;
    [SerializeField]
    protected GameObject _ticketHolder;
    [SerializeField]
    protected UIWidget _btnSingleDrawWidget;
    /// <summary>
    /// Draw type selectors read by GetSummonParam; the paired strings are sent as the request's
    /// "type" value.
    /// </summary>
    public static readonly int DRAW_TYPE_SINGLE = 0;
    public static readonly int DRAW_TYPE_MULTI = 1;
    public static readonly string API_PARAM_SINGE = "once";
    public static readonly string API_PARAM_MULTI = "ten";

    public GameObject firstMultiDrawTips;
    public GameObject multiDrawTips;
    public GameObject freeSprite;
	
	public UIPanel glowPanel;

    /// <summary>
    /// Quantity of item "4001006", the same ID as DRAW_TICKET_ID, refreshed only by
    /// UpdateTicketCount.
    /// </summary>
    int _ticketsCount;
    int _currentMachineID;
    DataDrawMachine _currentMachineData;
    private int _drawType = DRAW_TYPE_SINGLE;
    private JSONNode _nodeData;

    /// <summary>
    /// Set true once a draw succeeds and reset to false when the result object's close callback
    /// runs.
    /// </summary>
    public bool hadSummon = false;

    const int TICKET_COST = 1;
    const string DRAW_TICKET_ID = "4001006";

    /// <summary>
    /// Seconds until the next free draw, recomputed by updateCountDownText; the countdown loop runs
    /// while this stays above zero.
    /// </summary>
    private int _countdownRemainTime = 0;
    private WaitForSeconds _countDownDelay;
    /// <summary>
    /// Handle to the running countdown coroutine so it can be stopped; the coroutine clears it when
    /// its loop ends.
    /// </summary>
    private IEnumerator ICountdown;
    /// <summary>
    /// Non-null from the moment a result object is created until its close callback runs.
    /// </summary>
    private GameObject summonAnimationGo;
    public override void pageSignature()
    {
        signature = PageSignature.SummonPageController;
    }

    /// <summary>
    /// A machine is listed when it has started, its ExpireTime is 0 (no expiry) or still ahead, and
    /// it has no timeslot or is inside it; for example StartTime 100, ExpireTime 0 and server time
    /// 150 qualify.
    /// </summary>
    private void PrepareCatalog() {
		long currentTime = GameTime.Instance.ServerUnixForCountDown;
		List<CatalogData> dataList = new List<CatalogData>();
		foreach (KeyValuePair<int, DataDrawMachine> kvp in ServerSettingManager.Instance.dict_GachaSettings) {
			if (currentTime >= kvp.Value.StartTime && (kvp.Value.ExpireTime == 0 || currentTime < kvp.Value.ExpireTime) && (kvp.Value.timeslot == null || kvp.Value.timeslot.inTime(0, false, false))) {
				CatalogData data = new CatalogData();
				data.CatID = kvp.Value.MachineID;
				data.SpriteName = kvp.Value.MenuBannerPath;
				dataList.Add(data);
			}
		}
		
        // The handler is assigned before the list is set, so OnCatalogUpdate is already in place
        // when the list is set.
        m_Catalog.OnCatChanged = OnCatalogUpdate;
        m_Catalog.SetCatagoryList(dataList);
    }

    public override void WillBeBack()
    {
		base.WillBeBack();
        NavBar.Instance.navBackButton.Visible(false);
        // The hardware back button stays blocked only while a result object is still on screen.
        MainSceneController.Instance.blockBackButton = summonAnimationGo != null;
        updateCountDownText();
        startCountDown();
    }

    public override IEnumerator willAppear()
    {
        startupUIMode = NavBar.NavBarMode._0Normal;

		bgLoader.LoadTex();
		
        // While a result is showing, the current machine's slider and buttons are left untouched.
        if (summonAnimationGo == null)
        {
            SetupMachine(_currentMachineID);
        }

        PrepareCatalog();

        return base.willAppear();
    }

    public override void didAppear()
    {
        NavBar.Instance.ShowChatButton(false);
        if (summonAnimationGo == null)
        {
            base.didAppear();
			StartCoroutine(ActiveSliderAddons());
        }

        glowPanel.sortingOrder = 2;
        
        MainGameController.RunningGame.RestorePageActionEnd();
    }

    public override void didDisappear()
    {
        base.didDisappear();
        m_CarouselSlider.DestoryBanner();
        m_CarouselSlider.ClearTextureBuffer();
		
		bgLoader.Unload();
        NavBar.Instance.ShowChatButton(true);
    }

    /// <summary>
    /// Waits one frame so the children exist, then raises each pet Spine renderer to sorting order
    /// 5, above the glow panel's order 2 set in didAppear.
    /// </summary>
    IEnumerator ActiveSliderAddons()
    {
        yield return new WaitForEndOfFrame();

        m_CarouselSlider.ActivateAddons(true);
        m_Catalog.ResetSliderSize();
		foreach (PetAnimationBox box in GetComponentsInChildren<PetAnimationBox>())
		{
			if (box.PetSpine != null)
			{
			    MeshRenderer meshRenderer = box.PetSpine.SkeletonAnim.GetComponent<MeshRenderer>();
			    if (meshRenderer != null)
			    {
			        meshRenderer.sortingOrder = 5;
			    }
			}
		}
        m_Catalog.m_CenterOnChild.Recenter();

        // During the DrawPet tutorial step, a forced finger pointer is placed on the single-draw
        // button.
        if (TutorialManager.CurrentTutorial.CurrentTutorialStep() == TutorialStepID.DrawPet)
        {
            pageManager.TutorialControl.Hide();
            yield return new WaitForEndOfFrame();
            PagesManager pagesManager = MainGameController.RunningGame.pageManager;
            pagesManager.TutorialControl.ShowFingerOnTarget(_btnSingleDrawWidget, TutorialManager.TutorialMode.Forcibly, delegate()
            {
                pagesManager.TutorialControl.Hide();
            }, false);
        }
    }

    /// <summary>
    /// Any running countdown is stopped first so only one loop ticks at a time; a fresh coroutine
    /// is then created and started.
    /// </summary>
    void startCountDown()
    {
        if (ICountdown != null)
        {
            StopCoroutine(ICountdown);
            ICountdown = null;
        }

        if (ICountdown == null)
        {
            ICountdown = startCountDownCR();
        }

        StartCoroutine(ICountdown);
    }

    void stopCountDown()
    {
        if (ICountdown != null)
        {
            StopCoroutine(ICountdown);
        }
    }

    /// <summary>
    /// updateCountDownText recomputes _countdownRemainTime on each tick, so the loop ends once
    /// server time reaches NextFreeDraw; the one-second wait object is cached and reused.
    /// </summary>
    IEnumerator startCountDownCR()
    {
        while (_countdownRemainTime > 0)
        {
            updateCountDownText();
            if (_countDownDelay == null)
            {
                _countDownDelay = new WaitForSeconds(1.0f);
            }
            yield return _countDownDelay;
        }
        ICountdown = null;
    }

    /// <summary>
    /// The label is hidden when the machine has no free draw or the player can draw free right now;
    /// that case also refreshes the buttons.
    /// </summary>
    void updateCountDownText()
    {
        PlayerData playerInfo = MainGameController.RunningGame.playerInfo;
        if (!_currentMachineData.CanFreeDraw || playerInfo.CanFreeDraw)
        {
            m_FreeDrawCountDown.gameObject.SetActive(false);
            UpdateDrawButtons();
            return;
        }

        if (!m_FreeDrawCountDown.gameObject.activeInHierarchy) 
        {
            m_FreeDrawCountDown.gameObject.SetActive(true);
        }
        // For example, NextFreeDraw 3725 seconds ahead gives the TimeSpan text 01:02:05, which
        // replaces @time; a zero or negative result ends the countdown loop.
        _countdownRemainTime = (int)(playerInfo.NextFreeDraw - GameTime.Instance.ServerUnixForCountDown);

        TimeSpan ts = TimeSpan.FromSeconds((double)_countdownRemainTime);
        m_FreeDrawCountDown.text = Localization.Get("FreeDrawCount").Replace("@time", ts.ToString());
    }

	public override void willDisappear(bool isPageIn = false, PageControllerBase nextPage = null)
	{
        base.willDisappear(isPageIn, nextPage);

        // A showing result keeps the full-screen navigation mode set by PlayResultAnimation.
        if (summonAnimationGo == null)
        {
            startupUIMode = NavBar.NavBarMode._0Normal;
        }
        m_CarouselSlider.ActivateAddons(false);
        stopCountDown();
        // Cleared so the next startCountDown builds a new coroutine rather than reusing a stopped
        // one.
        ICountdown = null;
    }
	
	public override void Start()
	{
		base.Start();
		title = Localization.Get ("summon");

        UpdateDrawTips();
        m_CarouselSlider.AutoPlay = true;

        m_CarouselSlider.TextureHeight = 640;
        m_CarouselSlider.TextureWidth = 640;
        m_CarouselSlider.ScrollForce = 0.000687f;
        m_BtnMulti.CostTag = "x";
        m_BtnMulti.LabelString = "";
        m_BtnSingle.CostTag = "x";
        m_BtnSingle.LabelString = "";
	}

    /// <summary>
    /// An ID missing from the settings falls back to the key given by FirstKey(0). With multi-draw,
    /// the buttons sit at x = -150 and x = 150; without it, the single button is centred at x = 0.
    /// </summary>
    public void SetupMachine(int MachineID)
    {
        _currentMachineID = MachineID;

        if (!ServerSettingManager.Instance.dict_GachaSettings.ContainsKey(_currentMachineID))
        {
            _currentMachineID = ServerSettingManager.Instance.dict_GachaSettings.FirstKey(0);
        }

        _currentMachineData = ServerSettingManager.Instance.dict_GachaSettings[_currentMachineID];

        m_CarouselSlider.SetSliderContent(_currentMachineData.BannerDataList);
        _btnMulti.SetActive(_currentMachineData.CanMultiDraw);

        if (_currentMachineData.CanMultiDraw)
        {
            m_BtnSingle.transform.localPosition = new Vector3(-150f, 80f, 0);
            _btnMulti.transform.localPosition = new Vector3(150f, 80f, 0);
        }
        else
        {
            m_BtnSingle.transform.localPosition = new Vector3(0f, 80f, 0);
        }
        m_FreeDrawCountDown.gameObject.SetActive(_currentMachineData.CanFreeDraw);
        if (_currentMachineData.CanFreeDraw)
        {
            updateCountDownText();
            startCountDown();
        }
        else
        {
            stopCountDown();
        }

        UpdateTicketCount();
        UpdateDrawButtons();
    }

    /// <summary>
    /// Scrolls the catalog to the current machine after a 0.08 s delay at 343 units per ID; ID 2
    /// gives x = -686 and a clip offset of 686.
    /// </summary>
    IEnumerator positionCatalog()
    {
        yield return new WaitForSeconds(0.08f);
        m_Catalog.m_ScrollView.transform.localPosition = new Vector3(-343f*_currentMachineID, 44.0f, 0f);
        m_Catalog.m_ScrollView.panel.clipOffset = new Vector2(343*_currentMachineID, 0);
    }

    /// <summary>
    /// Rebuilds only when a different machine is chosen, which avoids resetting the slider on
    /// repeated notifications.
    /// </summary>
    private void OnCatalogUpdate(int MachineID)
    {
        if (_currentMachineID != MachineID)
        {
            _currentMachineID = MachineID;
            SetupMachine(_currentMachineID);
        }
    }

    /// <summary>
    /// The multi-draw tip shows only while the player meta value gachapon_10_draw_count is absent
    /// or 0.
    /// </summary>
    public void UpdateDrawTips()
    {
        int times = 0;
        if (MainGameController.RunningGame.playerInfo.MetaNode["gachapon_10_draw_count"] != null)
        {
            times = MainGameController.RunningGame.playerInfo.MetaNode["gachapon_10_draw_count"].ToObject<int>();
        }
        multiDrawTips.SetActive(times == 0);
    }

    public void UpdateTicketCount()
    {
        PlayerData playerInfo = MainGameController.RunningGame.playerInfo;
        _ticketsCount = playerInfo.itemDict.ContainsKey("4001006") ? playerInfo.itemDict["4001006"].ItemQTY : 0;
        // The count is wrapped in an NGUI colour tag and shown against the cost; 3 tickets give
        // "[04FE00]3[-]/1".
        m_TicketRemain.text = "[04FE00]" + _ticketsCount + "[-]/" + TICKET_COST;
    }

    /// <summary>
    /// Picks the single-draw cost in priority order: free draw, then a ticket if the machine takes
    /// tickets and one is held, then the machine's SingleCost. The AssetType set here later selects
    /// the request's cost_type.
    /// </summary>
    public void UpdateDrawButtons()
    {
        if (_currentMachineData != null)
        {
            if (_currentMachineData.CanFreeDraw && MainGameController.RunningGame.playerInfo.CanFreeDraw)
            {
                m_BtnSingle.ActivateUIElements(false);
                m_BtnSingle.AssetType = RewardType.NONE;
                _ticketHolder.SetActive(false);
                freeSprite.SetActive(true);
                m_BtnSingle.AssetIcon.gameObject.SetActive(false);
                // English text needs the free sprite shifted left to x = -82.
                if (Config.Language == "en")
                {
                    freeSprite.transform.localPosition = new Vector3(-82f, 0, 0);
                }
            }
            else if (_currentMachineData.CanUseTicket && _ticketsCount > 0)
            {
                m_BtnSingle.ActivateUIElements(false);
                _ticketHolder.SetActive(true);
                freeSprite.SetActive(false);
                m_BtnSingle.AssetIcon.gameObject.SetActive(true);
                m_BtnSingle.AssetType = RewardType.Item;
                m_BtnSingle.AssetID = DRAW_TICKET_ID;
                m_BtnSingle.Value = TICKET_COST;
            }
            else
            {
                m_BtnSingle.ActivateUIElements(true);
                _ticketHolder.SetActive(false);
                freeSprite.SetActive(false);
                m_BtnSingle.AssetIcon.gameObject.SetActive(true);
                m_BtnSingle.AssetType = _currentMachineData.SingleCost.RewardType;
                m_BtnSingle.AssetID = _currentMachineData.SingleCost.AssetId;
                m_BtnSingle.Value = _currentMachineData.SingleCost.Value;
            }

            if (_currentMachineData.CanMultiDraw)
            {
                m_BtnMulti.AssetType = _currentMachineData.MultiCost.RewardType;
                m_BtnMulti.AssetID = _currentMachineData.MultiCost.AssetId;
                m_BtnMulti.Value = _currentMachineData.MultiCost.Value;
            }
        }
    }

    public void OnBtnSingleDrawClicked()
    {
        MainGameController.RunningGame.pageManager.TutorialControl.Hide();
        if (MainSceneController.Instance.CheckNewDayRelogin(false))
        {
            return;
        }
        _drawType = DRAW_TYPE_SINGLE;
        // A free draw skips the confirm dialog and sends the request immediately.
        if (_currentMachineData.CanFreeDraw && MainGameController.RunningGame.playerInfo.CanFreeDraw)
        {
            m_BtnSingle.AssetType = RewardType.NONE;
            OnConfirmSummonClick();
        }
        else if ((m_BtnSingle.HasEnoughAsset()) || m_BtnSingle.AssetType != RewardType.Gem)
        {
            Utility.ShowConfirmPurchaseDialog(Localization.Get("popup_summon_confirm"), Localization.Get("summon"), m_BtnSingle.AssetType, m_BtnSingle.Value, m_BtnSingle.AssetID, new Action(OnConfirmSummonClick));
        }
    }

    public void OnBtnMultiDrawClicked()
    {
        if (MainSceneController.Instance.CheckNewDayRelogin(false))
        {
            return;
        }
        if ((m_BtnMulti.HasEnoughAsset()) || m_BtnMulti.AssetType != RewardType.Gem)
        {
            // The multi dialog takes its cost straight from the machine data and passes an empty
            // asset ID.
            Utility.ShowConfirmPurchaseDialog(Localization.Get("popup_summon_confirm"), Localization.Get("summon"), _currentMachineData.MultiCost.RewardType, _currentMachineData.MultiCost.Value, string.Empty, new Action(OnConfirmSummonClick));
            _drawType = DRAW_TYPE_MULTI;
        }
    }

    /// <summary>
    /// Multi sends "ten" with cost_type 0. Single sends "once" with cost_type 2 for a free draw
    /// (AssetType NONE), 1 for a ticket (Item) and 0 for any other cost.
    /// </summary>
    Hashtable GetSummonParam()
    {
        Hashtable param = new Hashtable();
        if (_drawType == DRAW_TYPE_MULTI)
        {
            param.Add("type", API_PARAM_MULTI);
            param.Add("id", _currentMachineID);
            param.Add("cost_type", 0);
        }
        else
        {
            param.Add("type", API_PARAM_SINGE);
            param.Add("id", _currentMachineID);
            if (m_BtnSingle.AssetType == RewardType.NONE)
            {
                param.Add("cost_type", 2);
            }
            else if (m_BtnSingle.AssetType == RewardType.Item)
            {
                param.Add("cost_type", 1);
            }
            else
            {
                param.Add("cost_type", 0);
            }
        }
        return param;
    }

    void OnConfirmSummonClick()
    {
        // Clears the page's back handler before the request is sent.
        backButtonHandler = null;
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_confirm);
        Utility.showLoadingIndicator();

        APIRequest request = new APIRequest(APIPath.SummonPet, NetworkHandler.HTTP_METHOD_POST, GetSummonParam());
        // Default error display is turned off because the error callback below shows its own
        // alerts.
        request.dontShowError = true;
        APIRequester.Instance.SendAPIRequestWithResponse(request, (JSONNode responseJSONNode) =>
        {
            onSuccessDrawCallback(responseJSONNode);
        },
        (WWW www, APIError apiError) => {
            // An expired machine shows a notice, then rebuilds the root view and reopens the
            // summon page so the catalog is listed again.
            if (apiError.code == APIErrorCode._OPENING_TIME_EXPIRED)
            {
                Utility.ShowAlertMessageBox(Localization.Get("notice"), Localization.Get("11024_OPENING_TIME_EXPIRED"), "", delegate {
                    MainSceneController.Instance.SwitchRootView(delegate {
                        MainSceneController.Instance.OnClick_PageSummon();
                    });
                });
            }
            else
            {
                Utility.ShowAlertMessageBox(Localization.Get("notice"), apiError.message);
            }
            Utility.hideHalfLoadingIndicator();
        },
        (JSONNode updatedObj) => {
            Utility.hideHalfLoadingIndicator();
            // The ticket quantity is overwritten only when the response carries "item" and the
            // player already has a ticket entry.
            if (updatedObj["item"] != null && MainGameController.RunningGame.playerInfo.itemDict.ContainsKey(DRAW_TICKET_ID))
            {
                MainGameController.RunningGame.playerInfo.itemDict[DRAW_TICKET_ID].ItemQTY = updatedObj["item"].AsInt;
            }

            UpdateTicketCount();
            UpdateDrawButtons();
        },
        10f, false);
    }

    private void onSuccessDrawCallback(JSONNode node)
    {
        Utility.showLoadingIndicator();

        UpdateDrawTips();
        if (MainSceneController.Instance != null)
        {
            MainSceneController.Instance.CountDownFreeDraw();
        }
        m_CarouselSlider.ActivateAddons(false);

        // Only the first cost entry is read; only an item cost such as a ticket is deducted
        // locally before the ticket label is refreshed.
        RewardType costType = (RewardType)node["cost"].AsArray[0]["asset_type"].AsInt;
        int costValue = node["cost"].AsArray[0]["value"].AsInt;
        if (costType == RewardType.Item)
        {
            MainGameController.RunningGame.playerInfo.ReduceAsset(RewardType.Item, new RewardData(node["cost"].AsArray[0]).AssetId, costValue);
            UpdateTicketCount();
        }

        hadSummon = true;
        NM.ScheduleFreeDraw();

        Utility.hideHalfLoadingIndicator();
        // Kept so ShowPopup can hand the full response to the result popup.
        _nodeData = node;
        
        JSONArray rewardList = node["rewards"].AsArray;
        string[] rewardArr = new string[rewardList.Count];
        for (int i = 0; i < rewardList.Count; i++)
        {
            RewardData data = new RewardData(rewardList[i]);
            rewardArr[i] = data.AssetId;
        }

        PlayResultAnimation(rewardList);
    }

    /// <summary>
    /// Rewards with an empty asset ID are dropped. The result object is parented to the page's
    /// grandparent and the catalog is hidden until the close callback runs.
    /// </summary>
    public void PlayResultAnimation(JSONArray rewardList)
    {
        MainSceneController.Instance.blockBackButton = true;

        List<RewardData> rewards = new List<RewardData>();
        foreach (JSONNode reward in rewardList)
        {
            RewardData data = new RewardData(reward);
            if (!string.IsNullOrEmpty(data.AssetId))
            {
                rewards.Add(data);
            }
        }

        startupUIMode = NavBar.NavBarMode._6FullScreen;
        NavBar.Instance.SetUIMode(NavBar.NavBarMode._6FullScreen);
        GameObject go = Instantiate(_summonResultPrefab);
        go.transform.parent = this.gameObject.transform.parent.parent;
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;
        SummonResultController controller = go.GetComponent<SummonResultController>();
        summonAnimationGo = go;

        // The callback clears summonAnimationGo before calling didAppear, so base.didAppear and
        // the slider add-ons run again.
        controller.SetResultDetail(_currentMachineData.MachineID, rewards, delegate
        {
            UpdateTicketCount();
            UpdateDrawButtons();

            updateCountDownText();

            startCountDown();
            summonAnimationGo = null;
            didAppear();
            m_Catalog.gameObject.SetActive(true);
            Resources.UnloadUnusedAssets();
            hadSummon = false;
        }, NavBar.NavBarMode._0Normal);
        m_Catalog.gameObject.SetActive(false);
		
		Utility.hideHalfLoadingIndicator ();
    }

    /// <summary>
    /// Single-pet result whose finish shows the result popup through ShowPopup.
    /// </summary>
    public void PlayResultAnimation(string petID, bool isGod, int fragments = 0)
    {
        setupResultController(true).SetResultDetail(petID, isGod, fragments);
    }

    /// <summary>
    /// Multi result, built without a finish callback.
    /// </summary>
    public void PlayResultAnimation(List<SummonPetData> dataList)
    {
        setupResultController(false).SetMultiResultDetail(_currentMachineData.MachineID, dataList);
    }

    /// <summary>
    /// Uses the same prefab and parenting as the reward-list path, but returns its
    /// SummonResultPageController; hasCallback decides whether ShowPopup is attached to OnFinished.
    /// </summary>
    SummonResultPageController setupResultController(bool hasCallback = true)
    {
        NavBar.Instance.SetUIMode(NavBar.NavBarMode._6FullScreen);
        GameObject go = Instantiate(_summonResultPrefab);
        go.transform.parent = this.gameObject.transform.parent.parent;
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;

        SummonResultPageController controller = go.GetComponent<SummonResultPageController>();
        if (hasCallback)
        {
            controller.OnFinished = ShowPopup;
        }

        return controller;
    }

    /// <summary>
    /// Fills the popup from the response stored by the last successful draw.
    /// </summary>
    void ShowPopup()
	{
        m_CarouselSlider.ActivateAddons(true);
		GameObject popup = CommonMethod.ShowPopUpPage (_summonResultPopup);

		if (popup.GetComponent<SummonResultPopup> () != null) {
            popup.GetComponent<SummonResultPopup>().SetupSummonResult(_nodeData);
		}
		
		MainSceneController.ActivateMainScene(true);
	}
	
	public override void TitleBarAfterIn()
	{
		base.TitleBarAfterIn();
		NavBar.Instance.navTitleBar.rightBtn.btnLabel.text = Localization.Get ("summonContent");
        
        // Old listeners are removed first so repeated entries don't stack several ShowSummonPool
        // handlers.
        NavBar.Instance.navTitleBar.rightBtn.onClick.RemoveAllListeners();
        NavBar.Instance.navTitleBar.rightBtn.onClick.AddListener (ShowSummonPool);
	}
	
	/// <summary>
	/// Shows the current machine's description as a left-aligned scrolling message.
	/// </summary>
	public void ShowSummonPool()
	{
        Utility.ShowScrollAlertMessageBox(Localization.Get("summonContent"), _currentMachineData.Description, "", null, NGUIText.Alignment.Left, true);
	}
}

/// <summary>
/// Summary of one summoned reward as pet ID, god flag and fragment count, alongside the RewardData
/// it came from.
/// </summary>
public class SummonPetData
{
    private bool _isPetGod = false;
    private int _fragments = 0;
    private string _petID = "";
    private RewardData _rewardData;

    public SummonPetData(RewardType AssetType, string AssetID, int Value)
    {
        _rewardData = new RewardData(AssetType, AssetID, Value);
        assignValue();
    }

    /// <summary>
    /// A null node leaves the defaults: empty PetID, not god, 0 fragments and a null DataReward.
    /// </summary>
    public SummonPetData(JSONNode nodeData)
    {
        if (nodeData != null)
        {
            _rewardData = new RewardData(nodeData);
            assignValue();
        }
    }

    /// <summary>
    /// GodFragment and GodPet set the god flag; only the fragment types carry Value into Fragments.
    /// A PetFragment of 20 gives Fragments 20 with IsPetGod false.
    /// </summary>
    private void assignValue()
    {
        if (_rewardData != null)
        {
            PetID = _rewardData.AssetId;
            IsPetGod = _rewardData.RewardType == RewardType.GodFragment || _rewardData.RewardType == RewardType.GodPet;
            Fragments = _rewardData.RewardType == RewardType.PetFragment || _rewardData.RewardType == RewardType.GodFragment ? _rewardData.Value : 0;
        }
    }

    public string PetID
    {
        get { return _petID; }
        set { _petID = value; }
    }

    public bool IsPetGod
    {
        get { return _isPetGod; }
        set { _isPetGod = value; }
    }

    public int Fragments
    {
        get { return _fragments; }
        set { _fragments = value; }
    }

    public RewardData DataReward
    {
        get { return _rewardData; }
    }
}
