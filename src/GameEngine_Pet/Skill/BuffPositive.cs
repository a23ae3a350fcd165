using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

namespace GameEngine_Pet.Skill
{
    /// <summary>
    /// Base of the helpful effects: shields, damage immunities, revives, heals over time, life
    /// drain and the immunities to each negative state (Pet.CheckBuffStatus reads the type to set
    /// negativeImmune). ReduceDamage returns how much of a hit the effect takes away; 0 here.
    /// </summary>
    [Serializable]
    public class BuffPositive : StatusLimit
    {
        public override void Setup(CoreGameSystem core, Pet pet, bool passive)
        {
            base.Setup(core, pet, passive);
            isPositive = true;
            isNegative = false;
            defaultIcon = "s3";
        }

        public virtual int ReduceDamage(Pet attacker, Pet victim, int damage, int rune, bool isSkill)
        {
            return 0;
        }

        /// <summary>
        /// Given to the attacker: its hits ignore the shields of the kind its nested type names.
        /// </summary>
        [Serializable]
        public class ShieldBreaker : BuffPositive
        {
            public override string GetDescription()
            {
                return Localization.Get("buff_shield_breaker");
            }
        }

        /// <summary>
        /// Shields only act on hits on their own pet. A hit whose attacker holds a breaker of the
        /// shield's kind (AnyBreaker) passes the shield untouched.
        /// </summary>
        [Serializable]
        public class BuffShield : BuffPositive
        {
            public bool blockNormal = true;
            public bool blockSkill = true;

            /// <summary>
            /// Breaks every kind of shield.
            /// </summary>
            [Serializable]
            public class Breaker : ShieldBreaker
            {
            }

            public bool AnyBreaker<T>(Pet attacker, Pet victim, int damage, int rune, bool isSkill) where T : ShieldBreaker
            {
                if (attacker == null)
                    return false;
                return attacker.AnyBuff<T>(true, true, true, b => b.isEffect && !b.isEnd);
            }

            /// <summary>
            /// Whether this kind of hit (normal or skill) is covered.
            /// </summary>
            public virtual bool CouldReduce(Pet attacker, Pet victim, int damage, int rune, bool isSkill)
            {
                return isSkill ? blockSkill : blockNormal;
            }

            public override int ReduceDamage(Pet attacker, Pet victim, int damage, int rune, bool isSkill)
            {
                if (victim != pet || damage <= 0 || !isEffect)
                    return 0;
                if (IsBroken(attacker, victim, damage, rune, isSkill))
                    return 0;
                if (!CouldReduce(attacker, victim, damage, rune, isSkill))
                    return 0;
                return Shield(attacker, victim, damage, rune, isSkill);
            }

            /// <summary>
            /// Whether the attacker holds a breaker of this shield's kind.
            /// </summary>
            protected virtual bool IsBroken(Pet attacker, Pet victim, int damage, int rune, bool isSkill)
            {
                return AnyBreaker<Breaker>(attacker, victim, damage, rune, isSkill);
            }

            /// <summary>
            /// The part of the hit the shield takes; the whole hit here.
            /// </summary>
            protected virtual int Shield(Pet attacker, Pet victim, int damage, int rune, bool isSkill)
            {
                return damage;
            }

            /// <summary>
            /// Blocks a whole hit while the current combo is below combo.
            /// </summary>
            [Serializable]
            public class Combo : BuffShield
            {
                public SecretInt combo = 3;

                /// <summary>
                /// Breaks combo shields only.
                /// </summary>
                [Serializable]
                public new class Breaker : ShieldBreaker
                {
                    public override string GetDescription()
                    {
                        return Localization.Get("buff_combo_breaker");
                    }
                }

                protected override bool IsBroken(Pet attacker, Pet victim, int damage, int rune, bool isSkill)
                {
                    return base.IsBroken(attacker, victim, damage, rune, isSkill) || AnyBreaker<Breaker>(attacker, victim, damage, rune, isSkill);
                }

                public override bool CouldReduce(Pet attacker, Pet victim, int damage, int rune, bool isSkill)
                {
                    return base.CouldReduce(attacker, victim, damage, rune, isSkill) && core.Mode.combo < combo;
                }

                public override string GetDescription()
                {
                    return Localization.Format("buff_combo_shield", combo.Value);
                }

