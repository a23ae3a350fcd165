using System.Collections;
using System.Linq;
using UnityEngine;

/// <summary>
/// Runs the main scene. MainGameController creates it once "MainGameScene" is loaded; it then
/// builds what the scene held: the "UI Root" (UIRoot + UIPanel, its UI camera) with its screen anchors, the page
/// container and store, PagesManager and the NavBar (top, bottom and title bars) from their
/// prefabs, and finally the main page as PagesManager's root page, closing the loading screen.
/// The bottom bar's icons switch the root pages through the OnClick_Page* handlers.
/// </summary>
public class MainSceneController : MonoBehaviour
{
    public static MainSceneController Instance;

    public const string UIRootName = "UI Root";
    public const int ScreenWidth = 640;
    public const int ScreenHeight = 1136;

    public UIRoot uiRoot;
    public ScreenAnchor ScreenAnchor;
    /// <summary>Parent of the root pages.</summary>
    public GameObject _controllerContainer;
    /// <summary>Inactive parent of the pages kept for reuse (destroyWhenPop false).</summary>
    public Transform pageStore;
    public PagesManager pagesManager;
    public NavBar navBar;
    public AssetBundle bundleTower;

    public GameObject pageMain;
    public GameObject pageShop;

    public MenuPageEnum currentPage = MenuPageEnum.Main;
    /// <summary>Chat hooks ChatSocket calls: a private message (user id, error code), a room message, a talk.</summary>
    public System.Action<string, string> ReceviceFriendChatCallBack;
    public System.Action ReceviceCallBack;
    public System.Action TalkCallBack;
    public bool blockBackButton;

