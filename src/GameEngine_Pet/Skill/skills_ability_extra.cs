/*
 * Defines stat and status buffs that plug into the battle hooks of their base classes. Some return
 * adjusted attack, HP, recovery or reflect values: one scales attack by lost HP, the others
 * compute through CalcVU from v and u settings. Others react to block clears, to attacks, to their
 * own activation (two of them one-shot through a used flag) or to a pet's death. Two rune buffs
 * mainly carry block settings, and the reject buff fills its list in Setup from
 * core.SC_AcceptRunes. Each class writes its own fields in WriteFull after the base fields.
 */
using System.Collections.Generic;
using System.Linq;

using SimpleJSON;
using Mathf = UnityEngine.Mathf;

namespace GameEngine_Pet.Skill
{
    public class Buff830 : BuffAbility
    {
        /// <summary>
        /// Returns the share of HP lost, measured from 1 HP rather than 0: InverseLerp(1, all, cur)
        /// is (cur - 1) / (all - 1), clamped to 0..1. Example: cur 51 of 101 gives 0.5, full HP
        /// gives 0 and 1 HP gives 1. Unity's InverseLerp returns 0 when both ends are equal, so a
        /// maximum of 1 yields 1.
        /// </summary>
        protected float GetPercent()
        {
            int cur = 0, all = 1;
            core.GetHP(pet, out cur, out all);
            return 1f - Mathf.Clamp01(Mathf.InverseLerp(1, all, cur));
        }

        public override void Setup(CoreGameSystem core, Pet pet, bool passive)
        {
            base.Setup(core, pet, passive);
            whichAbility = Which.Attack;
            this.isPositive = true;
            this.isNegative = false;
            this.defaultIcon = "s1";
            this.affectId = 9;
        }

        public override string GetDescription()
        {
            return Localization.Format("buff_830_desc", v);
        }

        /// <summary>
        /// The result is atk * v * lost share, so it is 0 at full HP and reaches atk * v at 1 HP.
        /// Example: atk 200, v 1.5 and a share of 0.5 give 150.
        /// </summary>
        public override float GetAttack(float atk, BlockType blk = BlockType.ANY_COLOR)
        {
            return atk * (float)v * GetPercent();
        }
    }

    public class Buff46 : BuffAbility
    {
        /// <summary>
        /// Two independent stat slots, each a target Which plus the v and u passed to CalcVU.
        /// </summary>
        public Which b1;
        public SecretFloat v1;
        public SecretInt u1;
        public Which b2;
        public SecretFloat v2;
        public SecretInt u2;


        public override void Setup(CoreGameSystem core, Pet pet, bool passive)
        {
            base.Setup(core, pet, passive);
            this.isPositive = true;
            this.isNegative = false;
            this.defaultIcon = "s1";
        }
        /// <summary>
        /// Slot 1 is checked first, so if both slots target the same stat only slot 1 applies. A
        /// stat named by neither slot yields 0. GetHp and GetRecovery follow the same order.
        /// </summary>
        public override float GetAttack(float atk, BlockType blk = BlockType.ANY_COLOR)
        {
            if (b1 == Which.Attack)
                return CalcVU(v1, u1, atk);
            if (b2 == Which.Attack)
                return CalcVU(v2, u2, atk);
            return 0;
        }
        public override float GetHp(float hp)
        {
            if (b1 == Which.HP)
                return CalcVU(v1, u1, hp);
            if (b2 == Which.HP)
                return CalcVU(v2, u2, hp);
            return 0;
        }
        public override float GetRecovery(float heal)
        {
            if (b1 == Which.Recovery)
                return CalcVU(v1, u1, heal);
            if (b2 == Which.Recovery)
                return CalcVU(v2, u2, heal);
            return 0;
        }

        public override string GetDescription()
        {
            return Localization.Format("buff_46_desc", v1, v2);
        }

        public override void WriteFull(BattleBuffWriter writer)
        {
            base.WriteFull(writer);
            writer["b1"] = new JSONData((int)b1);
            writer["v1"] = new JSONData(v1.Value.ToString("0.0##"));
            writer["u1"] = new JSONData(u1.Value);
            writer["b2"] = new JSONData((int)b2);
            writer["v2"] = new JSONData(v2.Value.ToString("0.0##"));
            writer["u2"] = new JSONData(u2.Value);
        }
    }

