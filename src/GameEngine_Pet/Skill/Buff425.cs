/*
 * After each attack ends, if the pet's HP is at or below percent percent, it grants itself buff
 * buffId for duration rounds and spends one remain. The shared "Buff425" counter in
 * limitedSkillRecord counts triggers, and the buff fires only while that counter is absent or
 * below remain.
 */
using System;
using UnityEngine;

namespace GameEngine_Pet.Skill
{
[Serializable]
public class Buff425:StatusLimit
{
	public float percent;
	public int buffId;
	public float buffV;
	public int buffU;
	public int duration;
			
	public override void AfterAttackEnd()
	{
		if(!core.limitedSkillRecord.ContainsKey("Buff425") || core.limitedSkillRecord["Buff425"]<(int)remain)
		{		
			int curHp,maxHp;
			core.GetHP(pet, out curHp,out maxHp);
			// With 300 of 1000 HP the ratio is 30, so a percent of 30 passes.
			if(curHp*100f/maxHp <= percent)
			{
				if(core.limitedSkillRecord.ContainsKey("Buff425"))
					core.limitedSkillRecord["Buff425"]+= 1;
				else
					core.limitedSkillRecord.Add("Buff425",1);
				StatusLimit buff = CoreGameSystem.BuffFromID(pet, pet, buffId, buffV, buffU);
				buff.SetTiming(duration, SkillConditionUnit.Round);
				core.AddBuff(pet, pet, buff);

				SetRemain((int)remain-1);
			}
			
		}
		base.AfterAttackEnd();
	}
}
}
