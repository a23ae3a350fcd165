using System;
using SimpleJSON;

namespace GameEngine_Pet.Skill
{
    /// <summary>
    /// Changes the damage its pet takes: GetAttack gives the amount for a hit of rune type (v in
    /// unit u of the damage; v 20 in percent on a 500 hit gives 100). typeOnly limits it to one
    /// rune colour (ANY_COLOR: all), and affectNormal / affectSkill to normal attacks or skills.
    /// Up's amount is added to the hit (a debuff), Down's is taken off it.
    /// </summary>
    [Serializable]
    public abstract class BuffSelfDamage : StatusLimit
    {
        public SecretFloat v = 0f;
        public SecretInt u = 1;
        public BlockType typeOnly = BlockType.ANY_COLOR;
        public bool affectNormal = true;
        public bool affectSkill = true;

        public bool IsAffected(BlockType type, bool isSkill)
        {
            if (isSkill ? !affectSkill : !affectNormal)
                return false;
            return typeOnly == BlockType.ANY_COLOR || type == typeOnly;
        }

        public virtual float GetAttack(float damage, BlockType type = BlockType.ANY_COLOR, bool isSkill = false)
        {
            if (!IsAffected(type, isSkill))
                return 0f;
            return CalcVU(v, u, damage);
        }

        protected string TargetText()
        {
            string text = typeOnly == BlockType.ANY_COLOR ? string.Empty : Localization.Format("buff_rune_only", Block.GetBlockName(typeOnly));
            if (affectNormal && !affectSkill)
                text += Localization.Get("buff_normal_only");
            else if (affectSkill && !affectNormal)
                text += Localization.Get("buff_skill_only");
            return text;
        }

        public override void WriteFull(BattleBuffWriter writer)
        {
            base.WriteFull(writer);
            writer["v"] = new JSONData(v.Value.ToString("0.0##"));
            writer["u"] = new JSONData(u.Value);
            writer["type"] = new JSONData((int)typeOnly);
            writer["normal"] = new JSONData(affectNormal);
            writer["skill"] = new JSONData(affectSkill);
        }

        [Serializable]
        public class Up : BuffSelfDamage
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
                return TargetText() + Localization.Get("buff_damage_taken") + Localization.Get("buff_inc") + DescVU(v, u);
            }
        }

        [Serializable]
        public class Down : BuffSelfDamage
        {
            public override void Setup(CoreGameSystem core, Pet pet, bool passive)
            {
                base.Setup(core, pet, passive);
                isPositive = true;
                isNegative = false;
                defaultIcon = "s3";
            }

            public override string GetDescription()
            {
                return TargetText() + Localization.Get("buff_damage_taken") + Localization.Get("buff_dec") + DescVU(v, u);
            }
        }
    }
}