    void Awake()
    {
        Instance = this;
        BuildUIRoot();
        pagesManager = InstantiateUI("Prefabs/PagesManager", "PagesManager").GetComponent<PagesManager>();
        MainGameController.RunningGame.pageManager = pagesManager;
        navBar = InstantiateUI("Prefabs/NavBar", "NavBar").GetComponent<NavBar>();
        WireBottomBar();
        WireSortButton();
        BuildSceneParts();
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    /// <summary>
    /// Once every part has woken, shows the main page as the root page and, when it has appeared,
    /// closes the loading screen; back from a battle, it then opens the page the battle came from.
    /// </summary>
    IEnumerator Start()
    {
        yield return null;
        SoundManger.PlayBackgroundMusic(SoundManger.MainSceneBackgroundMusicName);
        MainPageController main = GetMainPage();
        pagesManager.PushNewNavPageLayer(main, _controllerContainer.transform, false);
        currentPage = MenuPageEnum.Main;
        while (main != null && !main.alreadyAppear)
        {
            yield return null;
        }
        SceneLoading.Close();
        Utility.hideFullLoadingIndicator();
        // The chat and co-op sockets connect to the servers of the player's server group and register.
        ChatSocket.Instance.Register();
        GlobalSocket.Instance.Register();
        CountDownFreeDraw();
        yield return OpenRestoredPage(main);
    }

    /// <summary>
    /// Back from a battle, opens the root page the restore names the way its entry does (the
    /// stage's chapter map, explore, death match, the PvP tower through its member selection, a
    /// god's level-up); the page's own restore handling does the rest.
    /// </summary>
    IEnumerator OpenRestoredPage(MainPageController main)
    {
        RestorePageAction restore = MainGameController.RunningGame.RestorePageAction;
        // The root joins the page list only after its didAppear.
        while (restore.PageId != RestorePageId.Void && !pagesManager.navPagesList.Contains(main))
            yield return null;
        switch (restore.PageId)
        {
            case RestorePageId.Story:
                // The map fetches its chapter anew whenever it shows a difficulty, so the stage is found by its id.
                string stageId = ((StageObject)restore.Info["stage"]).StageId;
                ChapterData chapter = MainGameController.RunningGame.dict_MapGroup.Values.SelectMany(d => d.Values).FirstOrDefault(c => c.StageList.Exists(s => s.StageId == stageId));
                if (chapter != null)
                    LoadGroupMap(chapter.groupId.ToString(), chapter.difficulty, PagesManagerLayerMaskColor.Black);
                else
                    MainGameController.RunningGame.RestorePageActionEnd();
                break;
            case RestorePageId.Explore:
                main.OpenExplore();
                break;
            case RestorePageId.DeathMatch:
                main.OpenDeathMatch(0);
                break;
            case RestorePageId.PVP_Tower:
                main.OpenPVPTower();
                PVPTowerMemberSelectionPage selection;
                while ((selection = pagesManager.navPagesList.LastOrDefault() as PVPTowerMemberSelectionPage) == null)
                    yield return null;
                selection.OnEnterGame();
                break;
            case RestorePageId.GodLevelUp:
                GodLevelUpPage godPage = Instantiate(Resources.Load("Prefabs/Pages UI/GodLevelUpPage") as GameObject).GetComponent<GodLevelUpPage>();
                godPage.importGodData(MainGameController.RunningGame.playerInfo.GodPetList[(string)restore.Info["god_id"]]);
                pagesManager.PushNewNavPageLayer(godPage);
                break;
        }
    }

    void BuildUIRoot()
    {
        GameObject rootObj = new GameObject(UIRootName);
        rootObj.layer = LayerMask.NameToLayer("UI");
        uiRoot = rootObj.AddComponent<UIRoot>();
        uiRoot.scalingStyle = UIRoot.Scaling.Constrained;
        uiRoot.manualWidth = ScreenWidth;
        uiRoot.manualHeight = ScreenHeight;
        uiRoot.fitWidth = true;
        uiRoot.fitHeight = true;
        rootObj.AddComponent<UIPanel>();
        // The UI camera, under which short alerts (PopupAlert) show.
        GameObject cameraObj = NGUITools.AddChild(rootObj);
        cameraObj.name = "Camera";
        cameraObj.AddComponent<Camera>();
        cameraObj.AddComponent<UICamera>();

        ScreenAnchor = NGUITools.AddChild<ScreenAnchor>(rootObj);
        ScreenAnchor.name = "ScreenAnchor";
        float height = uiRoot.activeHeight;
        ScreenAnchor.Refresh(height * Screen.width / Screen.height, height);

        _controllerContainer = NGUITools.AddChild(rootObj);
        _controllerContainer.name = "Pages";
        GameObject store = NGUITools.AddChild(rootObj);
        store.name = "PageStore";
        store.SetActive(false);
        pageStore = store.transform;
    }

    GameObject InstantiateUI(string prefabPath, string objectName)
    {
        GameObject go = NGUITools.AddChild(uiRoot.gameObject, Resources.Load(prefabPath) as GameObject);
        go.name = objectName;
        return go;
    }

    /// <summary>Each bottom-bar icon switches to its root page when tapped.</summary>
    void WireBottomBar()
    {
        NavBottomBar bar = navBar.navBottomBar;
        if (bar == null)
        {
            return;
        }
        Wire(bar.iconMain, OnClick_PageMain);
        Wire(bar.iconTeam, OnClick_PageTeam);
        Wire(bar.iconSummon, OnClick_PageSummon);
        Wire(bar.iconShop, OnClick_PageShop);
        Wire(bar.iconGuild, OnClick_PageGuild);
        Wire(bar.iconFriend, OnClick_PageFriend);
    }

    /// <summary>
    /// The title bar's sort button is the nav bar's sort-filter button, which opens the sort popup
    /// of the page shown.
    /// </summary>
    void WireSortButton()
    {
        NavTitleBar title = navBar.navTitleBar;
        if (title == null || title.sortFilter == null)
        {
            return;
        }
        navBar.sortFilterButton = title.sortFilter;
        UIEventListener.Get(title.sortBtn.button.gameObject).onClick = go => title.sortFilter.clicked();
    }

    static void Wire(UIWidget icon, System.Action handler)
    {
        if (icon != null)
        {
            UIEventListener.Get(icon.gameObject).onClick = go => handler();
        }
    }

    MainPageController GetMainPage()
    {
        if (pageMain == null)
        {
            pageMain = Object.Instantiate(Resources.Load("Prefabs/Pages/MainPage") as GameObject);
            pageMain.name = "MainPage";
        }
        return pageMain.GetComponent<MainPageController>();
    }

    /// <summary>The shop page; the scene holds it from the start, kept in the page store until shown.</summary>
    ShopController GetShopPage()
    {
        if (pageShop == null)
        {
            pageShop = Object.Instantiate(Resources.Load("Prefabs/Pages/Shop") as GameObject);
            pageShop.name = "Shop";
            pageShop.GetComponent<ShopController>();
            pageShop.transform.SetParent(pageStore, false);
        }
        return pageShop.GetComponent<ShopController>();
    }

    /// <summary>
    /// Makes page the root page unless it already is; pages stacked on the current root are
    /// dropped with it.
    /// </summary>
    void SwitchRoot(PageControllerBase page, MenuPageEnum menu)
    {
        if (StoryPlayer.isShow || blockBackButton)
        {
            return;
        }
        if (pagesManager.RootContentLayer == page)
        {
            if (pagesManager.navPagesList.Count > 1)
            {
                pagesManager.PopAllToRoot();
            }
            return;
        }
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_footer);
        currentPage = menu;
        pagesManager.PushNewNavPageLayer(page);
    }

