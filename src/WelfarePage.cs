/*
 * Builds the welfare page's tabs after checking which sub-pages are available, then switches
 * between sub-pages one at a time. Start launches Setup, which gathers or creates the sub-pages,
 * briefly activates each to run its CheckAvail coroutine, and gives every available one a tab with
 * a label, badge, collider and button. A tab click calls SelectSub, which starts Switch unless a
 * switch is already running. m_Tabs maps each shown sub-page to its tab so that badges can be
 * refreshed later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Welfare page: a column of tabs, one for each available WelfareSub (level rewards, monthly
/// cards, period packages), and the content of the chosen tab. A tab's badge is lit while it has
/// something to collect.
/// </summary>
public class WelfarePage : PageControllerBase
{
    public ImageFromFile topLoader;
    public ImageFromFile bgLoader;
    public UIGrid contentGrid;
    public UIGrid tabGrid;

    /// <summary>Tabs in order; when the page's object has none, the known tabs are made from their prefabs.</summary>
    [System.NonSerialized]
    public List<WelfareSub> subPages = new List<WelfareSub>();

    /// <summary>
    /// Only sub-pages that passed CheckAvail get an entry, so UpdateNotification does nothing for
    /// the others.
    /// </summary>
    private readonly Dictionary<WelfareSub, GameObject> m_Tabs = new Dictionary<WelfareSub, GameObject>();
    private WelfareSub m_Current;
    /// <summary>
    /// Set for the whole of Switch; a click that arrives meanwhile is dropped, not queued.
    /// </summary>
    private bool m_Switching;

    public WelfareSub Current
    {
        get { return m_Current; }
    }

    public override void pageSignature()
    {
        signature = PageSignature.WelfarePage;
    }

    public override void Start()
    {
        base.Start();
        title = Localization.Get("welfare");
        StartCoroutine(Setup());
    }

    private void MakeSubPages()
    {
        // Sub-pages already under this object, inactive ones included, take precedence; the three
        // prefab tabs are made only when none are found.
        subPages = new List<WelfareSub>(GetComponentsInChildren<WelfareSub>(true));
        if (subPages.Count > 0) return;
        subPages.Add(MakeSub<Welfare_LevelReward>("Welfare_LevelReward"));
        subPages.Add(MakeSub<Welfare_MonthlyCard>("Welfare_MonthlyCard"));
        subPages.Add(MakeSub<Welfare_Package>("Welfare_Package"));
    }

    private T MakeSub<T>(string prefabName) where T : WelfareSub
    {
        GameObject prefab = Resources.Load("Prefabs/Pages UI/Welfare/" + prefabName) as GameObject;
        // A missing prefab yields an empty object, and the component is added below, so the tab
        // still exists without its layout.
        GameObject go = prefab != null ? (GameObject)Instantiate(prefab) : new GameObject();
        go.name = prefabName;
        // Not under ContentPanel: the month card tab hides that panel while it shows.
        go.transform.SetParent(transform, false);
        T sub = go.GetComponent<T>();
        if (sub == null) sub = go.AddComponent<T>();
        return sub;
    }

    private IEnumerator Setup()
    {
        MakeSubPages();
        // Without a tab grid, tabs are laid out in the content grid.
        if (tabGrid == null) tabGrid = contentGrid;
        List<WelfareSub> shown = new List<WelfareSub>();
        foreach (WelfareSub sub in subPages)
        {
            sub.page = this;
            // The object must be active for a coroutine to run on it; it is hidden again once the
            // check ends.
            sub.gameObject.SetActive(true);
            // Checks run one after another, so tab building waits for every sub-page.
            yield return sub.StartCoroutine(sub.CheckAvail());
            if (sub.IsAvail) shown.Add(sub);
            sub.gameObject.SetActive(false);
        }
        int i = 0;
        foreach (WelfareSub sub in shown)
        {
            GameObject tab = new GameObject("Tab" + i++);
            if (tabGrid != null) tab.transform.SetParent(tabGrid.transform, false);
            else tab.transform.SetParent(transform, false);
            UITexture picture = tab.AddComponent<UITexture>();
            if (!string.IsNullOrEmpty(sub.FileCatalog))
                tab.AddComponent<ImageFromFile>().LoadTex("/menu/Welfare/Catalog/" + sub.FileCatalog);
            GameObject labelObj = new GameObject("Title");
            labelObj.transform.SetParent(tab.transform, false);
            labelObj.AddComponent<UILabel>().text = sub.Title;
            GameObject badge = new GameObject("Badge");
            badge.transform.SetParent(tab.transform, false);
            badge.AddComponent<UISprite>().spriteName = "UI_Notice";
            tab.AddComponent<BoxCollider>();
            UIButton button = tab.AddComponent<UIButton>();
            // Gives each click handler its own sub-page rather than the shared loop variable.
            WelfareSub target = sub;
            EventDelegate.Add(button.onClick, () => SelectSub(target));
            m_Tabs[sub] = tab;
            UpdateNotification(sub);
        }
        if (tabGrid != null) tabGrid.Reposition();
        // The first available tab opens by default; with none available, no content is shown.
        if (shown.Count > 0) SelectSub(shown[0]);
    }

    public void SelectSub(WelfareSub sub)
    {
        // Null, the tab already shown, and clicks during a switch are ignored.
        if (sub == null || sub == m_Current || m_Switching) return;
        StartCoroutine(Switch(sub));
    }

    private IEnumerator Switch(WelfareSub sub)
    {
        m_Switching = true;
        WelfareSub old = m_Current;
        if (old != null)
        {
            // The old page finishes its exit before it is hidden and the new one appears.
            yield return StartCoroutine(old.PageOut());
            old.gameObject.SetActive(false);
        }
        m_Current = sub;
        sub.gameObject.SetActive(true);
        // InitOnce is awaited on every switch, before PageIn.
        yield return sub.StartCoroutine(sub.InitOnce());
        yield return sub.StartCoroutine(sub.PageIn());
        // Refreshes the badge once the page is in, in case opening it changed what is collectable.
        UpdateNotification(sub);
        m_Switching = false;
    }

    /// <summary>Lights or clears the badge of one tab.</summary>
    public void UpdateNotification(WelfareSub sub)
    {
        GameObject tab;
        if (sub == null || !m_Tabs.TryGetValue(sub, out tab) || tab == null) return;
        Transform badge = tab.transform.Find("Badge");
        if (badge != null) badge.gameObject.SetActive(sub.HadNewNotification());
    }

    /// <summary>Whether any tab has something to collect (for the entry's badge).</summary>
    public bool HadNewNotification()
    {
        foreach (WelfareSub sub in subPages)
            if (sub != null && sub.IsAvail && sub.HadNewNotification()) return true;
        return false;
    }
}