    public class Buff47 : StatusLimit
    {
        /// <summary>
        /// howmany and which set the rune-count condition; v and u size the bonus once that
        /// condition holds.
        /// </summary>
        public SecretInt howmany;
        public SecretInt which;
        public SecretFloat v;
        public SecretInt u;

        public bool vaild;

        public override void Setup(CoreGameSystem core, Pet pet, bool passive)
        {
            base.Setup(core, pet, passive);
            this.isPositive = true;
            this.isNegative = false;
            this.defaultIcon = "s1";
        }

        /// <summary>
        /// Only non-trigger clears in link-game mode during moveRound 0 are examined. It counts the
        /// stack entries whose _type equals the block type core.SC_RuneSR gives for which, skipping
        /// nulls, and sets vaild when that count reaches howmany. Each such clear overwrites vaild
        /// instead of accumulating. Example: howmany 3 and a clear with two matching blocks leave
        /// vaild false.
        /// </summary>
        public override void LetsDestroyBlocks(List<Block> stack, int combo, bool isTrigger = false)
        {
            if (!isTrigger && core.modeLinkGame != null && core.Mode.moveRound == 0)
            {
                base.LetsDestroyBlocks(stack, combo, isTrigger);

                var p = 0;
                foreach (var item in stack)
                {
                    if (item != null && (int)core.SC_RuneSR(which) == item._type)
                        p++;
                }
                vaild = p >= (int)howmany;
            }
        }

        /// <summary>
        /// Only this pet's non-skill attacks are affected. The base result is dropped, and while
        /// vaild holds the floor of CalcVU(v, u, damage) is returned.
        /// </summary>
        public override int BeforeAttack(Pet attacker, Pet hitter, int damage, bool isSkill)
        {
            base.BeforeAttack(attacker, hitter, damage, isSkill);
            if (attacker == pet && vaild && !isSkill)
                return UnityEngine.Mathf.FloorToInt(CalcVU(v, u, damage));
            return 0;
        }

        public override string GetDescription()
        {
            return Localization.Format("buff_47_desc", howmany.ToString(), Block.GetRuneNameA(which), v.Value);
        }

        public override void WriteFull(BattleBuffWriter writer)
        {
            base.WriteFull(writer);
            writer["howmany"] = new JSONData(howmany.Value);
            writer["which"] = new JSONData(which.Value);
            writer["v"] = new JSONData(v.Value.ToString("0.0##"));
            writer["u"] = new JSONData(u.Value);
            writer["vaild"] = new JSONData(vaild);
        }
    }

    public class Buff21 : BuffChaseAttack
    {
        public SecretFloat chaseDamage = 1;

        public override void Setup(CoreGameSystem core, Pet pet, bool passive)
        {
            base.Setup(core, pet, passive);
            this.isPositive = true;
            this.isNegative = false;
            this.defaultIcon = "s1";
        }

        /// <summary>
        /// Once hitCount is positive, each attack by the owner returns minus the floor of damage *
        /// k, where k = clamp01(1 - chaseDamage / 100). Example: chaseDamage 60 and damage 200 give
        /// k 0.4 and -80. The default 1 gives -198, a value of 100 or more gives 0, and a negative
        /// value clamps k to 1, giving -damage.
        /// </summary>
        public override int BeforeAttack(Pet attacker, Pet hitter, int damage, bool isSkill)
        {
            base.BeforeAttack(attacker, hitter, damage, isSkill);
            if (attacker == pet && hitCount > 0)
            {
                var k = Mathf.Clamp01(1 - (float)(chaseDamage) / 100);
                return -Mathf.FloorToInt(damage * k);
            }
            return 0;
        }

        public override void WriteFull(BattleBuffWriter writer)
        {
            base.WriteFull(writer);
            writer["chase"] = new JSONData(chaseDamage.Value.ToString("0.0##"));
        }
    }

