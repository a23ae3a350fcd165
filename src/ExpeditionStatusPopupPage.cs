using System.Collections;
using GameEngine_Battle;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// The running expedition: which battle, the time left (counted down every second) and a gem
/// button to finish it at once (APIPath.SpeedExpedition).
/// </summary>
public class ExpeditionStatusPopupPage : PopupPageContainer
{
    public UILabel battleNameLabel;
    public UILabel timeLabel;
    public UILabel gemCostLabel;
    /// <summary>Gems per started 10 minutes left.</summary>
    public int gemPerTenMinutes = 1;

    private BattleObject _battle;
    private PlayerData.ExpeditionData _expedition;

    public void SetBattle(BattleObject battle)
    {
        _battle = battle;
        if (battleNameLabel != null && battle != null)
            battleNameLabel.text = battle.BattleName;
    }

    public void SetupExpedition(PlayerData.ExpeditionData expedition)
    {
        _expedition = expedition;
        StopAllCoroutines();
        StartCoroutine(CountDown());
    }

    private long Remain
    {
        get { return _expedition == null ? 0 : System.Math.Max(0, _expedition.endTime - GameTime.Instance.ServerUnixForCountDown); }
    }

    private int GemCost
    {
        get { return (int)((Remain + 599) / 600) * gemPerTenMinutes; }
    }

    private IEnumerator CountDown()
    {
        var wait = new WaitForSeconds(1f);
        while (true)
        {
            long remain = Remain;
            if (timeLabel != null)
                timeLabel.text = string.Format("{0:00}:{1:00}:{2:00}", remain / 3600, remain / 60 % 60, remain % 60);
            if (gemCostLabel != null)
                gemCostLabel.text = GemCost.ToString();
            if (remain <= 0)
                yield break;
            yield return wait;
        }
    }

    public void OnClick_Speed()
    {
        if (_expedition == null || Remain <= 0)
            return;
        var args = new Hashtable();
        args.Add("cost", GemCost);
        APIRequest.APICall(APIPath.SpeedExpedition, NetworkHandler.HTTP_METHOD_POST, args, response =>
        {
            PlayerData player = MainGameController.RunningGame.playerInfo;
            if (response["expedition_record"] != null)
                player.ExpeditionRecord = new PlayerData.ExpeditionData(response["expedition_record"]);
            else if (player.ExpeditionRecord != null)
                player.ExpeditionRecord.endTime = GameTime.Instance.ServerUnixForCountDown;
            OnClose();
        });
    }
}
