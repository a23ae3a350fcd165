/*
 * Mirror-buff status that marks itself positive with icon s3 and supplies localized description
 * and bubble text.
 */
using UnityEngine;

namespace GameEngine_Pet.Skill
{
    /// <summary>
    /// 에이셔의 거울
    /// </summary>
    public class Buff138 : BuffMirrorBuff
    {
        public override void Setup(CoreGameSystem core, Pet pet, bool passive)
        {
            base.Setup(core, pet, passive);
            isPositive = true;
            isNegative = false;
            defaultIcon = "s3";

            // A passive instance is flagged dontRemove, while an active one gets false.
            dontRemove = passive;
        }

        public override string GetDescription()
        {
            return Localization.Get("buff_138_desc");
        }

        public override string GetBubbleDesc()
        {
            return Localization.Get("buff_138_bubble");
        }
    }
}
