/*
 * A BuffSelfDamage.Down variant fixed to unit 1 that affects skill attacks only, not normal ones.
 * Its description shows v.
 */
using SimpleJSON;
using GameEngine_Pet;
namespace GameEngine_Pet.Skill
{
    public class Buff701 : BuffSelfDamage.Down
    {
        public override void Setup(CoreGameSystem core, Pet pet, bool passive)
        {
            base.Setup(core, pet, passive);
            u = 1;
            affectNormal = false;
            affectSkill = true;
        }

        public override string GetDescription()
        {
            return Localization.Format("buff_701_desc", v);
        }

    }
}