    public class Buff36 : StatusLimit
    {
        /// <summary>
        /// Turns added to the owner's AttackCD the first time the buff activates.
        /// </summary>
        public SecretInt delay = 1;

        public bool used;

        public override void Setup(CoreGameSystem core, Pet pet, bool passive)
        {
            base.Setup(core, pet, passive);
            this.isPositive = false;
            this.isNegative = true;
            this.defaultIcon = "s4";
            this.showOnDetail = true;
        }

        /// <summary>
        /// Only the first active call acts: it adds delay to AttackCD, refreshes the turn label
        /// when one exists and returns true. Every later or inactive call returns false.
        /// </summary>
        public override bool ActiveBuff(bool active)
        {
            if (active && !used)
            {
                pet.AttackCD.Value += (int)delay;
                if (pet._turnLabel != null)
                    pet._turnLabel.text = pet.AttackCD.ToString();
                used = true;
                return true;
            }
            return false;
        }

        public override string GetDescription()
        {
            return Localization.Format("buff_36_desc", delay.ToString());
        }

        public override void WriteFull(BattleBuffWriter writer)
        {
            base.WriteFull(writer);
            writer["delay"] = new JSONData(delay.Value);
            writer["used"] = new JSONData(used);
        }
    }

    public class Buff37 : StatusLimit
    {
        public SecretInt round = 1;
        public bool used;

        public override void Setup(CoreGameSystem core, Pet pet, bool passive)
        {
            base.Setup(core, pet, passive);
            this.isPositive = true;
            this.isNegative = false;
            this.showOnDetail = true;
        }

        /// <summary>
        /// Also one-shot. If the pet has a skill, this lowers its cooldown by round through
        /// IncSkillCD, refreshes the display with the new value and asks core to recheck which
        /// player skills are ready. used is set even when the pet has no skill, so the single use
        /// is spent either way.
        /// </summary>
        public override bool ActiveBuff(bool active)
        {
            if (active && !used)
            {
                if (pet.runtimeSkill.HasSkill)
                {
                    pet.GetSkillCD();
                    pet.IncSkillCD(-(int)round, false);
                    UpdatePetCD(pet.GetSkillCD());
                    core.checkPlayerPetsSkillReady();
                }
                used = true;
                return true;
            }
            return false;
        }

        public override string GetDescription()
        {
            return Localization.Format("buff_37_desc", round.ToString());
        }

        public override void WriteFull(BattleBuffWriter writer)
        {
            base.WriteFull(writer);
            writer["round"] = new JSONData(round.Value);
            writer["used"] = new JSONData(used);
        }
    }

    public class Buff29 : StatusLimit
    {
        public SecretInt extra = 0;

        public override void Setup(CoreGameSystem core, Pet pet, bool passive)
        {
            base.Setup(core, pet, passive);
            showOnDetail = true;
            this.isPositive = true;
            this.isNegative = false;
            this.defaultIcon = "s1";
            affectId = 9;
        }

        /// <summary>
        /// Runs on every non-trigger clear until isEnd. It adds extra to the mode's combo, records
        /// extra in core._combo and raises comboHighest if needed. Example: combo 4 and extra 2
        /// give combo 6 and a comboHighest of at least 6.
        /// </summary>
        public override void LetsDestroyBlocks(List<Block> stack, int combo, bool isTrigger = false)
        {
            if (!isEnd && !isTrigger)
            {
                base.LetsDestroyBlocks(stack, combo, isTrigger);
                var v = core.Mode;
                v.combo += (int)extra;
                core._combo.Add((int)extra);
                core.Mode.comboHighest = Mathf.Max(core.Mode.comboHighest, core.Mode.combo);
            }
        }

        public override string GetDescription()
        {
            return Localization.Format("buff_29_desc", extra.ToString());
        }

        public override void WriteFull(BattleBuffWriter writer)
        {
            base.WriteFull(writer);
            writer["extra"] = new JSONData(extra.Value);
        }
    }

    public class BuffBlockExtra : StatusLimit
    {
        /// <summary>
        /// r1, r2 and percent feed the description; WriteFull stores block, extra and percent.
        /// </summary>
        public SecretInt r1;
        public SecretInt r2;
        public SecretFloat percent = 0;
        public BlockType block;
        public BlockType extra;


