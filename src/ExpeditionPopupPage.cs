using System;
using System.Collections;
using GameEngine_Battle;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Sweep a cleared battle as an expedition: choose how many times, then start it on the server
/// (APIPath.StartExpedition). The player's expedition record is taken from the answer and
/// updateBattleCell gets the sweep count so the stage cell can redraw its counters.
/// </summary>
public class ExpeditionPopupPage : PopupPageContainer
{
    public StageObject StageObj;
    public Action<int> updateBattleCell;
    public UILabel battleNameLabel;
    public UILabel countLabel;
    public UILabel apCostLabel;
    public int maxCount = 10;

    private BattleObject _battle;
    private int _count = 1;

    public void SetBattle(BattleObject battle)
    {
        _battle = battle;
        _count = 1;
        if (battleNameLabel != null && battle != null)
            battleNameLabel.text = battle.BattleName;
        Refresh();
    }

    public void OnClick_Plus()
    {
        _count = Mathf.Min(maxCount, _count + 1);
        Refresh();
    }

    public void OnClick_Minus()
    {
        _count = Mathf.Max(1, _count - 1);
        Refresh();
    }

    private void Refresh()
    {
        if (countLabel != null)
            countLabel.text = _count.ToString();
        if (apCostLabel != null && _battle != null)
            apCostLabel.text = (_battle.Meta.ApCost * _count).ToString();
    }

    public void OnClick_Start()
    {
        if (_battle == null)
            return;
        int count = _count;
        NGUITools.AddMissingComponent<CheckAPBeforeBattle>(gameObject).CheckAP(_battle.Meta.ApCost * count, () =>
        {
            var args = new Hashtable();
            args.Add("battle_id", _battle.BattleId);
            args.Add("count", count);
            APIRequest.APICall(APIPath.StartExpedition, NetworkHandler.HTTP_METHOD_POST, args, response =>
            {
                if (response["expedition_record"] != null)
                    MainGameController.RunningGame.playerInfo.ExpeditionRecord = new PlayerData.ExpeditionData(response["expedition_record"]);
                if (updateBattleCell != null)
                    updateBattleCell(count);
                OnClose();
            });
        });
    }
}
