using UnityEngine;

namespace GameEngine_Pet.Skill
{
    /// <summary>
    /// 굴절된 빛
    /// </summary>
    public class Buff130 : StraightAppend.Flame
    {

        public override void Setup(CoreGameSystem core, Pet pet, bool passive)
        {
            base.Setup(core, pet, passive);
            // line is set after base Setup so it replaces any value the base assigned.
            line = 2;
        }

        public override string GetDescription()
        {
            return Localization.Format("buff_130_desc", DescVU(v, u), round.ToString());
        }
    }

    /// <summary>
    /// 등급 스트리크(가로)
    /// </summary>
    public class Buff131 : StraightAppend.Chain
    {

        public override void Setup(CoreGameSystem core, Pet pet, bool passive)
        {
            base.Setup(core, pet, passive);
            line = 1;
        }

        public override string GetDescription()
        {
            // Format gets only the key, so no placeholders are filled.
            return Localization.Format("buff_131_desc");
        }
    }

    /// <summary>
    /// 등급 스트리크(세로)
    /// </summary>
    public class Buff132 : StraightAppend.Chain
    {
        public override void Setup(CoreGameSystem core, Pet pet, bool passive)
        {
            base.Setup(core, pet, passive);
            line = 2;
        }

        public override string GetDescription()
        {
            return Localization.Format("buff_132_desc");
        }
    }

    /// <summary>
    /// 등급 가시(가로)
    /// </summary>
    public class Buff133 : StraightAppend.Thorns
    {
        public override void Setup(CoreGameSystem core, Pet pet, bool passive)
        {
            base.Setup(core, pet, passive);
            line = 1;
        }

        public override string GetDescription()
        {
            // percent is converted with ToString before formatting.
            return Localization.Format("buff_133_desc", percent.ToString());
        }

    }

    /// <summary>
    /// 등급 가시(세로)
    /// </summary>
    public class Buff134 : StraightAppend.Thorns
    {
        public override void Setup(CoreGameSystem core, Pet pet, bool passive)
        {
            base.Setup(core, pet, passive);
            line = 2;
        }

        public override string GetDescription()
        {
            return Localization.Format("buff_134_desc", percent.ToString());
        }
    }
}
