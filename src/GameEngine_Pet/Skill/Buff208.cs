/*
 * Buff208 adds no members, so all its behaviour comes from Status_MaxCD.
 */
using UnityEngine;

namespace GameEngine_Pet.Skill
{
	public class Buff208 : Status_MaxCD
	{
	}
}
