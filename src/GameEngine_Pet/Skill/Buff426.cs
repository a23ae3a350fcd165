/*
 * On critical damage, a percentActive roll tries to delay the hitter's skill by cdDelay. Each
 * Buff423 on the hitter rolls in turn until one succeeds, and that success blocks the delay.
 * Otherwise the cooldown rises and "+cdDelay" text is shown. The method returns 0 on every path.
 */
using System;
using UnityEngine;

namespace GameEngine_Pet.Skill
{
[Serializable]
public class Buff426 : StatusLimit
{
    public int cdDelay = 1;
    public SecretFloat percentActive;
	public override int AfterCriticalDamage(Pet attacker, Pet hitter, int damage, float criticalMultiplier, bool isSkill)
    {
        if (core._arcR.NextSuccess("Buff426", 100, percentActive))
        {
            core.ShowPassiveEffect(attacker);
            bool immune = false;
            foreach(Buff423 buff in hitter.GetAllBuffs<Buff423>())
            {
                // The loop stops at the first success, so later Buff423 instances draw no number.
                immune |= buff.skillActive();
                if (immune)
                    break;
            }
            if (!immune)
            {
                hitter.IncSkillCD(cdDelay);
                core.displayBuffText(Localization.Format("buff_cd_add", "+"+cdDelay), hitter);

            }
        }
        return 0;
    }
}
}
