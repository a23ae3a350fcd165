/*
 * Buff408 adds no members and behaves exactly as BuffAbility.
 */
using System;

namespace GameEngine_Pet.Skill
{
[Serializable]
public class Buff408 : BuffAbility
{
}
}
