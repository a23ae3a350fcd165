/*
 * Same gated attack bonus as Buff404, but it checks the victim's clan ID; a clan2 of 99 turns the
 * second clan check off.
 */
using System;

namespace GameEngine_Pet.Skill
{
[Serializable]
public class Buff405 : BuffAttackDamage.Up
{
	public SecretFloat percentActive;
	public int clan1;
	public int clan2;

	public override float GetAttack(Pet victim, float damage, bool isSkill = false)
	{
		int id = victim.GetClan ().ID;
		if (id == clan1 || (clan2 != 99 && id == clan2))
			if (core._arcR.NextSuccess ("Buff404", 100, percentActive))
				return base.GetAttack (victim, damage, isSkill);

		return 0;
	}
}
}
