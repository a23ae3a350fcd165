/*
 * Hosts the death match main page with three tabs (stage, leaderboard, exchange shop), each backed
 * by a panel that is shown alone when its tab is chosen. Start builds the panel list in tab order
 * and labels the tabs. Tab clicks reconfigure the navigation title bar: the shop tab gets a sort
 * filter button and the other tabs a rule button. The page also ends or follows restore actions
 * and passes back-navigation to the finals view during the finals phase.
 */
using System.Collections;
using System.Collections.Generic;
using GameEngine_Pet;
using UnityEngine;
using UnityEngine.UI;

public class DeathMatchMainPage : PageControllerBase
{
    public override void pageSignature()
    {
        signature = PageSignature.DeathMatchMainPage;
    }

    /// <summary>
    /// 首頁
    /// </summary>
    private const int TAB_STAGE = 0;

    /// <summary>
    /// 排行榜
    /// </summary>
    private const int TAB_LEADERBOARD = 1;

    /// <summary>
    /// 商店
    /// </summary>
    private const int TAB_EXCHANGE_REWARD = 2;

    /// <summary>
    /// Number of tabs; _pageObjectList is built with exactly this many entries.
    /// </summary>
    private const int TAB_MAX = 3;

    /// <summary>
    /// Starts at 0, so a first click on tab 0 is ignored by OnTabClicked; Start sets the title for
    /// it instead.
    /// </summary>
    private int _currentTabIdx = 0;

    [SerializeField]
    protected DeathMatchBattlePage m_BattlePanel;

    [SerializeField]
    protected DeathMatchRankingPage m_LeaderboardPanel;

    [SerializeField]
    protected DeathMatchShopPage m_ShopPanel;

    [SerializeField]
    protected TabBar m_TabBar;

    private List<GameObject> _pageObjectList;

    public GameObject sortFilterPrefab;
    /// <summary>
    /// Shows only the panel at index and skips panels that were not assigned, so it relies on Start
    /// having filled _pageObjectList.
    /// </summary>
    private void tabPageControl(int index)
    {
        for (int i = 0; i < TAB_MAX; ++i)
        {
            if(null != _pageObjectList[i])
            {
                _pageObjectList[i].SetActive(index == i);
            }
        }
    }

    public override void restorePageActionImplementation()
    {
        MainGameController.RunningGame.RestorePageActionEnd();

        base.restorePageActionImplementation();
    }

    /// <summary>
    /// The battle panel is initialized here only when the tab bar opens on the stage tab, and that
    /// finishes before base loading continues.
    /// </summary>
    protected override IEnumerator loading()
    {
        if (m_TabBar.defaultClickIndex == TAB_STAGE)
        {
            yield return StartCoroutine(m_BattlePanel.Init());
        }

        yield return base.loading();
    }

    public override void Start()
    {
        base.Start();
        
        m_TabBar.TabBtns[TAB_LEADERBOARD].TitleLabel.text = Localization.Get("leaderBoard");
        m_TabBar.TabBtns[TAB_EXCHANGE_REWARD].TitleLabel.text = Localization.Get("exchangeReward");
        m_TabBar.OnTabBarSelected = OnTabClicked;

        // Entries are added in tab-constant order so list index equals tab index; an unassigned
        // panel becomes a null entry.
        _pageObjectList = new List<GameObject>(TAB_MAX);
        _pageObjectList.Add(m_BattlePanel != null ? m_BattlePanel.gameObject : null);
        _pageObjectList.Add(m_LeaderboardPanel != null ? m_LeaderboardPanel.gameObject : null);
        _pageObjectList.Add(m_ShopPanel != null ? m_ShopPanel.gameObject : null);
        
        SetTitle(_currentTabIdx);
    }
    
    /// <summary>
    /// Changes the tab that loading checks, so it must be called before loading runs to affect
    /// battle panel initialization.
    /// </summary>
    public void UpdateStartIndex(int index)
    {
        m_TabBar.defaultClickIndex = index;
    }

    public override void Update()
    {
        base.Update();
    }

    public override IEnumerator willAppear()
    {
        return base.willAppear();
    }

    /// <summary>
    /// During the finals phase with the battle panel visible, the finals container is notified
    /// before the base handling.
    /// </summary>
    public override void WillBeBack()
    {
        if(DeathMatchManager.instance.Phase == DeathMatchPhase.Finals && m_BattlePanel.gameObject.activeSelf)
        {
            m_BattlePanel.finalsContainer.WillBeBack();
        }
        base.WillBeBack();
    }
    
    public override void didAppear()
    {
        base.didAppear();

        // A DeathMatch restore action is simply ended, while DeathMatch_Shop opens the shop tab by
        // clicking its button through the tab bar.
        if (MainGameController.RunningGame.RestorePageAction.PageId == RestorePageId.DeathMatch)
        {
            MainGameController.RunningGame.RestorePageActionEnd();
        }
        else if (MainGameController.RunningGame.RestorePageAction.PageId == RestorePageId.DeathMatch_Shop)
        {
            m_TabBar.ButtonDidClick(m_TabBar.TabBtns[TAB_EXCHANGE_REWARD]);
        }
    }

