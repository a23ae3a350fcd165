/*
 * A no-damage buff for both attack kinds that makes its pet pay HP for destroying a chosen rune.
 * LetsDestroyBlocks counts destroyed blocks of the rune given by core.SC_RuneSR(r1).
 * DestroyBlocksFinished then deals floor(CalcVU(v2, u2, max HP)) to the pet for each full v1 of
 * those blocks.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using GameEngine_Pet;
namespace GameEngine_Pet.Skill
{
    public class Buff88 : BuffPositive.NoDamage.Both
    {
        public SecretInt v1 = 1;
        public SecretInt r1 = 1; //rune
        public SecretFloat v2 = 1f;
        public SecretInt u2 = 1;
        private SecretInt count = 0;

        public override void WhenMoveStart()
        {
            base.WhenMoveStart();
            count.Value = 0;
        }

        public override void LetsDestroyBlocks(List<Block> stack, int combo, bool isTrigger = false)
        {
            base.LetsDestroyBlocks(stack, combo, isTrigger);
            int rid = (int)core.SC_RuneSR(r1);
            foreach (Block b in stack)
                if (rid == b._type) count++;
        }

        public override void DestroyBlocksFinished()
        {
            base.DestroyBlocksFinished();
            // count is reset only at move start, so each finish in a move uses the running total.
            // v1 must be non-zero. Example: 7 blocks and v1 3 give take 2.
            int take = count / v1;
            if(take > 0)
            {
                int hp = 0;
                int max = 0;
                core.GetHP(pet, out hp, out max);
                // The per-step damage is floored before it is multiplied by take.
                int showDam = Mathf.FloorToInt(CalcVU(v2, u2, max)) * take;
                GiveDamage(pet, showDam);
            }
        }

        public override string GetDescription()
        {
            return Localization.Format("buff_88_desc", v1.ToString(), Block.GetRuneNameA(r1), DescVU(v2, u2));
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
