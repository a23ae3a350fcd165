/*
 * Clan-gated damage reduction: a null clan gives 0, and otherwise clan1, or clan2 unless it is 99,
 * must match and a percentActive roll must succeed. The reduction then applies only when
 * affectNormal or affectSkill matches the kind of attack.
 */
using System;

namespace GameEngine_Pet.Skill
{
[Serializable]
public class Buff407 : BuffSelfDamageFromClan.Down
{
	public int clan1;
	public int clan2;
	public SecretFloat percentActive;

	public override float GetAttack (float damage, PetClan clan, bool isSkill = false)
	{
		if (clan == null)
			return 0;
		if (clan.ID == clan1 || ((clan2 != 99) && (clan.ID == clan2))) {
			if (core._arcR.NextSuccess ("Buff407", 100, percentActive)) {
				// The effect is shown before the attack-kind check, so it also appears when 0 is
				// returned.
				core.ShowPassiveEffect (pet);
				if ((affectNormal && !isSkill) || (affectSkill && isSkill)) {
					float kizunaDamageReduce = 0;
					if (pet.kizunaOpen || KizunaManager.Opened) {
						kizunaDamageReduce = KizunaAffect.AffectSkill.GetBoost<KizunaAffect.AffectSkill.DamageReduce> (pet, v);
					}
					// When pet.kizunaOpen or KizunaManager.Opened is set, the KizunaAffect
					// DamageReduce boost is added to v before CalcVU runs on damage.
					return CalcVU (v + kizunaDamageReduce, u, damage);
				} else
					return 0;


			}
		}
		return 0;
	}
}
}
