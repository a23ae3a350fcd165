/*
 * Lists the guild's buildings as cells in a scrolling grid and opens an upgrade popup for a
 * selected one. getDetail requests the building details, applies each returned meta_value entry to
 * the shared building dictionary, then rebuilds the cells from that dictionary. A static instance
 * is set in Start and cleared in willDisappear, so other pages can ask for a reload only while
 * this one is showing; the last response is handed to GuildPageCotorller on the way out. The title
 * bar's right button is rewired to show the rules text.
 */
using UnityEngine;
using DragonBones;
using System.Collections.Generic;

public class GuildBuildingNavPage : GuildSubPage
{
    [SerializeField] UIScrollView mainScrollView;
    [SerializeField] UIGrid _listGrid;
    [SerializeField] GameObject _buildingCellPrefab;
    [SerializeField] GameObject _upgradePopupPrefab;
    [SerializeField] List<GuildBuildingCell> _buildingCells = new List<GuildBuildingCell>();
    /// <summary>
    /// Non-null only between Start and willDisappear; the level-up popup checks it before asking
    /// for a reload.
    /// </summary>
    public static GuildBuildingNavPage instance;

    public override void pageSignature()
    {
        signature = PageSignature.FriendSelectionPage;
    }

    public override void Start()
    {
        base.Start();
        instance = this;
        this.resizeContentPanel(new RectOffset(0, 0, 111, 115), contentFitType.full);
        title = Localization.Get("guildBuilding");
        this.startupTitleUIMode = NavBar.TtileBarUIMode._0HiddenAllFunButton;
        this.startupUIMode = NavBar.NavBarMode._0Normal;
        getDetail();
    }
    bool reOrederDone;
    /// <summary>
    /// Raises this page's panel and every child widget and panel, inactive ones included, by 50
    /// depth levels; the flag keeps it to a single run, since a second pass would add another 50.
    /// </summary>
    void Reorder()
    {
        if (reOrederDone) return;
        int playerPetInfoRenderOrderFromParent = 50;
        this.GetComponent<UIPanel>().depth = playerPetInfoRenderOrderFromParent;
        UIWidget[] widgets = this.gameObject.GetComponentsInChildren<UIWidget>(true);
        for (int i = 0, imax = widgets.Length; i < imax; ++i)
        {
            UIWidget w = widgets[i];
            w.depth = playerPetInfoRenderOrderFromParent + w.depth;
        }
        UIPanel[] panels = this.gameObject.GetComponentsInChildren<UIPanel>(true);
        for (int i = 0, imax = panels.Length; i < imax; ++i)
        {
            UIPanel p = panels[i];
            p.depth = playerPetInfoRenderOrderFromParent + p.depth;
        }
        reOrederDone = true;
    }
    SimpleJSON.JSONNode _nodeData;
    /// <summary>
    /// Fetches the details with a GET and rebuilds the list only when meta_value is present; an
    /// error just hides the loading indicator.
    /// </summary>
    public void getDetail()
    {
        Utility.showLoadingIndicator(false, 0.5f);
        APIRequest reqObj = new APIRequest(APIPath.GuildBuildingDetail, NetworkHandler.HTTP_METHOD_GET);
        APIRequester.Instance.SendAPIRequestWithResponse(reqObj,
            (responseJSONNode) =>
            {
                this._nodeData = responseJSONNode;
                Utility.hideHalfLoadingIndicator();
                if (responseJSONNode["meta_value"] != null)
                {
                    // Old cells are destroyed and the grid emptied first, so repeated reloads do
                    // not stack duplicate cells.
                    foreach (GuildBuildingCell cell in _buildingCells)
                    {
                        Destroy(cell.gameObject);
                    }
                    _buildingCells.Clear();
                    _listGrid.RemoveAllChild();

                    if (_buildingCellPrefab != null)
                    {
                        // Only keys already in the dictionary are updated; unknown buildings in
                        // the response are ignored, and buildings absent from it keep their
                        // previous meta.
                        foreach (string _key in responseJSONNode["meta_value"].Keys)
                        {
                            if (ServerSettingManager.Instance.dict_GuildBuildingsInfo.ContainsKey(_key))
                            {
                                ServerSettingManager.Instance.dict_GuildBuildingsInfo[_key].UpdateMeta(responseJSONNode["meta_value"][_key]);
                            }
                        }
                        // One cell is made for each dictionary entry, not only those in the
                        // response, in the dictionary's enumeration order; Reposition then lays
                        // them out.
                        foreach (KeyValuePair<string, GuildBuildingItem> data in ServerSettingManager.Instance.dict_GuildBuildingsInfo)
                        {
                            GuildBuildingCell cell = Instantiate(_buildingCellPrefab).GetComponent<GuildBuildingCell>();
                            cell.ImportData(data.Value);
                            cell.OnClicked = ItemSelected;
                            cell.transform.parent = _listGrid.transform;
                            cell.transform.localScale = _listGrid.transform.localScale;
                            cell.transform.localPosition = Vector3.zero;
                            _buildingCells.Add(cell);
                        }
                        _listGrid.Reposition();
                        mainScrollView.ResetPosition();
                    }
                    else
                    {
                        Utility.Trace("[Warnning] " + name + " -- Unity setup error {No fdSelecionBasePerfab}");
                    }
                }
            },
            (www, apiError) =>
            {
                Utility.hideHalfLoadingIndicator();
                // 訊息收到
            });
    }