    public void OnClick_PageMain()
    {
        SwitchRoot(GetMainPage(), MenuPageEnum.Main);
    }

    public void OnClick_PageShop()
    {
        SwitchRoot(GetShopPage(), MenuPageEnum.Shop);
    }

    /// <summary>
    /// The player's profile opens from the top bar. The profile page is not among the game's
    /// files, but its name edit is: a text editor holding the player's name, filtered as it is
    /// typed (Config.MessageRule), whose confirm renames the player for Config.renameCost gems;
    /// the server's answer carries the new name, and the editor closes.
    /// </summary>
    public void ShowProfile()
    {
        PlayerData player = MainGameController.RunningGame.playerInfo;
        GameObject go = CommonMethod.ShowPopUpPage(Resources.Load("Prefabs/Pages UI/TextEditorPopup") as GameObject);
        TextEditorPopup editor = go.GetComponent<TextEditorPopup>();
        EventDelegate.Add(editor._input.onChange, editor.onInputFieldChanged);
        editor.SetDefaultText(player.PlayerName);
        editor.OnTextUpdated = (text, success) =>
        {
            if (string.IsNullOrEmpty(text) || text == player.PlayerName)
            {
                return;
            }
            Utility.ShowConfirmPurchaseDialog(Localization.Get("popup_purchase_confirm"), Localization.Get("renameConfirm"), RewardType.Gem, Config.renameCost, "", () =>
            {
                Hashtable param = new Hashtable();
                param.Add("name", text);
                APIRequest.APICall(APIPath.ChangeNickname, NetworkHandler.HTTP_METHOD_POST, param, response => success());
            });
        };
    }

    /// <summary>
    /// Closes the settings panel if one is open and tells whether the caller may go on (true when
    /// none was open). The settings panel is not among the game's files, so none is ever open.
    /// </summary>
    public bool CloseSetting()
    {
        return true;
    }

    #region Scene parts
    public GameObject pageTeam;
    public GameObject pageSummon;
    public GameObject pageGuild;
    public GameObject pageFriend;
    /// <summary>The story overlay the story map plays stories on; hidden until Show.</summary>
    public StoryPlayer storyPlayer;
    /// <summary>Dimmed mask of the summon guide, shown once the guided summon ends.</summary>
    public GameObject _GuideMask;
    /// <summary>The column of in-game notices (co-op room invites).</summary>
    public NoticeCenter noticeCenter;
    /// <summary>Badge root of the team icon: a child under it is the pet prompt shown.</summary>
    public GameObject charPromptRoot;

    GameObject petDetail;
    GameObject godDetail;
    GameObject bossDetail;
    GameObject summonList;
    GameObject nonSummonList;
    GameObject godList;
    GameObject multiSummonPage;
    GameObject exploreTeamEditor;
    GameObject deathMatchTeamEditor;
    Coroutine freeDrawCountDown;

    /// <summary>The bottom bar's buttons that the tutorial clones to point at them.</summary>
    public UIWidget MainBtn
    {
        get { return navBar != null && navBar.navBottomBar != null ? navBar.navBottomBar.iconMain : null; }
    }

    public UIWidget CharacterBtn
    {
        get { return navBar != null && navBar.navBottomBar != null ? navBar.navBottomBar.iconTeam : null; }
    }

