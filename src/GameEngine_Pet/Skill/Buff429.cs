/*
 * Before critical damage, a successful activePercent roll clears couldTargetDeBuff on the
 * attacker's current normal and skill attacks, skipping whichever is null. The method returns 0 on
 * every path.
 */
using System;
using UnityEngine;

namespace GameEngine_Pet.Skill
{
[Serializable]
public class Buff429 : StatusLimit
{
    public SecretFloat activePercent;

    public override int BeforeCriticalDamage(Pet attacker, Pet hitter) 
    {

        if (core._arcR.NextSuccess("Buff429", 100, activePercent))
        {
            core.ShowPassiveEffect(attacker);
            if (attacker.CurrentNormalAttack != null)
                attacker.CurrentNormalAttack.couldTargetDeBuff = false;
            if (attacker.CurrentSkillAttack != null)
                attacker.CurrentSkillAttack.couldTargetDeBuff = false;
        }

        return 0;
    }
}
}
