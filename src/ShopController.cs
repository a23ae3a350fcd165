using UnityEngine;

/// <summary>
/// The shop root page from the bottom bar. It shows one of its tabs: the store (which restocks
/// hourly, see Utility.CheckStoreRefreshed), the gem shop or the packages. Kept for reuse when
/// another root page replaces it.
/// </summary>
public class ShopController : PageControllerBase
{
    public enum Tab
    {
        Store,
        Gem,
        Package,
    }

    public static ShopController instance;

    public GameObject storeTab;
    public GameObject gemTab;
    public GameObject packageTab;

    public Tab currentTab = Tab.Store;
    /// <summary>The package list page that the package banners open.</summary>
    public GameObject packageListPagePrefab;
    /// <summary>The package detail popup last opened from a banner (set at run time, not in the prefab).</summary>
    [System.NonSerialized]
    public PackageDetailPopup packagePopup;

    public override void pageSignature()
    {
        signature = PageSignature.ShopPage;
    }

    public override void Awake()
    {
        instance = this;
        isRootPage = true;
        destroyWhenPop = false;
        startupUIMode = NavBar.NavBarMode._7HiddenTitleOnly;
        title = "shop";
        base.Awake();
        ShowTab(currentTab);
    }

    public override void didAppear()
    {
        base.didAppear();
        if (MainSceneController.Instance != null)
        {
            MainSceneController.Instance.currentPage = MenuPageEnum.Shop;
        }
        if (currentTab == Tab.Store)
        {
            Utility.MarkStoreSeen();
            if (NavBar.Instance != null)
            {
                NavBar.Instance.ShowStoreRefreshed();
            }
        }
    }

    public void ShowTab(Tab tab)
    {
        currentTab = tab;
        if (storeTab != null) storeTab.SetActive(tab == Tab.Store);
        if (gemTab != null) gemTab.SetActive(tab == Tab.Gem);
        if (packageTab != null) packageTab.SetActive(tab == Tab.Package);
        if (tab == Tab.Store && alreadyAppear)
        {
            Utility.MarkStoreSeen();
        }
    }

    public void MoveToGemShop()
    {
        ShowTab(Tab.Gem);
    }

    public void GemShopOnClick()
    {
        ShowTab(Tab.Gem);
    }

    public void OnClick_StoreTab()
    {
        ShowTab(Tab.Store);
    }

    public void OnClick_GemTab()
    {
        ShowTab(Tab.Gem);
    }

    public void OnClick_PackageTab()
    {
        ShowTab(Tab.Package);
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }
}
