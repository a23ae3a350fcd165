/*
 * On critical damage, it draws a number from core._arcR.Next with 100. If the draw is below
 * percentActive, a Paralysis debuff timed for duration rounds is set up on the hitter and added
 * through the hitter's own AddBuff. Every path returns the base result.
 */
using System;

namespace GameEngine_Pet.Skill
{
[Serializable]
public class BuffParalysisAfterCritical : StatusLimit
{
	private SecretFloat percentActive;
	private int duration;

	public override int AfterCriticalDamage (Pet attacker, Pet hitter, int damage, float criticalMultiplier, bool isSkill)
	{

		if (core._arcR.Next(100, "BuffParalysisAfterCritical") < percentActive.Value) {
			BuffNegative.Paralysis negative = new BuffNegative.Paralysis ();
			negative.Setup (core, hitter, false);
			negative.SetTiming (duration, SkillConditionUnit.Round);
			hitter.AddBuff (negative, true, true);
		}

		return base.AfterCriticalDamage (attacker, hitter, damage, criticalMultiplier, isSkill);
	}
}
}
