/*
 * Shows the classic-stage opponent list, or a notice saying why the list is not available. Setup
 * decides between the two. A qualified player during FIXURE_START gets a pooled scroll list, which
 * the GetOpponent request fills through SetOpponentList sorted by points. Everyone else sees a
 * message chosen by the end state, the lock state and their last qualifier rank. Update waits for
 * the classic start time while the status is FIXURE_PREP, moves the manager's status forward
 * locally and runs Setup again.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class DeathMatchClassicMatchPage : MonoBehaviour 
{
    public DeathMatchManager manager;
    public UIScrollModule scrollModule;
    public Transform noticeForClassic;
    public UILabel classicNoticeLabel;

    /// <summary>
    /// Does nothing until Setup has set the manager. Any status other than FIXURE_PREP disables the
    /// component at once, so it only runs while waiting for the classic start.
    /// </summary>
    private void Update()
    {
        if (manager != null)
        {
            if (manager.PhaseStatus == GameEngine_Battle.DeathMatchType.FIXURE_PREP)
            {
                if (GameTime.Instance.ServerTime > manager.classicStartTime)
                {
                    // Sets the status on the client side so that the FIXURE_START check in Setup
                    // passes without waiting for new season data.
                    manager.PhaseStatus = GameEngine_Battle.DeathMatchType.FIXURE_START;
                    Setup();
                    enabled = false;
                }
            }
            else
            {
                enabled = false;
            }
        }
    }

    public void Setup()
	{
        manager = DeathMatchManager.instance;

        if (manager.ownPlayer.qualifiedStage >= manager.Phase && manager.PhaseStatus == GameEngine_Battle.DeathMatchType.FIXURE_START)
        {
            noticeForClassic.gameObject.SetActive(false);
            // The pool is built as a coroutine while the opponent request runs; SetOpponentList
            // later fills it.
            StartCoroutine(scrollModule.initPool(5, UpdateOpponentCell, 1, 2));
            manager.GetOpponent(false, SetOpponentList);
        }
        else
        {
            noticeForClassic.gameObject.SetActive(true);

            // Messages are checked in order: stage ended, locked, qualified (with rank), has an
            // earlier rank, no rank at all.
            if (manager.PhaseStatus == GameEngine_Battle.DeathMatchType.FIXURE_END)
            {
                classicNoticeLabel.text = Localization.Get("DeathMatchClassicMessage_End");
            }
            else if (!manager.IsUnLock)
            {
                classicNoticeLabel.text = "[362E2BFF]" + Localization.Format("unlock_require_18", manager.unlockRank) + "[-]";
            }
            else if (manager.ownPlayer.qualifiedStage == manager.Phase)
            {
                classicNoticeLabel.text = Localization.Format("DeathMatchClassicMessage_Success", manager.ownPlayer.lastQualifieRank.ToString());
            }
            else if (manager.ownPlayer.lastQualifieRank > 0)
            {
                classicNoticeLabel.text = Localization.Format("DeathMatchClassicMessage_1", manager.ownPlayer.lastQualifieRank.ToString());
            }
            else
            {
                classicNoticeLabel.text = Localization.Get("DeathMatchClassicMessage_1_2");
            }
        }
    }

    public void UpdateOpponentCell(GameObject go, object data)
    {
        DeathMatchPlayerCell s = go.GetComponent<DeathMatchPlayerCell>();
        DeathMatchPlayer opponent = data as DeathMatchPlayer;
        s.SetupPlayerData(opponent, false);
        // A click loads the opponent's detail first, then shows their team.
        s.onClickCell = (cellObj) =>
        {
            manager.GetOpponentDetail(opponent.uid, (opponentDetail) =>
                    {
                        manager.ShowPlayerTeamDetail(opponent, false);
                    });
        };
    }

    public void SetOpponentList(List<DeathMatchPlayer> opponentList)
    {
        // A null or empty list leaves the scroll module as it is.
        if (opponentList != null && opponentList.Count > 0)
        {
            // Sorts the caller's list in place by point, highest first; points 120, 300, 80 become
            // 300, 120, 80.
            opponentList.Sort((x, y) =>
                {
                    return y.point.CompareTo(x.point);
                });

            // Copied into a List<object> because SetDataList takes plain objects.
            List<object> objList = new List<object>();
            for (int i = 0; i < opponentList.Count; ++i)
            {                
                    objList.Add(opponentList[i]);
            }
            scrollModule.SetDataList(objList);
        } 
    }
}
