/*
 * Before the pet acts, it rolls percentActive. On success it builds buff buffId from buffV and
 * buffU, sets it up, times it for buffDuration rounds and adds it to the acting pet passed in.
 */
using System;

namespace GameEngine_Pet.Skill
{
[Serializable]
public class Buff410 : StatusLimit
{
	public SecretFloat percentActive;
	public float buffV;
	public int buffU;
	public int buffId;
	public int buffDuration;
	private bool firstRound = true;

	public override void BeforePetAction (Pet pet)
	{
		// While justBattleIn is set, the roll is allowed only until the first success; firstRound
		// lets that first trigger through.
		if (!core.Mode.justBattleIn || firstRound) {
			if (core._arcR.NextSuccess ("Buff410", 100, percentActive)) {
				firstRound = false;
				core.ShowPassiveEffect (pet);
				StatusLimit buff = CoreGameSystem.BuffFromID (pet, pet, buffId, buffV, buffU);
				buff.Setup (core, pet, false);
				buff.SetTiming (buffDuration, SkillConditionUnit.Round);
				core.AddBuff (pet, pet, buff);
			}
		}
	}
}
}