        public override void Setup(CoreGameSystem core, Pet pet, bool passive)
        {
            base.Setup(core, pet, passive);
            this.isPositive = true;
            this.isNegative = false;
            this.defaultIcon = "s1";
            this.showOnDetail = true;
            this.affectId = 9;
        }

        public override string GetDescription()
        {
            return Localization.Format("buff_rune_extra", Block.GetRuneNameA(r1), Block.GetRuneNameB(r2), percent.ToString());
        }

        public override void WriteFull(BattleBuffWriter writer)
        {
            base.WriteFull(writer);
            writer["block"] = new JSONData((int)block);
            writer["extra"] = new JSONData((int)extra);
            writer["pc"] = new JSONData(percent.Value.ToString("0.0##"));
        }
    }

    public class BuffBlockReject : StatusLimit
    {
        public SecretInt r = 0;
        public string rejectDesc = string.Empty;
        public List<BlockType> rejects = new List<BlockType>();

        public override void Setup(CoreGameSystem core, Pet pet, bool passive)
        {
            base.Setup(core, pet, passive);
            // Counts as positive when owned by an enemy and negative otherwise, with icon s3 or s2
            // to match.
            this.isPositive = pet.IsEnemy;
            this.isNegative = !this.isPositive;
            this.defaultIcon = this.isPositive ? "s3" : "s2";
            // SC_AcceptRunes derives the rune list from r and also fills rejectDesc for
            // GetDescription. The list is merged into rejects through AddUnqiue.
            rejects.AddUnqiue(core.SC_AcceptRunes(r, out rejectDesc));
        }

        /// <summary>
        /// All three queries return the same list and ignore their flags; subclasses can override
        /// them to vary by action.
        /// </summary>
        public virtual IEnumerable<BlockType> RejectsDestroy(bool isSkill, bool isTrigger)
        {
            return this.rejects;
        }
        public virtual IEnumerable<BlockType> RejectsDevote(bool isSkill)
        {
            return this.rejects;
        }
        public virtual IEnumerable<BlockType> RejectsExchange(bool isSkill)
        {
            return this.rejects;
        }

        public override string GetDescription()
        {
            return Localization.Format("buff_rune_reject", rejectDesc);
        }

        public override void WriteFull(BattleBuffWriter writer)
        {
            base.WriteFull(writer);
            writer["r"] = new JSONData(r.Value);
        }
    }

    public class Buff39 : BuffDamageReflect
    {
        /// <summary>
        /// The reflected amount is the full damage plus the CalcVU amount computed on that damage.
        /// </summary>
        public override float GetReflect(int damage, int rune, bool isSkill)
        {
            return damage + CalcVU(v, u, damage);
        }

        public override string GetDescription()
        {
            return Localization.Format("buff_39_desc", v.ToString());
        }
    }

    public class Buff35 : StatusLimit
    {
        public SecretFloat heal = 0;

        public override void Setup(CoreGameSystem core, Pet pet, bool passive)
        {
            base.Setup(core, pet, passive);
            this.isPositive = true;
            this.isNegative = false;
            this.defaultIcon = "s3";
            this.showOnDetail = true;
            this.affectId = 9;
        }

        /// <summary>
        /// Fires when a pet on the opposite side dies and heals the owner by floor(cur * heal /
        /// 100), based on its current rather than maximum HP. Example: cur 300 and heal 10 give 30.
        /// </summary>
        public override void SomeoneDead(Pet who)
        {
            base.SomeoneDead(who);
            if (who.IsPlayer != pet.IsPlayer)
            {
                int cur = 0, all = 0;
                core.GetHP(pet, out cur, out all);
                var k = Mathf.FloorToInt(cur * (float)heal / 100f);
                GiveHeal(pet, k);
            }
        }

        public override void WriteFull(BattleBuffWriter writer)
        {
            base.WriteFull(writer);
            writer["heal"] = new JSONData(heal.Value.ToString("0.0##"));
        }
    }
}
