/*
 * Damage reduction limited by remain: each call while remain is positive uses one charge, shows
 * the passive effect and returns a reduction, and once remain reaches zero it returns 0.
 */
using System;
using UnityEngine;

namespace GameEngine_Pet.Skill
{
[Serializable]
public class Buff413:BuffSelfDamage.Down
{
	/// <summary>
	/// Ignores block type and applies CalcVU directly to v and u, whereas GetAttack defers to the
	/// base reduction.
	/// </summary>
	public float AnyReduce(float damage)
	{
		if ((int)this.remain >0) {
			core.ShowPassiveEffect (this.pet);
			this.remain--;
			this.SetRemain ((int)this.remain);
			return this.CalcVU (this.v, (int)u, damage);
		}
		return 0;
	}


	public override float GetAttack(float damage, BlockType type = BlockType.ANY_COLOR, bool isSkill = false)
	{
		if((int)this.remain >0)
		{
			this.remain--;
			core.ShowPassiveEffect (this.pet);
			this.SetRemain ((int)this.remain);
			return base.GetAttack (damage, type, isSkill);
		}
		return 0;
	}
}
}
