/*
 * Whenever a buff is added, it rolls percentActive. On success it builds buff buffId from buffV
 * and buffU for this pet, sets it up and adds it, lasting buffDuration in timming units. While
 * justBattleIn is set, rolls happen only until the first success.
 */
using System;
using UnityEngine;

namespace GameEngine_Pet.Skill
{
[Serializable]
public class BuffChanceActiveOnStart : StatusLimit
{
	public SecretFloat percentActive;
	public int buffId;
	public int buffDuration;
	public float buffV;
	public int buffU;
	public SkillConditionUnit timming;
	private bool firstRound = true;

	public override void WhenAddBuff (Status_Buff buff)
	{
		if (!core.Mode.justBattleIn||firstRound) {
			if (core._arcR.NextSuccess ("BuffChanceActiveOnStart", 100, percentActive)) {
				firstRound = false;
				core.ShowPassiveEffect (pet);
				StatusLimit newBuff = CoreGameSystem.BuffFromID (pet, pet, buffId, buffV, buffU);
				newBuff.Setup (core, pet, false);
				// Duration is counted in the configured timing unit.
				newBuff.SetTiming (buffDuration, timming);
				core.AddBuff (pet, pet, newBuff);
			}
		}
	}
}
}
