/*
 * Being blocked arms a critical bonus: AfterBlocked stores the next action index and loads
 * affectTimes from affectCount. While affectTimes is positive, GetCriticalRate returns
 * critPercentWhenActivate, using up one charge for each new petActionCount.
 */
using System;
using UnityEngine;

namespace GameEngine_Pet.Skill
{
[Serializable]
public class Buff415 : StatusLimit
{
	public int critPercentWhenActivate;
	public int affectCount;
	int lastAffectTurn;
	int affectTimes;

	public override int AfterBlocked (Pet attacker, Pet hitter, int damage, float blockMultiplier, bool isSkill)
	{
		lastAffectTurn = petActionCount+1;
		affectTimes = affectCount;
		return 0;
	}

	public override int GetCriticalRate ()
	{
		if (affectTimes > 0) {
			// With affectCount 2, blocked at action 4, lastAffectTurn is 5. At action 5 both
			// charges stay, action 6 leaves 1, action 7 uses the last, and from action 8 the
			// result is 0. Repeat queries within one action use no charge.
			if (petActionCount != lastAffectTurn) {
				affectTimes--;
				lastAffectTurn = petActionCount;
			}
			if (isGlyphEffect)
				core.ShowPassiveEffect (pet);
			return critPercentWhenActivate;
		} else
			return 0;
	}
}
}
