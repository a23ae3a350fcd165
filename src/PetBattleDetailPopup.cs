/*
 * Fills the popup's labels from one Pet in a single ImportPet call: attack rounded down, current
 * over maximum HP rounded up, the first active skill's name and text, and skill cooldown over its
 * maximum. Each label is optional and is skipped when unassigned.
 */
using GameEngine_Pet.Skill;
using UnityEngine;

/// <summary>
/// The battle detail of a long-pressed or tapped pet: attack, HP, skill and cooldown, and the
/// co-op seat of its owner.
/// </summary>
public class PetBattleDetailPopup : MonoBehaviour
{
    public CoreGameSystem core;
    public Pet _pet;
    public int seat;
    public bool isEnemy;

    public UILabel atkLabel;
    public UILabel hpLabel;
    public UILabel skillNameLabel;
    public UILabel skillDescriptionLabel;
    public UILabel cdLabel;

    public void ImportPet(Pet pet, int seat, bool isEnemy)
    {
        _pet = pet;
        this.seat = seat;
        this.isEnemy = isEnemy;
        if (pet == null)
            return;
        if (atkLabel != null)
            atkLabel.text = Mathf.FloorToInt(pet.Ability.atk).ToString();
        if (hpLabel != null)
            hpLabel.text = Mathf.CeilToInt(pet.GetHP()) + "/" + Mathf.CeilToInt(pet.GetMaxHP(false));
        // Only the first active skill is shown; with no pet data or an empty skill list both skill
        // labels are blanked.
        SkillInfo_v2 skill = pet.PetData != null && pet.PetData.ActiveSkills.Count > 0 ? pet.PetData.ActiveSkills[0] : null;
        if (skillNameLabel != null)
            skillNameLabel.text = skill != null ? skill.Name : string.Empty;
        if (skillDescriptionLabel != null)
            skillDescriptionLabel.text = skill != null ? skill.Description : string.Empty;
        if (cdLabel != null)
            cdLabel.text = pet.GetSkillCD() + "/" + pet.GetSkillMaxCD();
    }
}
