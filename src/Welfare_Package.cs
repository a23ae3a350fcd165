/*
 * Runs the periodic package page, where daily, weekly and monthly packages share one scroll list
 * behind a three-tab bar. CheckAvail records which of the three kinds currently have purchasable
 * packages, and Init uses those flags to move unused tabs into buttonPool and to pick the default
 * tab. Selecting a tab fills the list through GetPackage and starts a one-second UniRx timer that
 * keeps the reset countdown label current. That timer is stored in resetTimeCountDown and disposed
 * on tab change, page out and disable. Each package bar calls RefreshPackage after an action,
 * which rebuilds the current tab and its free-item red dot.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UniRx;
using UnityEngine;

public class Welfare_Package : WelfareSub
{
    private string bannerPath = "Welfare_TopBG_4.png";
    /// <summary>
    /// Set by CheckAvail when the matching package kind has something to buy; Init reads them.
    /// </summary>
    private bool day, week, month;
    public IDisposable resetTimeCountDown;
    public UILabel resetTextLabel;
    public UILabel resetTimeLabel;
    /// <summary>
    /// Index of the selected tab, reused by RefreshPackage to rebuild the same tab.
    /// </summary>
    public int packageType;
    public int defaultType;
    
    public TabBar tabBar;
    /// <summary>
    /// Red dots per tab, indexed like the tabs and the PackageType values.
    /// </summary>
    public GameObject[] freeNotifications;
    
    public UIScrollModule scrollModule;
    public Transform buttonPool;
    public UILabel dailyBtnLabel;
    public UILabel weeklyBtnLabel;
    public UILabel monthlyBtnLabel;

    public override string Title
    {
        get { return Localization.Get("welfare_package"); }
    }
    
    public override string FileBanner
    {
        get { return bannerPath; }
    }
    
    public override string FileCatalog
    {
        get { return "Welfare_11.png"; }
    }

    protected internal override IEnumerator CheckAvail()
    {
        yield return StartCoroutine(base.CheckAvail());
        
        if (MainGameController.GetCanBuyPeriodPackage(true, MallPeriodPackageSetting.PackageType.Daily, false).Count > 0)
        {
            day = true;
        }

        if (MainGameController.GetCanBuyPeriodPackage(true, MallPeriodPackageSetting.PackageType.Weekly, false).Count > 0)
        {
            week = true;
        }

        if (MainGameController.GetCanBuyPeriodPackage(true, MallPeriodPackageSetting.PackageType.Monthly, false).Count > 0)
        {
            month = true;
        }
        int dailyEventControl = 0;
        // The localized value acts as a switch: a number other than zero allows the page, zero
        // disables it, and text that does not parse as an integer disables it as well.
        if (int.TryParse(Localization.Get("DWM_event_control"), out dailyEventControl))
        {
            isAvail = (day || week || month) && System.Convert.ToBoolean(dailyEventControl);
        }
        else
        {
            isAvail = false;
        }
    }

    protected override IEnumerator Init()
    {
        yield return StartCoroutine(base.Init());
        
        resetTextLabel.text = Localization.Get("nextRefreshTime");
        
        dailyBtnLabel.text = Localization.Get("DailyPackage");
        weeklyBtnLabel.text = Localization.Get("WeeklyPackage");
        monthlyBtnLabel.text = Localization.Get("MonthlyPackage");

        page.topLoader.LoadTex("/menu/Welfare/Banner/" + FileBanner);
        // Tabs for kinds without packages are moved under buttonPool. When one tab goes, the
        // middle tab takes the sprite of the removed end tab.
        if (!day || !week || !month)
        {
            if (!day && week && month)
            {
                tabBar.TabBtns[0].transform.parent = buttonPool;
                tabBar.TabBtns[1].gameObject.GetComponent<UISprite>().spriteName = tabBar.TabBtns[0].gameObject.GetComponent<UISprite>().spriteName;
            }
            else if (day && !week && month)
            {
                tabBar.TabBtns[1].transform.parent = buttonPool;
            }
            else if (day && week && !month)
            {
                tabBar.TabBtns[2].transform.parent = buttonPool;
                tabBar.TabBtns[1].gameObject.GetComponent<UISprite>().spriteName = tabBar.TabBtns[2].gameObject.GetComponent<UISprite>().spriteName;
            }
            else
            {
                tabBar.TabBtns[0].transform.parent = buttonPool;
                tabBar.TabBtns[1].transform.parent = buttonPool;
                tabBar.TabBtns[2].transform.parent = buttonPool;
            }
        }
        

        // Picks the first kind that has packages: with no daily but some weekly packages, the
        // default is tab 1. It falls back to tab 0 when none have any.
        defaultType = day ? 0 : week ? 1 : month ? 2 : 0;
        scrollModule.ElementPrefab = Resources.Load("Prefabs/Event/EventPackageBar") as GameObject;
        StartCoroutine(scrollModule.initPool(7, UpdatePackageBar, 1, 2));
    }

    public override IEnumerator PageIn()
    {
        if (!PlayerPrefs.HasKey("Welfare11"))
        {
            PlayerPrefs.SetString("Welfare11", "1");
            PlayerPrefs.Save();
        }

        yield return StartCoroutine(base.PageIn());
        
        page.contentGrid.gameObject.SetActive(false);
        scrollModule.gameObject.SetActive(true);
        
        tabBar.OnTabBarSelected = onTabBarSelected;
        // Draws the tab bar three sorting orders above the scroll panel so it stays on top of the
        // list.
        tabBar.GetComponent<UIPanel>().sortingOrder = scrollModule.scrollViewPanel.sortingOrder + 3;
        resetTextLabel.transform.parent.gameObject.SetActive(true);

        // The default tab is switched off here and clicked only after the user's period package
        // record has been fetched, so the first list is built after that fetch.
        tabBar.TabBtns[defaultType].On = false;
        
        MainGameController.GetUserPeriodPackageRecord(() =>
        {
            tabBar.ButtonDidClick(tabBar.TabBtns[defaultType]);
            tabBar.gameObject.SetActive(true);
        }, null);
        // Each tab's red dot is set from HadNew with that tab's index.
        for (int i = 0; i < freeNotifications.Length; i++)
        {
            freeNotifications[i].SetActive(HadNew(i));
        }

        if (background != null)
        {
            background.LoadTex("/menu/Welfare/Background/BG_Bonus_05.jpg");
        }

        if (banner != null)
        {
            // The banner is moved to a fixed position for this page.
            banner.transform.localPosition = new Vector2(115, 380);
        }
    }

    public override IEnumerator PageOut()
    {
        yield return StartCoroutine(base.PageOut());
        
        scrollModule.ClearGrid();
        scrollModule.gameObject.SetActive(false);
        
        page.contentGrid.gameObject.SetActive(true);
        tabBar.gameObject.SetActive(false);
        resetTextLabel.transform.parent.gameObject.SetActive(false);
        if (resetTimeCountDown != null)
        {
            resetTimeCountDown.Dispose();
        }
    }

    /// <summary>
    /// The countdown is disposed here too, so the timer does not keep writing to the label while
    /// the object is disabled.
    /// </summary>
    private void OnDisable()
    {
        if (resetTimeCountDown != null)
        {
            resetTimeCountDown.Dispose();
        }
    }

    /// <summary>
    /// The previous countdown is disposed before a new one starts. The tab index is cast directly
    /// to PackageType, so the tab order must match the enum values.
    /// </summary>
    protected void onTabBarSelected(int selectedIndex)
    {
        if (resetTimeCountDown != null)
        {
            resetTimeCountDown.Dispose();
        }
        packageType = selectedIndex;
        switch ((MallPeriodPackageSetting.PackageType) selectedIndex)
        {
            case MallPeriodPackageSetting.PackageType.Daily:
                ToDailyPackage();
                break;
            case MallPeriodPackageSetting.PackageType.Weekly:
                ToWeeklyPackage();
                break;
            case MallPeriodPackageSetting.PackageType.Monthly:
                ToMonthlyPackage();
                break;
        }
    }

    public void ToDailyPackage()
    {
        var packages = GetPackage(MallPeriodPackageSetting.PackageType.Daily);
        scrollModule.SetDataList(packages, false, 0);

        // This default stays in use when the list is empty, because there is no first package to
        // read a reset time from.
        float dailyResetTime = 18000f;
        if (packages.Count > 0)
        {
            // The reset time comes only from the first package in the list.
            dailyResetTime = ((MallPeriodPackageSetting)Extensions.First(packages, null)).dailyResetTime;
        }
        
        // Fires at once and then every second, so the label is filled without waiting for the
        // first tick.
        resetTimeCountDown = Observable.Timer(TimeSpan.FromSeconds(0), TimeSpan.FromSeconds(1))
            .Subscribe(s => resetTimeLabel.text = GameTime.Instance.GetDailyResetCountdownString(dailyResetTime, true));
    }

    public void ToWeeklyPackage()
    {
        var packages = GetPackage(MallPeriodPackageSetting.PackageType.Weekly);
        scrollModule.SetDataList(packages, false, 0);

        // Defaults used when no weekly package exists; otherwise both values come from the first
        // package.
        int weeklyResetDay = 1;
        float dailyResetTime = 18000f;
        if (packages.Count > 0)
        {
            weeklyResetDay = ((MallPeriodPackageSetting)Extensions.First(packages, null)).weeklyResetDay;
            dailyResetTime = ((MallPeriodPackageSetting)Extensions.First(packages, null)).dailyResetTime;
        }
        
        resetTimeCountDown = Observable.Timer(TimeSpan.FromSeconds(0), TimeSpan.FromSeconds(1))
            .Subscribe(s => resetTimeLabel.text = GameTime.Instance.GetWeeklyResetCountdownString(weeklyResetDay, dailyResetTime));
    }

    public void ToMonthlyPackage()
    {
        var packages = GetPackage(MallPeriodPackageSetting.PackageType.Monthly);
        scrollModule.SetDataList(packages, false, 0);

        // Defaults used when no monthly package exists; otherwise both values come from the first
        // package.
        int monthlyResetDay = 1;
        float dailyResetTime = 18000f;
        if (packages.Count > 0)
        {
            monthlyResetDay = ((MallPeriodPackageSetting)Extensions.First(packages, null)).monthlyResetDay;
            dailyResetTime = ((MallPeriodPackageSetting)Extensions.First(packages, null)).dailyResetTime;
        }
        
        resetTimeCountDown = Observable.Timer(TimeSpan.FromSeconds(0), TimeSpan.FromSeconds(1))
            .Subscribe(s => resetTimeLabel.text = GameTime.Instance.GetMonthlyResetCountdownString(monthlyResetDay, dailyResetTime));
    }

    /// <summary>
    /// Each bar receives RefreshPackage, so an action on one package rebuilds the whole current
    /// tab.
    /// </summary>
    private void UpdatePackageBar(GameObject go, object data)
    {
        go.GetComponent<EventPackageBar>().SetData((MallPeriodPackageSetting)data ,RefreshPackage);
    }

    /// <summary>
    /// Rebuilds the list through onTabBarSelected, which also restarts the countdown, then
    /// refreshes the page notification and the red dot of the current tab when one exists at that
    /// index.
    /// </summary>
    public void RefreshPackage()
    {
        onTabBarSelected(packageType);
        UpdateNotification();
        // update notification
        if (freeNotifications.Length > packageType && freeNotifications[packageType] != null)
        {
            freeNotifications[packageType].SetActive(HadNew(packageType));
        }
    }

    /// <summary>
    /// Copies the typed package list into a List of object, the form SetDataList takes.
    /// </summary>
    public List<object> GetPackage(MallPeriodPackageSetting.PackageType packageType)
    {
        var packages = new List<object>();
        foreach (var package in MainGameController.GetCanBuyPeriodPackage(true, packageType, false))
        {
            packages.Add(package);
        }
        return packages;
    }

    /// <summary>
    /// The default 999 means the menu-level check, which queries with a false first argument and
    /// the Daily type; any other value queries that tab's kind. A free package counts while
    /// purchaseLimit minus purchases is above zero: a limit of 1 with no purchase record gives 1 -
    /// 0 = 1, so it is still claimable. The result is false whenever the queried list is empty.
    /// </summary>
    public static bool HadNew(int packageType = 999)
    {
        bool hasFreeProduct = false;
        List<MallPeriodPackageSetting> packages = new List<MallPeriodPackageSetting>();
        if (packageType == 999)
        {
            packages = MainGameController.GetCanBuyPeriodPackage(false, MallPeriodPackageSetting.PackageType.Daily, false);
        }
        else
        {
            packages = MainGameController.GetCanBuyPeriodPackage(true, (MallPeriodPackageSetting.PackageType)packageType, false);
        }

        foreach (MallPeriodPackageSetting package in packages)
        {
            if (package.isFree)
            {
                PurchasedPackage purchasedPackage = package.FindPurchaseRecord();
                var purchasedCount = purchasedPackage != null ? purchasedPackage.purchaseCount : 0;
                if (package.purchaseLimit - purchasedCount > 0)
                {
                    hasFreeProduct = true;
                    break;
                }
            }
        }
        
        return packages.Count > 0 && (hasFreeProduct || NewEvent());
    }

    public override bool HadNewNotification()
    {
        return Welfare_Package.HadNew();
    }

    /// <summary>
    /// True until PageIn has stored the key on the first visit.
    /// </summary>
    public static bool NewEvent()
    {
        return !PlayerPrefs.HasKey("Welfare11");
    }
}
