/*
 * A round-based block exchange marked as a negative buff with the s4 icon, whose description shows
 * howMany.
 */
using UnityEngine;
using SimpleJSON;
using GameEngine_Pet;
namespace GameEngine_Pet.Skill
{
    public class Buff83 : BuffBlockExchange.Round
    {
        public override void Setup(CoreGameSystem core, Pet pet, bool passive)
        {
            base.Setup(core, pet, passive);
            isPositive = false;
            isNegative = true;
            defaultIcon = "s4";
        }

        public override string GetDescription()
        {
            return Localization.Format("buff_83_desc", howMany);
        }
    }
}
