/*
 * Runs a three-tab friends page in which exactly one of the list, search and request panels is
 * active at a time. The click handlers switch tabs: each enables the other two tab buttons, swaps
 * the panels, stops any running title animation and starts a new one, then refreshes the chosen
 * panel. Start selects the friend list as the default tab, then wires the tab bar and the chat
 * socket callbacks. The appear and disappear overrides load and unload the background textures. On
 * every appearance after the first, didAppear marks both lists for reload.
 */
using UnityEngine;
using System.Collections;
using PROTO_SocialAPI;

public class FriendPagePanel : PageControllerBase 
{
    public enum FriendPageTab
    {
        FPT_Friends,
        FPT_Suggest,
        FPT_Request,
    }

    /// <summary>
    /// Set in Start, so it stays null until this page has started.
    /// </summary>
    public static FriendPagePanel instance;
	public ImageFromFile bgLoader;
	public ImageFromFile topLoader;
	public ImageFromFile[] parallax;
    public TabBar buttonBar;

    public GameObject FdListBtnObj;
    public GameObject SearchFdBtnObj;
    public GameObject FdRequestBtnObj;
    [SerializeField] protected GameObject _fdListPanelObj;
    [SerializeField] protected GameObject _searchFdPanelObj;
    [SerializeField] protected GameObject _fdRequestPanelObj;

    [SerializeField] private UISprite _newFdRequestIcon;

    public UI2DSprite friendPageBackground;

    /// <summary>
    /// Read by didAppear to decide which panel to refresh on a later appearance.
    /// </summary>
    private FriendPageTab _currentTab;
    public FriendPageTab CurrentTab { get { return _currentTab; } }

    /// <summary>
    /// The handle of the running ChangeTitle coroutine, kept so a fast second tab tap can stop the
    /// earlier animation before it starts its own.
    /// </summary>
    private Coroutine coChangeTitle;

    public override void pageSignature ()
    {
        signature = PageSignature.FriendPage;
    }

    /// <summary>
    /// Starts this instance.
    /// </summary>
    public override void Start()
    {
        base.Start();
        // An empty RectOffset with full fit stretches the content over the whole panel area.
        resizeContentPanel(new RectOffset(), contentFitType.full);

        Utility.Trace("FriendPagePanel Start");
        instance = this;

        //Default
        OnFdListBtnClicked();

        // Wired after the default tab is shown, so the callbacks are not attached during the
        // initial selection.
        buttonBar.OnTabBarSelected = onTabBarSelected;
        ChatSocket.Instance.onFriendAccept = AcceptFDCallBack;
        ChatSocket.Instance.onFriendRemove = RemoveFDCallBack;
    }

    /// <summary>
    /// Cleared by the default tab selection in Start, so didAppear skips the reload on the first
    /// appearance only.
    /// </summary>
    private bool firstCreate = true;

    public override IEnumerator willAppear()
	{
		bgLoader.LoadTex();
		foreach(ImageFromFile item in parallax){
			item.LoadTex();
		}

        // Copies the navigation bar's new-request alert state onto this page's own icon.
        _newFdRequestIcon.gameObject.SetActive(NavBar.Instance.NewFdRequestIcon.gameObject.activeSelf);

		return base.willAppear();
	}
    
	public override void didAppear()
	{
        if (!firstCreate)
        {
            FdListPanel.RELOAD_FRIEND_LIST = true;
            FdReuestPanel.RELOAD_REQUEST_LIST = true;
            // Only the request tab is refreshed here; the reload flags make the other panels
            // reload on their next RefreshList.
            switch (_currentTab)
            {
                case FriendPageTab.FPT_Request:
                    _fdRequestPanelObj.GetComponent<FdReuestPanel>().RefreshList();
                    break;
            }
        }
	}

	public override void didDisappear()
	{
        base.didDisappear();
		bgLoader.Unload();
		foreach(ImageFromFile item in parallax){
			item.Unload();
		}
	}
    #region ChangeTitle
    /// <summary>
    /// Slides the title bar out, sets both the bar text and this page's title, rebinds the
    /// instruction button, then slides the bar back in.
    /// </summary>
    public IEnumerator ChangeTitle(string title)
    {
        var titlebar = NavBar.Instance.navTitleBar;
        yield return StartCoroutine(titlebar.MoveOut());

        titlebar.title.text = this.title = title;
        TitleBarAfterIn();
        yield return StartCoroutine(titlebar.MoveIn());
    }
    #endregion