                public override void WriteFull(BattleBuffWriter writer)
                {
                    base.WriteFull(writer);
                    writer["combo"] = new JSONData(combo.Value);
                }
            }

            /// <summary>
            /// Holds point damage points: hits draw on them until they are used up, and then the
            /// shield ends. percent is the share of HP subclasses turn into points.
            /// </summary>
            [Serializable]
            public class Store : BuffShield
            {
                public SecretInt point = 0;
                public SecretFloat percent = 0f;

                protected override int Shield(Pet attacker, Pet victim, int damage, int rune, bool isSkill)
                {
                    return ReduceShieldStorage(attacker, victim, damage, rune, isSkill);
                }

                /// <summary>
                /// Takes the hit from the points: 300 points against 500 damage absorb 300 and end
                /// the shield; against 200 they absorb 200 and 100 stay.
                /// </summary>
                public virtual int ReduceShieldStorage(Pet attacker, Pet victim, int damage, int rune, bool isSkill)
                {
                    int taken = Mathf.Min(point, damage);
                    if (taken < 0)
                        taken = 0;
                    point.Value = point - taken;
                    if (point <= 0)
                        SetRemain(0);
                    return taken;
                }

                public override string GetDescription()
                {
                    return Localization.Format("buff_shield_store", point.Value);
                }

                public override void WriteFull(BattleBuffWriter writer)
                {
                    base.WriteFull(writer);
                    writer["point"] = new JSONData(point.Value);
                    writer["percent"] = new JSONData(percent.Value.ToString("0.0##"));
                }
            }

            /// <summary>
            /// Takes percent (0 to 1) of each hit made with rune type.
            /// </summary>
            [Serializable]
            public class Rune : BuffShield
            {
                public BlockType type = BlockType.COLOR_RED;
                public SecretFloat percent = 1f;

                public override bool CouldReduce(Pet attacker, Pet victim, int damage, int rune, bool isSkill)
                {
                    return base.CouldReduce(attacker, victim, damage, rune, isSkill) && rune == (int)type;
                }

                protected override int Shield(Pet attacker, Pet victim, int damage, int rune, bool isSkill)
                {
                    return Mathf.FloorToInt(damage * Mathf.Clamp01(percent));
                }

                public override string GetDescription()
                {
                    return Localization.Format("buff_rune_shield", Block.GetBlockName(type), percent.Value * 100f);
                }

                public override void WriteFull(BattleBuffWriter writer)
                {
                    base.WriteFull(writer);
                    writer["r"] = new JSONData((int)type);
                    writer["percent"] = new JSONData(percent.Value.ToString("0.0##"));
                }
            }

            /// <summary>
            /// Blocks whole hits until the attacking side destroys at least above runes of type
            /// in one move; the count starts again at each move.
            /// </summary>
            [Serializable]
            public class RunePlus : BuffShield
            {
                public BlockType type = BlockType.COLOR_RED;
                public SecretInt above = 1;
                public SecretInt destroyed = 0;

                public override void WhenMoveStart()
                {
                    base.WhenMoveStart();
                    destroyed.Value = 0;
                }

                public override void LetsDestroyBlocks(List<Block> stack, int combo, bool isTrigger = false)
                {
                    base.LetsDestroyBlocks(stack, combo, isTrigger);
                    foreach (Block b in stack)
                    {
                        if (b != null && b._type == (int)type)
                            destroyed.Value = destroyed + 1;
                    }
                }

                public override bool CouldReduce(Pet attacker, Pet victim, int damage, int rune, bool isSkill)
                {
                    return base.CouldReduce(attacker, victim, damage, rune, isSkill) && destroyed < above;
                }

                public override string GetDescription()
                {
                    return Localization.Format("buff_rune_above_shield", Block.GetBlockName(type), above.Value);
                }

                public override void WriteFull(BattleBuffWriter writer)
                {
                    base.WriteFull(writer);
                    writer["r"] = new JSONData((int)type);
                    writer["above"] = new JSONData(above.Value);
                    writer["destroyed"] = new JSONData(destroyed.Value);
                }
            }

