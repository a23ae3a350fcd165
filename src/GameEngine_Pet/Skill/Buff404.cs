/*
 * Attack bonus that applies only against victims whose property is p1, or p2 unless p2 is IGNORE,
 * and only after a percentActive roll succeeds; otherwise it returns 0.
 */
using System;

namespace GameEngine_Pet.Skill
{
[Serializable]
public class Buff404 : BuffAttackDamage.Up
{
	public SecretFloat percentActive;
	public BlockType p1;
	public BlockType p2;

	public override float GetAttack(Pet victim, float damage, bool isSkill = false)
	{
		BlockType prop = victim.GetProperty ();
		if (prop == p1 || (p2 != BlockType.IGNORE && prop == p2))
			if (core._arcR.NextSuccess ("Buff404", 100, percentActive))
				return base.GetAttack (victim, damage, isSkill);
		return 0;
	}
}
}
