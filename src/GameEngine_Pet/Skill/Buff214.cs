/*
 * Two damage-up buffs driven by block-destroy events. Buff214 counts destroy passes whose combo
 * reaches needCombo, and turns its effect on once that count reaches needTimes. Buff215 tallies
 * destroyed blocks by type during a move: WhenMoveStart clears the tally, LetsDestroyBlocks fills
 * it, and DestroyBlocksFinished turns matching blocks into a per-round counter. That counter sets
 * v = round × extra, capped at extraLimit, and is cleared only at round end. The calls must come
 * in this order, because DestroyBlocksFinished reads whatever the tally holds.
 */
using System;
using SimpleJSON;

namespace GameEngine_Pet.Skill
{
    public class Buff214 : BuffAttackDamage.Up
    {
        public bool reach = false;  // 达成连击

        public int needTimes = 1;   // 达成次数

        public int needCombo = 1;  // 需求连击

        public int reachCount = 0;  // 实际回合达成次数

        public override void Setup(CoreGameSystem core, Pet pet, bool passive)
        {
            base.Setup(core, pet, passive);
            isPositive = true;
            isNegative = false;
            affectId = 9;
            isEffect = false;
            showOnDetail = true;
            defaultIcon = "s1";
        }

        /// <summary>
        /// Runs after each destroy pass. Every pass whose combo meets needCombo adds one to
        /// reachCount. Nothing here resets reachCount, so once it reaches needTimes the buff is
        /// activated again on every later pass.
        /// </summary>
        public override void DestroyBlocksFinished()
        {
            base.DestroyBlocksFinished();

            if (core.Mode.combo >= needCombo)
                reachCount++;

            if (reachCount >= needTimes)
                ActiveBuff(true);
        }

        public override void WriteFull(BattleBuffWriter writer)
        {
            base.WriteFull(writer);
            writer["times"] = new JSONData(needTimes);
            writer["combo"] = new JSONData(needCombo);
            writer["reach"] = new JSONData(reach);
            writer["count"] = new JSONData(reachCount);
        }
    }

    public class Buff215 : BuffAttackDamage.Up  // 增幅 - 消除的符文越多伤害提升越多
    {
        public SecretInt need = 1;  // 几个符文一组

        public SecretInt r = 1;     // 符文类型

        public SecretFloat extra = 100f;    // 每组增伤百分值

        public SecretFloat extraLimit = 100f;    // 加成上限

        /// <summary>
        /// Written to the serialized state; this class only ever sets it back to 0.
        /// </summary>
        public SecretInt destoyed = 0;

        /// <summary>
        /// Counts groups for the whole round. It builds up across moves and only WhenRoundEnd
        /// clears it, so v can keep rising within one round.
        /// </summary>
        public SecretInt round = 0;

        public BlockType needBlock;

        /// <summary>
        /// The v value from the previous finish, used so the pop-up notice shows only when the
        /// bonus goes up.
        /// </summary>
        private float boost = 0f;

        /// <summary>
        /// Number of destroyed blocks per Block._type during the current move.
        /// </summary>
        private System.Collections.Generic.Dictionary<int, int> count = new System.Collections.Generic.Dictionary<int, int>();

        public override void Setup(CoreGameSystem core, Pet pet, bool passive)
        {
            base.Setup(core, pet, passive);
            isPositive = true;
            isNegative = false;
            affectId = 9;   // 只影响BUFF优先级
            // v starts at 0, so the damage-up adds nothing until qualifying blocks are destroyed.
            v = 0f;
        }

        public override void WhenRoundEnd()
        {
            base.WhenRoundEnd();
            round.Value = 0;
        }

        public override void WhenMoveStart()
        {
            base.WhenMoveStart();
            // Per-move tallies are cleared before any block is destroyed, so earlier moves do not
            // leak in. The round counter is kept.
            destoyed.Value = 0;
            count.Clear();
        }

