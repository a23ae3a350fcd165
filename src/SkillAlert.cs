using System;
using GameEngine_Pet.Skill;
using UnityEngine;

/// <summary>
/// The battle popup for a tapped pet's active skill: skill name, description and cooldown, a
/// launch button (disabled when the skill can't be cast now) and cancel. seat is the co-op seat
/// of the pet's owner (-1 for an enemy).
/// </summary>
public class SkillAlert : MonoBehaviour
{
    public Pet _pet;
    public int seat;
    public bool disableLaunch;
    public Action<Pet> onLaunchConfirmed;
    public Action<bool> onLaunchCancelled;

    public UILabel skillNameLabel;
    public UILabel descriptionLabel;
    public UILabel cdLabel;
    public UIButton LaunchBtn;
    public UIButton SwapBtn;

    public void UpdateUI()
    {
        if (_pet == null)
            return;
        SkillInfo_v2 skill = _pet.PetData != null && _pet.PetData.ActiveSkills.Count > 0 ? _pet.PetData.ActiveSkills[0] : null;
        if (skillNameLabel != null)
            skillNameLabel.text = skill != null ? skill.Name : string.Empty;
        if (descriptionLabel != null)
            descriptionLabel.text = skill != null ? skill.Description : string.Empty;
        if (cdLabel != null)
            cdLabel.text = _pet.GetSkillCD() + "/" + _pet.GetSkillMaxCD();
        if (LaunchBtn != null)
            LaunchBtn.isEnabled = !disableLaunch;
    }

    public void OnClick_Launch()
    {
        if (disableLaunch || _pet == null)
            return;
        if (onLaunchConfirmed != null)
            onLaunchConfirmed(_pet);
    }

    /// <summary>Closes the alert; the listener hears that the launch was cancelled.</summary>
    public void OnClick_Cancel()
    {
        Action<bool> cancelled = onLaunchCancelled;
        onLaunchCancelled = null;
        if (cancelled != null)
            cancelled(true);
        Destroy(gameObject);
    }
}
