/*
 * Before each attack made by the owning pet, it builds buff buffId from buffV and buffU, times it
 * for duration rounds, adds it with attacker and hitter, and spends one remain. Attacks by other
 * pets return 0.
 */
using System;
using UnityEngine;

namespace GameEngine_Pet.Skill
{
[Serializable]
public class Buff421 : StatusLimit
{
    public int buffId;
    public int buffV;
    public int buffU;
    public int duration;
    public override int BeforeAttack(Pet attacker, Pet hitter, int damage, bool isSkill)
    {
        if (attacker == pet)
        {
            StatusLimit buff = CoreGameSystem.BuffFromID(pet, pet, buffId, buffV, buffU);
            buff.SetTiming(duration, SkillConditionUnit.Round);
            core.ShowPassiveEffect(pet);
            core.AddBuff(attacker, hitter, buff);
            SetRemain((int)remain - 1);
            return base.AfterAttack(attacker, hitter, damage, isSkill);
        }

        return 0;
    }
}
}