    void BuildSceneParts()
    {
        GameObject story = InstantiateUI("Prefabs/Other/StoryPlayer", "StoryPlayer");
        storyPlayer = story.GetComponent<StoryPlayer>();
        story.SetActive(false);

        _GuideMask = NGUITools.AddChild(uiRoot.gameObject);
        _GuideMask.name = "GuideMask";
        _GuideMask.SetActive(false);

        noticeCenter = InstantiateUI("Prefabs/Other/NoticeCenter", "NoticeCenter").GetComponent<NoticeCenter>();

        GameObject badgeParent = CharacterBtn != null ? CharacterBtn.gameObject : uiRoot.gameObject;
        charPromptRoot = NGUITools.AddChild(badgeParent);
        charPromptRoot.name = "CharPromptRoot";
        GetShopPage();
    }

    /// <summary>
    /// The page object of a prefab under Prefabs/Pages, made once and reused while it lives
    /// (forceNew makes a new one). Pages destroyed on pop are made again on the next call.
    /// </summary>
    GameObject GetPage(ref GameObject cache, string prefabName, bool forceNew = false)
    {
        if (cache == null || forceNew)
        {
            cache = Object.Instantiate(Resources.Load("Prefabs/Pages/" + prefabName) as GameObject);
            cache.name = prefabName;
        }
        return cache;
    }

    public GameObject GetPetDetail(bool forceNew = false) { return GetPage(ref petDetail, "PetDetailPage", forceNew); }
    public GameObject GetGodDetail() { return GetPage(ref godDetail, "GodDetailPage"); }
    public GameObject GetBossDetail() { return GetPage(ref bossDetail, "BossDetailPage"); }
    public GameObject GetSummonList(bool forceNew = false) { return GetPage(ref summonList, "CharacterBackpackPage", forceNew); }
    public GameObject GetNonSummonList() { return GetPage(ref nonSummonList, "CharacterBackpackPage_NonSummon"); }
    public GameObject GetGodList(bool forceNew = false) { return GetPage(ref godList, "GodsPackPage", forceNew); }
    public GameObject GetMultiSummonPage() { return GetPage(ref multiSummonPage, "SummonMultiResultPage", true); }
    public GameObject GetExploreTeamEditor() { return GetPage(ref exploreTeamEditor, "ExploreTeamArrangementPage"); }
    public GameObject GetDeathMatchTeamEditor(bool forceNew = false) { return GetPage(ref deathMatchTeamEditor, "DeathMatchTeamArrangementPage", forceNew); }

    /// <summary>Shows or hides the pages while a full-screen scene (the summon animation) plays over them.</summary>
    public static void ActivateMainScene(bool active)
    {
        if (Instance != null && Instance._controllerContainer != null)
        {
            Instance._controllerContainer.SetActive(active);
        }
    }
    #endregion

    #region Root pages
    public void OnClick_PageTeam()
    {
        SwitchRoot(GetRootPage<CharacterMenuControllerPage>(ref pageTeam, "CharacterMenu"), MenuPageEnum.Team);
    }

    public void OnClick_PageSummon()
    {
        SwitchRoot(GetRootPage<SummonPageController>(ref pageSummon, "SummonPage"), MenuPageEnum.Summon);
    }

    public void OnClick_PageGuild()
    {
        SwitchRoot(GetRootPage<GuildPageCotorller>(ref pageGuild, "GuildPage"), MenuPageEnum.Guild);
    }

    /// <summary>The co-op lobby, with the open rooms.</summary>
    public void OpenCoopLobby()
    {
        CoopLobbyPage.PushPage();
    }

    public void OnClick_PageFriend()
    {
        SwitchRoot(GetRootPage<FriendPagePanel>(ref pageFriend, "FriendPage"), MenuPageEnum.Friend);
    }

    T GetRootPage<T>(ref GameObject cache, string prefabName) where T : PageControllerBase
    {
        T page = GetPage(ref cache, prefabName).GetComponent<T>();
        page.IsRootPage = true;
        page.destroyWhenPop = false;
        return page;
    }

