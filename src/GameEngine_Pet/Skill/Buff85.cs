/*
 * BuffPositive.BuffShield.RuneDestroy2 under its own name, with no changes.
 */
using UnityEngine;
using SimpleJSON;
using GameEngine_Pet;
namespace GameEngine_Pet.Skill
{
    public class Buff85 : BuffPositive.BuffShield.RuneDestroy2
    {

    }
}
