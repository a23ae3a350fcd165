/*
 * Buff212 heals its pet at the end of each move by v and u applied to the heal amount. Before
 * that, it adds the Kizuna combo-heal boost when Kizuna is open for the pet or globally.
 */
using SimpleJSON;
using UnityEngine;

namespace GameEngine_Pet.Skill
{
	public class Buff212 : Buff_Heal
	{
		public SecretFloat v = 0f;
		public SecretInt u = 1;
		public override void WhenMoveEnd()
		{
			base.WhenMoveEnd();
			float healAmount = heal;
			if (pet.kizunaOpen || KizunaManager.Opened) {
				healAmount += KizunaAffect.AffectSkill.GetBoost<KizunaAffect.AffectSkill.ComboHeal>(pet, healAmount);
			}
			Heal(pet, CalcVUHeal(v, u, healAmount));
		}
		public override string GetDescription()
		{
			return Localization.Format("buff_212_desc", DescVU(v, u));
		}
		public override void WriteFull(BattleBuffWriter writer)
		{
			base.WriteFull(writer);
			writer["v"] = v.Value.ToString("0.0##");
			writer["u"] = new JSONData(u.Value);
		}
	}
}
