/*
 * When the pet accepts a buff, a successful activePercent roll cancels that buff if its affectId
 * equals targetAffectId and it is a StatusLimit: its remain is set to 0 and ended buffs are
 * removed.
 */
using System;
using UnityEngine;

namespace GameEngine_Pet.Skill
{
[Serializable]
public class Buff422 : StatusLimit
{
    public SecretFloat activePercent;
    public int targetAffectId;

    public override void WhenAcceptBuff(Status_Buff other)
    {
        base.WhenAcceptBuff(other);
        // The roll comes before the ID check, so a number is drawn for every accepted buff,
        // whether it matches or not.
        if (core._arcR.NextSuccess("Buff422", 100, activePercent))
        {
            if (other.affectId == targetAffectId)
            {
                if (other is StatusLimit)
                {
                    core.ShowPassiveEffect(pet);
                    (other as StatusLimit).SetRemain(0);
                    pet.RemoveEndedBuffs();
                }
            }
        }
    }
}
}
