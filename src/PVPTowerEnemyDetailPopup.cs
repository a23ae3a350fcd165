/*
 * Fills the popup from one tower room and fights it on request. Setup writes the labels, then
 * rebuilds both icon grids from prefabs loaded from Resources, repositioning each grid once its
 * icons are added. The room is kept in battle, so Setup must run before the battle button is used.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Popup with the enemy team of one PvP-tower room: the opponent's name and rank, one icon per
/// enemy pet and the room's rewards.
/// </summary>
public class PVPTowerEnemyDetailPopup : PopupPageContainer
{
    public PVPTowerManager.TowerBattle battle;

    public UILabel nameLabel;
    public UILabel rankLabel;
    public UILabel levelLabel;
    public UIGrid petGrid;
    public UIGrid rewardGrid;

    public List<PetIconController_v2> petIcons = new List<PetIconController_v2>();
    public List<RewardIconController> rewardIcons = new List<RewardIconController>();

    public void Setup(PVPTowerManager.TowerBattle towerBattle)
    {
        battle = towerBattle;
        nameLabel.text = battle.opponentName;
        rankLabel.text = "Lv." + battle.opponentRank;
        // Rooms are numbered from 0 in the run's battle list, so the first room shows as 1.
        levelLabel.text = (battle.level + 1).ToString();
        // Icons from an earlier Setup are destroyed and forgotten, so reopening the popup on
        // another room does not stack icons.
        foreach (PetIconController_v2 icon in petIcons) Destroy(icon.gameObject);
        petIcons.Clear();
        foreach (GameEngine_Pet.PetSerializedData_v2 pet in battle.team.PetList)
        {
            PetIconController_v2 icon = NGUITools.AddChild(petGrid.gameObject, Resources.Load("Prefabs/Common/PetIconPrefab") as GameObject).GetComponent<PetIconController_v2>();
            icon.setupIcon(pet, PetIconController_v2.Mode.Normal, false, false, false);
            petIcons.Add(icon);
        }
        petGrid.Reposition();
        foreach (RewardIconController icon in rewardIcons) Destroy(icon.gameObject);
        rewardIcons.Clear();
        foreach (RewardData reward in battle.rewards)
        {
            RewardIconController icon = NGUITools.AddChild(rewardGrid.gameObject, Resources.Load("Prefabs/Common/RewardIconPrefab") as GameObject).GetComponent<RewardIconController>();
            icon.SetupRewardData(reward);
            rewardIcons.Add(icon);
        }
        rewardGrid.Reposition();
    }

    /// <summary>The battle button: the popup closes and the room is fought.</summary>
    public void OnBattleBtnSelected()
    {
        OnClose();
        // The popup is already closed if the team is too small and StartTowerBattle only shows its
        // notice.
        PVPTowerManager.instance.StartTowerBattle(battle);
    }
}
