/*
 * On critical damage, a percentActive roll passes HpPercent percent of the hitter's maximum HP to
 * core.damageOnPet with attacker and hitter, then displays that amount on the hitter. For example,
 * 5000 max HP at 4 gives 200.
 */
using System;
using UnityEngine;

namespace GameEngine_Pet.Skill
{
[Serializable]
public class Buff419 : StatusLimit
{
	public SecretFloat percentActive;
	public float HpPercent;

	public override int AfterCriticalDamage (Pet attacker, Pet hitter, int damage, float criticalMultiplier, bool isSkill)
	{
		if (core._arcR.NextSuccess ("Buff419", 100, percentActive)) {
			core.ShowPassiveEffect (attacker);
			float victimHp = hitter.GetMaxHP ();

			float reflectDamge = victimHp * HpPercent / 100f;

			core.damageOnPet (attacker, hitter, victimHp * HpPercent / 100f);
			// The displayed number is truncated to int, while the applied amount stays a float.
			core.displayDamage (hitter, (int)reflectDamge, true);
		}
		return base.AfterCriticalDamage (attacker, hitter, damage, criticalMultiplier, isSkill);
	}

}
}