    /// <summary>
    /// Rebuilds the root view: the root pages made so far are dropped (made anew when next
    /// shown), the main page becomes the root, and then after runs (e.g. to reopen a page).
    /// </summary>
    public void SwitchRootView(System.Action after)
    {
        pagesManager.removeAllPopupPage();
        if (pagesManager.navPagesList.Count > 1)
        {
            pagesManager.PopAllToRoot();
        }
        foreach (GameObject page in new[] { pageTeam, pageSummon, pageGuild, pageFriend })
        {
            if (page != null && pagesManager.RootContentLayer != null && page != pagesManager.RootContentLayer.gameObject)
            {
                Destroy(page);
            }
        }
        OnClick_PageMain();
        if (after != null)
        {
            StartCoroutine(AfterRootSwitched(after));
        }
    }

    IEnumerator AfterRootSwitched(System.Action after)
    {
        while (pagesManager.RootContentLayer == null || pagesManager.RootContentLayer.gameObject != pageMain)
        {
            yield return null;
        }
        yield return null;
        if (pageSummon != null && pagesManager.RootContentLayer.gameObject != pageSummon)
        {
            Destroy(pageSummon);
            pageSummon = null;
        }
        after();
    }

    /// <summary>
    /// Opens the story map of chapterId at difficulty as the root page, fading through color.
    /// The chapter's data is read from (or fetched into) MainGameController.dict_MapGroup by the map.
    /// </summary>
    public static void LoadGroupMap(string chapterId, ChapterDifficulty difficulty, PagesManagerLayerMaskColor color)
    {
        if (Instance == null)
        {
            return;
        }
        GameObject go = Object.Instantiate(Resources.Load("Prefabs/Pages/ChapterMap") as GameObject);
        go.name = "ChapterMap";
        ChapterMap map = go.GetComponent<ChapterMap>();
        map.ChapterId = chapterId;
        map.currentDifficulty = difficulty;
        map.TransitionMaskColor = color;
        UserActivityStream.Instance.ViewPage("ChapterMap_View");
        Instance.pagesManager.PushNewNavPageLayer(map);
        map.ShowDifficluty(difficulty);
    }
    #endregion

    #region Checks
    /// <summary>
    /// A new server day since login makes the game log in again (the day's data is reset).
    /// Returns true when that happens, so the caller stops; showAlert tells the player first.
    /// </summary>
    public bool CheckNewDayRelogin(bool showAlert = true)
    {
        if (MainGameController.RunningGame == null || MainGameController.RunningGame.playerInfo == null || !GameTime.Instance.needDailyReset())
        {
            return false;
        }
        if (showAlert)
        {
            Utility.ShowAlertMessageBox(Localization.Get("notice"), Localization.Get("newDayRelogin"), "", MainGameController.ResetRunningGame);
        }
        else
        {
            MainGameController.ResetRunningGame();
        }
        return true;
    }

    /// <summary>
    /// Counts down to the player's next free draw and then marks it available, so the summon
    /// icon and page can offer it.
    /// </summary>
    public void CountDownFreeDraw()
    {
        if (freeDrawCountDown != null)
        {
            StopCoroutine(freeDrawCountDown);
        }
        freeDrawCountDown = StartCoroutine(FreeDrawCountDown());
    }

    IEnumerator FreeDrawCountDown()
    {
        PlayerData player = MainGameController.RunningGame.playerInfo;
        if (player == null || player.CanFreeDraw)
        {
            yield break;
        }
        while (player.NextFreeDraw > GameTime.Instance.ServerUnixForCountDown)
        {
            yield return new WaitForSeconds(1f);
        }
        player.CanFreeDraw = true;
        freeDrawCountDown = null;
    }

    /// <summary>Refreshes the pet prompts (of petId only, when given) and the team icon's badge.</summary>
    public void CheckCharactorPrompts(bool checkPets, bool forced, string petId = "")
    {
        PromptInspector inspector = MainGameController.RunningGame.petInspector;
        if (checkPets && inspector != null)
        {
            if (string.IsNullOrEmpty(petId))
            {
                inspector.checkPrompts();
            }
            else
            {
                inspector.checkSpecifyPrompt(petId);
            }
        }
        PromptRoot badge = charPromptRoot != null ? charPromptRoot.GetComponent<PromptRoot>() : null;
        if (badge != null)
        {
            badge.checkPrompt(forced);
        }
    }

