/*
 * On critical damage, heals the attacker by damage times percent through the pet heal path with
 * two true flags, then returns the base result; percent is used as a plain multiplier.
 */
using System;

namespace GameEngine_Pet.Skill
{
[Serializable]
public class BuffHealAfterCritical : StatusLimit
{
	private float percent;

	public override int AfterCriticalDamage (Pet attacker, Pet hitter, int damage, float criticalMultiplier, bool isSkill)
	{
		core.healOnPet (damage * percent, attacker, true, true);
		return base.AfterCriticalDamage (attacker, hitter, damage, criticalMultiplier, isSkill);
	}


}
}
