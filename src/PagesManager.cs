/*
 * Runs page navigation for an NGUI-based interface. It keeps one root page plus a stack of pushed
 * pages in _navPagesList, and a separate stack of popups in popUpPageList, and both stacks are
 * mirrored in layerList, which the back button reads to decide what to close. Pushes, pops and
 * root swaps run as coroutines that slide or fade pages, switch nav bar modes and titles, and
 * raise the touch blocker and _pageBlocker2 while a transition runs. Pages get their lifecycle
 * hooks around each move, and pages leaving the stack are either destroyed or parked under the
 * scene's page store. Off-screen start positions depend on _screenWidth, which Awake computes.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class PagesManager : MonoBehaviour
{
    /// <summary>
    /// Pushes made with limitedBuffer trim the stack once it holds more than three entries,
    /// removing index 1, the oldest page above the root. For example, root, A, B, C (count 4 &gt;
    /// 3) becomes root, B, C.
    /// </summary>
    private const int NAV_LIST_MAX_BUFFER_SIZE = 3;
    private const int NAV_LIST_REMOVE_INDEX = 1;

    /// <summary>
    /// Game objects of pushed pages and popups, in the order they were opened; OnBackButtonTapped
    /// acts on the last entry.
    /// </summary>
    public List<GameObject> layerList = new List<GameObject>();
    /// <summary>
    /// The root sits at index 0 after replaceRootContentLayer, with pushed pages after it and the
    /// top page last.
    /// </summary>
    private List<PageControllerBase> _navPagesList = new List<PageControllerBase>();
    // Navigate bar
    public GameObject freezeLayer;
    /// <summary>
    /// Fetched lazily from freezeLayer the first time either freeze-layer method turns the layer
    /// on.
    /// </summary>
    private UIPanel freezeLayerPanel;
    public GameObject pageChangingBlackLayer;

    public PageControllerBase RootContentLayer;
    /// <summary>
    /// Reassigned at the start of each transition, before any animation, so code running during
    /// willAppear already sees the incoming page.
    /// </summary>
    public PageControllerBase _currentDisplayConetentLayer;

    // Animation
    private float _animationDuration = 0.1f;

    public delegate void OnDismissNavPageController();
    public OnDismissNavPageController OnNavPageControllerDismissed;

    /// <summary>
    /// Captured in Start and restored by onDismissed; onDismissed sets _previousTitle to null after
    /// using it, so the title is restored only once.
    /// </summary>
    private NavBar.NavBarMode _previousNavBarMode = NavBar.NavBarMode._7HiddenTitleOnly;
    private string _previousTitle = "";

    [SerializeField]
    UISprite _maskSprite;

    [SerializeField]
    public GameObject _touchBlocker;
    [SerializeField]
    FingerController _tutorialControl;
    [SerializeField]
    BlockPageController _pageBlocker;
    [SerializeField]
    GameObject _pageBlocker2;


    /// <summary>
    /// Resolved through the running game on each access rather than stored in a static field.
    /// </summary>
    public static PagesManager Instance
    {
        get
        {
            return MainGameController.RunningGame.pageManager;
        }
    }

    /// <summary>
    /// Returns _pageBlocker, not _tutorialControl; popToRoot, popContentLayer and RecycleFinger all
    /// hide it through this property.
    /// </summary>
    public BlockPageController TutorialControl
    {
        get
        {
            return _pageBlocker;
        }
    }

    public bool ShouldIgnoreTopBarHeight
    {
        get { return NavBar.Instance.ShouldIgnoreTopBarHeight; }
        set { NavBar.Instance.ShouldIgnoreTopBarHeight = value; }
    }

    // push / pop only
    public List<PageControllerBase> navPagesList { get { return _navPagesList; } }

    public bool disableBackButton = false;

    /// <summary>
    /// Zero, so the waits keyed to it add no delay of their own beyond the coroutine yield.
    /// </summary>
    protected const float _titleBarNextStepDelay = 0f;

    // tweener
    UITweener _tweener;
    EventDelegate _moveEndEventDelegate;

    float _backBtnY = 0;
    float _screenWidth;
    float _screenHeight;

    NavBar.TtileBarUIMode _previousTtileBarMode;

    /// <summary>
    /// Anchors this panel's top and bottom to the UI Root panel, then converts screen pixels to UI
    /// units. Example: activeHeight 1280 and Screen.height 1920 give a multiplier of about 0.667,
    /// so a 1080-pixel-wide screen becomes _screenWidth 720 and _screenHeight 1280. Without a UI
    /// Root both values stay 0.
    /// </summary>
    public void Awake()
    {
        GameObject uiRoot = GameObject.Find("UI Root");
        if (uiRoot != null)
        {
            UIRoot uiRootComponent = uiRoot.GetComponent<UIRoot>();
            if (uiRootComponent)
            {
                UIPanel panel = uiRootComponent.GetComponent<UIPanel>();
                UIPanel myPanel = this.gameObject.GetComponent<UIPanel>();
                myPanel.topAnchor.target = panel.transform;
                myPanel.topAnchor.absolute = 0;
                myPanel.bottomAnchor.target = panel.transform;
                myPanel.bottomAnchor.absolute = 0;
                // The multiplier is based on height alone, so width and height are scaled by the
                // same factor.
                float horMultiplier = (float)uiRootComponent.activeHeight / (float)Screen.height;
                _screenWidth = Mathf.Ceil(Screen.width * horMultiplier);
                _screenHeight = Mathf.Ceil(Screen.height * horMultiplier);
            }
        }
    }

    /// <summary>
    /// Snapshots the nav bar's title and modes so onDismissed can put them back later.
    /// </summary>
    void Start()
    {
        if (NavBar.Instance != null)
        {
            _previousTitle = NavBar.Instance.TitleLabel.text;
            _previousNavBarMode = NavBar.Instance.UIMode;
            _previousTtileBarMode = NavBar.Instance.TitleBarMode;
        }
    }

    /// <summary>
    /// Ends a page's life on the stack. It calls didDisappear first, then destroys the page when
    /// destroyWhenPop is set; otherwise it keeps the page alive under the main scene's page store.
    /// A null page is ignored.
    /// </summary>
    private void StoreOrDestroy(PageControllerBase page)
    {
        if (page != null)
        {
            page.didDisappear();
            if (page.destroyWhenPop)
            {
                Destroy(page.gameObject);
            }
            else
            {
                page.transform.SetParent(MainSceneController.Instance.pageStore);
            }
        }
    }

    /// <summary>
    /// As PushNewNavPageWithBuffer(newPage), then hangs the page under controllerContainerTran when
    /// one is given (null keeps it beside the current page).
    /// </summary>
    public void PushNewNavPageWithBuffer(PageControllerBase newPage, Transform controllerContainerTran)
    {
        // Root pages are ignored by the single-argument overload, so they are not reparented here
        // either. SetParent with false keeps the local position the overload just set, now
        // relative to the container.
        PushNewNavPageWithBuffer(newPage);
        if (controllerContainerTran != null && !newPage.IsRootPage)
        {
            newPage.transform.SetParent(controllerContainerTran, false);
        }
    }

    /// <summary>
    /// Pushes only non-root pages, with the three-entry buffer trim enabled; a root page passed
    /// here does nothing. Unlike PushNewNavPageLayer, it plays no menu music change and does not
    /// raise _pageBlocker2, although pushNewContentLayer still lowers _pageBlocker2 when it
    /// finishes.
    /// </summary>
    public void PushNewNavPageWithBuffer(PageControllerBase newPage)
    {
        if (!newPage.IsRootPage)
        {
            if (RootContentLayer != null)
            {
                // Places the new page two render-order steps above the root so it draws over it.
                Utility.ResetRenderOrder(newPage.gameObject, RootContentLayer.GetComponent<UIPanel>().sortingOrder + 2);
                // A page with pageMoveIn starts 200 units past the right edge and later slides to
                // the origin; other pages appear in place.
                Vector3 pos = new Vector3(_screenWidth + 200, 0, 0);
                newPage.gameObject.transform.parent = _currentDisplayConetentLayer.transform.parent;

                if (_currentDisplayConetentLayer == RootContentLayer)
                {
                    newPage.gameObject.transform.localScale = Vector3.one;
                    newPage.gameObject.transform.localPosition = newPage.pageMoveIn ? pos : Vector3.zero;
                }
                else
                {
                    newPage.gameObject.transform.localScale = Vector3.one;
                    newPage.gameObject.transform.localPosition = newPage.pageMoveIn ? pos : Vector3.zero;
                }

                // Hooks the nav bar's back button to OnBackButtonTapped each time a stacked page
                // is pushed.
                EventDelegate.Add(NavBar.Instance.navBackButton.eventTrigger.onClick, OnBackButtonTapped);
            }
            StartCoroutine(pushNewContentLayer(newPage, true));
        }
    }

    /// <summary>
    /// Chooses background music from the page being entered and the page being left. Entering
    /// Companion, BossDetailPage or EpisodeMainPage restarts room music unless the previous page
    /// was Companion or BossDetailPage, or there was none. For example, going from Companion to
    /// BossDetailPage keeps the track, while going from EpisodeMainPage to Companion restarts it.
    /// Entering the event page always restarts music with an event-specific track. Entering any
    /// other page switches to main scene music only when leaving the event page, Companion or
    /// BossDetailPage, so going from EpisodeMainPage to an ordinary page keeps room music playing.
    /// </summary>
    void HandleMenuBGM(PageControllerBase newpage, PageControllerBase oldPage)
    {
        bool forceReplayBGM = false;
        if (newpage.Signature == PageSignature.Companion || newpage.Signature == PageSignature.BossDetailPage || newpage.Signature == PageSignature.EpisodeMainPage)
        {
            if (oldPage != null)
            {
                if (oldPage.Signature == PageSignature.Companion || oldPage.Signature == PageSignature.BossDetailPage)
                {
                }
                else
                {
                    forceReplayBGM = true;
                }
            }
            else
            {
                forceReplayBGM = true;
            }

            if (forceReplayBGM)
            {
                SoundManger.StopBackgroundMusic();
                SoundManger.PlayBackgroundMusic(SoundManger.PlayRoomMusic);
            }
        }
        else if (newpage.Signature == PageSignature.EventMoraMainPage)
        {
            SoundManger.StopBackgroundMusic();
            // The track name is built from the current event's id, as "eventBgm_" + eventId +
            // ".mp3".
            string bgmName = "eventBgm_" + EventMoraManager.CurrentEventSetting().eventId + ".mp3";
            SoundManger.PlayBackgroundMusic(bgmName);
        }
        else
        {
            if (oldPage != null)
            {
                if (oldPage.Signature == PageSignature.EventMoraMainPage || oldPage.Signature == PageSignature.Companion || oldPage.Signature == PageSignature.BossDetailPage)
                {
                    SoundManger.StopBackgroundMusic();
                    SoundManger.PlayBackgroundMusic(SoundManger.MainSceneBackgroundMusicName);
                }
            }
        }
    }

    /// <summary>
    /// General entry point for both root and stacked pages. _pageBlocker2 goes up first and is
    /// lowered at the end of whichever coroutine runs. Music is handled against the page currently
    /// shown, before anything moves. Root pages replace the whole stack; other pages are pushed
    /// without the buffer limit.
    /// </summary>
    public void PushNewNavPageLayer(PageControllerBase newPage, Transform controllerContainerTran = null, bool showMask = true)
    {
        _pageBlocker2.SetActive(true);
        HandleMenuBGM(newPage, _currentDisplayConetentLayer);

        if (newPage.IsRootPage)
        {

            if (controllerContainerTran != null)
            {
                // Without a container, a root page goes under the main scene's controller
                // container.
                newPage.transform.parent = controllerContainerTran;
            }
            else
            {
                newPage.transform.parent = MainGameController.RunningGame.GetMainScene()._controllerContainer.transform;
            }

            newPage.transform.localPosition = Vector3.zero;
            newPage.transform.localScale = Vector3.one;

            // update old root panel if the same root page type
            if (RootContentLayer != null && newPage.GetType() == RootContentLayer.GetType())
            {
                UIPanel oldRootPanel = RootContentLayer.GetComponent<UIPanel>();
                Utility.ResetRenderOrder(oldRootPanel.gameObject, oldRootPanel.sortingOrder + 1);
            }

            Utility.ResetRenderOrder(newPage.gameObject, GetComponent<UIPanel>().sortingOrder + 2);
            StartCoroutine(replaceRootContentLayer(newPage, showMask));
        }
        else
        {
            if (RootContentLayer != null)
            {
                Utility.ResetRenderOrder(newPage.gameObject, RootContentLayer.GetComponent<UIPanel>().sortingOrder + 2);
                // A page with isSkipPageAnimation starts at the origin; otherwise it starts off
                // the right edge. Over the root this position is always used, but over another
                // page a page without pageMoveIn is placed at the origin.
                Vector3 pos = newPage.isSkipPageAnimation ? Vector3.zero : new Vector3(_screenWidth + 200.0f, 0, 0);
                newPage.gameObject.transform.parent = _currentDisplayConetentLayer.transform.parent;

                if (_currentDisplayConetentLayer == RootContentLayer)
                {
                    newPage.gameObject.transform.localPosition = pos;
                }
                else
                {
                    newPage.gameObject.transform.localPosition = newPage.pageMoveIn ? pos : Vector3.zero;
                }
                newPage.gameObject.transform.localScale = Vector3.one;

                EventDelegate.Add(NavBar.Instance.navBackButton.eventTrigger.onClick, OnBackButtonTapped);
            }
            StartCoroutine(pushNewContentLayer(newPage));
        }
    }

    /// <summary>
    /// Swaps the root and empties the stack. The new root becomes current, every stacked page is
    /// told it will disappear, popups are closed, touch is blocked and the nav bar switches to root
    /// mode before the new root's willAppear is awaited. If an old root existed, its title animates
    /// out, a sound plays, the optional mask fades in and the freeze layer is dropped. Then stacked
    /// pages are stored or destroyed, the new root is revealed and the mask fades out. Finally
    /// didAppear runs and the new root becomes the only entry in _navPagesList.
    /// </summary>
    protected IEnumerator replaceRootContentLayer(PageControllerBase newRootContentLayer, bool showMask)
    {
        PageControllerBase oldRoot = null;
        bool unloadUnUseAsset = false;

        if (RootContentLayer != null)
        {
            oldRoot = (RootContentLayer) as PageControllerBase;
        }

        RootContentLayer = newRootContentLayer;
        this._currentDisplayConetentLayer = newRootContentLayer;
        foreach (PageControllerBase page in _navPagesList)
        {
            page.willDisappear(false, newRootContentLayer);
        }


        UIPanel newPanel = newRootContentLayer.GetComponent<UIPanel>();
        if (newPanel != null)
        {
            // Alpha 0 keeps the new root invisible until the old pages are cleared and the mask is
            // up.
            newPanel.alpha = 0;
        }

        newRootContentLayer.pageManager = this;
        removeAllPopupPage();
        setupTouchBlocker(true);
        NavBar.Instance.SetNavigateMode(NavBar.NavigateMode.RootPage, newRootContentLayer.BackButtonUIMode);
        yield return StartCoroutine (newRootContentLayer.willAppear());

        // With the title bar hidden the title is set at once; otherwise it changes through the
        // title animation further down.
        if(NavBar.Instance.navTitleBar.isShown == false){
            NavBar.Instance.navTitleBar.SetTitle(newRootContentLayer.Title);
        }

        // The first root, with no predecessor, skips the title-out, mask and 0.2-second pause.
        if (oldRoot != null)
        {
            //handle title
            UIPanel panel = oldRoot.GetComponent<UIPanel>();
            yield return StartCoroutine(NavBar.Instance.pre_ChangeTitleAnimation(oldRoot));
            yield return new WaitForSeconds(_titleBarNextStepDelay);
            SoundManger.PlaySound(SoundManger.SoundEffectType.page_change);
            if (showMask)
            {
                // The mask color comes from _currentDisplayConetentLayer, which is already the new
                // root here, so the new root's TransitionMaskColor decides it.
                yield return StartCoroutine(setChangingBlackLayer(true));
            }

            StartCoroutine(setFreezeLayer(false));
            yield return new WaitForSeconds(0.2f);
        }

        NavBar.Instance.UIMode = newRootContentLayer.StartupUIMode;
        NavBar.Instance.TitleBarMode = newRootContentLayer.StartupTitleUIMode;

        // _navPagesList still holds the old root at index 0, so this loop also stores or destroys
        // the old root. If any page requests it, unused assets are unloaded once at the end.
        foreach (PageControllerBase page in _navPagesList)
        {
            if (page.needUnLoadUnuseAsset == true)
            {
                unloadUnUseAsset = true;
            }

            StoreOrDestroy(page);
        }

        _navPagesList.Clear();

        if (newPanel != null)
        {
            newPanel.alpha = 1;
            yield return StartCoroutine(setChangingBlackLayer(false));
            newRootContentLayer.didAppear();

            yield return new WaitForSeconds(_titleBarNextStepDelay);

            //handle title
            if (!(newRootContentLayer is MainPageController))
            {
                StartCoroutine(NavBar.Instance.pro_ChangeTitleAnimation(newRootContentLayer, newRootContentLayer.Title));
            }
        }

        setupTouchBlocker(false);

        // The list was cleared above, so the new root lands at index 0.
        _navPagesList.Add(newRootContentLayer);

        newRootContentLayer.restorePageActionImplementation();

        if (unloadUnUseAsset == true)
        {
            Resources.UnloadUnusedAssets();
        }

        _pageBlocker2.SetActive(false);
        NavBar.Instance.DisableBlocker();
    }

    [ContextMenu("Back Button")]
    public void ForceSetBackButton()
    {
        EventDelegate.Add(NavBar.Instance.navBackButton.eventTrigger.onClick, OnBackButtonTapped);
    }

    /// <summary>
    /// The back button does nothing while a story is shown or while disableBackButton is set. A
    /// page-level backButtonHandler fully replaces the default behavior. Otherwise the top of
    /// layerList decides the action: a popup closes the last popup, and a page pops the stack.
    /// </summary>
    public void OnBackButtonTapped()
    {
        if (StoryPlayer.isShow)
        {
            return;
        }
        if (this.disableBackButton)
        {
            return;
        }
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_back);
        if (_currentDisplayConetentLayer != null && _currentDisplayConetentLayer.backButtonHandler != null)
        {
            _currentDisplayConetentLayer.backButtonHandler();
            return;
        }

        if (layerList.Count > 0)
        {
            // Destroyed objects compare equal to null in Unity, so stale entries are dropped from
            // the end before the top is examined. If all of them are gone, nothing happens.
            while (layerList.Count > 0 && layerList.Last(null) == null)
            {
                layerList.RemoveAt(layerList.Count - 1);
            }

            if (layerList.Count == 0)
            {
                return;
            }

            if (layerList.Last(null).GetComponent<PopupPageContainer>() != null)
            {
                // removePopupPage also closes every popup opened after the one passed in.
                removePopupPage(popUpPageList.Last(null));
            }
            else if (layerList.Last(null).GetComponent<PageControllerBase>() != null)
            {
                // When the top entry is the root and it is the only page, popContentLayer finds a
                // count of 1 and does nothing.
                PopCurrentLayer();
            }
        }
    }

    public void PopAllToRoot()
    {
        StartCoroutine(popToRoot());
    }

    public static void TapBackButton()
    {
        PagesManager manager = MainGameController.RunningGame.pageManager;
        if (manager != null)
        {
            manager.OnBackButtonTapped();
        }
    }

    /// <summary>
    /// Pushes a non-root page over the current one. It acts only when a root and a current page
    /// exist; otherwise it just lowers _pageBlocker2. The page is added to both lists and made
    /// current before willAppear is awaited. Leaving the root lays the freeze layer over it;
    /// leaving another page slides that page out, calls its didDisappear and hides it. Afterwards
    /// the new page slides to the origin, the title animates in, didAppear runs, the buffer is
    /// trimmed when limitedBuffer is set, and the root is deactivated.
    /// </summary>
    protected IEnumerator pushNewContentLayer(PageControllerBase newPage, bool limitedBuffer = false)
    {
        if (!newPage.IsRootPage)
        {
            if (RootContentLayer != null)
            {
                if (_currentDisplayConetentLayer != null)
                {
                    UIPanel oldPanel = _currentDisplayConetentLayer.GetComponent<UIPanel>();
                    UIPanel newPanel = newPage.GetComponent<UIPanel>();

                    PageControllerBase oldPage = _currentDisplayConetentLayer;
                    // True when the same instance is pushed again; that page is then not
                    // deactivated as the page being left, since it is also the page being shown.
                    bool samePage = newPage.GetInstanceID() == oldPage.GetInstanceID();

                    newPage.pageManager = this;
                    _navPagesList.Add(newPage);
                    layerList.Add(newPage.gameObject);
                    _currentDisplayConetentLayer = newPage;

                    setupTouchBlocker(true);

                    if (newPage.gameObject.activeSelf == false)
                    {
                        newPage.gameObject.SetActive(true);
                    }

                    yield return StartCoroutine(newPage.willAppear());

                    Vector3 outSidePos = new Vector3(_screenWidth + 200, 0, 0);
                    Vector3 inSidePos = newPage.isSkipPageAnimation ? Vector3.zero : outSidePos;

                    // Coming, _currentDisplayConetentLayer can't be null
                    if (oldPage.IsRootPage)
                    {
                        oldPage.willDisappear(true, newPage);
                        EventDelegate.Add(NavBar.Instance.navBackButton.eventTrigger.onClick, OnBackButtonTapped);

                        // The world map is shown without the freeze layer over the root.
                        if (!(newPage is WorldMap))
                        {
                            StartCoroutine(setFreezeLayer(true));
                        }

                        yield return StartCoroutine(NavBar.Instance.pre_ChangeTitleAnimation(oldPage));

                        NavBar.Instance.UIMode = newPage.StartupUIMode;
                        NavBar.Instance.TitleBarMode = newPage.StartupTitleUIMode;

                        bool needDelayPlaySound = false;
                        // After a summon has taken place on the summon page, the page-change sound
                        // is not played here.
                        if(oldPage is SummonPageController)
                        {
                            SummonPageController summon = oldPage as SummonPageController;
                            if(summon != null && summon.hadSummon == true)
                            {
                                needDelayPlaySound = true;
                            }
                        }
                        if(needDelayPlaySound==false)
                        {
                            SoundManger.PlaySound(SoundManger.SoundEffectType.page_change);
                        }
                    }
                    else
                    {
                        oldPage.willDisappear(true, newPage);
                        yield return StartCoroutine(NavBar.Instance.pre_ChangeTitleAnimation(oldPage));
                        NavBar.Instance.UIMode = newPage.StartupUIMode;
                        NavBar.Instance.TitleBarMode = newPage.StartupTitleUIMode;
                        yield return new WaitForSeconds(_titleBarNextStepDelay);
                        SoundManger.PlaySound(SoundManger.SoundEffectType.page_change);
                        if (oldPage.pageMoveIn)
                        {
                            // A page with isSkipPageAnimation is moved to the origin instead of
                            // off-screen.
                            CommonMethod.moveTo(oldPage.gameObject, oldPage.isSkipPageAnimation ? Vector3.zero : outSidePos, _animationDuration, 0, UITweener.Style.Once, UITweener.Method.Linear, null);
                            yield return new WaitForSeconds(_animationDuration);
                        }
                        oldPage.didDisappear();
                        if (!samePage)
                        {
                            oldPage.gameObject.SetActive(false);
                        }
                    }

                    if (newPage.isSkipPageAnimation == false)
                    {
                        CommonMethod.moveTo(newPanel.gameObject, Vector3.zero, _animationDuration, 0, UITweener.Style.Once, UITweener.Method.Linear, null);
                    }

                    // Full-screen pages keep the current nav bar navigate mode and skip both the
                    // animation wait and the title-in animation.
                    if (newPage.StartupUIMode != NavBar.NavBarMode._6FullScreen)
                    {
                        NavBar.Instance.SetNavigateMode(NavBar.NavigateMode.NavigationPage, newPage.BackButtonUIMode);
                        yield return new WaitForSeconds(_animationDuration + _titleBarNextStepDelay);
                        yield return StartCoroutine(NavBar.Instance.pro_ChangeTitleAnimation(newPage, newPage.Title));

                    }
                    setupTouchBlocker(false);
                    if (newPage != null)
                    {
                        newPage.didAppear();
                        newPage.restorePageActionImplementation();
                    }
                    NavBar.Instance.DisableBlocker();

                    StartCoroutine(setFreezeLayer(false));

                    if (limitedBuffer)
                    {
                        if (_navPagesList.Count > NAV_LIST_MAX_BUFFER_SIZE)
                        {
                            // With the root at index 0, index 1 is the oldest pushed page.
                            // removePageFromList also takes it out of layerList and stores or
                            // destroys it.
                            PageControllerBase removePage = _navPagesList[NAV_LIST_REMOVE_INDEX];
                            removePageFromList(removePage);
                        }
                    }

                    if (RootContentLayer != null)
                    {
                        if (newPage.IsRootPage)
                        {

                        }
                        else
                        {
                            // The root is deactivated only after the push completes; popping back
                            // to it reactivates it.
                            if (RootContentLayer.gameObject.activeSelf)
                            {
                                RootContentLayer.gameObject.SetActive(false);
                            }
                        }
                    }
                }
            }
        }

        _pageBlocker2.SetActive(false);
    }

    /// <summary>
    /// Removes a page from both stacks wherever it sits, then stores or destroys it; null is
    /// ignored.
    /// </summary>
    private void removePageFromList(PageControllerBase page)
    {
        if (page != null)
        {
            layerList.Remove(page.gameObject);
            _navPagesList.Remove(page);
            StoreOrDestroy(page);
        }
    }

    /// <summary>
    /// Unwinds the whole stack to the root and needs more than one entry in _navPagesList. Only the
    /// top page gets willDisappear and slides out, to 10 units past the right edge. Every page
    /// above index 0 is then stored or destroyed, and both lists are rebuilt with the root alone.
    /// One frame after the touch blocker drops, the root receives BackFromPagesBackButton.
    /// </summary>
    protected IEnumerator popToRoot()
    {
        TutorialControl.Hide();
        if (_navPagesList.Count > 1)
        {

            PageControllerBase returnLayer = RootContentLayer;
            PageControllerBase oldPage = _currentDisplayConetentLayer;
            PageControllerBase newPage = returnLayer;
            UIPanel oldPanel = oldPage.GetComponent<UIPanel>();
            UIPanel returnPanel = returnLayer.GetComponent<UIPanel>();

            _currentDisplayConetentLayer = newPage;
            returnLayer.gameObject.SetActive(true);

            setupTouchBlocker(true);

            Vector3 newPagePos = new Vector3(_screenWidth + 10, 0, 0);

            yield return StartCoroutine(NavBar.Instance.pre_ChangeTitleAnimation(oldPage));
            NavBar.Instance.UIMode = returnLayer.StartupUIMode;
            NavBar.Instance.TitleBarMode = returnLayer.StartupTitleUIMode;
            yield return new WaitForSeconds(_titleBarNextStepDelay);
            oldPage.willDisappear(false, returnLayer);
            SoundManger.PlaySound(SoundManger.SoundEffectType.page_change);
            if (oldPage.pageMoveIn)
            {
                CommonMethod.moveTo(oldPanel.gameObject, newPagePos, _animationDuration, 0);
            }

            if (newPage == RootContentLayer)
            {
                NavBar.Instance.SetNavigateMode(NavBar.NavigateMode.RootPage, newPage.BackButtonUIMode);
                yield return new WaitForSeconds(_animationDuration);
                // The loop starts at 1 so the root at index 0 is kept.
                for (int i = 1; i < _navPagesList.Count; i++)
                {
                    layerList.Remove(_navPagesList[i].gameObject);
                    StoreOrDestroy(_navPagesList[i]);
                }
                _navPagesList.Clear();
                _navPagesList.Add(RootContentLayer);
                layerList.Add(RootContentLayer.gameObject);
                StartCoroutine(setFreezeLayer(false));
                newPage.didAppear();

                yield return new WaitForSeconds(_titleBarNextStepDelay);
                yield return StartCoroutine(NavBar.Instance.pro_ChangeTitleAnimation(newPage, newPage.Title));
                NavBar.Instance.DisableBlocker();
            }

            setupTouchBlocker(false);


            yield return null;
            // Sent to the page and all its children; DontRequireReceiver avoids an error when no
            // component handles it.
            newPage.BroadcastMessage("BackFromPagesBackButton", SendMessageOptions.DontRequireReceiver);
        }

        yield return null;
    }

    public void PopCurrentLayer()
    {
        StartCoroutine(popContentLayer());
    }

    /// <summary>
    /// Pops one page, returning to the second-to-last entry. canCloseThisPage can veto the pop
    /// before any state changes. The page is removed from both lists and the target is made current
    /// and active, then the old page slides out while the target gets WillBeBack and a music check.
    /// Returning to the root switches the nav bar to root mode and drops the freeze layer.
    /// Returning to another page slides that page back to the origin when it uses pageMoveIn.
    /// Unused assets are unloaded at the end when the popped page asks for it.
    /// </summary>
    protected IEnumerator popContentLayer()
    {
        TutorialControl.Hide();
        bool unLoadUnuseAsset = false;
        if (_navPagesList.Count > 1)
        {
            PageControllerBase returnLayer = _navPagesList[_navPagesList.Count - 2];
            if (!_currentDisplayConetentLayer.canCloseThisPage())
            {
                yield break;
            }

            PageControllerBase oldPage = _currentDisplayConetentLayer;
            PageControllerBase newPage = returnLayer;

            bool samePage = newPage.GetInstanceID() == oldPage.GetInstanceID();

            UIPanel oldPanel = oldPage.GetComponent<UIPanel>();
            UIPanel returnPanel = returnLayer.GetComponent<UIPanel>();

            _navPagesList.Remove(oldPage);
            layerList.Remove(oldPage.gameObject);
            _currentDisplayConetentLayer = newPage;
            returnLayer.gameObject.SetActive(true);

            setupTouchBlocker(true);

            Vector3 newPagePos = new Vector3(_screenWidth + 10, 0, 0);
            yield return StartCoroutine(NavBar.Instance.pre_ChangeTitleAnimation(oldPage));
            yield return new WaitForSeconds(_titleBarNextStepDelay);
            oldPage.willDisappear(false, returnLayer);

            SoundManger.PlaySound(SoundManger.SoundEffectType.page_change);

            if (oldPage.pageMoveIn)
            {
                CommonMethod.moveTo(oldPanel.gameObject, newPagePos, _animationDuration, 0);
            }
            newPage.WillBeBack();

            HandleMenuBGM(newPage, oldPage);
            if (newPage == RootContentLayer)
            {
                NavBar.Instance.SetNavigateMode(NavBar.NavigateMode.RootPage, newPage.BackButtonUIMode);
                yield return new WaitForSeconds(_animationDuration);
                // When the same instance is both the old and the return page, it stays alive
                // because it is still being shown.
                if (!samePage)
                {

                    unLoadUnuseAsset = oldPage.needUnLoadUnuseAsset;
                    StoreOrDestroy(oldPage);
                }

                StartCoroutine(setFreezeLayer(false));
                newPage.didAppear();
                yield return new WaitForSeconds(_titleBarNextStepDelay);

                NavBar.Instance.UIMode = returnLayer.StartupUIMode;
                NavBar.Instance.TitleBarMode = returnLayer.StartupTitleUIMode;
                yield return StartCoroutine(NavBar.Instance.pro_ChangeTitleAnimation(newPage, newPage.Title));
            }
            else
            {
                yield return new WaitForSeconds(_animationDuration);
                if (!samePage)
                {

                    unLoadUnuseAsset = oldPage.needUnLoadUnuseAsset;
                    StoreOrDestroy(oldPage);
                }
                if (returnLayer.pageMoveIn)
                {
                    CommonMethod.moveTo(returnLayer.gameObject, Vector3.zero, _animationDuration, 0);
                }
                yield return new WaitForSeconds(_animationDuration);
                newPage.didAppear();

                yield return new WaitForSeconds(_titleBarNextStepDelay);
                NavBar.Instance.UIMode = returnLayer.StartupUIMode;
                NavBar.Instance.TitleBarMode = returnLayer.StartupTitleUIMode;
                yield return StartCoroutine(NavBar.Instance.pro_ChangeTitleAnimation(newPage, newPage.Title));

            }

            setupTouchBlocker(false);


            yield return null;
            newPage.BroadcastMessage("BackFromPagesBackButton", SendMessageOptions.DontRequireReceiver);
            NavBar.Instance.DisableBlocker();
        }

        if (unLoadUnuseAsset == true)
        {
            Resources.UnloadUnusedAssets();
        }

        yield return null;
    }

    //#Layer
    private int currentPopupPageSortOrder = PopupPageSortOrderBase;

    public List<PopupPageContainer> popUpPageList = new List<PopupPageContainer>();

    private const int PopupPageSortOrderBase = 200;

    public int NextPopupPageSortOrder
    {
        get
        {
            // Only reads the next order; addPopUpPage is what advances the counter.
            return currentPopupPageSortOrder + 10;
        }
    }

    public void addPopUpPage(PopupPageContainer popUpPage)
    {
        popUpPageList.Add(popUpPage);
        layerList.Add(popUpPage.gameObject);
        UIPanel panel = popUpPage.GetComponent<UIPanel>();
        if (panel != null)
        {
            // Shifts the popup by the gap between the target order and its panel's current order.
            // For example, a panel at 5 with a next order of 210 is shifted by 205.
            int orderAdd = NextPopupPageSortOrder - panel.sortingOrder;
            Utility.AddRenderOrder(popUpPage.gameObject, orderAdd);
        }
        else
        {
            Utility.ResetRenderOrder(popUpPage.gameObject, NextPopupPageSortOrder);
        }

        currentPopupPageSortOrder = NextPopupPageSortOrder;
    }

    /// <summary>
    /// Closes the given popup and every popup opened after it, lowering the sort counter by 10 per
    /// entry. Popups without destroyAfterClose leave both lists but stay in the scene. A popup not
    /// in the list is ignored.
    /// </summary>
    public void removePopupPage(PopupPageContainer popUpPage)
    {
        if (popUpPageList.Contains(popUpPage))
        {
            int index = popUpPageList.IndexOf(popUpPage);
            int delCnt = popUpPageList.Count - index;

            for (int i = index; i < popUpPageList.Count; i++)
            {
                PopupPageContainer popup = popUpPageList[i];
                if (popup == null)
                {
                    // A destroyed popup's entry in layerList is also null, so one null entry is
                    // removed in its place.
                    layerList.Remove(null);
                }
                else
                {
                    layerList.Remove(popup.gameObject);
                    if (popup.destroyAfterClose)
                    {
                        GameObject.Destroy(popup.gameObject);
                    }
                }

                currentPopupPageSortOrder -= 10;
            }

            popUpPageList.RemoveRange(index, delCnt);
        }
    }

    /// <summary>
    /// Destroys every remaining popup, whatever its destroyAfterClose setting, and resets the sort
    /// counter to 200.
    /// </summary>
    public void removeAllPopupPage()
    {
        foreach (PopupPageContainer popUpPage in popUpPageList)
        {
            if (popUpPage != null)
            {
                layerList.Remove(popUpPage.gameObject);
                GameObject.Destroy(popUpPage.gameObject);
            }
        }

        popUpPageList.Clear();
        currentPopupPageSortOrder = PopupPageSortOrderBase;
    }

    /// <summary>
    /// Invokes the dismissal callback, then restores the nav bar mode captured in Start if it has
    /// changed, and animates the saved title back onto the current page once.
    /// </summary>
    private void onDismissed()
    {
        if (OnNavPageControllerDismissed != null)
        {
            OnNavPageControllerDismissed();
        }

        if (NavBar.Instance != null)
        {
            Utility.Log("_previousNavBarMode: " + _previousNavBarMode);
            if (_previousNavBarMode != NavBar.Instance.UIMode)
            {
                NavBar.Instance.SetUIMode(_previousNavBarMode);
            }

            if (_previousTitle != null && _previousTitle.Length > 0)
            {
                titleCoroutine = StartCoroutine(NavBar.Instance.changeTitle(_currentDisplayConetentLayer, _previousTitle));
                _previousTitle = null;
            }
        }
    }

    Coroutine titleCoroutine = null;

    /// <summary>
    /// Shows or hides the freeze layer at once, with no fade. When shown, it becomes a sibling of
    /// the current page, with a sorting order one above the root and a depth three above the root's
    /// sorting order, so it covers the root but stays under pushed pages at root plus two.
    /// </summary>
    public void SetFreezeLayer(bool isOn)
    {
        if (RootContentLayer != null && freezeLayer != null)
        {
            if (isOn)
            {
                freezeLayer.SetActive(true);
                freezeLayer.transform.parent = _currentDisplayConetentLayer.transform.parent;

                if (freezeLayerPanel == null)
                {
                    freezeLayerPanel = freezeLayer.GetComponent<UIPanel>();
                }
                UIPanel oldRootPanel = RootContentLayer.GetComponent<UIPanel>();
                freezeLayerPanel.sortingOrder = oldRootPanel.sortingOrder + 1;
                freezeLayerPanel.alpha = 1.0f;
                freezeLayerPanel.depth = oldRootPanel.sortingOrder + 3;
            }
            else
            {
                freezeLayer.transform.parent = this.transform;
                if (freezeLayerPanel != null)
                {
                    freezeLayerPanel.alpha = 0;
                }
                freezeLayer.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Fading counterpart of SetFreezeLayer, using the same placement and order rules.
    /// </summary>
    private IEnumerator setFreezeLayer(bool isOn)
    {
        if (RootContentLayer != null && freezeLayer != null)
        {
            UIPanel oldRootPanel = RootContentLayer.GetComponent<UIPanel>();
            if (isOn)
            {
                freezeLayer.SetActive(true);
                freezeLayer.transform.parent = _currentDisplayConetentLayer.transform.parent;

                if (freezeLayerPanel == null)
                {
                    freezeLayerPanel = freezeLayer.GetComponent<UIPanel>();
                }
                freezeLayerPanel.sortingOrder = oldRootPanel.sortingOrder + 1;
                freezeLayerPanel.depth = oldRootPanel.sortingOrder + 3;
                // The fade-in starts only when the layer is nearly transparent, so turning it on
                // while it is already shown does not restart the fade.
                if (freezeLayerPanel.alpha < 0.1f)
                {
                    freezeLayerPanel.alpha = 0f;
                    CommonMethod.faldInOut(freezeLayer, 1, _animationDuration, 0, UITweener.Style.Once, UITweener.Method.Linear);
                    yield return new WaitForSeconds(_animationDuration);
                }
            }
            else
            {
                freezeLayer.transform.parent = this.transform;
                // The fade-out is skipped when the layer is already almost invisible; the layer is
                // deactivated either way.
                if (freezeLayerPanel != null && freezeLayerPanel.alpha > 0.1f)
                {
                    CommonMethod.faldInOut(freezeLayer, 0, _animationDuration, 0, UITweener.Style.Once, UITweener.Method.Linear);
                    yield return new WaitForSeconds(_animationDuration);
                }
                freezeLayer.SetActive(false);
            }
        }

        yield return null;
    }

    /// <summary>
    /// Fades a full-cover mask in or out over one animation duration. While on, it sits under the
    /// main scene's controller container at sorting order and depth 99. Its color is white when the
    /// current page asks for White and black for any other value. When off, it returns under the
    /// manager and is deactivated after the fade.
    /// </summary>
    private IEnumerator setChangingBlackLayer(bool isOn)
    {
        if (RootContentLayer != null && pageChangingBlackLayer != null)
        {
            if (isOn)
            {
                pageChangingBlackLayer.SetActive(true);
                if (_maskSprite != null)
                {
                    if (_currentDisplayConetentLayer.TransitionMaskColor == PagesManagerLayerMaskColor.White)
                    {
                        _maskSprite.color = Color.white;
                    }
                    else
                    {
                        _maskSprite.color = Color.black;
                    }
                }
                pageChangingBlackLayer.transform.parent = MainSceneController.Instance._controllerContainer.transform;
                UIPanel panelPageChangingBlackLayer = pageChangingBlackLayer.GetComponent<UIPanel>();
                panelPageChangingBlackLayer.sortingOrder = 99;
                panelPageChangingBlackLayer.alpha = 0f;
                panelPageChangingBlackLayer.depth = 99;
                CommonMethod.faldInOut(pageChangingBlackLayer, 1, _animationDuration, 0, UITweener.Style.Once, UITweener.Method.Linear);
                yield return new WaitForSeconds(_animationDuration);
            }
            else
            {
                pageChangingBlackLayer.transform.parent = this.transform;
                CommonMethod.faldInOut(pageChangingBlackLayer, 0, _animationDuration, 0, UITweener.Style.Once, UITweener.Method.Linear);
                yield return new WaitForSeconds(_animationDuration);
                pageChangingBlackLayer.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Toggles the object that catches input during transitions; every push and pop turns it on at
    /// the start and off at the end.
    /// </summary>
    public void setupTouchBlocker(bool isShow)
    {
        if (_touchBlocker != null)
        {
            _touchBlocker.SetActive(isShow);
        }
    }

    /// <summary>
    /// Recycle Controlling finger. Divert from BlockingPageController
    /// </summary>
    internal static void RecycleFinger()
    {
        // Hides the block page controller returned by TutorialControl on the running game's page
        // manager, when one is set.
        var pageMgr = MainGameController.RunningGame.pageManager;
        if (pageMgr.TutorialControl != null)
        {
            pageMgr.TutorialControl.Hide();
        }
    }
}
