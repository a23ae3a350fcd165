/*
 * An ability-up buff that applies to all abilities instead of one, described by its v and u.
 */
using UnityEngine;
using SimpleJSON;
using GameEngine_Pet;
namespace GameEngine_Pet.Skill
{
    public class Buff80 : BuffAbility.Up
    {
        public override void Setup(CoreGameSystem core, Pet pet, bool passive)
        {
            base.Setup(core, pet, passive);
            whichAbility = Which.All;
        }

        public override string GetDescription()
        {
            return Localization.Format("buff_80_desc", DescVU(v, u));
        }

    }
}
