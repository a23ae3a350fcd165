/*
 * After block damage, a percentActive roll heals the hitter by CalcVUHeal of v and u on the
 * hitter's GetRHP value. Whether the player or the pet heal path is used depends on this buff's
 * pet, not on the hitter.
 */
using System;

namespace GameEngine_Pet.Skill
{
[Serializable]
public class Buff420:StatusLimit
{
	public SecretFloat percentActive;
	public float v;
	public int u;

	public override int AfterBlockDamage (Pet attacker, Pet hitter, int damage, float blockMultiplier, bool isSkill)
	{
		if (core._arcR.NextSuccess ("Buff420", 100, percentActive)) {
			if (isGlyphEffect)
				core.ShowPassiveEffect (pet);
			float totalHeal = CalcVUHeal (v, u, hitter.GetRHP ());
			if (pet.IsPlayer)
				core.healOnPlayer (totalHeal, hitter);
			else
				core.healOnPet (totalHeal, hitter);
		}
		return base.AfterBlocked (attacker, hitter, damage, blockMultiplier, isSkill);
	}

}
}
