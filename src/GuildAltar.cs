/*
 * Runs the guild altar page, where members make one of three daily donations and follow a shared
 * point bar with reward boxes. On Start it sends two GET requests. One fills the progress page
 * with reward settings, points and today's donation count. The other fills the three donation
 * cells and then shows the altar group. A successful donation returns through DonateCallback,
 * which marks that cell used, animates point gains and adds guild exp to the cached lobby
 * building; the tab bar switches to a ranking view fetched on demand, and on leaving the loaded
 * data is handed to the guild page controller.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using SimpleJSON;

public class GuildAltar : GuildSubPage
{
    /// <summary>
    /// Values follow declaration order, None 0 up to Max 4; SetupDonationDetail and DonateCallback
    /// rely on Basic to Advance being 1 to 3, matching the 1-based oblation ids.
    /// </summary>
    public enum DonationType
    {
        None,
        Basic,
        Normal,
        Advance,
        Max
    }

    public TabBar TabBar;
    public GameObject altarGroup;
    public GuildDonateRankingPage donateRankingPage;

    public UILabel donateCountLabel;

    /// <summary>
    /// Last selected tab; starting at -1 lets the first selection pass the change check in
    /// onTabbarClicked, whatever its index.
    /// </summary>
    private int index = -1;

    private bool isTitleBarIn = false;

    [SerializeField] protected List<GuildDonateCell> m_DonateDetailList;
    [SerializeField] protected DonateProgressPage m_ProgressPage;

    /// <summary>
    /// Donation prize response; null until SetupDonationDetail receives data, and onTabbarClicked
    /// and willDisappear both test it.
    /// </summary>
    private JSONNode _nodeData;

    public override void pageSignature()
    {
        signature = PageSignature.GuildAltar;
    }

    public override void Awake()
    {
        base.Awake();
        title = Localization.Get("guildAltar");

        TabBar.OnTabBarSelected = onTabbarClicked;
    }

    public override void Start()
    {
        base.Start();
        startupTitleUIMode = NavBar.TtileBarUIMode._0HiddenAllFunButton;
        startupUIMode = NavBar.NavBarMode._0Normal;

        // Clears points and reward boxes first so old values don't show while the requests are
        // pending.
        m_ProgressPage.CurrentDonationPoint = 0;
        m_ProgressPage.SetRewardBoxData(null);
        GetRewardBoxData();
        GetDonationPrizeData();
    }

    public override void didAppear()
    {
        base.didAppear();

        m_ProgressPage.DidAppear();
    }

    void RefreshLists()
    {
    }

    public void GetRewardBoxData()
    {
        APIRequest.APICall(APIPath.GuildDonateReward, NetworkHandler.HTTP_METHOD_GET, null, SetupDonateReward);
    }

    public void SetupDonateReward(JSONNode node)
    {
        if (node != null)
        {
            m_ProgressPage.SetRewardBoxData(node["guild_altar_reward_settings"]);
            m_ProgressPage.CurrentDonationPoint = node["oblation_point"].AsInt;
            UpdateDonateCount(node["daily_donate_count"].Value);
        }
    }

    public void UpdateDonateCount(string countStr)
    {
        // The closing [-] is appended after the whole localized string, so the colour starts at
        // the count and runs to the end: "Today @num times" with "2" gives "Today [B7FF00]2
        // times[-]".
        donateCountLabel.text = Localization.Get("guildDonateCount").Replace("@num", "[B7FF00]" + countStr) + "[-]";
    }

    public void SetupDonationDetail(JSONNode node)
    {
        _nodeData = node;
        if (_nodeData != null)
        {
            // Runs i = 0, 1, 2, pairing response entry i and cell i with DonationType i + 1, so
            // entry 0 is Basic and entry 2 is Advance; a missing entry leaves its cell untouched.
            for (int i = (int)DonationType.Basic - 1; i < (int)DonationType.Max - 1; i++)
            {
                JSONNode temp = _nodeData[i];
                if (temp != null)
                {
                    m_DonateDetailList[i].SetupEleData(temp, (DonationType)(i + 1));
                    // The donate callback is wired only here, so DonateCallback can only fire once
                    // _nodeData is set.
                    m_DonateDetailList[i].OnDonateCallback = DonateCallback;
                }
            }

            // The altar is shown only after a non-null response; otherwise only the loading
            // indicator is cleared.
            altarGroup.SetActive(true);
        }

        Utility.hideHalfLoadingIndicator();
    }

    public void GetDonationPrizeData()
    {
        Utility.showLoadingIndicator(false, 0.5f);
        // The error callback hides the same indicator, so it clears on failure as well as success.
        APIRequest.APICall(APIPath.GuildDonationPrize, NetworkHandler.HTTP_METHOD_GET, null, SetupDonationDetail, Utility.hideHalfLoadingIndicator);
    }

    public void DonateCallback(JSONNode node)
    {
        // Ids are 1-based: oblation_id 2 gives index 1, the Normal cell. This local index is
        // unrelated to the tab field of the same name.
        int donateId = node["oblation_id"].AsInt;
        int index = donateId - 1;

        // Marking the cached entry unavailable before redrawing makes the cell show the donation
        // as used without a refetch.
        _nodeData[index]["available"] = "0";
        UpdateDonateCount(node["daily_donate_count"].Value);

        m_DonateDetailList[index].SetupEleData(_nodeData[index], (DonationType)donateId);

        //add reward progress
        foreach (JSONNode rewardNode in _nodeData[index]["rewards"].AsArray)
        {
            RewardType t = (RewardType)rewardNode["asset_type"].AsInt;
            if (t == RewardType.OblationPoint)
            {
                m_ProgressPage.PointIncreaseAnimation(rewardNode["value"].AsInt);
            }
            else if (t == RewardType.GuildExp)
            {
                // Guild exp is added to the cached lobby building so other guild pages see the new
                // total without a reload.
                ServerSettingManager.Instance.dict_GuildBuildingsInfo[GuildBuildingItem.GUILD_BUILDING_LOBBY_ID].EXP += rewardNode["value"].AsInt;
            }
        }        

        // The donate response also carries reward settings, points and the count, so the progress
        // page is refreshed from it after the animations start.
        SetupDonateReward(node);

        PopupAlert.ShowAlertMessage(Localization.Get("popup_donate_success"));
    }

    public override void willDisappear(bool isPageIn = false, PageControllerBase nextPage = null)
    {
        base.willDisappear(isPageIn, nextPage);

        // Writes the progress page's reward data back into the cached response before handing it
        // over; if nothing was loaded the controller receives null.
        if (m_ProgressPage.rewardData != null && _nodeData != null)
        {
            _nodeData["guild_altar_reward_settings"] = m_ProgressPage.rewardData;
        }
        GuildPageCotorller.instance.donateNode = _nodeData;
    }

    public IEnumerator ChangeTitle(string title)
    {
        NavTitleBar titlebar = NavBar.Instance.navTitleBar;
        // Each step waits for the bar's move coroutine, so the text changes while the bar is off
        // screen.
        yield return StartCoroutine(titlebar.MoveOut());
        titlebar.title.text = this.title = title;
        yield return StartCoroutine(titlebar.MoveIn());
    }

    Coroutine coChangeTitle;
    /// <summary>
    /// Clicking the tab that is already selected does nothing; the index is recorded only after the
    /// switch.
    /// </summary>
    void onTabbarClicked(int index)
    {
        NavTitleBar titleBar = NavBar.Instance.navTitleBar;

        if (this.index != index)
        {
            switch (index)
            {
                case 0:
                    altarGroup.SetActive(_nodeData != null);
                    donateRankingPage.gameObject.SetActive(false);

                    // Stopping a running title change first keeps two ChangeTitle coroutines from
                    // moving the bar at once.
                    if (coChangeTitle != null)
                        StopCoroutine(coChangeTitle);
                    titleBar.rightBtn.shouldShow = true;
                    coChangeTitle = StartCoroutine(ChangeTitle(Localization.Get("guildAltar")));
                    break;

                case 1:

                    Utility.showLoadingIndicator(false, 0.5f);

                    APIRequest request = new APIRequest(APIPath.GetGuildDonateRanking, NetworkHandler.HTTP_METHOD_GET);
                    // The view switches only inside the success handler; on error just the loading
                    // indicator is hidden and the current content stays.
                    APIRequester.Instance.SendAPIRequestWithResponse(request, (responseJSONNode) =>
                    {
                        Utility.hideHalfLoadingIndicator();
                        titleBar.rightBtn.shouldShow = false;
                        if (coChangeTitle != null)
                            StopCoroutine(coChangeTitle);
                        coChangeTitle = StartCoroutine(ChangeTitle(Localization.Get("guildDonateRanking")));
                        altarGroup.SetActive(false);
                        donateRankingPage.Setup(responseJSONNode["oblation_rank_list"]);
                        donateRankingPage.gameObject.SetActive(true);
                    }, (www, apiError) =>
                    {
                        Utility.hideHalfLoadingIndicator();
                    });
                    break;

            }
        }

        this.index = index;
    }

    public override void TitleBarAfterIn()
    {
        base.TitleBarAfterIn();
        isTitleBarIn = true;

        base.TitleBarAfterIn();

        NavTitleBar titleBar = NavBar.Instance.navTitleBar;

        // Clearing listeners first keeps repeated entries from stacking several handlers on the
        // shared nav bar button.
        titleBar.rightBtn.onClick.RemoveAllListeners();
        titleBar.rightBtn.onClick.AddListener(ShowSystemInstruction);
        titleBar.rightBtn.btnLabel.text = Localization.Get("menu_rule");
        titleBar.rightBtn.button.gameObject.SetActive(true);
    }

    public override void TitleBarAfterOut()
    {
        base.TitleBarAfterOut();
        isTitleBarIn = true;
    }

    void ShowSystemInstruction()
    {
        Utility.ShowScrollAlertMessageBox(Localization.Get("guildAltar"), Localization.Get("guildAltarInstruction"));
    }
}
