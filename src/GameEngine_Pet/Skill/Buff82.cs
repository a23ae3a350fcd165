/*
 * BuffPositive.BuffShield.RuneDestroy under its own name, with no changes.
 */
using UnityEngine;
using SimpleJSON;
using GameEngine_Pet;
namespace GameEngine_Pet.Skill
{
    public class Buff82 : BuffPositive.BuffShield.RuneDestroy
    {

    }
}
