/*
 * A no-damage buff whose pet takes damage equal to any positive heal received by a pet on the
 * other side.
 */
using UnityEngine;
using SimpleJSON;
using GameEngine_Pet;
namespace GameEngine_Pet.Skill
{
    public class Buff92 : BuffPositive.NoDamage.Both
    {
        public override int AfterHeal(Pet pet, int heal)
        {
            if(pet.IsPlayer != this.pet.IsPlayer && heal > 0)
            {
                GiveDamage(this.pet, heal);
            }

            return base.AfterHeal(pet, heal);
        }

        public override string GetDescription()
        {
            return Localization.Get("buff_92_desc");
        }

    }
}
