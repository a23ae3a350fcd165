/*
 * Buff73's capped life steal, marked dontRemove when passive and described with its own text key.
 * The bubble text still shows percent times 100.
 */
using UnityEngine;
using SimpleJSON;
using GameEngine_Pet;
namespace GameEngine_Pet.Skill
{
    public class Buff74 : Buff73
    {
        public override void Setup(CoreGameSystem core, Pet pet, bool passive)
        {
            base.Setup(core, pet, passive);
            dontRemove = passive;
        }

        public override string GetDescription()
        {
            return Localization.Format("buff_vampire_74", (float)percent * 100f, limit);
        }

        public override string GetBubbleDesc()
        {
            return Localization.Format("buff_vampire_percent", (float)percent * 100f);
        }
    }
}
