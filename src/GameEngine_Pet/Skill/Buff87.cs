/*
 * BuffPositive.NoDamage.NormalOnly under its own name, with no changes.
 */
using UnityEngine;
using SimpleJSON;
using GameEngine_Pet;
namespace GameEngine_Pet.Skill
{
    public class Buff87 : BuffPositive.NoDamage.NormalOnly
    {

    }
}
