/*
 * CounterSuccess rolls a reflectChance percent counter, and GetDescription formats that same
 * chance into the counterDebuff_Desc text.
 */
using System;

namespace GameEngine_Pet.Skill
{
[Serializable]
public class CounterBuff : StatusLimit
{
	public float reflectChance;
	public bool CounterSuccess()
	{
		return core._arcR.NextSuccess ("CounterBuff",100, reflectChance);
	}

	public override string GetDescription ()
	{
		return Localization.Format ("counterDebuff_Desc", reflectChance);
	}
}
}
