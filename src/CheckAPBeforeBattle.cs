using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Checks the player's AP before entering a battle. With enough AP the callback runs at once;
/// otherwise the AP refill purchase is offered while today's purchases remain, and the callback
/// runs once the refill has arrived (callers check the AP again themselves). The wait runs on the
/// game's controller, so it goes on when the object that asked is gone (a stage popup closes at once).
/// </summary>
public class CheckAPBeforeBattle : MonoBehaviour
{
    public const int RefillGemCost = 100;
    public float refillWaitSeconds = 10f;

    public void CheckAP(int needAP, Action onEnough)
    {
        PlayerData player = MainGameController.RunningGame.playerInfo;
        if (player.APAmount >= needAP)
        {
            if (onEnough != null)
                onEnough();
            return;
        }

        ProgressionSetting progression = player.GetCurrentProgressionSetting();
        if (progression == null || player.dailyAPPurchaseTimes >= progression.APPurchaseLimit)
        {
            Utility.ShowAlertMessageBox(Localization.Get("notice"), Localization.Get("notEnoughAP"));
            return;
        }

        int before = player.APAmount;
        Utility.showAPPurchaseDialog(RefillGemCost, () => MainGameController.RunningGame.StartCoroutine(WaitRefill(before, onEnough)), null, progression);
    }

    private IEnumerator WaitRefill(int before, Action onEnough)
    {
        PlayerData player = MainGameController.RunningGame.playerInfo;
        float until = Time.realtimeSinceStartup + refillWaitSeconds;
        while (player.APAmount <= before && Time.realtimeSinceStartup < until)
            yield return null;
        if (player.APAmount > before && onEnough != null)
            onEnough();
    }
}
