/*
 * Collects several small buffs. Buff2 grows its ability value with the moves, rounds or waves
 * elapsed since setup, and BuffComboKeep is a marker whose CouldKeep answers true. Buff_Heal and
 * its subclass Buff52 heal the pet by a floored amount once a combo threshold is reached.
 */
using UnityEngine;
using System.Security.Cryptography;
using SimpleJSON;

namespace GameEngine_Pet.Skill
{
	public class Buff2 : BuffAbility
	{
		public SecretInt FromMove = 0;
		public SecretInt FromRound = 1;
		public SecretInt FromWave = 1;
		public SecretInt everyV = 1;
		public SecretInt startV = 0;
		public SkillConditionUnit startU = SkillConditionUnit.Round;
		public SkillConditionUnit everyU = SkillConditionUnit.Round;
		public override void Setup(CoreGameSystem core, Pet pet, bool passive)
		{
			base.Setup(core, pet, passive);
			isPositive = true;
			isNegative = false;
			affectId = 9;
			defaultIcon = "s1";
			// Passive copies are kept from removal; the counters recorded next are the starting
			// point for CalcVU.
			dontRemove = passive;
			FromMove.Value = core.Mode.moveRound;
			FromRound.Value = core.Mode.round;
			FromWave.Value = core.Mode.wave;
		}
		public override float CalcVU(float v, int u, float factor)
		{
			int useCount = 1;
			int checkCount = 0;
			switch (everyU) {
				case SkillConditionUnit.Move:
					checkCount = core.Mode.moveRound - FromMove;
					break;
				case SkillConditionUnit.Round:
					checkCount = core.Mode.round - FromRound;
					break;
				case SkillConditionUnit.Wave:
					checkCount = core.Mode.wave - FromWave;
					break;
			}
			// Integer division gives whole steps: with everyU Round, startV 0 and everyV 2, a buff
			// set up in round 3 gives (3 + 1) / 2 = 2 in round 6, doubling the base value. everyV
			// must not be zero, since integer division by zero throws.
			useCount = (checkCount + 1 - (int)startV) / everyV;
			// Before the first full step, including when startV exceeds the elapsed count, the
			// buff contributes nothing.
			if (useCount <= 0) {
				return 0;
			}
			return base.CalcVU(v, u, factor) * useCount;
		}
		public override string GetDescription()
		{
			switch (everyU) {
				case SkillConditionUnit.Move:
					return Localization.Format("buff_after_move", everyV) + base.GetDescription();
				case SkillConditionUnit.Round:
					return Localization.Format("buff_after_round", everyV) + base.GetDescription();
				case SkillConditionUnit.Wave:
					return Localization.Format("buff_after_wave", everyV) + base.GetDescription();
			}
			return base.GetDescription();
		}
		public override void WriteFull(BattleBuffWriter writer)
		{
			base.WriteFull(writer);
			writer["move"] = new JSONData(FromMove.Value);
			writer["round"] = new JSONData(FromRound.Value);
			writer["wave"] = new JSONData(FromWave.Value);
			writer["startV"] = new JSONData(startV.Value);
			writer["everyV"] = new JSONData(everyV.Value);
			writer["startU"] = new JSONData((int)startU);
			writer["everyU"] = new JSONData((int)everyU);
		}
	}

	public class BuffComboKeep : StatusLimit
	{
		public override void Setup(CoreGameSystem core, Pet pet, bool passive)
		{
			base.Setup(core, pet, passive);
			isPositive = true;
			isNegative = false;
			defaultIcon = pet.IsPlayer ? "s1" : "s3";
			isEffect = true;
		}
		public virtual bool CouldKeep()
		{
			return true;
		}
		public override string GetDescription()
		{
			return Localization.Get("buff_keep_combo");
		}
	}

	public abstract class Buff_Heal : StatusLimit
	{
		public SecretFloat heal = 0f;
		protected void Heal(Pet pet, float heal)
		{
			// The amount is floored before healing, so 12.9 heals 12.
			GiveHeal(pet, Mathf.FloorToInt(heal));
		}
		public override void WriteFull(BattleBuffWriter writer)
		{
			base.WriteFull(writer);
			writer["heal"] = heal.Value.ToString("0.0##");
		}
	}

	public class Buff52 : Buff_Heal
	{
		public SecretInt need = 1;
		public SecretFloat v = 0f;
		public SecretInt u = 1;
		public override void Setup(CoreGameSystem core, Pet pet, bool passive)
		{
			base.Setup(core, pet, passive);
			showOnDetail = true;
			isPositive = true;
			isNegative = false;
			defaultIcon = "s3";
		}
		public override void DestroyBlocksFinished()
		{
			base.DestroyBlocksFinished();
			// Heals on every block-destroy finish where the current combo is at least need.
			if (core.Mode.combo >= (int)need) {
				// The heal is based on the maximum HP of the pet's own side.
				int hpmax = pet.IsPlayer ? core.Mode.GetPlayerHPMax(true) : core.Mode.GetEnemyHPMax(true);
				// heal is overwritten on each qualifying finish, so WriteFull records the last
				// amount, boost included.
				heal = CalcVU(v, u, hpmax);
				if (pet.kizunaOpen || KizunaManager.Opened) {
					heal += KizunaAffect.AffectSkill.GetBoost<KizunaAffect.AffectSkill.ComboHeal>(pet, heal);
				}
				Heal(pet, heal);
			}
		}
		public override string GetDescription()
		{
			return Localization.Format("buff_52_desc", need, DescVU(v, u));
		}
		public override void WriteFull(BattleBuffWriter writer)
		{
			base.WriteFull(writer);
			writer["need"] = new JSONData((int)need);
			writer["v"] = v.Value.ToString("0.0##");
			writer["u"] = new JSONData(u.Value);
		}
	}
}
