using System.Collections;
using System.Collections.Generic;
using GameEngine_Battle;
using UnityEngine;

/// <summary>
/// Popup listing the player's recent death matches: one cell a match, the opponent with the
/// match's win or loss; a tap shows that match's team battles (resultPrefab).
/// </summary>
public class DeathMatchRecordPopup : PopupPageContainer
{
    public List<DeathMatchFinal32Record> recordList = new List<DeathMatchFinal32Record>();

    public UIScrollModule scrollModule;

    public GameObject resultPrefab;

    /// <summary>Clears the list before records are set.</summary>
    public void initPage()
    {
        recordList = new List<DeathMatchFinal32Record>();
    }

    public void SetupRecordList(List<DeathMatchFinal32Record> list)
    {
        recordList = list ?? new List<DeathMatchFinal32Record>();
        StartCoroutine(ShowRecords());
    }

    IEnumerator ShowRecords()
    {
        yield return StartCoroutine(scrollModule.initPool(5, UpdateRecordCell, 1, 2));
        scrollModule.SetDataList(recordList, false, 0f);
    }

    void UpdateRecordCell(GameObject go, object data)
    {
        DeathMatchFinal32Record record = (DeathMatchFinal32Record)data;
        DeathMatchPlayerCell cell = go.GetComponent<DeathMatchPlayerCell>();
        record.opponent.battleStauts = record.isWin ? BattleResultStatus.Win : BattleResultStatus.Lose;
        cell.SetupPlayerData(record.opponent, true);
        cell.onClickCell = o =>
        {
            DeathMatchRecordResultPopup popup = CommonMethod.ShowPopUpPage(resultPrefab, false).GetComponent<DeathMatchRecordResultPopup>();
            popup.Setup(record, record.opponent.name);
        };
    }
}
