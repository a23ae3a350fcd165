/*
 * Damage reduction that applies only to attacks of block type property1, or property2 unless that
 * is IGNORE, and only after a percentActive roll. On success it shows the passive effect and
 * defers to the base reduction; otherwise it returns 0.
 */
using System;

namespace GameEngine_Pet.Skill
{
[Serializable]
public class Buff406 : BuffSelfDamage.Down
{
	public BlockType property1 ;
	/// <summary>
	/// Defaults to NONE rather than IGNORE, so the second comparison still runs against NONE.
	/// </summary>
	public BlockType property2 = BlockType.NONE;
	public SecretFloat percentActive;

	public override float GetAttack (float damage, BlockType type = BlockType.ANY_COLOR, bool isSkill = false)
	{
		if (type == property1 || (property2 != BlockType.IGNORE && type == property2)) {
			if (core._arcR.NextSuccess ("Buff405", 100, percentActive)) {
				core.ShowPassiveEffect (pet);
				return base.GetAttack (damage, type, isSkill);
			}
		}
		return 0;
	}
}
}