            /// <summary>
            /// Blocks whole hits until v1 runes r1 (a rune id, see SC_AcceptRunes) have been
            /// destroyed in the moves after it was given; then it ends (Buff82, timed in moves).
            /// </summary>
            [Serializable]
            public class RuneDestroy : BuffShield
            {
                public SecretInt v1 = 1;
                public SecretInt r1 = 1;
                public SecretInt destroyed = 0;

                public override void LetsDestroyBlocks(List<Block> stack, int combo, bool isTrigger = false)
                {
                    base.LetsDestroyBlocks(stack, combo, isTrigger);
                    destroyed.Value = destroyed + CountRunes(stack, r1);
                }

                protected int CountRunes(List<Block> stack, int rune)
                {
                    string desc;
                    List<BlockType> accepts = core.SC_AcceptRunes(rune, out desc);
                    int n = 0;
                    foreach (Block b in stack)
                    {
                        if (b != null && accepts.Contains((BlockType)b._type))
                            n++;
                    }
                    return n;
                }

                protected virtual bool IsDone()
                {
                    return destroyed >= v1;
                }

                public override void DestroyBlocksFinished()
                {
                    base.DestroyBlocksFinished();
                    if (IsDone())
                        SetRemain(0);
                }

                public override string GetDescription()
                {
                    return Localization.Format("buff_rune_destroy_shield", Block.GetRuneNameA(r1), v1.Value);
                }

                public override void WriteFull(BattleBuffWriter writer)
                {
                    base.WriteFull(writer);
                    writer["v1"] = new JSONData(v1.Value);
                    writer["r1"] = new JSONData(r1.Value);
                    writer["destroyed"] = new JSONData(destroyed.Value);
                }
            }

            /// <summary>
            /// As RuneDestroy with a second rune: it ends once v1 runes r1 and v2 runes r2 have
            /// both been destroyed (Buff85).
            /// </summary>
            [Serializable]
            public class RuneDestroy2 : RuneDestroy
            {
                public SecretInt v2 = 1;
                public SecretInt r2 = 1;
                public SecretInt destroyed2 = 0;

                public override void LetsDestroyBlocks(List<Block> stack, int combo, bool isTrigger = false)
                {
                    base.LetsDestroyBlocks(stack, combo, isTrigger);
                    destroyed2.Value = destroyed2 + CountRunes(stack, r2);
                }

                protected override bool IsDone()
                {
                    return base.IsDone() && destroyed2 >= v2;
                }

                public override string GetDescription()
                {
                    return Localization.Format("buff_rune_destroy2_shield", Block.GetRuneNameA(r1), v1.Value, Block.GetRuneNameA(r2), v2.Value);
                }

                public override void WriteFull(BattleBuffWriter writer)
                {
                    base.WriteFull(writer);
                    writer["v2"] = new JSONData(v2.Value);
                    writer["r2"] = new JSONData(r2.Value);
                    writer["destroyed2"] = new JSONData(destroyed2.Value);
                }
            }

            /// <summary>
            /// Blocks the next shieldTimes hits, then ends.
            /// </summary>
            [Serializable]
            public class AttackCount : BuffShield
            {
                public int shieldTimes = 1;

                protected override int Shield(Pet attacker, Pet victim, int damage, int rune, bool isSkill)
                {
                    if (shieldTimes <= 0)
                        return 0;
                    shieldTimes--;
                    if (shieldTimes <= 0)
                        SetRemain(0);
                    return damage;
                }

                public override string GetDescription()
                {
                    return Localization.Format("buff_attack_count_shield", shieldTimes);
                }

                public override void WriteFull(BattleBuffWriter writer)
                {
                    base.WriteFull(writer);
                    writer["times"] = new JSONData(shieldTimes);
                }
            }

            /// <summary>
            /// Covers hits from attackers of one rune type and one clan; 0 (or ANY_COLOR) leaves
            /// that filter open. Subclasses say how much is taken.
            /// </summary>
            [Serializable]
            public class Damage : BuffShield
            {
                public BlockType blockPetType = BlockType.ANY_COLOR;
                public int blockPetClan = 0;

                public override bool CouldReduce(Pet attacker, Pet victim, int damage, int rune, bool isSkill)
                {
                    if (!base.CouldReduce(attacker, victim, damage, rune, isSkill))
                        return false;
                    if (blockPetType != BlockType.ANY_COLOR && (int)blockPetType != rune)
                        return false;
                    if (blockPetClan != 0 && (attacker == null || attacker.GetClan().ID != blockPetClan))
                        return false;
                    return true;
                }

