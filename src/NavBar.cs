/*
 * Drives a shared navigation overlay: the top, bottom and title bars, the back and chat buttons,
 * and badges for friend requests, guild requests, guild chat and the store. Awake publishes the
 * instance through Instance. Start launches three polling loops: friend and guild requests are
 * hosted on MainSceneController, and guild chat counts run on this object. Each loop turns server
 * responses into badge states. Pages change the layout through SetUIMode and SetNavigateMode, and
 * swap the title in two phases, pre_ChangeTitleAnimation then pro_ChangeTitleAnimation.
 * Title-button flags set between the two phases are applied by the second. Button taps reach
 * listeners as integer indexes through OnBarButtonClicked.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using SimpleJSON;

using UnityEngine.UI;

public class NavBar : MonoBehaviour
{
    public NavTopBar navTopBar;
    public NavBottomBar navBottomBar;
    public NavTitleBar navTitleBar;
    public NavBackButton navBackButton;
    public NavChatButton navChatButton;

    /// <summary>
    /// Visibility targets written by SetUIMode. pro_ChangeTitleAnimation also reads showTitle to
    /// decide whether the title bar slides back in.
    /// </summary>
    public bool showTopBar = false;
    public bool showBotBar = false;
    public bool showTitle = false;
    public bool showChatButton = false;

    /// <summary>
    /// Lobby and guild chat badges. ShowChatButton scales the one not in use to zero, so only the
    /// badge matching isGuildChatRoom can be seen.
    /// </summary>
    public UISprite messageAlert = null;
    public UISprite guildChatMessageAlert = null;


    /// <summary>
    /// Poll pauses in seconds. Each request loop waits 60 s after a good round and FAIL_RETRY_CD
    /// (10 s) after a failed one. FAIL_RETRY_CD is also passed to every API call here.
    /// </summary>
    private const int GET_GUILD_REQUEST_LIST_CD = 60;
    private const int GET_FRIEND_REQUEST_LIST_CD = 60;
    private const int FAIL_RETRY_CD = 10;

    [SerializeField]
    protected UILabel _lb_title;

    [SerializeField]
    private UISprite _newFdRequestIcon;

    [SerializeField]
    private UISprite _newGuildRequestIcon;

    public UISprite guildRaidNotice;

    public UISprite monthlyGetNoticeIcon;

    public GameObject chatRoomPrefab;
    public GameObject guildChatRoomPrefab;
    public GameObject chatGroupPrefab;

    //new specification
    public UIButton LeftBarBtn = null;
    public UILabel LeftBarBtnTitle = null;
    public UIButton RightBarBtn = null;
    public UILabel RightBarBtnTitle = null;
    /// <summary>
    /// Holds the most recent NavBar to run Awake and is exposed through Instance.
    /// </summary>
    private static NavBar myBar;
    /// <summary>
    /// Receives 0 from the left bar button, 1 from the right bar button and 2 from the left confirm
    /// button.
    /// </summary>
    public OnBarButtonClickedDelegate OnBarButtonClicked;
    public enum BackButtonUIMode
    {
        _0Default,
        _1ForceShowBackButton,
        _2ForceHideBackButton,
    }

    /// <summary>
    /// SetUIMode matches each value as a whole case. A value outside this list leaves the four show
    /// flags as they were, but they are still reapplied to the bars.
    /// </summary>
    public enum NavBarMode
    {
        _0Normal = 0,
        _1HiddenBottomBar = 0x01,
        _2HiddenTopBar = 0x02,
        _3HiddenAllBar = 0x03,
        _4HiddenChatWithButtomBar = 0x04,
        _5HiddenTitleWithTopBar = 0x05,
        _6FullScreen = 0x06,
        _7HiddenTitleOnly = 0x07,
        _8HiddenChatWithAllBars = 0x08,
        _9HiddenChatOnly = 0x09,
        _10ShowBottomBarOtherHide = 0x0a,
        _11ShowTopBarOtherHide = 0x0b,
        _12ShowTitleOnly = 0x0c,
    }

    public enum TtileBarUIMode
    {
        _0HiddenAllFunButton,
        _1SortFilterButton,
        _2RightConfirmBtn,
        LeftBtn,
        RightBtn,
    }

    public UIWidget pageFunctionContainer;

    [SerializeField]
    public SortFilterMenuButton sortFilterButton;

    public UISprite rightConfirmBtn;
    public UILabel lb_rightConfirmBtn;
    protected string saveKey;
    Coroutine coFriendRequest;
    Coroutine coGuildRequest;
    bool hadGuildRequest = false;
    public bool hadNewGuildChatMessage = false;

    public UISprite blackMask;
    public GameObject blocker;

    /// <summary>
    /// Both flags are read and cleared inside SetUIMode, so they must be set right before the call
    /// they are meant to affect.
    /// </summary>
    public bool backButtonForcePosition = false;
    public bool backButtonForceResetPosition = false;

    public UIGrid PetRestrictionIconGroup;
    public PetRestrictionIcon PetRestrictionIcon;

    private BackButtonUIMode backButtonUIMode = BackButtonUIMode._0Default;

    public bool ShouldIgnoreTopBarHeight;

    public enum NavigateMode
    {
        RootPage,
        NavigationPage
    }

    public UILabel TitleLabel
    {
        get
        {
            return _lb_title;
        }
    }

    public UISprite NewFdRequestIcon
    {
        get
        {
            return _newFdRequestIcon;
        }
    }

    public UISprite NewGuildRequestIcon
    {
        get { return _newGuildRequestIcon; }
    }

    public static NavBar Instance
    {
        get { return myBar; }
    }

    /// <summary>
    /// Runs before the Start of objects loaded with it, so those can already reach this bar through
    /// Instance.
    /// </summary>
    private void Awake()
    {
        myBar = this;
    }

    /// <summary>
    /// The badge loops start first. Then the top bar is refreshed and hooked to player info
    /// updates, and saveKey is built before getNewMessageLoop begins, although that loop rebuilds
    /// the key each round.
    /// </summary>
    void Start()
    {
        updateFdRequest();
        updateGuildRequest();

        navTopBar.Refresh();
        navTopBar.RefreshLeader(false);

        // Plain assignment replaces whatever handler OnUpdateInfo held before.
        MainGameController.RunningGame.playerInfo.OnUpdateInfo = navTopBar.Refresh;

        PlayerData Pinfo = MainGameController.RunningGame.playerInfo;
        // The key has the form UserID_GuildId_chatID, so the stored chat position is kept per user
        // and per guild; for example, user 7 in guild 12 uses 7_12_chatID. GetInt gives 0 when the
        // key is absent.
        saveKey = Pinfo.UserID + "_" + Pinfo.GuildId + "_chatID";
        currentChatID = PlayerPrefs.GetInt(saveKey);

        // The badge shows if at least one active subscription has canGet set; inactive ones are
        // ignored. ShowStoreRefreshed below may overwrite this once store settings exist.
        if (MainGameController.RunningGame.subscribeRecord.Count > 0)
        {
            bool canGetAny = false;
            foreach (var item in MainGameController.RunningGame.subscribeRecord)
            {
                if (item.Value.isActive)
                {
                    canGetAny |= item.Value.canGet;
                }
            }
            ShowShopMonthlyRewardNotice(canGetAny);
        }

        ShowStoreRefreshed();

        // Hosted on this component, so it stops when this object is disabled, unlike the two
        // request loops.
        StartCoroutine(getNewMessageLoop());
    }

    void Update()
    {
        if (guildChatMessageAlert != null)
        {
            // Merges the guild flag from getNewMessageLoop with ChatSocket's global and private
            // flags. SetActive is only called when the state differs.
            bool shouldShow = hadNewGuildChatMessage || ChatSocket.hadNewGlobalMessage || ChatSocket.hadNewPrivateMessage;
            if (guildChatMessageAlert.gameObject.activeSelf != shouldShow)
            {
                guildChatMessageAlert.gameObject.SetActive(shouldShow);
            }
        }

        // Checked only while the monthly badge is inactive, and only on a frame whose server time
        // is at minute 0 and millisecond 0.
        if (!monthlyGetNoticeIcon.isActiveAndEnabled)
        {
            if (GameTime.Instance.ServerTime.Minute == 0)
            {
                if (GameTime.Instance.ServerTime.Millisecond == 0)
                {
                    ShowStoreRefreshed();
                }
            }
        }
    }

    /// <summary>
    /// The loop is hosted on MainSceneController, so its handle must be stopped on that same
    /// object. Restarting cancels the earlier loop, leaving one friend poll.
    /// </summary>
    void updateFdRequest()
    {
        if (coFriendRequest != null)
        {
            MainSceneController.Instance.StopCoroutine(coFriendRequest);
        }
        coFriendRequest = MainSceneController.Instance.StartCoroutine(getFrdRequest());
    }

    /// <summary>
    /// The request is built once and resent each round. node is not cleared between rounds, so
    /// after a failed call the badge is judged again from the last good response.
    /// </summary>
    IEnumerator getFrdRequest()
    {
        WaitForSeconds wfs = new WaitForSeconds(GET_FRIEND_REQUEST_LIST_CD);
        WaitForSeconds failwfs = new WaitForSeconds(FAIL_RETRY_CD);

        bool wait = false;
        bool error = false;
        SimpleJSON.JSONNode node = null;

        APIRequest apiRequest = new APIRequest(
            APIPath.FdRequestList,
            NetworkHandler.HTTP_METHOD_GET,
            null
        );
        apiRequest.isBackground = true;


        PlayerData me = MainGameController.RunningGame.playerInfo;

        // Checked once per round, so the loop ends after the current pause once this object leaves
        // the active hierarchy.
        while (gameObject.activeInHierarchy)
        {
            if (MainGameController.RunningGame.isUserLogined())
            {
                // The callbacks clear wait, and the loop below yields frame by frame until one of
                // them runs.
                wait = true;
                APIRequester.Instance.SendAPIRequestWithResponse(
                    apiRequest,
                    delegate (SimpleJSON.JSONNode responseJSONNode)
                    {
                        wait = false;
                        node = responseJSONNode;
                    },
                    delegate (WWW www, APIError apiError)
                    {
                        error = true;
                        wait = false;
                    },
                    null,
                    FAIL_RETRY_CD,
                    false
                );

                while (wait)
                {
                    yield return null;
                }

                if (node != null && _newFdRequestIcon != null)
                {
                    if (node["request_fd_list"] != null &&
                        !MainGameController.RunningGame.dict_blockSysGuide.ContainsKey(
                            GameSystemBlocker.BlockedSystemType.Friend))
                    {
                        // Because of the break below, only the first entry of request_fd_list
                        // decides the badge.
                        if (node["request_fd_list"].AsArray.Count > 0)
                        {
                            foreach (SimpleJSON.JSONNode item in node["request_fd_list"].AsArray)
                            {
                                // Defaults to the Unix epoch when create_time is missing, and such
                                // a time can never be newer than the stored one, so the badge is
                                // hidden. A create_time not in this exact format makes ParseExact
                                // throw, which ends the coroutine.
                                DateTime requestTime = new DateTime(1970, 1, 1, 0, 0, 0);
                                String format = "yyyy-MM-dd HH:mm:ss";
                                if (item["create_time"] != null)
                                {
                                    requestTime = DateTime.SpecifyKind(
                                        DateTime.ParseExact(
                                            item["create_time"].Value, format, null
                                        ), DateTimeKind.Local
                                    );
                                }
                                // Re-reads the stored last-seen time on every pass and copies it
                                // into playerInfo.lastFdRequestTime; an empty or missing value
                                // falls back to the epoch. The badge shows only when the request
                                // is strictly newer, so equal times leave it hidden.
                                String lastTimeStr = PlayerPrefs.GetString("lastFdRequestTime");
                                if (lastTimeStr != null && lastTimeStr != "")
                                {
                                    MainGameController.RunningGame.playerInfo.lastFdRequestTime =
                                        DateTime.SpecifyKind(
                                            DateTime.ParseExact(
                                                lastTimeStr, format, null
                                            ), DateTimeKind.Local
                                        );
                                }
                                else
                                {
                                    MainGameController.RunningGame.playerInfo.lastFdRequestTime =
                                        new DateTime(1970, 1, 1, 0, 0, 0);
                                }

                                _newFdRequestIcon.gameObject.SetActive(
                                    requestTime > MainGameController.RunningGame.playerInfo.lastFdRequestTime
                                );
                                break;
                            }
                        }
                        else
                        {
                            _newFdRequestIcon.gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        _newFdRequestIcon.gameObject.SetActive(false);
                    }
                }
            }

            // Runs even when the player is logged out or the call failed: a full friend list
            // always hides the badge.
            if (me.CurrentFriendCount >= me.FriendLimit)
            {
                _newFdRequestIcon.gameObject.SetActive(false);
            }

            if (error)
            {
                yield return failwfs;
            }
            else
            {
                yield return wfs;
            }
            // Cleared after the pause, so one failure only shortens the next wait.
            error = false;
        }

    }

    /// <summary>
    /// Same hosting and restart rule as updateFdRequest, applied to the guild loop.
    /// </summary>
    void updateGuildRequest()
    {
        if (coGuildRequest != null)
        {
            MainSceneController.Instance.StopCoroutine(coGuildRequest);
        }
        coGuildRequest = MainSceneController.Instance.StartCoroutine(getGuildRequest());
    }

    /// <summary>
    /// Each round makes up to two calls in turn. The applying list is fetched only for members
    /// GuildHelper.CanInviteMember allows, and donation rewards only when guildData exists. Both
    /// nodes keep their previous value when a call is skipped or fails. onGuildRequestResponse runs
    /// every round, even with two nulls.
    /// </summary>
    protected IEnumerator getGuildRequest()
    {
        WaitForSeconds wfs = new WaitForSeconds(GET_GUILD_REQUEST_LIST_CD);
        WaitForSeconds failwfs = new WaitForSeconds(FAIL_RETRY_CD);

        bool wait = false;
        bool error = false;

        SimpleJSON.JSONNode requestNode = null;
        SimpleJSON.JSONNode donateNode = null;

        APIRequest applyApiRequest = new APIRequest(
            APIPath.ApplyingList,
            NetworkHandler.HTTP_METHOD_GET,
            null
        );

        APIRequest dontateApiRequest = new APIRequest(
            APIPath.GuildDonateReward,
            NetworkHandler.HTTP_METHOD_GET,
            null
        );

        applyApiRequest.isBackground = true;
        dontateApiRequest.isBackground = true;

        while (gameObject.activeInHierarchy)
        {
            if (MainGameController.RunningGame.isUserLogined() &&
                GuildHelper.CanInviteMember(MainGameController.RunningGame.playerInfo.DataGuildMember))
            {
                wait = true;
                APIRequester.Instance.SendAPIRequestWithResponse(
                    applyApiRequest,
                    delegate (SimpleJSON.JSONNode responseJSONNode)
                    {
                        wait = false;
                        requestNode = responseJSONNode;
                    },
                    delegate (WWW www, APIError apiError)
                    {
                        error = true;
                        wait = false;
                    },
                    null,
                    FAIL_RETRY_CD,
                    false
                );
                while (wait)
                {
                    yield return null;
                }
            }

            if (MainGameController.RunningGame.isUserLogined() &&
                MainGameController.RunningGame.playerInfo.guildData != null)
            {
                wait = true;
                APIRequester.Instance.SendAPIRequestWithResponse(
                    dontateApiRequest,
                    delegate (SimpleJSON.JSONNode responseJSONNode)
                    {
                        wait = false;
                        donateNode = responseJSONNode;
                    },
                    delegate (WWW www, APIError apiError)
                    {
                        error = true;
                        wait = false;
                    },
                    null,
                    FAIL_RETRY_CD,
                    false
                );
                while (wait)
                {
                    yield return null;
                }
            }

            onGuildRequestResponse(requestNode, donateNode);

            // A failure in either call sets error and shortens the next pause to FAIL_RETRY_CD.
            if (error)
            {
                yield return failwfs;
            }
            else
            {
                yield return wfs;
            }
            error = false;
        }
    }

    // update guild request
    void onGuildRequestResponse(SimpleJSON.JSONNode requestNode, SimpleJSON.JSONNode donateNode)
    {
        // NewApplyCount becomes the number of entries in request_list, so three pending
        // applications give 3. It is left unchanged when the response or guildData is missing.
        if (requestNode != null && requestNode["request_list"] != null &&
            MainGameController.RunningGame.playerInfo.guildData != null)
        {
            MainGameController.RunningGame.playerInfo.guildData.NewApplyCount = requestNode["request_list"].Count;
        }

        bool canGetReward = false;
        // A reward is claimable if any entry has available non-zero and received zero. For
        // example, entries (1,1) then (1,0) stop at the second with true. No response or no list
        // leaves the result false.
        if (donateNode != null)
        {
            int town_id = donateNode["oblation_point"].AsInt;
            SimpleJSON.JSONNode rewardlist = donateNode["guild_altar_reward_settings"];
            if (rewardlist != null)
            {
                for (int i = 0; i < rewardlist.Count; i++)
                {
                    SimpleJSON.JSONNode reward = rewardlist[i];
                    if (reward != null && reward["available"].AsInt != 0 && reward["received"].AsInt == 0)
                    {
                        canGetReward = true;
                        break;
                    }
                }
            }
        }
        // Without guildData, neither the flag nor the badge is updated.
        if (MainGameController.RunningGame.playerInfo.guildData != null)
        {
            MainGameController.RunningGame.playerInfo.guildData.dnatecanGet = canGetReward;
            CheckGuildRequestSign();
        }
    }

    /// <summary>
    /// The badge shows if any of three holds: the member may invite and NewApplyCount is above 0,
    /// guildFlag is set, or dnatecanGet is true. This needs guildData and DataGuildMember to be
    /// set. The result is kept in hadGuildRequest, which chatButtonClicked uses to restore the
    /// badge.
    /// </summary>
    public void CheckGuildRequestSign()
    {
        hadGuildRequest = false;
        if (GuildHelper.CanInviteMember(MainGameController.RunningGame.playerInfo.DataGuildMember.Position))
        {
            hadGuildRequest = (MainGameController.RunningGame.playerInfo.guildData.NewApplyCount > 0);
        }
        if (MainGameController.RunningGame.playerInfo.guildFlag == true)
        {
            hadGuildRequest = true;
        }
        hadGuildRequest = hadGuildRequest || MainGameController.RunningGame.playerInfo.guildData.dnatecanGet;
        _newGuildRequestIcon.gameObject.SetActive(hadGuildRequest);
    }

    /// <summary>
    /// The setter always animates; call SetUIMode directly to switch without animation.
    /// </summary>
    public NavBarMode UIMode
    {
        get { return _uiMode; }
        set
        {
            SetUIMode(value, true);
        }
    }

    /// <summary>
    /// The setter passes the sort button's connected prefab and current label text, so whichever
    /// button the mode picks gets that text.
    /// </summary>
    public TtileBarUIMode TitleBarMode
    {
        get { return _titleBaseMode; }
        set
        {
            setupTitleBarMode(value, sortFilterButton.connectPagePrefab, sortFilterButton.lb_text.text);
        }
    }

    /// <summary>
    /// Only sets shouldShow flags and labels. All four flags are cleared first, so at most one
    /// stays set, and _0HiddenAllFunButton leaves none. pro_ChangeTitleAnimation later activates
    /// the left, right and sort buttons from these flags. The sort label changes only for non-empty
    /// text, while the other buttons take the text even when it is empty.
    /// </summary>
    public void setupTitleBarMode(TtileBarUIMode titleBarMode, GameObject connectedPrefab = null, String btnTitleText = "", bool showNow = true)
    {
        _titleNextMode = _titleBaseMode = titleBarMode;
        navTitleBar.sortBtn.shouldShow = navTitleBar.confirmBtn.shouldShow = navTitleBar.leftBtn.shouldShow = navTitleBar.rightBtn.shouldShow = false;
        switch (titleBarMode)
        {
            case TtileBarUIMode._1SortFilterButton:
                navTitleBar.sortFilter.connectPagePrefab = connectedPrefab;
                navTitleBar.sortBtn.shouldShow = true;
                if (btnTitleText != "")
                {
                    navTitleBar.sortBtn.btnLabel.text = btnTitleText;
                }
                break;
            case TtileBarUIMode._2RightConfirmBtn:
                navTitleBar.confirmBtn.shouldShow = true;
                navTitleBar.confirmBtn.btnLabel.text = btnTitleText;
                break;
            case TtileBarUIMode.LeftBtn:
                navTitleBar.leftBtn.shouldShow = true;
                navTitleBar.leftBtn.btnLabel.text = btnTitleText;
                break;
            case TtileBarUIMode.RightBtn:
                navTitleBar.rightBtn.shouldShow = true;
                navTitleBar.rightBtn.btnLabel.text = btnTitleText;
                break;
        }
    }

    /// <summary>
    /// Swaps the sort text with a transition. After 0.1 s the icon slides to the label's x plus
    /// half its width while the label fades out over 0.2 s. After another 0.3 s the text changes,
    /// the icon returns to its captured start and the label fades back in. For example, a label at
    /// x 40 with width 80 sends the icon to x 80.
    /// </summary>
    protected IEnumerator playChangeTextAnimation(String text)
    {
        float animationDurnation = 0.2f;
        yield return new WaitForSeconds(0.1f);
        Vector3 originPos = sortFilterButton.icon.transform.localPosition;
        Vector3 newPos = sortFilterButton.icon.transform.localPosition;
        newPos.x = sortFilterButton.lb_text.transform.localPosition.x + sortFilterButton.lb_text.width / 2;
        CommonMethod.moveTo(
            sortFilterButton.icon.gameObject,
            newPos,
            animationDurnation,
            0f,
            UITweener.Style.Once,
            UITweener.Method.Linear);

        CommonMethod.faldInOut(
            sortFilterButton.lb_text.gameObject,
            0f,
            animationDurnation,
            0f,
            UITweener.Style.Once,
            UITweener.Method.Linear);

        yield return new WaitForSeconds(animationDurnation + 0.1f);
        sortFilterButton.lb_text.text = text;

        CommonMethod.moveTo(
            sortFilterButton.icon.gameObject,
            originPos,
            animationDurnation,
            0f,
            UITweener.Style.Once,
            UITweener.Method.Linear);

        CommonMethod.faldInOut(
            sortFilterButton.lb_text.gameObject,
            1f,
            animationDurnation,
            0f,
            UITweener.Style.Once,
            UITweener.Method.Linear);
    }

    protected NavBarMode _uiMode;
    public TtileBarUIMode _titleNextMode;
    protected TtileBarUIMode _titleBaseMode;
    protected NavigateMode _navigatorMode;
    public NavigateMode NavigatorMode
    {
        get
        {
            return _navigatorMode;
        }
    }
    /// <summary>
    /// Back-button visibility is recomputed only when either mode changes. Root pages hide the
    /// button unless _1ForceShowBackButton is given, and navigation pages show it unless
    /// _2ForceHideBackButton is given. So _0Default means hidden on a root page and shown on a
    /// navigation page.
    /// </summary>
    public void SetNavigateMode(NavigateMode navigatorMode, BackButtonUIMode backButtonMode)
    {
        if (this.backButtonUIMode != backButtonMode || this._navigatorMode != navigatorMode)
        {
            this.backButtonUIMode = backButtonMode;
            switch (navigatorMode)
            {
                case NavigateMode.RootPage:
                    {
                        bool show = (this.backButtonUIMode == BackButtonUIMode._1ForceShowBackButton) ? true : false;
                        navBackButton.Visible(show);
                        break;
                    }
                case NavigateMode.NavigationPage:
                    {
                        bool show = (this.backButtonUIMode == BackButtonUIMode._2ForceHideBackButton) ? false : true;
                        navBackButton.Visible(show);
                        break;
                    }
                default: break;
            }
        }
        _navigatorMode = navigatorMode;
    }


    /// <summary>
    /// Maps the mode to four show flags and applies them to the bars; SetDock gets true for the
    /// title bar when the top bar is hidden. For example, _2HiddenTopBar shows only the bottom bar
    /// and docks the title bar. showChatButton is only stored here, since the chat button's
    /// visibility is set by ShowChatButton.
    /// </summary>
    public void SetUIMode(NavBarMode value, bool withAnimation = true)
    {
        _uiMode = value;
        switch (value)
        {
            case NavBarMode._0Normal:
                showBotBar = true;
                showTopBar = true;
                showTitle = true;
                showChatButton = false;
                break;
            case NavBarMode._1HiddenBottomBar:
                showBotBar = false;
                showTopBar = true;
                showTitle = true;
                showChatButton = true;
                break;
            case NavBarMode._2HiddenTopBar:
                showBotBar = true;
                showTopBar = false;
                showTitle = false;
                showChatButton = true;
                break;
            case NavBarMode._3HiddenAllBar:
                showBotBar = false;
                showTopBar = false;
                showTitle = false;
                showChatButton = false;
                break;
            case NavBarMode._4HiddenChatWithButtomBar:
                showBotBar = false;
                showTopBar = true;
                showTitle = true;
                showChatButton = false;
                break;
            case NavBarMode._5HiddenTitleWithTopBar:
                showBotBar = true;
                showTopBar = false;
                showTitle = false;
                showChatButton = true;
                break;
            case NavBarMode._6FullScreen:
                showBotBar = false;
                showTopBar = false;
                showTitle = false;
                showChatButton = false;
                break;
            case NavBarMode._7HiddenTitleOnly:
                showBotBar = true;
                showTopBar = true;
                showTitle = false;
                showChatButton = true;
                break;
            case NavBarMode._8HiddenChatWithAllBars:
                showBotBar = true;
                showTopBar = false;
                showTitle = true;
                showChatButton = false;
                break;
            case NavBarMode._9HiddenChatOnly:
                showBotBar = true;
                showTopBar = true;
                showTitle = true;
                showChatButton = false;
                break;
            case NavBarMode._10ShowBottomBarOtherHide:
                showBotBar = true;
                showTopBar = false;
                showTitle = false;
                showChatButton = false;
                break;
            case NavBarMode._11ShowTopBarOtherHide:
                showBotBar = false;
                showTopBar = true;
                showTitle = false;
                showChatButton = false;
                break;
            case NavBarMode._12ShowTitleOnly:
                showBotBar = false;
                showTopBar = false;
                showTitle = true;
                showChatButton = false;
                break;
            default:
                break;
        }
        // Captured before navBottomBar.Visible changes it, so a change in the bottom bar can be
        // detected below.
        bool orgState = navBottomBar.isShown;
        navTopBar.Visible(showTopBar, withAnimation);
        navBottomBar.Visible(showBotBar, withAnimation);
        navTitleBar.SetDock(!showTopBar);
        navTitleBar.Visible(showTitle, withAnimation);
        // A forced position keeps the back button undocked and sets orgState opposite to
        // showBotBar, so the vertical move below runs even if the bottom bar did not change.
        if (backButtonForcePosition)
        {
            navBackButton.SetDock(false);
            orgState = !showBotBar;
        }
        else
        {
            navBackButton.SetDock(!showBotBar);
        }


        navChatButton.SetDock(!showBotBar);
        // Shown buttons slide vertically again when the bottom bar changes state or a reset is
        // pending, so they follow their new dock.
        if (orgState != showBotBar || backButtonForceResetPosition)
        {
            if (navBackButton.isShown)
            {
                navBackButton.StartCoroutine(navBackButton.MoveVertical());
            }
            if (navChatButton.isShown)
            {
                navChatButton.StartCoroutine(navChatButton.MoveVertical());
            }
        }
        // The order makes the force one-shot. A pending reset is used up first, then a force in
        // this call arms a reset for the next call, and the force itself is cleared. As a result,
        // a forced call and the call after it both trigger the move.
        if (backButtonForceResetPosition)
        {
            backButtonForceResetPosition = false;
        }
        if (backButtonForcePosition)
        {
            backButtonForceResetPosition = true;
        }
        backButtonForcePosition = false;
    }

    public void OnLeftConfirmBtnClicked()
    {
        // The sound plays even when no listener is attached.
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
        if (OnBarButtonClicked != null)
        {
            OnBarButtonClicked(2);
        }
    }

    public void OnLeftBarBtnClicked()
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
        if (OnBarButtonClicked != null)
        {
            OnBarButtonClicked((int)TtileBarUIMode._0HiddenAllFunButton);
        }
    }

    public void OnRightBarBtnClicked()
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
        if (OnBarButtonClicked != null)
        {
            OnBarButtonClicked(1);
        }
    }

    /// <summary>
    /// Runs the two title phases back to back on this component.
    /// </summary>
    public IEnumerator changeTitle(PageControllerBase page, string title)
    {
        yield return StartCoroutine(pre_ChangeTitleAnimation(page));
        yield return StartCoroutine(pro_ChangeTitleAnimation(page, title));
    }

    /// <summary>
    /// Lets the page react, waits for the title bar to slide out, then deactivates all four buttons
    /// and clears their flags and the title text. All this happens before TitleBarAfterOut, so
    /// flags set afterwards start from nothing shown.
    /// </summary>
    public IEnumerator pre_ChangeTitleAnimation(PageControllerBase page)
    {
        UIRoot UIRoot = MainSceneController.Instance.uiRoot;

        page.TitleBarBeforeOut();
        yield return navTitleBar.StartCoroutine(navTitleBar.MoveOut());

        navTitleBar.leftBtn.button.gameObject.SetActive(false);
        navTitleBar.rightBtn.button.gameObject.SetActive(false);
        navTitleBar.confirmBtn.button.gameObject.SetActive(false);
        navTitleBar.sortBtn.button.gameObject.SetActive(false);

        navTitleBar.leftBtn.shouldShow = false;
        navTitleBar.rightBtn.shouldShow = false;
        navTitleBar.confirmBtn.shouldShow = false;
        navTitleBar.sortBtn.shouldShow = false;

        navTitleBar.title.text = string.Empty;

        page.TitleBarAfterOut();
        yield break;
    }

    public IEnumerator pro_ChangeTitleAnimation(PageControllerBase page, string title)
    {
        // A null or empty title keeps the text cleared by the first phase; otherwise the key goes
        // through Localization.Get.
        if (!String.IsNullOrEmpty(title))
            navTitleBar.title.text = Localization.Get(title);

        page.TitleBarBeforeIn();

        // Buttons are activated from their flags. The confirm button is not set here and stays as
        // the first phase left it.
        navTitleBar.rightBtn.button.gameObject.SetActive(navTitleBar.rightBtn.shouldShow);
        navTitleBar.leftBtn.button.gameObject.SetActive(navTitleBar.leftBtn.shouldShow);
        navTitleBar.sortBtn.button.gameObject.SetActive(navTitleBar.sortBtn.shouldShow);

        // Slides in only if the bar is currently out and showTitle allows it. SetDock gets true
        // when the top bar is hidden, as in SetUIMode.
        if (!navTitleBar.isShown && showTitle)
        {
            navTitleBar.SetDock(!navTopBar.isShown);
            yield return navTitleBar.StartCoroutine(navTitleBar.MoveIn());
        }

        page.TitleBarAfterIn();
        NGUITools.SetDirty(gameObject);
    }

    public bool isGuildChatRoom = true;

    /// <summary>
    /// Hides the chat button, then opens the group list when isGuildChatRoom is set, or a lobby
    /// chat room otherwise, and clears the matching alert. The guild path also restores the guild
    /// request badge from the cached hadGuildRequest.
    /// </summary>
    public void chatButtonClicked()
    {
        Instance.ShowChatButton(false, isGuildChatRoom);
        if(isGuildChatRoom)
        {
            ChatGroupPage nextPage = UnityEngine.Object.Instantiate(chatGroupPrefab).GetComponent<ChatGroupPage>();
            MainGameController.RunningGame.pageManager.PushNewNavPageLayer(nextPage);
            guildChatMessageAlert.gameObject.SetActive(false);
            _newGuildRequestIcon.gameObject.SetActive(hadGuildRequest);
            return;
        }
        ChatRoomPage chatRoomPage = UnityEngine.Object.Instantiate(chatRoomPrefab).GetComponent<ChatRoomPage>();
        chatRoomPage.chatType = ChatSocket.ChatType.LobbyChat;
        MainGameController.RunningGame.pageManager.PushNewNavPageLayer(chatRoomPage);
        messageAlert.gameObject.SetActive(false);
    }

    public void ShowChatButton(bool show, bool isGuildChatRoom = true)
    {
        // With show forced to false, any shown chat button is hidden.
        show = false; //remove chat button
        PageControllerBase uiPage = MainGameController.RunningGame.pageManager._currentDisplayConetentLayer;
        if (uiPage is ChatRoomPage || uiPage is GuildChatRoomPage)
        {
            show = false;
        }
        if (navChatButton.isShown != show)
        {
            navChatButton.Visible(show);
        }
        // True when requested or when CoopLobbySocket reports no room. The unused alert is scaled
        // to zero rather than deactivated, so it stays invisible even while Update activates it.
        this.isGuildChatRoom = isGuildChatRoom || !CoopLobbySocket.IsInRoom;
        guildChatMessageAlert.transform.localScale = this.isGuildChatRoom ? Vector3.one : Vector3.zero;
        messageAlert.transform.localScale = !this.isGuildChatRoom ? Vector3.one : Vector3.zero;
    }

    /// <summary>
    /// The isChatAPILooping guard stops a second call from starting a parallel loop while the first
    /// is still inside its while. The loop runs only while the player has a GuildId and guildData,
    /// and it is not restarted here once either is gone.
    /// </summary>
    public IEnumerator getNewMessageLoop()
    {
        bool isStoreBusy = false;


        if (!isChatAPILooping)
        {
            while (!string.IsNullOrEmpty(MainGameController.RunningGame.playerInfo.GuildId) &&
                    MainGameController.RunningGame.playerInfo.guildData != null)
            {
                isChatAPILooping = true;
                // Skipped while a loading screen is up; the 10 s pause still applies.
                if (!isStoreBusy && !SceneLoading.isShowLoading)
                {
                    bool isGetHistoryEnd = false;
                    PlayerData me = MainGameController.RunningGame.playerInfo;
                    // Rebuilt each round, so after a guild change the position stored under the
                    // new key is read. A missing key sends log_id 0.
                    saveKey = me.UserID + "_" + me.GuildId + "_chatID";
                    currentChatID = PlayerPrefs.GetInt(saveKey, 0);

                    Hashtable parameter = new Hashtable();
                    parameter.Add("log_id", currentChatID);

                    APIRequest apiRequest = new APIRequest(
                        APIPath.GuildChatRoom_MessageCount,
                        NetworkHandler.HTTP_METHOD_GET,
                        parameter
                    );
                    apiRequest.printLog = false;
                    apiRequest.isBackground = true;
                    APIRequester.Instance.SendAPIRequestWithResponse(
                        apiRequest,
                        (SimpleJSON.JSONNode responseJSONNode) =>
                        {
                            // A missing count gives false. A parse exception still sets
                            // isGetHistoryEnd, so a bad response cannot leave the loop waiting.
                            try
                            {
                                int count = 0;
                                if (responseJSONNode["count"] != null)
                                    count = responseJSONNode["count"].AsInt;
                                // call response
                                hadNewGuildChatMessage = count > 0;

                                isGetHistoryEnd = true;
                            }
                            catch (Exception)
                            {
                                isGetHistoryEnd = true;
                            }
                        },
                        (WWW www, APIError apiError) =>
                        {
                            Utility.Trace("Update chat room fail!!!!!");
                            isGetHistoryEnd = true;
                        }, null, FAIL_RETRY_CD, false);
                    while (!isGetHistoryEnd) yield return new WaitForEndOfFrame();
                }
                yield return new WaitForSeconds(10);
            }
            isChatAPILooping = false;
        }
    }

    public void EnableBlocker()
    {
        // The blocker is not shown while APIRequester.letBackLanding is set, and nothing happens
        // if no blocker is assigned.
        if (!APIRequester.Instance.letBackLanding && blocker != null)
        {
            blocker.SetActive(true);
        }
    }

    public void DisableBlocker()
    {
        if (blocker != null)
        {
            blocker.SetActive(false);
        }
    }

    /// <summary>
    /// Creates one icon per restriction under the grid with tweens disabled, then repositions the
    /// grid once. Existing icons are kept, so two calls without RemovePetRestriction leave both
    /// sets.
    /// </summary>
    public void AddPetRestriction(List<GameEngine_Battle.PetRestriction> restrictions)
    {
        if (PetRestrictionIcon == null || PetRestrictionIconGroup == null)
        {
            return;
        }

        foreach (var restriction in restrictions)
        {
            var icon = Instantiate(PetRestrictionIcon,
                PetRestrictionIconGroup.transform);
            icon.setRestriction(restriction);
            icon.disableTween();
        }

        PetRestrictionIconGroup.Reposition();
    }

    /// <summary>
    /// Destroys every child of the grid. Unity applies Destroy at the end of the frame, so the
    /// objects still exist until then.
    /// </summary>
    public void RemovePetRestriction()
    {
        if (PetRestrictionIcon == null || PetRestrictionIconGroup == null)
        {
            return;
        }

        foreach (var item in PetRestrictionIconGroup.GetChildList())
        {
            Destroy(item.gameObject);
        }
    }

    public void ShowShopMonthlyRewardNotice(bool show)
    {
        if (monthlyGetNoticeIcon == null)
        {
            return;
        }
        monthlyGetNoticeIcon.gameObject.SetActive(show);
    }

    public void ShowStoreRefreshed()
    {
        // Does nothing until store settings are loaded, leaving the badge as it was.
        if (ServerSettingManager.Instance.dict_StoreSetting.Count == 0)
        {
            return;
        }

        bool canGetAny = false;

        if (MainGameController.RunningGame.subscribeRecord.Count > 0)
        {
            foreach (var item in MainGameController.RunningGame.subscribeRecord)
            {
                if (item.Value.isActive)
                {
                    canGetAny |= item.Value.canGet;
                }
            }
        }
        // Shows when the store has refreshed or any active subscription can be claimed. The
        // non-short-circuit | always calls CheckStoreRefreshed.
        monthlyGetNoticeIcon.gameObject.SetActive(Utility.CheckStoreRefreshed() | canGetAny);
    }
    private float _animationDuration = 0.15f;
    private float _upDownDuration = 0.2f;

    /// <summary>
    /// Replaced in Start by the stored value, or 0 if none is stored.
    /// </summary>
    private int currentChatID = -1;
    private bool isChatAPILooping = false;
    public delegate void OnBarButtonClickedDelegate(int index);
}
