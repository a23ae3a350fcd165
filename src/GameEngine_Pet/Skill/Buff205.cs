/*
 * Buff205 raises attack by a number of steps taken from how full a base stat is. Setup snapshots
 * that fraction once into percent, and both GetAttack and GetDescription turn it into whole steps
 * of each percent points times v.
 */
using SimpleJSON;
using UnityEngine;

namespace GameEngine_Pet.Skill
{
	public class Buff205 : BuffAbility
	{
		public BuffAbility.Which baseAbility;
		public float each;
		
		float percent = 1f;
		public override void Setup(CoreGameSystem core, Pet pet, bool passive)
		{
			base.Setup(core, pet, passive);
			isPositive = true;
			isNegative = false;
			whichAbility = BuffAbility.Which.Attack;
			affectId = 9;
			percent = GetPercent(baseAbility);
		}
		protected float GetPercent(BuffAbility.Which baseOn)
		{
			// Only HP is handled; any other base ability yields 0, which makes GetAttack return 0.
			switch (baseOn) {
				case BuffAbility.Which.HP:
					int hpnow, hpmax;
					core.GetHP(pet, out hpnow, out hpmax);
					// Clamp01 keeps the fraction within 0..1 even if current HP exceeds the
					// maximum.
					return Mathf.Clamp01((float)hpnow / hpmax);
			}
			return 0f;
		}
		public override string GetDescription()
		{
			string which = string.Empty;
			string work = string.Empty;
			switch (whichAbility) {
				case Which.Attack:
					which = Localization.Get("buff_atk");
					break;
				case Which.HP:
					which = Localization.Get("buff_hp");
					break;
				case Which.Recovery:
					which = Localization.Get("buff_rev");
					break;
			}
			if (isPositive) {
				work = Localization.Get("buff_inc");
			}
			if (isNegative) {
				work = Localization.Get("buff_dec");
			}
			float c = Mathf.Floor(percent * 100 / each) * v;
			return which + work + DescVU(c, u);
		}
		public override float GetAttack(float atk, BlockType blk = BlockType.ANY_COLOR)
		{
			// Counts whole steps of each points: percent 0.8 with each 20 gives floor(80 / 20) =
			// 4, so with v 0.05 the result is atk * 0.2.
			float b = Mathf.Floor(percent * 100 / each);
			return atk * (float)v * b;
		}
		public override void WriteFull(BattleBuffWriter writer)
		{
			base.WriteFull(writer);
			writer["which"] = new JSONData((int)baseAbility);
			writer["each"] = each.ToString("0.0##");
			writer["pc"] = percent.ToString("0.0##");
		}
	}
}