                protected override int Shield(Pet attacker, Pet victim, int damage, int rune, bool isSkill)
                {
                    return 0;
                }

                public override void WriteFull(BattleBuffWriter writer)
                {
                    base.WriteFull(writer);
                    writer["type"] = new JSONData((int)blockPetType);
                    writer["clan"] = new JSONData(blockPetClan);
                }
            }
        }

        /// <summary>
        /// Keeps the pet alive: a hit that would kill leaves it at 1 HP while IsUndead holds.
        /// anyCondition marks subclasses whose IsUndead adds its own conditions.
        /// </summary>
        [Serializable]
        public class Death : BuffPositive
        {
            public bool anyCondition = false;

            public virtual bool IsUndead(Pet attacker, Pet victim, int damageOnTarget, bool isSkill)
            {
                return isEffect && !isEnd && victim == pet;
            }

            /// <summary>
            /// A lethal hit (damage at least remainHp) is cut to leave 1 HP: 100 HP and 250
            /// damage give 99.
            /// </summary>
            public virtual void ReduceDamage(int remainHp, ref int damageOnTarget)
            {
                if (damageOnTarget >= remainHp)
                    damageOnTarget = Mathf.Max(0, remainHp - 1);
            }

            public override string GetDescription()
            {
                return Localization.Get("buff_undead");
            }
        }

        /// <summary>
        /// Takes whole hits on its pet; Both covers normal attacks and skills.
        /// </summary>
        [Serializable]
        public class NoDamage : BuffPositive
        {
            public bool blockNormal = true;
            public bool blockSkill = true;

            public override int ReduceDamage(Pet attacker, Pet victim, int damage, int rune, bool isSkill)
            {
                if (victim != pet || damage <= 0 || !isEffect)
                    return 0;
                if (isSkill ? blockSkill : blockNormal)
                    return damage;
                return 0;
            }

            public override string GetDescription()
            {
                if (blockNormal && !blockSkill)
                    return Localization.Get("buff_no_damage_normal");
                if (blockSkill && !blockNormal)
                    return Localization.Get("buff_no_damage_skill");
                return Localization.Get("buff_no_damage");
            }

            [Serializable]
            public class Both : NoDamage
            {
            }

            [Serializable]
            public class NormalOnly : NoDamage
            {
                public NormalOnly()
                {
                    blockSkill = false;
                }
            }

            [Serializable]
            public class SkillOnly : NoDamage
            {
                public SkillOnly()
                {
                    blockNormal = false;
                }
            }
        }

        /// <summary>
        /// Takes percent (0 to 1) of each hit on its pet.
        /// </summary>
        [Serializable]
        public class DamageReduce : BuffPositive
        {
            public SecretFloat percent = 0f;

            public override int ReduceDamage(Pet attacker, Pet victim, int damage, int rune, bool isSkill)
            {
                if (victim != pet || damage <= 0)
                    return 0;
                return Mathf.FloorToInt(damage * Mathf.Clamp01(percent));
            }
        }

        /// <summary>
        /// Heals v in unit u (of max HP) every every units (rounds or moves) counted from when it
        /// was given.
        /// </summary>
        [Serializable]
        public class KeepHeal : BuffPositive
        {
            public SecretFloat v = 0f;
            public SecretInt u = 1;
            public SecretInt every = 1;
            public SkillConditionUnit unit = SkillConditionUnit.Round;
            private int passed = 0;

            public override void Setup(CoreGameSystem core, Pet pet, bool passive)
            {
                base.Setup(core, pet, passive);
                defaultIcon = "s1";
            }

            public override void WhenMoveEnd()
            {
                base.WhenMoveEnd();
                if (unit == SkillConditionUnit.Move)
                    Tick();
            }

            public override void WhenRoundEnd()
            {
                base.WhenRoundEnd();
                if (unit == SkillConditionUnit.Round)
                    Tick();
            }

            private void Tick()
            {
                passed++;
                if (every <= 1 || passed % every == 0)
                    Heal();
            }

            public virtual void Heal()
            {
                int nowHp;
                int maxHp;
                core.GetHP(pet, out nowHp, out maxHp);
                int del = Mathf.FloorToInt(CalcVUHeal(v, u, maxHp));
                if (del > 0)
                    GiveHeal(pet, del);
            }

