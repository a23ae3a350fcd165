using System.Collections;
using UnityEngine;

/// <summary>
/// Runs the main scene. MainGameController creates it once "MainGameScene" is loaded; it then
/// builds what the scene held: the "UI Root" (UIRoot + UIPanel) with its screen anchors, the page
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
    /// closes the loading screen.
    /// </summary>
    IEnumerator Start()
    {
        yield return null;
        MainPageController main = GetMainPage();
        pagesManager.PushNewNavPageLayer(main, _controllerContainer.transform, false);
        currentPage = MenuPageEnum.Main;
        while (main != null && !main.alreadyAppear)
        {
            yield return null;
        }
        SceneLoading.Close();
        Utility.hideFullLoadingIndicator();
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
        Wire(bar.iconShop, OnClick_PageShop);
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

    ShopController GetShopPage()
    {
        if (pageShop == null)
        {
            pageShop = Object.Instantiate(Resources.Load("Prefabs/Pages/Shop") as GameObject);
            pageShop.name = "Shop";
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
    /// The player's profile opens from the top bar; the profile page is not among the game's
    /// files, so this only notes the tap.
    /// </summary>
    public void ShowProfile()
    {
        Utility.Trace("Show profile of " + MainGameController.RunningGame.playerInfo.PlayerName);
    }

    /// <summary>
    /// Closes the settings panel if one is open and tells whether the caller may go on (true when
    /// none was open). The settings panel is not among the game's files, so none is ever open.
    /// </summary>
    public bool CloseSetting()
    {
        return true;
    }
}
