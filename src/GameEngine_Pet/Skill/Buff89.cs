/*
 * BuffAbility.Up with an extra public PetClan field, targetClan.
 */
using UnityEngine;
using SimpleJSON;
namespace GameEngine_Pet.Skill
{
    public class Buff89 : BuffAbility.Up
    {
        public PetClan targetClan;

    }
}
