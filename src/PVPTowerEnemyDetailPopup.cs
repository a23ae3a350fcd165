using UnityEngine;

/// <summary>
/// Popup with the enemy team of one PvP-tower room.
/// </summary>
public class PVPTowerEnemyDetailPopup : PopupPageContainer
{
    public object battle;

    public void Setup(object towerBattle)
    {
        battle = towerBattle;
    }
}
