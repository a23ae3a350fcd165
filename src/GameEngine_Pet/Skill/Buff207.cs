/*
 * Buff207 adds no members, so all its behaviour comes from BuffAbility.
 */
using UnityEngine;

namespace GameEngine_Pet.Skill
{
	public class Buff207 : BuffAbility
	{
	}
}
