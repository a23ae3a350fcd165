/*
 * When a critical hit lands, it rolls percentActive. On success it builds buff buffId from buffV
 * and buffU for this pet, times it for buffDuration rounds and adds it to this pet, or to the
 * attacker when targetSelf is false. Every path returns the base AfterCriticaled result.
 */
using System;
using UnityEngine;

namespace GameEngine_Pet.Skill
{
[Serializable]
public class Buff416 : StatusLimit
{
	public SecretFloat percentActive;
	public float buffV;
	public int buffU;
	public int buffId;
	public int buffDuration;
	public bool targetSelf = true;
	bool firstRound = true;

	public override int AfterCriticaled (Pet attacker, Pet hitter, int damage, float criticalMultiplier, bool isSkill)
	{
		if (core._arcR.NextSuccess ("Buff416", 100, percentActive)) {
			firstRound = false;
			// The passive effect is shown on the hitter, not on this buff's own pet.
			core.ShowPassiveEffect (hitter);
			StatusLimit buff = CoreGameSystem.BuffFromID (pet, pet, buffId, buffV, buffU);
			buff.Setup (core, pet, false);
			buff.SetTiming (buffDuration, SkillConditionUnit.Round);
			if (targetSelf)
				core.AddBuff (pet, pet, buff);
			else
				core.AddBuff (pet, attacker, buff);
		}
		
		return base.AfterCriticaled (attacker, hitter, damage, criticalMultiplier, isSkill);
	}
}
}
