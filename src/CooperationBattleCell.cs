using System;
using UnityEngine;

/// <summary>
/// Card of a co-op boss battle: finder, boss HP; a tap hands the battle to battleClicked.
/// </summary>
public class CooperationBattleCell : MonoBehaviour
{
    public UILabel sourceLabel;
    public UILabel hpLabel;
    public UIProgressBar hpBar;
    public Action<CooperationBattleInfo> battleClicked;
    public CooperationBattleInfo battleData;

    public void importBattleData(CooperationBattleInfo data)
    {
        battleData = data;
        if (sourceLabel != null) sourceLabel.text = data.SourceUserName;
        if (hpLabel != null) hpLabel.text = data.BossCurrentHP + "/" + data.TotalHP;
        if (hpBar != null) hpBar.value = data.HPRatio;
    }

    public void OnClick()
    {
        if (battleClicked != null && battleData != null) battleClicked(battleData);
    }
}