    #region tab handler
    /// <summary>
    /// Index 0 is the friend list, 1 is search and 2 is requests; any other index does nothing.
    /// </summary>
    protected void onTabBarSelected(int selectedIndex)
    {
        switch (selectedIndex)
        {
            case 0:
                OnFdListBtnClicked();
                break;

            case 1:
                OnSearchFdBtnClicked();
                break;
            case 2:
                OnFdRequestBtnClicked();
                break;
        }
    }

    public void OnFdListBtnClicked()
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
        // Disabling the current tab's button keeps it from being selected again while it is shown.
        FdListBtnObj.GetComponent<UIButton>().enabled = false;
        SearchFdBtnObj.GetComponent<UIButton>().enabled = true;
        FdRequestBtnObj.GetComponent<UIButton>().enabled = true;
        _fdListPanelObj.SetActive(true);
        _searchFdPanelObj.SetActive(false);
        _fdRequestPanelObj.SetActive(false);

        if (coChangeTitle != null)
            StopCoroutine(coChangeTitle);
        if (firstCreate)
            firstCreate = false;
        _currentTab = FriendPageTab.FPT_Friends;
        coChangeTitle = StartCoroutine(ChangeTitle(Localization.Get("friend")));

        _fdListPanelObj.GetComponent<FdListPanel>().RefreshList();
    }
    public void OnSearchFdBtnClicked()
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
        FdListBtnObj.GetComponent<UIButton>().enabled = true;
        SearchFdBtnObj.GetComponent<UIButton>().enabled = false;
        FdRequestBtnObj.GetComponent<UIButton>().enabled = true;

        // The suggestions are refreshed before the panel becomes active.
        _searchFdPanelObj.GetComponent<SearchFdPanel>().RefreshSuggestList();
        _fdListPanelObj.SetActive(false);
        _searchFdPanelObj.SetActive(true);
        _fdRequestPanelObj.SetActive(false);

        if (coChangeTitle != null)
            StopCoroutine(coChangeTitle);
        _currentTab = FriendPageTab.FPT_Suggest;
        coChangeTitle = StartCoroutine(ChangeTitle(Localization.Get("searchFrd")));
    }
    public void OnFdRequestBtnClicked()
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
        // Opening the request tab hides the new-request alert.
        _newFdRequestIcon.gameObject.SetActive(false);
        FdListBtnObj.GetComponent<UIButton>().enabled = true;
        SearchFdBtnObj.GetComponent<UIButton>().enabled = true;
        FdRequestBtnObj.GetComponent<UIButton>().enabled = false;
        _fdListPanelObj.SetActive(false);
        _searchFdPanelObj.SetActive(false);
        _fdRequestPanelObj.SetActive(true);
        
        if (coChangeTitle != null)
            StopCoroutine(coChangeTitle);
        _currentTab = FriendPageTab.FPT_Request;
        coChangeTitle = StartCoroutine(ChangeTitle(Localization.Get("requestResponse")));

        _fdRequestPanelObj.GetComponent<FdReuestPanel>().RefreshList();
    }
    #endregion

    #region Title Bar Button
    public override void TitleBarAfterIn()
    {
        base.TitleBarAfterIn();

        var navTitleBar = NavBar.Instance.navTitleBar;
        // Runs on every title change, so clearing the listeners first keeps the handler from being
        // added more than once.
        navTitleBar.instructionBtn.onClick.RemoveAllListeners();
        navTitleBar.instructionBtn.onClick.AddListener(ShowSystemInstruction);
        navTitleBar.instructionBtn.SetActive(true);
    }

    void ShowSystemInstruction()
    {
        Utility.ShowScrollAlertMessageBox(Localization.Get("friendSystem"), Localization.Get("friendInstruction"), "", null, NGUIText.Alignment.Left, false);
    }
    #endregion


    /// <summary>Opens the chat hub (private, world and guild chats).</summary>
    public void OnClick_Chat()
    {
        NavBar.Instance.chatButtonClicked();
    }

    #region Sever API
    public void FacebookShare()
    {
    }
    #endregion

    /// <summary>
    /// Called through the chat socket when a friend accepts; forces the request list to reload.
    /// </summary>
    void AcceptFDCallBack()
    {
        FdReuestPanel.RELOAD_REQUEST_LIST = true;
        _fdRequestPanelObj.GetComponent<FdReuestPanel>().RefreshList();
    }

    /// <summary>
    /// Called through the chat socket when a friend is removed; forces the friend list to reload.
    /// </summary>
    void RemoveFDCallBack()
    {
        FdListPanel.RELOAD_FRIEND_LIST = true;
        _fdListPanelObj.GetComponent<FdListPanel>().RefreshList();
    }
}
