/*
 * Condition buff that compares an HP ratio with hpPercent: when higher is true the ratio must be
 * strictly above it, and when false strictly below. A target of 2 checks the opposing side and any
 * other value checks the pet's own side. After each heal the parameterless check runs again and
 * stores isActive. The Pet overload returns its answer without storing it.
 */
using System;

namespace GameEngine_Pet.Skill
{
[System.Serializable]
public class HPConditionBuff : ConditionActivateBuff
{
	public int hpPercent = 0;
	public int target = 0;
	public bool higher;

	public override int AfterHeal (Pet pet, int heal)
	{
		CheckCondition ();
		return 0;
	}

	private Status_Buff buff;

	protected override bool CheckCondition ()
	{
		int maxHp = 0;
		int curHp =0;
		if (target == 2) {
			if (pet.IsPlayer) {
				curHp = core.Mode.GetEnemyHP ();
				maxHp = core.Mode.GetEnemyHPMax (true);
			} else {
				curHp = core.Mode.GetPlayerHP (false);
				maxHp = core.Mode.GetPlayerHPMax (true);
			}
		} else if (pet.IsPlayer) {
			curHp = core.Mode.GetPlayerHP (false);
			maxHp = core.Mode.GetPlayerHPMax (true);
		} else {
			curHp = core.Mode.GetEnemyHP ();
			maxHp = core.Mode.GetEnemyHPMax (true);
		}

		if (higher)
			isActive = (((float)curHp / (float)maxHp).CompareTo ((float)hpPercent / 100f) > 0);
		else
			isActive = (((float)curHp / (float)maxHp).CompareTo ((float)hpPercent / 100f) < 0);

		return isActive;
	}

	public override bool CheckCondition (Pet targetPet)
	{
		int maxHp = 0;
		int curHp =0;
		if (target == 2) {
			// core.GetHP fills current and max HP for targetPet when target is 2, and otherwise
			// for this buff's own pet.
			core.GetHP (targetPet, out curHp, out maxHp);
		} else {
			core.GetHP (pet, out curHp, out maxHp);
		}

		if (higher)
			return (((float)curHp / (float)maxHp).CompareTo ((float)hpPercent / 100f) > 0);
		else
			return (((float)curHp / (float)maxHp).CompareTo ((float)hpPercent / 100f) < 0);
	}
		

}
}