        public override void LetsDestroyBlocks(System.Collections.Generic.List<Block> stack, int combo, bool isTrigger = false)
        {
            base.LetsDestroyBlocks(stack, combo, isTrigger);

            // Each call adds to the same tally, so several destroy stacks in one move add up. For
            // example, stacks of three type-2 blocks and four type-1 blocks give {2:3, 1:4}.
            foreach (Block b in stack)
            {
                int t = b._type;
                if (!count.ContainsKey(t))
                    count[t] = 0;
                count[t]++;
            }
        }

        public override void DestroyBlocksFinished()
        {
            base.DestroyBlocksFinished();

            // r == 7 accepts every type, and each type adds count / need whole groups. For
            // example, need 3 with {1:7, 2:2} adds 2, because type 2 is below need.
            if (r == 7)
            {
                foreach (int bc in count.Values)
                    if (bc >= need) round.Value += bc / need;
            }
            else if (r == 5 || r == 55 || r == 29)
            {
                // These r values look only at types 1 to 4, with the same whole-group rule.
                for (int i = 1; i <= 4; i++)
                {
                    if (count.ContainsKey(i) && count[i] >= need) 
                        round.Value += count[i] / need;
                }
            }
            else if (37 <= r && r <= 40)
            {
                // r from 37 to 40 counts every type except one: 37 skips type 2, 38 skips 1, 39
                // skips 3 and 40 skips 4.
                foreach (var pair in count)
                {
                    if (r == 37 && pair.Key == 2) 
                        continue;
                    if (r == 38 && pair.Key == 1) 
                        continue;
                    if (r == 39 && pair.Key == 3)
                        continue;
                    if (r == 40 && pair.Key == 4)
                        continue;

                    if (pair.Value >= need) round.Value += pair.Value / need;
                }
            }
            else
            {
                // Every other r maps to a single block type. r values 18 to 20, and any r not
                // listed, keep r itself. Once that type reaches need, its full count is added, not
                // count / need. For example, r 9, need 3 and five blocks of the mapped type add 5.
                int mapped_type = r;
                switch ((int)r)
                {
                    case 9:  mapped_type = 231; break;
                    case 10: mapped_type = 232; break;
                    case 11: mapped_type = 233; break;
                    case 12: mapped_type = 211; break;
                    case 13: mapped_type = 212; break;
                    case 14: mapped_type = 213; break;
                    case 15: mapped_type = 241; break;
                    case 16: mapped_type = 242; break;
                    case 17: mapped_type = 243; break;

                    case 21: mapped_type = 221; break;
                    case 32: mapped_type = 222; break;
                    case 22: mapped_type = 223; break;

                    case 18: break;
                    case 19: break;
                    case 20: break;
                }
                if (count.ContainsKey(mapped_type) && count[mapped_type] >= need)
                    round.Value += count[mapped_type];
            }

            // For example, round 3, extra 20 and limit 50 give 60, which is then capped to 50.
            v.Value = round * extra;
            if (v.Value.CompareTo(extraLimit) > 0) v = extraLimit;

            // The notice appears only when the bonus is higher than at the last finish. An
            // unchanged or lower value just updates boost.
            if (boost < v)
            {
                string s = Localization.Format("buff_215_pop", new object[] { v.ToString() });
                pet.ShowBuff(this, s);
            }
            boost = v;
        }

        public override string GetDescription()
        {
            return Localization.Format("buff_215_desc", new object[] { need.ToString(), Block.GetRuneNameA(r), extra.ToString(), extraLimit.ToString() });
        }

        public override void WriteFull(BattleBuffWriter writer)
        {
            base.WriteFull(writer);
            writer["need"] = new JSONData(need.Value);
            writer["r"] = new JSONData(r.Value);
            writer["rune"] = new JSONData((int)needBlock);
            writer["extra"] = new JSONData(extra.Value.ToString("0.0##"));
            writer["limit"] = new JSONData(extraLimit.Value.ToString("0.0##"));
            writer["destroy"] = new JSONData(destoyed.Value);
            writer["round"] = new JSONData(round.Value);
            writer["boost"] = new JSONData(boost.ToString("0.0##"));
        }
    }
}