    public void ItemSelected(GuildBuildingCell sender)
    {
        // Disabled cells do nothing; the popup receives its data through a coroutine, and its
        // callback is assigned right after that starts.
        if (sender.IsEnabled)
        {
            GameObject upgradePopup = CommonMethod.ShowPopUpPage(_upgradePopupPrefab, false);

            if (upgradePopup.GetComponent<GuildBuildingUpgradePage>() != null)
            {
                StartCoroutine(upgradePopup.GetComponent<GuildBuildingUpgradePage>().SetupData(sender.GuildBuildingData));
                upgradePopup.GetComponent<GuildBuildingUpgradePage>().onQualityUp = OnUpgradePopupFinished;
            }
        }
    }

    /// <summary>
    /// Ignores newData and re-imports each cell from the shared dictionary by its building ID.
    /// </summary>
    public void OnUpgradePopupFinished(GuildBuildingItem newData)
    {
        foreach(GuildBuildingCell cell in _buildingCells)
        {
            cell.ImportData(ServerSettingManager.Instance.dict_GuildBuildingsInfo[cell.GuildBuildingData.ID]);
        }
    }


    public override void willDisappear(bool isPageIn = false, PageControllerBase nextPage = null)
    {
        base.willDisappear(isPageIn, nextPage);
        instance = null;
        // Hands the last detail response to the guild page controller; it is null if no response
        // has arrived yet.
        GuildPageCotorller.instance.donateNode = this._nodeData;
    }

    public override void TitleBarAfterIn()
    {
        base.TitleBarAfterIn();
        var navTitleBar = NavBar.Instance.navTitleBar;
        // Existing listeners are removed first so the shared title button opens only this page's
        // rules.
        navTitleBar.rightBtn.onClick.RemoveAllListeners();
        navTitleBar.rightBtn.onClick.AddListener(ShowSystemInstruction);
        navTitleBar.rightBtn.btnLabel.text = Localization.Get("menu_rule");
        navTitleBar.rightBtn.button.gameObject.SetActive(true);
    }

    public override void didAppear()
    {
        base.didAppear();
        MainGameController.RunningGame.RestorePageActionEnd();
    }

    private void ShowSystemInstruction()
    {
        Utility.ShowScrollAlertMessageBox(Localization.Get("guildBuilding"), Localization.Get("guildBuildingInstruction"), "", null, NGUIText.Alignment.Left);
    }
}
