/*
 * Block-reject buff whose devote and exchange rejection lists each yield only BlockType.NONE,
 * whatever isSkill is.
 */
using System.Collections.Generic;

namespace GameEngine_Pet.Skill
{
    /// <summary>
    /// Div 생성 거부
    /// </summary>
    public class Buff99 : BuffBlockReject
    {
        public override IEnumerable<BlockType> RejectsDevote(bool isSkill)
        {
            yield return BlockType.NONE;
        }

        public override IEnumerable<BlockType> RejectsExchange(bool isSkill)
        {
            yield return BlockType.NONE;
        }

    }
}
