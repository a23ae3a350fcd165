/*
 * HasRevive gives each side one revive: it rolls activePercent only while no record exists under
 * "Buff424" plus the owner's IsPlayer text. On success it stores that record, shows the text and
 * returns true.
 */
using System;
using UnityEngine;

namespace GameEngine_Pet.Skill
{
[Serializable]
public class Buff424 : StatusLimit
{
    public SecretFloat activePercent;
    public SecretFloat revivePercent = 0.5f;

    public bool HasRevive()
    {
        if (!core.limitedSkillRecord.ContainsKey("Buff424" + pet.IsPlayer.ToString()))
        {
            // A failed roll stores nothing, so a later call can roll again.
            if (core._arcR.NextSuccess("Buff424", 100, activePercent))
            {
                core.ShowPassiveEffect(pet);
                core.displayBuffText(Localization.Get("Buff424"), pet);
                core.limitedSkillRecord.Add("Buff424" + pet.IsPlayer.ToString(), 1);
                return true;
            }
        }
        return false;
    }

}
}
