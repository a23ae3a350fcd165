/*
 * Chase attack whose extra hit deals CalcVU of v and u on the damage. After each attack the base
 * logic runs first. A failed activePercent roll then cancels hitAgain, and a success shows the
 * passive effect only if hitAgain is already set.
 */
using System;
using UnityEngine;

namespace GameEngine_Pet.Skill
{
[Serializable]
public class Buff430 : BuffChaseAttack
{
    public SecretFloat activePercent;
    public SecretFloat v;
    public SecretInt u;

    public override float GetChaseDamage(float damage)
    {
        return this.CalcVU(v, (int)u, damage);
    }

    public override void AfterAttack(Pet attacker, bool isSkill)
    {
        base.AfterAttack(attacker, isSkill);
        // The roll follows base.AfterAttack, so it decides whether a hitAgain set by the base
        // logic survives.
        if (core._arcR.NextSuccess("Buff430", 100, activePercent))
        {
            if (hitAgain)
            {
                core.ShowPassiveEffect(pet);
            }
        }
        else {
            hitAgain = false;
        }
    }

    public override string GetDescription()
    {
        return Localization.Format("buff_430_desc", activePercent, v, u);
    }
}
}