    public override void didDisappear()
    {
        base.didDisappear();
        MainGameController.RunningGame.pageManager.disableBackButton = false;
    }


    /// <summary>
    /// Same-tab clicks return early, so nav bar setup and panel switching run only on a real
    /// change. The rule button's old listeners are removed before RulePopUp is added, so it never
    /// stacks, and the button is hidden on the shop tab.
    /// </summary>
    public void OnTabClicked(int tabIdx)
    {
        if (_currentTabIdx == tabIdx)
        {
            return;
        }
        NavTitleBar titleBar = NavBar.Instance.navTitleBar;

        NavBar.Instance.sortFilterButton.gameObject.SetActive(tabIdx == TAB_EXCHANGE_REWARD);

        // Clearing openSortFilter before adding the shop handler keeps a single handler however
        // often the shop tab is opened.
        if (tabIdx == TAB_EXCHANGE_REWARD)
        {
            NavBar.Instance.setupTitleBarMode(NavBar.TtileBarUIMode._1SortFilterButton, sortFilterPrefab, Localization.Get("Filter"), false);
            startupTitleUIMode = NavBar.TtileBarUIMode._0HiddenAllFunButton;
            NavBar.Instance.sortFilterButton.openSortFilter = null;
            NavBar.Instance.sortFilterButton.openSortFilter += m_ShopPanel.OpenSortFilterPopup;
        }

        titleBar.rightBtn.onClick.RemoveAllListeners();
        titleBar.rightBtn.onClick.AddListener(RulePopUp);
        titleBar.rightBtn.btnLabel.text = Localization.Get("ruleDescription");
        titleBar.rightBtn.button.gameObject.SetActive(tabIdx != TAB_EXCHANGE_REWARD);

        _currentTabIdx = tabIdx;
        SetTitle(tabIdx);

        tabPageControl(_currentTabIdx);

        MainGameController.RunningGame.pageManager.disableBackButton = false;
    }

    /// <summary>
    /// Only tab 0 also rewrites its tab label, with text chosen from the current phase. Indexes 1
    /// and 2 set just the page title, and any other index changes nothing.
    /// </summary>
    public void SetTitle(int index)
    {
        switch (index)
        {
            case 0:
                switch (DeathMatchManager.instance.Phase)
                {
                    case DeathMatchPhase.Trial:
                        m_TabBar.TabBtns[0].TitleLabel.text = Title = Localization.Get("DeathMatch_Trial");
                        break;
                    case DeathMatchPhase.Classic:
                        m_TabBar.TabBtns[0].TitleLabel.text = Title = Localization.Get("DeathMatch_Classic");
                        break;
                    case DeathMatchPhase.Finals:
                        m_TabBar.TabBtns[0].TitleLabel.text = Title = Localization.Get("DeathMatch_Final");
                        break;
                    default: 
                        m_TabBar.TabBtns[0].TitleLabel.text = Title = Localization.Get("DeathMatch");
                        break;
                }
                
                
                break;
            case 1:
                Title = Localization.Get("leaderBoard");
                break;
            case 2:
                Title = Localization.Get("exchangeReward");
                break;
            default:
                break;
        }
    }


    /// <summary>
    /// Reapplies the title bar setup for the current tab when the bar comes in, like OnTabClicked:
    /// the filter on the shop tab, otherwise the rule button, shown.
    /// </summary>
    public override void TitleBarAfterIn()
    {
        base.TitleBarAfterIn();

        NavTitleBar titleBar = NavBar.Instance.navTitleBar;

        NavBar.Instance.sortFilterButton.gameObject.SetActive(_currentTabIdx == TAB_EXCHANGE_REWARD);

        if (_currentTabIdx == TAB_EXCHANGE_REWARD)
        {
            NavBar.Instance.setupTitleBarMode(NavBar.TtileBarUIMode._1SortFilterButton, sortFilterPrefab, Localization.Get("Filter"), false);
            startupTitleUIMode = NavBar.TtileBarUIMode._0HiddenAllFunButton;
            NavBar.Instance.sortFilterButton.openSortFilter = null;
            NavBar.Instance.sortFilterButton.openSortFilter += m_ShopPanel.OpenSortFilterPopup;
        }
        else
        {
            titleBar.rightBtn.onClick.RemoveAllListeners();
            titleBar.rightBtn.onClick.AddListener(RulePopUp);
            titleBar.rightBtn.btnLabel.text = Localization.Get("ruleDescription");
            titleBar.rightBtn.button.gameObject.SetActive(true);
        }
    }

    public override void TitleBarAfterOut()
    {
        base.TitleBarAfterOut();
    }

    #region Other

    public void RulePopUp()
    {
        Utility.ShowScrollAlertMessageBox(Localization.Get("DeathMatch"), Localization.Get("deathMatchInstruction"), "", null, NGUIText.Alignment.Left, false);
    }
    #endregion
}
