using UnityEngine;

/// <summary>
/// Popup with the enemy team of one PvP-tower room.
/// </summary>
public class PVPTowerEnemyDetailPopup : PopupPageContainer
{
    public PVPTowerManager.TowerBattle battle;

    public void Setup(PVPTowerManager.TowerBattle towerBattle)
    {
        battle = towerBattle;
    }
}
