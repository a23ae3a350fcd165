using System;
using System.Collections;
using System.Collections.Generic;
using GameEngine_Battle;
using UnityEngine;

/// <summary>
/// The running expedition: which battle, and its ExpeditionCell, which counts down to the end and
/// whose skip pays gems to finish it at once (APIPath.SpeedExpedition).
/// </summary>
public class ExpeditionStatusPopupPage : PopupPageContainer
{
    public UILabel battleNameLabel;
    public ExpeditionCell expeditionCell;

    public void SetBattle(BattleObject battle)
    {
        if (battle == null)
            return;
        if (battleNameLabel != null)
            battleNameLabel.text = battle.BattleName;
        expeditionCell.BattleNumberLabel.text = battle.BattleNumber;
    }

    public void SetupExpedition(PlayerData.ExpeditionData expedition)
    {
        expeditionCell.SkipProcess = Speed;
        expeditionCell.SetUpExpeditionCell(expedition.endTime);
    }

    /// <summary>
    /// The cell's skip: the server takes the gems and answers the record, whose end time goes back
    /// to the cell; the popup then closes.
    /// </summary>
    private void Speed(int gemCost, long remainTime, Action<List<RewardData>> onRewards, Action<long> onRemainTime)
    {
        var args = new Hashtable();
        args.Add("cost", gemCost);
        APIRequest.APICall(APIPath.SpeedExpedition, NetworkHandler.HTTP_METHOD_POST, args, response =>
        {
            PlayerData player = MainGameController.RunningGame.playerInfo;
            if (response["expedition_record"] != null)
                player.ExpeditionRecord = new PlayerData.ExpeditionData(response["expedition_record"]);
            else if (player.ExpeditionRecord != null)
                player.ExpeditionRecord.endTime = GameTime.Instance.ServerUnixForCountDown;
            onRemainTime(player.ExpeditionRecord != null ? player.ExpeditionRecord.endTime : GameTime.Instance.ServerUnixForCountDown);
            OnClose();
        });
    }
}
