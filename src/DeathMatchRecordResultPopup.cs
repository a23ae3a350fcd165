using UnityEngine;

/// <summary>
/// Popup with the result of one recorded death match: title and each team battle.
/// </summary>
public class DeathMatchRecordResultPopup : PopupPageContainer
{
    public UILabel titleLabel;
    public DeathMatchBattleCell[] battleCells;
    public DeathMatchFinal32Record record;

    public void Setup(DeathMatchFinal32Record replay, string title)
    {
        record = replay;
        if (titleLabel != null) titleLabel.text = title;
        if (battleCells == null) return;
        for (int i = 0; i < battleCells.Length; i++)
        {
            bool has = i < replay.battles.Count;
            battleCells[i].gameObject.SetActive(has);
            if (has) battleCells[i].SetupBattleDetail(replay.battles[i]);
        }
    }
}
