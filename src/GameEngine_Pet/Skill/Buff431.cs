/*
 * When block damage comes from a normal attack rather than a skill, an activePercent roll builds
 * buff buffId from buffV and buffU with attacker first. It times the buff for buffDuration rounds
 * and adds it with hitter first. The method returns 0 on every path.
 */
using System;

namespace GameEngine_Pet.Skill
{
[Serializable]
public class Buff431 : StatusLimit
{
    public SecretFloat activePercent;
    public SecretInt buffId;
    public SecretFloat buffV;
    public SecretInt buffU;
    public SecretInt buffDuration;

    public override int AfterBlockDamage(Pet attacker, Pet hitter, int damage, float blockMultiplier, bool isSkill)
    {
        if (!isSkill && core._arcR.NextSuccess("Buff431", 100, activePercent))
        {
            core.ShowPassiveEffect(hitter);
            StatusLimit buff = CoreGameSystem.BuffFromID(attacker, hitter, buffId, buffV, buffU);
            buff.SetTiming(buffDuration, SkillConditionUnit.Round);
            core.AddBuff(hitter, attacker, buff);
        }
        return 0;
    }
}
}
