/*
 * BuffChaseAttack grants its pet up to hitTimes extra attacks per attack flow. Reset refills the
 * count at setup, at round end and before each attack flow, and AfterAttack spends one for each
 * attack by the pet.
 */
using SimpleJSON;
using UnityEngine;

namespace GameEngine_Pet.Skill
{
	public class BuffChaseAttack : StatusLimit
	{
		public enum With { Damage = 0 }
		public SecretInt hitTimes = 1;
		public SecretInt hitRemain = 0;
		public SecretInt hitCount = 0;
		public bool hitAgain;
		public virtual float GetChaseDamage(float damage)
		{
			return damage;
		}
		public override void Setup(CoreGameSystem core, Pet pet, bool passive)
		{
			base.Setup(core, pet, passive);
			isPositive = true;
			isNegative = false;
			affectId = 9;
			Reset();
		}
		void Reset() {
			// An ended buff is refilled with nothing, so no extra hit remains.
			if (isEnd) {
				hitRemain.Value = 0;
				hitAgain = false;
			}
			else
			{
				hitRemain.Value = hitTimes;
				hitAgain = (int)hitRemain > 0;
			}
			hitCount.Value = 0;
		}
		public override void WhenRoundEnd()
		{
			base.WhenRoundEnd();
			Reset();
		}
		public override void BeforeAttackFlow()
		{
			base.BeforeAttackFlow();
			Reset();
		}
		public override void AfterAttack(Pet attacker, bool isSkill)
		{
			base.AfterAttack(attacker, isSkill);
			// hitAgain is read before the decrement: with hitTimes 2, the pet's first two attacks
			// take the count from 2 to 1 to 0, and the third finds none.
			hitAgain = (int)hitRemain > 0;
			if (attacker == pet && hitAgain) {
				hitRemain--;
				hitCount++;
			}
		}
		public override string GetDescription()
		{
			return Localization.Format("buff_atk_extra", hitTimes);
		}
		public override void WriteFull(BattleBuffWriter writer)
		{
			base.WriteFull(writer);
			writer["times"] = new JSONData(hitTimes.Value);
			writer["remain"] = new JSONData(remain.Value);
			writer["count"] = new JSONData(hitCount.Value);
			writer["again"] = new JSONData(hitAgain);
		}
	}
}
