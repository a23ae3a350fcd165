/*
 * A positive buff that turns rune destruction into attack. Setup resolves the accepted block types
 * from r1, LetsDestroyBlocks counts matching destroyed blocks, and WhenMoveStart zeroes that
 * count. DestroyBlocksFinished adds a one-battle Attack Up of v2 with unit u2 for each full v1
 * blocks.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using GameEngine_Pet;
namespace GameEngine_Pet.Skill
{
    public class Buff93 : StatusLimit
    {
        public SecretInt v1 = 1;
        public SecretInt r1 = 1;//rune
        public SecretFloat v2 = 10f;
        public SecretInt u2 = 1;
        private SecretInt count = 0;

        private string runeDesc = string.Empty;
        private List<BlockType> accepts;

        public override void Setup(CoreGameSystem core, Pet pet, bool passive)
        {
            base.Setup(core, pet, passive);
            isPositive = true;
            isNegative = false;
            defaultIcon = "s1";
            // accepts is filled only here, so block counting relies on Setup having run first.
            accepts = core.SC_AcceptRunes(r1, out runeDesc);
        }

        public override void WhenMoveStart()
        {
            base.WhenMoveStart();
            count.Value = 0;
        }

        public override void LetsDestroyBlocks(List<Block> stack, int combo, bool isTrigger = false)
        {
            base.LetsDestroyBlocks(stack, combo, isTrigger);
            foreach (Block b in stack)
                if (accepts.Contains((BlockType)b._type)) count++;
        }

        public override void DestroyBlocksFinished()
        {
            base.DestroyBlocksFinished();
            // v1 must be non-zero. count is not cleared here, so a later finish in the same move
            // counts the earlier blocks again.
            int take = count / v1;
            int b = 0;
            // The post-increment runs the body take times: with take 2, b takes the values 0 and
            // 1, and the loop stops at 2.
            while(b++ < take)
            {
                BuffAbility.Up buff = new BuffAbility.Up();
                buff.SetTiming(1, SkillConditionUnit.Battle);
                buff.whichAbility = BuffAbility.Which.Attack;
                buff.v = v2;
                buff.u = u2;
                buff.isEffect = true;
                core.AddBuff(pet, pet, buff, true);
                // FirstRound follows core.Mode.justBattleIn and is set once the buff is added.
                buff.FirstRound = core.Mode.justBattleIn;
            }
        }

        public override string GetDescription()
        {
            return Localization.Format("buff_93_desc", v1, DescVU(v2, u2));
        }

        public override void WriteFull(BattleBuffWriter writer)
        {
            base.WriteFull(writer);

            writer["v1"] = new JSONData(v1.Value);
            writer["r1"] = new JSONData(r1.Value);
            writer["v2"] = new JSONData(v2.Value.ToString("0.0##"));
            writer["u2"] = new JSONData(u2.Value);
            writer["count"] = new JSONData(count.Value);
        }

    }
}
