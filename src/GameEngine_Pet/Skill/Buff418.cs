/*
 * On critical damage, it rolls percentActive. On success it builds buff buffId from buffV and
 * buffU with attacker as source and hitter as target, times it for buffDuration rounds, adds it
 * with the same pair and shows the effect on the attacker. Every path returns the base
 * AfterCriticalDamage result.
 */
using System;
using UnityEngine;

namespace GameEngine_Pet.Skill
{
[Serializable]
public class Buff418 : StatusLimit
{
    public SecretFloat percentActive;
    public float buffV;
    public int buffU;
    public int buffId;
    public int buffDuration;
    private bool firstRound = true;

    public override int AfterCriticalDamage(Pet attacker, Pet hitter, int damage, float criticalMultiplier, bool isSkill)
    {
        if (core._arcR.NextSuccess("Buff418", 100, percentActive))
        {
            core.ShowPassiveEffect(attacker);
            StatusLimit buff = CoreGameSystem.BuffFromID(attacker, hitter, buffId, buffV, buffU);
            buff.SetTiming(buffDuration, SkillConditionUnit.Round);
            core.AddBuff(attacker,hitter, buff);
        }
        return base.AfterCriticalDamage(attacker, hitter, damage, criticalMultiplier, isSkill);
    }
}
}