            public override string GetDescription()
            {
                return Localization.Format("buff_continue_heal", UnitVU(every, unit), DescVU(v, u));
            }

            public override void WriteFull(BattleBuffWriter writer)
            {
                base.WriteFull(writer);
                writer["v"] = new JSONData(v.Value.ToString("0.0##"));
                writer["u"] = new JSONData(u.Value);
                writer["every"] = new JSONData(every.Value);
                writer["unit"] = new JSONData((int)unit);
            }
        }

        /// <summary>
        /// Life drain: AbsorbHeal stores percent (0 to 1) of the damage dealt in vampire; the
        /// stored amount heals the pet after the attack flow, and Reset clears it.
        /// </summary>
        [Serializable]
        public class Vampire : BuffPositive
        {
            public SecretFloat percent = 0.1f;
            public SecretInt vampire = 0;

            public override void Setup(CoreGameSystem core, Pet pet, bool passive)
            {
                base.Setup(core, pet, passive);
                defaultIcon = "s1";
            }

            public virtual void AbsorbHeal(Pet victim, float damage)
            {
                vampire += Mathf.FloorToInt(damage * percent);
            }

            public virtual void Reset()
            {
                vampire = 0;
            }

            public override void AfterAttackFlow()
            {
                base.AfterAttackFlow();
                if (vampire > 0)
                    GiveHeal(pet, vampire);
                Reset();
            }

            public override string GetDescription()
            {
                return Localization.Format("buff_vampire_percent", (float)percent * 100f);
            }

            public override void WriteFull(BattleBuffWriter writer)
            {
                base.WriteFull(writer);
                writer["percent"] = new JSONData(percent.Value.ToString("0.0##"));
                writer["vampire"] = new JSONData(vampire.Value);
            }
        }

        /// <summary>
        /// Damage-reduction debuffs cannot be put on its pet.
        /// </summary>
        [Serializable]
        public class NoDamageReduce : BuffPositive
        {
            public override string GetDescription()
            {
                return Localization.Get("buff_no_damage_reduce");
            }
        }

        /// <summary>
        /// Immune to being taunted.
        /// </summary>
        [Serializable]
        public class Taunt : BuffPositive
        {
            public override string GetDescription()
            {
                return Localization.Get("buff_immune_taunt");
            }
        }

        [Serializable]
        public class Silence : BuffPositive
        {
            public override string GetDescription()
            {
                return Localization.Get("buff_immune_silence");
            }
        }

        [Serializable]
        public class Poison : BuffPositive
        {
            public override string GetDescription()
            {
                return Localization.Get("buff_immune_poison");
            }
        }

        [Serializable]
        public class Paralysis : BuffPositive
        {
            public override string GetDescription()
            {
                return Localization.Get("buff_immune_paralysis");
            }
        }

        [Serializable]
        public class Darkness : BuffPositive
        {
            public override string GetDescription()
            {
                return Localization.Get("buff_immune_darkness");
            }
        }

        [Serializable]
        public class Burn : BuffPositive
        {
            public override string GetDescription()
            {
                return Localization.Get("buff_immune_burn");
            }
        }

        /// <summary>
        /// Immune to sleep and corruption.
        /// </summary>
        [Serializable]
        public class Sleep : BuffPositive
        {
            public override string GetDescription()
            {
                return Localization.Get("buff_immune_sleep");
            }
        }

        [Serializable]
        public class Restrict : BuffPositive
        {
            public override string GetDescription()
            {
                return Localization.Get("buff_immune_restrict");
            }
        }

        /// <summary>
        /// Poison damage-over-time on its pet deals percent (0 to 1) less.
        /// </summary>
        [Serializable]
        public class PoisonReduce : BuffPositive
        {
            public SecretFloat percent = 1f;

            public override string GetDescription()
            {
                return Localization.Format("buff_poison_reduce", percent.Value * 100f);
            }
        }

        [Serializable]
        public class BurnReduce : BuffPositive
        {
            public SecretFloat percent = 1f;

            public override string GetDescription()
            {
                return Localization.Format("buff_burn_reduce", percent.Value * 100f);
            }
        }
    }
}
