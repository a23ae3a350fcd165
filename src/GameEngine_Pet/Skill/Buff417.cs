/*
 * Life steal on critical damage: an attacker that is still alive heals lifeStealPercent percent of
 * the damage through the player or pet heal path. For example, 200 damage at 15 heals 30.
 */
using System;
using UnityEngine;

namespace GameEngine_Pet.Skill
{
[Serializable]
public class Buff417 : StatusLimit
{
	public float lifeStealPercent;

	public override int AfterCriticalDamage (Pet attacker, Pet hitter, int damage, float criticalMultiplier, bool isSkill)
	{
		if (!attacker.IsDead ()) {
			core.ShowPassiveEffect (attacker);
			float heal = damage * lifeStealPercent / 100f;
			if (attacker.IsPlayer)
				core.healOnPlayer (heal, attacker);
			else
				core.healOnPet (heal, attacker);
				
		}
		return base.AfterCriticalDamage (attacker, hitter, damage, criticalMultiplier, isSkill);
	}
}
}