    /// <summary>
    /// Points the tutorial finger at the bottom-bar icon that the current step goes on with.
    /// </summary>
    public static void CheckTutorialFingerBottomBar()
    {
        if (Instance == null || Instance.navBar == null || Instance.navBar.navBottomBar == null)
        {
            return;
        }
        NavBottomBar bar = Instance.navBar.navBottomBar;
        UIWidget icon = null;
        MenuPageEnum menu = MenuPageEnum.Main;
        switch (TutorialManager.CurrentTutorial.CurrentTutorialStep())
        {
            case TutorialStepID.DrawPet:
            case TutorialStepID.PetSummon:
            case TutorialStepID.PetSummon2:
            case TutorialStepID.GodPetSummon:
                icon = bar.iconSummon;
                menu = MenuPageEnum.Summon;
                break;
            case TutorialStepID.TeamUp:
            case TutorialStepID.TeamEdit:
            case TutorialStepID.PetLevelUp:
            case TutorialStepID.PetStarUp:
            case TutorialStepID.GodPetAddTeam:
                icon = bar.iconTeam;
                menu = MenuPageEnum.Team;
                break;
            case TutorialStepID.ReceiveGodPet:
            case TutorialStepID.ProStageBattle1:
                icon = bar.iconMain;
                break;
        }
        if (icon == null || Instance.currentPage == menu)
        {
            return;
        }
        Instance.pagesManager.TutorialControl.ShowFingerOnTarget(icon, TutorialManager.TutorialMode.Forcibly, null);
    }

    /// <summary>
    /// A copy of source placed over target, above the tutorial blocker, so the finger can point at
    /// it; tapping the copy taps target.
    /// </summary>
    public GameObject CloneForClone(GameObject source, GameObject target)
    {
        Transform parent = pagesManager.TutorialControl != null ? pagesManager.TutorialControl.transform : uiRoot.transform;
        GameObject clone = Object.Instantiate(source, parent);
        clone.name = source.name + "(Clone)";
        clone.transform.position = target.transform.position;
        clone.transform.localScale = source.transform.localScale;
        clone.SetActive(true);
        if (clone.GetComponent<UIWidget>() == null)
        {
            clone.AddComponent<UIWidget>();
        }
        UIEventListener.Get(clone).onClick = go =>
        {
            UIButton button = target.GetComponent<UIButton>();
            if (button != null)
            {
                EventDelegate.Execute(button.onClick);
            }
            UIEventListener listener = target.GetComponent<UIEventListener>();
            if (listener != null && listener.onClick != null)
            {
                listener.onClick(target);
            }
        };
        return clone;
    }

    /// <summary>Asks the server for new mails, so the mail badges show what the player was sent.</summary>
    public static void GetMails()
    {
        APIRequest request = new APIRequest(APIPath.GetNewMails, NetworkHandler.HTTP_METHOD_GET, null);
        request.dontShowError = true;
        APIRequester.Instance.SendAPIRequestWithResponse(request, response =>
        {
            if (NavBar.Instance != null && NavBar.Instance.navTopBar != null)
            {
                NavBar.Instance.navTopBar.Refresh();
            }
        }, (www, error) => { });
    }

    /// <summary>
    /// Takes the player to the part of the game a quest asks for: guild, summon, shop, the story
    /// map (questParam1 the chapter), mails; anything else shows the main page.
    /// </summary>
    public void QuestRediect(GameSystem system, int subSystem, string questParam1, string questParam2)
    {
        switch (system)
        {
            case GameSystem.GUILD:
                OnClick_PageGuild();
                break;
            case GameSystem.Summon:
                OnClick_PageSummon();
                break;
            case GameSystem.Mall:
                OnClick_PageShop();
                break;
            case GameSystem.BATTLE:
                LoadGroupMap(string.IsNullOrEmpty(questParam1) ? "1" : questParam1, ChapterDifficulty.Normal, PagesManagerLayerMaskColor.Black);
                break;
            case GameSystem.MAIL:
                GetMails();
                break;
            default:
                OnClick_PageMain();
                break;
        }
    }
    #endregion
}
