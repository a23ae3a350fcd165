using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Shows where a reward can be found: its name and one cell per battle that drops it. Tapping a
/// cell fetches that battle and opens the stage confirm popup (RedirectBattleConfirmPopup) with
/// the parameters the popup was set up with.
/// </summary>
public class RedirectPopup : PopupPageContainer
{
    public UILabel rewardName;

    public UIGrid wayGrid;

    /// <summary>One way: a UILabel (the battle) and a UIButton.</summary>
    public GameObject wayCellPrefab;

    /// <summary>Shown when the reward has no way.</summary>
    public GameObject noWay;

    public RedirectSetting.RedirectData data;

    private Hashtable parameters;

    private readonly List<GameObject> cells = new List<GameObject>();

    public void setupPopup(RedirectSetting.RedirectData data, Hashtable parameters)
    {
        this.data = data;
        this.parameters = parameters;
        rewardName.text = Converter.GetAssetName(data.type, data.key);

        foreach (GameObject cell in cells) Destroy(cell);
        cells.Clear();
        foreach (BattleReward way in data.ways)
        {
            GameObject cell = NGUITools.AddChild(wayGrid.gameObject, wayCellPrefab);
            cell.name = way.battle;
            UILabel label = cell.GetComponentInChildren<UILabel>();
            if (label != null) label.text = string.Format("{0}-{1}-{2}", way.chapter, way.stage, way.battle);
            BattleReward target = way;
            UIEventListener.Get(cell).onClick = go => OpenWay(target);
            cells.Add(cell);
        }
        if (noWay != null) noWay.SetActive(data.ways.Count == 0);
        wayGrid.Reposition();
    }

    void OpenWay(BattleReward way)
    {
        Hashtable args = new Hashtable();
        args.Add("battle_id", way.battle);
        APIRequest request = new APIRequest(APIPath.GetBattleObj, NetworkHandler.HTTP_METHOD_GET, args);
        Utility.showLoadingIndicator();
        APIRequester.Instance.SendAPIRequestWithResponse(request, delegate (JSONNode response)
        {
            Utility.hideHalfLoadingIndicator();
            if (response["battle"] == null) return;
            GameEngine_Battle.BattleObject battle = new GameEngine_Battle.BattleObject(response["battle"]);
            GameObject popup = CommonMethod.ShowPopUpPage(Resources.Load("Prefabs/Pages UI/RedirectSys/RedirectBattleConfirmPopup") as GameObject, false);
            popup.GetComponent<RedirectBattleConfirmPopup>().setupBattle(battle, parameters);
        }, delegate (WWW www, APIError error)
        {
            Utility.hideHalfLoadingIndicator();
        }, null, 10f);
    }
}
