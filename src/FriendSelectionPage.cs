/*
 * Start wires the no-helper button and asks the server for helpers once. The reply, or a failure,
 * rebuilds the grid from whatever BattleManager then holds. SetBotList may run before or after
 * that reply, because each Rebuild destroys every cell and lays the grid out again from the bots
 * plus BattleManager's teammates. Every cell and the no-helper button end in Select, and its
 * started flag lets only the first pick start a battle.
 */
using System.Collections;
using System.Collections.Generic;
using GameEngine_Battle;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Before a battle: lists the helpers the server offers for it (battle/teammate-list, kept in
/// BattleManager) after any bots the battle brings, one FriendSelectionBase cell each. Picking one
/// (or "no helper") stores it as the player's selected teammate and starts the prepared battle.
/// </summary>
public class FriendSelectionPage : PageControllerBase
{
    public UIGrid grid;

    public FriendSelectionBase cellPrefab;

    public UIButton noHelperButton;

    public UILabel emptyLabel;

    public BattleObject battle;

    /// <summary>
    /// Bots from SetBotList, listed ahead of the server's helpers on every Rebuild.
    /// </summary>
    private readonly List<TeamateData> bots = new List<TeamateData>();

    /// <summary>
    /// The cell objects of the last Rebuild, kept so the next Rebuild can destroy them.
    /// </summary>
    private readonly List<GameObject> cells = new List<GameObject>();

    /// <summary>
    /// Set by the first Select, so later taps cannot start the battle a second time.
    /// </summary>
    private bool started;

    public override void pageSignature()
    {
        signature = PageSignature.FriendSelectionPage;
    }

    /// <summary>Pushes the page for battle (the prepared battle when null).</summary>
    public static FriendSelectionPage PushPage(BattleObject battle = null)
    {
        GameObject go = Object.Instantiate(Resources.Load("Prefabs/Pages/FriendSelectionPage") as GameObject);
        go.name = "FriendSelectionPage";
        FriendSelectionPage page = go.GetComponent<FriendSelectionPage>();
        page.battle = battle ?? BattleManager.GetCurrentBattle();
        if (MainGameController.RunningGame != null && MainGameController.RunningGame.pageManager != null)
        {
            MainGameController.RunningGame.pageManager.PushNewNavPageLayer(page, null, true);
        }
        return page;
    }

    public void SetBotList(List<TeamateData> botList)
    {
        bots.Clear();
        if (botList != null) bots.AddRange(botList);
        Rebuild();
    }

    public override void Start()
    {
        base.Start();
        if (noHelperButton != null)
        {
            EventDelegate.Set(noHelperButton.onClick, () => Select(null));
        }
        RequestHelpers();
    }

    void RequestHelpers()
    {
        Hashtable args = new Hashtable();
        if (battle != null) args.Add("battle_id", battle.BattleId);
        APIRequest request = new APIRequest(APIPath.FriendList, NetworkHandler.HTTP_METHOD_GET, args);
        Utility.showLoadingIndicator();
        APIRequester.Instance.SendAPIRequestWithResponse(request, delegate (JSONNode response)
        {
            Utility.hideHalfLoadingIndicator();
            // Helpers may come under "teammates" or as the whole response. setTeammates runs only
            // when that node is an array; otherwise BattleManager keeps the teammates it already
            // had.
            JSONNode list = response["teammates"] != null ? response["teammates"] : response;
            if (list.AsArray != null) BattleManager.setTeammates(list);
            Rebuild();
        }, delegate (WWW www, APIError error)
        {
            // A failed request still rebuilds the grid, so the bots and any earlier teammates
            // still show.
            Utility.hideHalfLoadingIndicator();
            Rebuild();
        }, null, 10f);
    }

    void Rebuild()
    {
        foreach (GameObject cell in cells) Destroy(cell);
        cells.Clear();
        if (grid == null) return;
        List<TeamateData> all = new List<TeamateData>(bots);
        // Bots come first: with 2 bots and 3 teammates, cells 1 and 2 are the bots and cells 3 to
        // 5 are the teammates.
        all.AddRange(BattleManager.AvailableTeammates());
        foreach (TeamateData data in all)
        {
            FriendSelectionBase cell = NGUITools.AddChild(grid.gameObject, cellPrefab.gameObject).GetComponent<FriendSelectionBase>();
            cell.name = "Helper_" + data.UserID;
            cell.SelectionType = FriendSelectionBase.PlayerSelectionType.FriendSelection;
            cell.importTeamateData(data);
            TeamateData picked = data;
            // Each cell's click selects the data it shows, which is captured in picked.
            UIEventListener.Get(cell.gameObject).onClick = go => Select(picked);
            cells.Add(cell.gameObject);
        }
        // The empty label shows only when neither bots nor teammates produced a cell.
        if (emptyLabel != null) emptyLabel.gameObject.SetActive(all.Count == 0);
        grid.Reposition();
    }

    /// <summary>helper null fights without one. Starts the battle once.</summary>
    public void Select(TeamateData helper)
    {
        if (started) return;
        started = true;
        MainGameController.RunningGame.playerInfo.selectedTeamateData = helper;
        MainGameController.StartBattle();
    }
}
