/*
 * When the owner's attack leaves the target dead, it adds a BuffAbility.Up built from v and u to
 * the attacker for duration rounds, passing false for both extra AddBuff arguments, and shows the
 * passive effect.
 */
using System;
using UnityEngine;

namespace GameEngine_Pet.Skill
{
[Serializable]
public class Buff428 : StatusLimit
{
    public SecretFloat v;
    public SecretInt u;
    public SecretInt duration;

    public override int AfterAttack(Pet attacker, Pet hitter, int damage, bool isSkill)
    {
        if (attacker == pet)
            if (hitter.IsDead())
            {
                BuffAbility.Up buff = new BuffAbility.Up() { when = SkillConditionUnit.Round, remain = duration, u = u, v = v };
                core.AddBuff(attacker, attacker, buff, false, false);
                core.ShowPassiveEffect(pet);
            }

        return 0;
    }
}
}
