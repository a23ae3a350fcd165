/*
 * Reflects damage taken by the buffed pet back at its attacker, and separately charges damage
 * taken into the pet's next attack. BuffDamageReflect computes the reflected amount per hit from v
 * and u, and its nested classes limit it to normal attacks, skill attacks or one rune's attacks.
 * The sum collected during an attack flow decides whether a reflect message appears, while
 * BuffDamageCharger stores damage until the move ends.
 */
using UnityEngine;
using System.Security.Cryptography;
using SimpleJSON;

namespace GameEngine_Pet.Skill
{
	public class BuffDamageReflect : StatusLimit
	{
		public new class NormalReflect : BuffDamageReflect
		{
			public override float GetReflect(int damage, int rune, bool isSkill)
			{
				if (!isSkill) {
					return base.GetReflect(damage, rune, isSkill);
				}
				return 0;
			}
			public override string GetDescription()
			{
				return Localization.Get("buff_reflect_normal") + DescVU(v, u);
			}
		}
		public new class SkillReflect : BuffDamageReflect
		{
			public override float GetReflect(int damage, int rune, bool isSkill)
			{
				if (isSkill) {
					return base.GetReflect(damage, rune, isSkill);
				}
				return 0;
			}
			public override string GetDescription()
			{
				return Localization.Get("buff_reflect_skill") + DescVU(v, u);
			}
		}
		public new class RuneReflect : BuffDamageReflect
		{
			public SecretInt rune = 0;
			public override float GetReflect(int damage, int rune, bool isSkill)
			{
				// The parameter rune shadows the field, so the attacker's rune is compared with
				// this.rune after SC_RuneSR resolves it.
				if (rune == (int)core.SC_RuneSR(this.rune)) {
					return base.GetReflect(damage, rune, isSkill);
				}
				return 0;
			}
			public override string GetDescription()
			{
				return Localization.Format("buff_reflect_rune", Block.GetBlockName((BlockType)rune.Value)) + DescVU(v, u);
			}
			public override void WriteFull(BattleBuffWriter writer)
			{
				base.WriteFull(writer);
				writer["r"] = new JSONData(rune.Value);
			}
		}
		public SecretFloat v = 0f;
		public SecretInt u = 0;
		public SecretInt sum = 0;
		public override void Setup(CoreGameSystem core, Pet pet, bool passive)
		{
			base.Setup(core, pet, passive);
			isPositive = true;
			isNegative = false;
			defaultIcon = "s3";
		}
		public override void BeforeAttackFlow() {
			base.BeforeAttackFlow();
			// Clearing sum at the start of each attack flow makes AfterReflect look only at the
			// current flow.
			sum.Value = 0;
		}
		public override int AfterAttack(Pet attacker, Pet hitter, int damage, bool isSkill)
		{
			base.AfterAttack(attacker, hitter, damage, isSkill);
			int reflect = 0;
			// Only hits on this pet while it is alive reflect. The result is floored (e.g. 12.7
			// becomes 12) and returned to the caller as the reflected damage.
			if (hitter == pet && hitter.IsAlive()) {
				reflect = Mathf.FloorToInt(GetReflect(damage, attacker.attackRune, isSkill));
				sum = (int)sum + reflect;
			}
			return reflect;
		}
		public override void AfterReflect(Pet pet, int damage)
		{
			base.AfterReflect(pet, damage);
			if ((int)sum > 0) {
				core.displayBuffText(Localization.Get("dmgreflect"), this.pet);
			}
		}
		public virtual float GetReflect(int damage, int rune, bool isSkill)
		{
			return CalcVU(v, u, damage);
		}
		public override string GetDescription()
		{
			return Localization.Get("buff_dmg_reflect") + DescVU(v, u);
		}
		public override void WriteFull(BattleBuffWriter writer)
		{
			base.WriteFull(writer);
			writer["v"] = v.Value.ToString("0.0##");
			writer["u"] = new JSONData(u.Value);
			writer["sum"] = new JSONData(sum.Value);
		}
	}

	public class BuffDamageCharger : StatusLimit
	{
		public SecretInt charger = 0;
		public bool onlyMe = true;
		public override int AfterAttack(Pet attacker, Pet hitter, int damage, bool isSkill)
		{
			base.AfterAttack(attacker, hitter, damage, isSkill);
			// With onlyMe off, damage to any player pet counts, but only while this buff's pet is
			// on the player side; an enemy's buff then gathers nothing.
			if ((onlyMe && hitter == pet) || (!onlyMe && hitter.IsPlayer && pet.IsPlayer)) {
				charger = (int)charger + damage;
			}
			return 0;
		}
		public override void WhenMoveEnd()
		{
			base.WhenMoveEnd();
			if ((int)charger > 0) {
				// The charge is added to KeepingDamage, reported to the core by serial id, then
				// cleared so it is not applied twice.
				pet.KeepingDamage.Value += (int)charger;
				core.SetPlayerAttackCharge(pet.PetData.SerialId, (int)charger);
				charger.Value = 0;
			}
		}
		public override string GetDescription()
		{
			return Localization.Get("buff_dmg_next");
		}
		public override void WriteFull(BattleBuffWriter writer)
		{
			base.WriteFull(writer);
			writer["charger"] = new JSONData(charger.Value);
			writer["me"] = new JSONData(onlyMe);
		}
	}
}
