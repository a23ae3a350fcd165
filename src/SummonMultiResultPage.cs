/*
 * Shows the results of a multi summon as a grid of covered cards and reveals them one at a time.
 * SetMultiResult fills up to twelve pooled icons and resets the reveal state. A page tap starts
 * revealPetIcons, which either opens a pet or god detail page and waits for its skip callback, or
 * uncovers the card through removeCover. removeCover advances the index and schedules the next
 * reveal with Invoke. Confirm and redraw appear only after every card is revealed. Redraw checks
 * the cost, posts a summon request and passes the new results to a freshly instantiated result
 * page.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using SimpleJSON;

/// <summary>  This is a UI Page Require Prefab
///    
/// </summary>

public class SummonMultiResultPage : PageControllerBase
{
    public UILabel          m_Title;
    public UIButtonModule   m_BtnConfirm;
    public UIButtonModule   m_BtnRedraw;
    public GameObject m_MultiResultPrefb;
    public List<UIGrid>     m_GridList;
    public BoxCollider      m_PageCollider;

    public GameObject _summonResultPrefab;


    /// <summary>
    /// The pool holds MAX_ROWS * MAX_ICONS_PER_ROW = 12 icons.
    /// </summary>
    const int MAX_ROWS = 3;
    const int MAX_ICONS_PER_ROW = 4;
    private List<SummonMultiResultIcon> m_IconBufferList;

    /// <summary>
    /// Guards initIconList, which both Start and SetMultiResult call, so whichever runs first
    /// builds the pool.
    /// </summary>
    private bool    _inited = false;

    /// <summary>
    /// Index of the next card to reveal; it climbs from 0 to _totalIndex as cards are uncovered.
    /// </summary>
    private int _currentIndex;
    private int _totalIndex;
    private List<SummonPetData> _resultDataList;
    private WaitForSeconds _autoRevealDelay;
    /// <summary>
    /// Set by the first page tap so later taps cannot start a second reveal chain; only
    /// SetMultiResult clears it.
    /// </summary>
    private bool    _isAutoPlaying;
    private int _machineID;
    public override void pageSignature()
    {
        signature = PageSignature.SummonMultiResult;
    }

    private void initIconList()
    {
        if (!_inited)
        {
            _inited = true;
            m_BtnConfirm.LabelString = Localization.Get("confirm");
            m_BtnRedraw.LabelString = Localization.Get("redraw");

            m_IconBufferList = new List<SummonMultiResultIcon>();

            for (int i = 0; i < (MAX_ICONS_PER_ROW * MAX_ROWS); ++i)
            {
                SummonMultiResultIcon newIcon = Instantiate(m_MultiResultPrefb).GetComponent<SummonMultiResultIcon>();
                m_IconBufferList.Add(newIcon);

                // Four icons per row: index 5 goes to row 1, and index 11 goes to row 2.
                int row = i / MAX_ICONS_PER_ROW;
                newIcon.gameObject.transform.parent = m_GridList[row].transform;
                newIcon.gameObject.transform.localScale = Vector3.one;
                newIcon.gameObject.transform.localPosition = Vector3.zero;
            }
        }
    }

    private SummonMultiResultIcon getIcon(int index)
    {
        if (index >= 0 && index < m_IconBufferList.Count)
        {
            return m_IconBufferList[index];
        }

        return null;
    }

    private void checkConfirmBtn()
    {
        // True when there are no results or every result is revealed; for example, 10 results show
        // the buttons only once _currentIndex reaches 10.
        bool visible = (_totalIndex == 0 || _currentIndex == _totalIndex);

        m_BtnConfirm.gameObject.SetActive(visible);
        m_BtnRedraw.gameObject.SetActive(visible);
        
        if (visible)
        {
            foreach (SummonMultiResultIcon icon in m_IconBufferList)
            {
                // SetResultData disabled tips on each card, and they are switched back on once the
                // reveal is complete.
                icon.m_RewardIcon.disablePopupTips = false;
            }
        }
    }

    private void removeCover()
    {
        // Bounded by the pool size, not by _totalIndex; revealPetIcons is what ends the chain at
        // _totalIndex.
        if (_currentIndex < m_IconBufferList.Count)
        { 
            m_IconBufferList[_currentIndex].RemoveCover();
            ++_currentIndex;

            // Schedules the next step by method name after a delay, which keeps the chain going
            // until every result is shown.
            Invoke("revealPetIcons", EAnimation.SUMMON_RESULT_AUTO_REVEAL_ICON_DELAY);
            checkConfirmBtn();
        }
    }

    /// <summary>
    /// Invoke finds this method by its name string, so renaming it breaks the reveal chain.
    /// </summary>
    [Beebyte.Obfuscator.SkipRename] //混淆器跳过名称
    private void revealPetIcons()
    {
        if (_currentIndex < _totalIndex)
        {
            RewardType rt = m_IconBufferList[_currentIndex].DataReward.RewardType;

            // Pet and GodPet rewards push a full-screen detail page and pause the chain until its
            // skip callback calls onDetailClicked; every other type is uncovered at once.
            if (rt == RewardType.Pet)
            {
                PetDetailPage_v2 petDetailPage = MainSceneController.Instance.GetPetDetail(false).GetComponent<PetDetailPage_v2>();
                petDetailPage.StartupUIMode = NavBar.NavBarMode._6FullScreen;
                petDetailPage.changeMode(PetDetailPage_v2.DisplayMode.Summoning);
                petDetailPage.onSkipToNext = onDetailClicked;

                GameEngine_Pet.CharacterBaseInfo_v2 petData = ServerSettingManager.Instance.dict_AllPetBaseInfo[m_IconBufferList[_currentIndex].DataReward.AssetId];
                petDetailPage.ImportSummonPetData(petData);
                
                MainGameController.RunningGame.pageManager.PushNewNavPageWithBuffer(petDetailPage);
            }
            else if (rt == RewardType.GodPet)
            {
                GodDetailPage_v2 godDetailPage = MainSceneController.Instance.GetGodDetail().GetComponent<GodDetailPage_v2>();
                godDetailPage.StartupUIMode = NavBar.NavBarMode._6FullScreen;
                godDetailPage.onSkipToNext = onDetailClicked;
                
                GameEngine_Pet.GodBaseInfo godData = ServerSettingManager.Instance.dict_AllGodBaseInfo[m_IconBufferList[_currentIndex].DataReward.AssetId];
                godDetailPage.ImportSummonGodData(godData.SerialGodData);
                
                MainGameController.RunningGame.pageManager.PushNewNavPageWithBuffer(godDetailPage);
            }
            else
                removeCover();
        }

        // This also runs after the last card, so the buttons appear when the chain ends.
        checkConfirmBtn();
    }
    
	public override void didAppear()
	{
	}

    public override void willDisappear(bool isPageIn = false, PageControllerBase nextPage = null)
    {
        base.willDisappear(isPageIn, nextPage);
    }


    // Use this for initialization
	void Start ()
    {
        base.Start();
        initIconList();
	}
	
	// Update is called once per frame
	void Update ()
    {
	}

    public void SetMultiResult(int MachineID, List<SummonPetData> ResultList)
    {
        initIconList();
        ClearAllGrids();
        // Clears the tap guard so the new set can be revealed.
        _isAutoPlaying = false;

        _resultDataList = ResultList;

        _currentIndex = 0;
        _machineID = MachineID;
        _totalIndex = _resultDataList != null ? _resultDataList.Count : 0;

        // The title is the result count followed by the localized text; for example, 10 results
        // put "10" in front of it.
        m_Title.text = _totalIndex + Localization.Get("multiDraw");

        checkConfirmBtn();

        startupUIMode = NavBar.NavBarMode._6FullScreen;
        
        // Icons are filled only when the list fits in the pool; with more than 12 results, every
        // icon stays hidden by ClearAllGrids.
        if ( _resultDataList != null && _resultDataList.Count <= m_IconBufferList.Count)
        {
            for (int i = 0; i < ResultList.Count; ++i)
            {
                SummonMultiResultIcon iconBuffer = getIcon(i);

                if (iconBuffer)
                {
                    iconBuffer.gameObject.SetActive(true);
                    iconBuffer.SetResultData(ResultList[i].DataReward);
                }
            }
        }
    }
    
    public void ClearAllGrids()
    {
        foreach (SummonMultiResultIcon icon in m_IconBufferList)
        {
            icon.gameObject.SetActive(false);
        }
    }

    public void OnPageClicked()
    {
        if (!_isAutoPlaying)
        {
            _isAutoPlaying = true;
            revealPetIcons();
        }
    }

    public void OnConfirmClicked()
    {
        PagesManager.TapBackButton();
    }
    public void OnRedrawClicked()
    {
        DataDrawMachine drawMachine = ServerSettingManager.Instance.dict_GachaSettings[_machineID];
        // The dialog shows the machine's multi-draw cost, and OnConfirmSummonClick runs only on
        // confirm.
        Utility.ShowConfirmPurchaseDialog(Localization.Get("popup_summon_confirm"),Localization.Get("summon"),drawMachine.MultiCost.RewardType, drawMachine.MultiCost.Value,string.Empty,OnConfirmSummonClick,null);
    }
    void OnConfirmSummonClick()
    {
        DataDrawMachine drawMachine = ServerSettingManager.Instance.dict_GachaSettings[_machineID];
       
        // The request is posted only when the player has enough of the cost asset; otherwise an
        // alert appears after a short delay.
        if (MainGameController.RunningGame.playerInfo.HasEnoughAsset(drawMachine.MultiCost.RewardType, drawMachine.MultiCost.AssetId, drawMachine.MultiCost.Value))
        {
            SoundManger.PlaySound(SoundManger.SoundEffectType.func_summon);
            Utility.showLoadingIndicator(false);
            Hashtable httpParams = new Hashtable();
            httpParams.Add("type", SummonPageController.API_PARAM_MULTI);

            httpParams.Add("id", _machineID);
            httpParams.Add("cost_type", 0);
            
            APIRequest.APICall(APIPath.SummonPet, NetworkHandler.HTTP_METHOD_POST, httpParams, onSuccessDrawCallback, Utility.hideHalfLoadingIndicator);
        }
        else
        {
            StartCoroutine(showAlert());
        }
    }

    protected virtual IEnumerator showAlert()
    {
        yield return new WaitForSeconds(0.35f);
        // The alert text key is "popup_no_" plus the lowercased cost type name.
        string rewardType = ServerSettingManager.Instance.dict_GachaSettings[_machineID].MultiCost.RewardType.ToString().ToLower();
        Utility.ShowAlertMessageBox(Localization.Get("notice"), Localization.Get("popup_no_" + rewardType));
    }


    public void onDetailClicked()
    {
        // Reactivates the main scene and pops the detail page, then uncovers the card and
        // schedules the next reveal.
        MainSceneController.ActivateMainScene(true);
        MainGameController.RunningGame.pageManager.PopCurrentLayer();
        
        removeCover();
    }

    private void onSuccessDrawCallback(JSONNode node)
    {
        Utility.hideHalfLoadingIndicator();

        // Only the first cost entry is read.
        RewardType costRewardType = (RewardType)node["cost"].AsArray[0]["asset_type"].AsInt;
        int costValue = node["cost"].AsArray[0]["value"].AsInt;

        if (costRewardType == RewardType.Item)
        {
            // Item costs are deducted locally from the item named in the cost entry. Other cost types are not
            // adjusted here.
            MainGameController.RunningGame.playerInfo.ReduceAsset(RewardType.Item, new RewardData(node["cost"].AsArray[0]).AssetId, costValue);
        }

        JSONArray petIdArr = node["rewards"].AsArray;
        string[] petId = new string[petIdArr.Count];
        for (int i = 0; i < petIdArr.Count; i++)
        {
            RewardData data = new RewardData(petIdArr[i]);
            petId[i] = data.AssetId;
        }

        List<SummonPetData> ResultList = new List<SummonPetData>();
        // Each reward entry becomes one result, in response order.
        foreach (JSONNode resultObject in petIdArr)
        {
            SummonPetData newPet = new SummonPetData(resultObject);
            ResultList.Add(newPet);
        }
       
        PlayResultAnimation(ResultList);
    }

    public void PlayResultAnimation(List<SummonPetData> dataList)
    {
        // Pops this page, then passes the machine id and results to a new result page so redraw
        // can repeat from there.
        MainGameController.RunningGame.pageManager.PopCurrentLayer();
        setupResultController().SetMultiResultDetail( _machineID, dataList);
    }

    private SummonResultPageController setupResultController()
    {
        NavBar.Instance.SetUIMode(NavBar.NavBarMode._6FullScreen);

        GameObject resultCanvas = Instantiate(_summonResultPrefab);
        // The result canvas is attached three levels above this page's object.
        resultCanvas.transform.parent = this.gameObject.transform.parent.parent.parent;
        resultCanvas.transform.localPosition = Vector3.zero;
        resultCanvas.transform.localScale = Vector3.one;
        SummonResultPageController pageController = resultCanvas.GetComponent<SummonResultPageController>();

        return pageController;
    }
}
