/*
 * Buff 122 reuses BuffAbility.Up unchanged and adds no members.
 */
using UnityEngine;


namespace GameEngine_Pet.Skill
{
    public class Buff122 : BuffAbility.Up
    {
    }
}
