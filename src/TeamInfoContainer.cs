using System;
using System.Collections;
using System.Collections.Generic;
using GameEngine_Pet;
using UnityEngine;

/// <summary>
/// One team shown on a team page: a card per pet slot (PetIconList, slot order = team order) and
/// a banner per god slot (GodBannerList). importTeamInfo fills them for a page mode and then
/// reports the team's totals through onCombatChanged: attack summed per pet property (the pet's
/// first property, 1 to 5), HP and recovery summed over all cards.
/// </summary>
public class TeamInfoContainer : MonoBehaviour
{
    public List<TeamPetIconController> PetIconList;

    /// <summary>Set on the prefab, as the pet cards are: one banner per god slot.</summary>
    public List<BossBannerController> GodBannerList;

    /// <summary>While the team is out exploring its cards cannot be dragged or changed.</summary>
    public bool isExploring;

    public int teamID;

    public PlayerBattleTeam teamData;

    public TeamArrangementPage.TeamPageMode pageMode;

    public Action<TeamCombatPower> onCombatChanged;

    public TeamPetIconController.IconClickedDelegate onPetIconClicked;

    public BossBannerController.ClickedDelegate onGodBannerClicked;

    public GodSerializedData CurrentGod
    {
        get { return teamData != null && teamData.GodList.Count > 0 ? teamData.GodList[0] : null; }
    }

    public IEnumerator importTeamInfo(int teamID, PlayerBattleTeam team, TeamArrangementPage.TeamPageMode mode)
    {
        this.teamID = teamID;
        teamData = team ?? new PlayerBattleTeam();
        pageMode = mode;
        GodSerializedData god = CurrentGod;
        bool pvp = mode == TeamArrangementPage.TeamPageMode.PVP_attack || mode == TeamArrangementPage.TeamPageMode.PVP_deff || mode == TeamArrangementPage.TeamPageMode.DeathMatch;
        for (int i = 0; i < PetIconList.Count; i++)
        {
            TeamPetIconController icon = PetIconList[i];
            if (icon == null) continue;
            icon.setupMode(mode);
            icon.InPvPMode = pvp;
            icon.InTowerMode = mode == TeamArrangementPage.TeamPageMode.PVP_Tower;
            icon.onIconClicked = onPetIconClicked;
            PetSerializedData_v2 pet = i < teamData.PetList.Count ? teamData.PetList[i] : null;
            icon.hasData = pet != null;
            if (pet == null)
            {
                icon.Reset();
            }
            icon.setupIcon(pet, god);
            TeamDragDropItem drag = icon.GetComponent<TeamDragDropItem>();
            if (drag != null) drag.enabled = pet != null && !isExploring;
            icon.blockShowDetail = isExploring;
        }
        for (int i = 0; i < GodBannerList.Count; i++)
        {
            BossBannerController banner = GodBannerList[i];
            if (banner == null) continue;
            GodSerializedData g = i < teamData.GodList.Count ? teamData.GodList[i] : null;
            ImportGodBanner(banner, g, mode);
        }
        yield return null;
        UpdateCombatPower();
    }

    /// <summary>
    /// A god shows through its companion setting of the same id; a god without one, or an empty
    /// slot, shows the add frame.
    /// </summary>
    void ImportGodBanner(BossBannerController banner, GodSerializedData god, TeamArrangementPage.TeamPageMode mode)
    {
        banner.iconClicked = onGodBannerClicked;
        banner.blockShowDetail = isExploring;
        CompanionSetting setting;
        if (god != null && CompanionManager.Instance.CompanionSettings.TryGetValue(god.pet_id, out setting))
        {
            banner.importBossData(setting, BossBannerController.DisplayMode.TeamArrange_ShowInfo, mode == TeamArrangementPage.TeamPageMode.PVP_Tower);
        }
        else
        {
            banner.importBossData(default(CompanionSetting), BossBannerController.DisplayMode.TeamArrange_Add, false);
        }
    }

    /// <summary>Puts god on every pet card (its stats add to theirs) and refreshes the totals.</summary>
    public void PetIconUpdateGodData(GodSerializedData god)
    {
        foreach (TeamPetIconController icon in PetIconList)
        {
            if (icon != null && icon.PetData != null)
            {
                icon.updateIcon(icon.PetData, god);
            }
        }
        UpdateCombatPower();
    }

    public TeamCombatPower GetCombatPower()
    {
        Dictionary<int, int> atk = new Dictionary<int, int>();
        for (int p = 1; p <= 5; p++) atk[p] = 0;
        float hp = 0f;
        float rhp = 0f;
        foreach (TeamPetIconController icon in PetIconList)
        {
            if (icon == null || icon.PetData == null) continue;
            int property = icon.PetData.PropertyList.Count > 0 ? icon.PetData.PropertyList[0].ID : 1;
            if (atk.ContainsKey(property)) atk[property] += Mathf.FloorToInt(icon.finalATK);
            hp += icon.finalMHP;
            rhp += icon.finalRHP;
        }
        TeamCombatPower combat = new TeamCombatPower();
        combat.importData(atk, Mathf.FloorToInt(hp), Mathf.FloorToInt(rhp));
        return combat;
    }

    public void UpdateCombatPower()
    {
        if (onCombatChanged != null) onCombatChanged(GetCombatPower());
    }
}
