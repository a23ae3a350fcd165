/*
 * Rune reflect buff whose description names the block type held in rune along with v and u.
 */
using UnityEngine;

namespace GameEngine_Pet.Skill
{
    /// <summary>
    /// 등급별 피해 반사
    /// </summary>
    public class Buff98 : BuffDamageReflect.RuneReflect
    {
        public override string GetDescription()
        {
            return Localization.Format("buff_98_desc", Block.GetBlockName((BlockType)rune.Value), DescVU(v, u));
        }
    }
}
