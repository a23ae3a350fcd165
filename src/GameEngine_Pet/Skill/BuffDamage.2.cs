/*
 * Battle buffs for damage on a schedule, survival checks, shield upkeep and board effects.
 * BuffDamage records the move or round counter in Setup, then calls Move() or Round() whenever the
 * elapsed units are a multiple of everyV. Buff804 uses the move schedule and checks its round
 * schedule in AfterAttackFlow to damage the first pet of the other side. The Death-based buffs
 * change IsUndead using team size or a stored HP reading that their hooks refresh. The StatusLimit
 * buffs react to round, move or add events to purge buffs, re-add shields, reload or hide board
 * blocks, or place flames.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;

namespace GameEngine_Pet.Skill
{
    /// <summary>
    /// Elapsed units are measured from the counter value recorded when the buff is set up, not from
    /// the start of battle.
    /// </summary>
    public abstract class BuffDamage : StatusLimit // 定期发作的BUFF
    {
        public SecretInt startV = 1;  // 一般指代startR或者startM

        public SecretInt everyV = 1;  // 指代多久发作一次

        public SkillConditionUnit everyU = SkillConditionUnit.Round;

        public bool includeFirst = false;

        public override void Setup(CoreGameSystem core, Pet pet, bool passive)
        {
            base.Setup(core, pet, passive);
            isPositive = false;
            isNegative = true;
            dontRemove = passive;
            defaultIcon = "s4";

            // Move units record the move total. Every other unit, including Wave, records the
            // round total, but neither end hook fires for those other units.
            if (everyU == SkillConditionUnit.Move)
            {
                startV = (int)core.Mode.moveTotal;
            }
            else startV = (int)core.Mode.roundTotal; // 默认是回合
        }

        public override void WhenMoveEnd()
        {
            base.WhenMoveEnd();

            if (everyU == SkillConditionUnit.Move)
            {
                // md is the number of moves since setup. With startV 10 and everyV 2, Move fires
                // at md 2, 4 and so on. At md 0 it fires only when includeFirst is set, because 0
                // % everyV is 0.
                int md = core.Mode.moveTotal - startV;
                if (md > 0 || includeFirst)
                {
                    if (md % everyV == 0)
                        Move();
                }
            }
        }

        /// <summary>
        /// Empty hook that subclasses override with their periodic action. It is called only from
        /// WhenMoveEnd.
        /// </summary>
        public virtual void Move() { }

        public override void WhenRoundEnd()
        {
            base.WhenRoundEnd();

            if (everyU == SkillConditionUnit.Round)
            {
                // Same schedule as the move case, counted in rounds since setup.
                int rd = core.Mode.roundTotal - startV;
                if (rd > 0 || includeFirst)
                {
                    if (rd % everyV == 0)
                        Round();
                }
            }
        }

        /// <summary>
        /// Empty hook that subclasses override with their periodic action. It is called only from
        /// WhenRoundEnd.
        /// </summary>
        public virtual void Round() { }

        public abstract class Self : BuffDamage
        {
            /// <summary>
            /// Chooses the HP maximum to scale against: the player team's maximum for a player pet,
            /// the enemy team's maximum in PVP, otherwise the pet's own maximum HP. CalcVU then
            /// applies v and u to it, and the result is floored.
            /// </summary>
            public virtual int CalcDamage(float v, int u)
            {
                float max = 0f;

                if (pet.IsPlayer)
                {
                    max = core.Mode.GetPlayerHPMax(true);
                }
                else if (core.IsPVP)
                {
                    max = core.Mode.GetEnemyHPMax(true);
                }
                else
                {
                    max = pet.GetMaxHP(true);
                }

                return UnityEngine.Mathf.FloorToInt(CalcVU(v, u, max));
            }

            public virtual void HitMeBaby(float v, int u)
            {
                // Applies the computed damage to the buff's own pet.
                GiveDamage(pet, CalcDamage(v, u));
            }
        }

        public override void WriteFull(BattleBuffWriter writer)
        {
            base.WriteFull(writer);
            writer["startV"] = new JSONData(startV.Value);
            writer["everyV"] = new JSONData(everyV.Value);
            writer["everyU"] = new JSONData((int)everyU);
        }
    }

    /// <summary>
    /// Round-based firing happens in AfterAttackFlow, not Round(), which stays the empty base
    /// version.
    /// </summary>
    public class Buff804 : BuffDamage  // 伤人法阵1
    {
        public SecretFloat v;
        public SecretInt u;

        public override void Move() // 走完后实施
        {
            Hit(v, u);
        }

        public override void AfterAttackFlow() // 攻击流程结尾
        {
            base.AfterAttackFlow();

            if (everyU == SkillConditionUnit.Round)
            {
                // The +1 counts the setup round as 1. For example, with startV 5 and everyV 2, the
                // value is 1 in round 5, 2 in round 6 (hit) and 4 in round 8 (hit). includeFirst
                // matters only when roundTotal is below startV.
                int startRound_real = core.Mode.roundTotal - startV + 1;
                
                if (startRound_real > 0 || includeFirst)
                {
                    if (startRound_real % everyV == 0)
                        Hit(v, u);
                }
            }
        }

        /// <summary>
        /// A pet on the enemy side hits the first player pet, scaled by the player team's HP
        /// maximum. Any other pet hits the first enemy, scaled by the enemy team's maximum in PVP
        /// or by its own maximum HP otherwise. The floored amount goes through DarkAttack.
        /// </summary>
        public void Hit(float v, int u)
        {
            float max = 0f;
            Pet target = null;

            if (pet.IsEnemy)
            {
                max = core.Mode.GetPlayerHPMax(true);
                target = core._playerPets[0];
            }
            else
            {
                if (core.IsPVP)
                {
                    max = core.Mode.GetEnemyHPMax(true);
                }
                else
                {
                    max = pet.GetMaxHP(true);
                }

                target = core.GetEnemyTeam().First();
            }

            int damage = UnityEngine.Mathf.FloorToInt(CalcVU(v, u, max));
            DarkAttack(target, damage);
        }

        public override string GetDescription()
        {
            // The Wave case only changes the description prefix. Any unit not listed falls back to
            // the base description.
            switch (everyU)
            {
                case SkillConditionUnit.Move:
                    return Localization.Format("buff_after_move", everyV) + Localization.Format("buff_804_desc", DescVU(v, u));
                case SkillConditionUnit.Round:
                    return Localization.Format("buff_after_round", everyV) + Localization.Format("buff_804_desc", DescVU(v, u));
                case SkillConditionUnit.Wave:
                    return Localization.Format("buff_after_wave", everyV) + Localization.Format("buff_804_desc", DescVU(v, u));
            }

            return base.GetDescription();
        }

        public override void WriteFull(BattleBuffWriter writer)
        {
            base.WriteFull(writer);
            writer["v"] = new JSONData(v.Value.ToString("0.0##"));
            writer["u"] = new JSONData(u.Value);
        }
    }

    public class Buff805 : StatusLimit // 净化1 回合结束后清空对方正面BUFF
    {
        public override void Setup(CoreGameSystem core, Pet pet, bool passive)
        {
            base.Setup(core, pet, passive);
            isPositive = true;   // 对自己有利
            isNegative = false;  // 对敌方不利
            defaultIcon = "s3";
        }

        public override void WhenRoundEnd()
        {
            base.WhenRoundEnd();

            // For each pet on the team chosen by inverting this pet's side flags, every positive
            // StatusLimit other than this one gets remaining 0. RemoveEndedBuffs then drops the
            // ended buffs from that pet.
            foreach (Pet who in core.GetTeam(!pet.IsPlayer, !pet.IsEnemy, true))
            {
                foreach (StatusLimit item in who.GetAllBuffs<StatusLimit>(false, true, true))
                {
                    if (item != this && item.isPositive)
                    {
                        item.SetRemain(0);
                    }
                }

                who.RemoveEndedBuffs();
            }
        }

        public override string GetDescription()
        {
            return Localization.Get("buff_805_desc");
        }
    }

    public class Buff806 : Buff2 // 束缚
    {
        public override string GetDescription()
        {
            // Adds a start-timing prefix chosen by startU. Other units get only the base text.
            switch (startU)
            {
                case SkillConditionUnit.Move:
                    return Localization.Format("buff_from_move", startV) + base.GetDescription();
                case SkillConditionUnit.Round:
                    return Localization.Format("buff_from_round", startV) + base.GetDescription();
                case SkillConditionUnit.Wave:
                    return Localization.Format("buff_from_wave", startV) + base.GetDescription();
            }

            return base.GetDescription();
        }
    }

    public class Buff807 : BuffPositive.Death // 不死
    {
        public override void Setup(CoreGameSystem core, Pet pet, bool passive)
        {
            base.Setup(core, pet, passive);

            anyCondition = true;
            dontRemove = passive;
        }

        public override bool IsUndead(Pet attacker, Pet victim, int damageOnTarget, bool isSkill)
        {
            // The save holds only when the base check passes and the victim is this buff's own
            // pet. Any other victim falls through to false.
            if (base.IsUndead(attacker, victim, damageOnTarget, isSkill))
            {
                if (victim == pet)
                {

                    int count = 0;
                    var list = pet.IsPlayer ? core.GetPlayerTeam() : core.GetEnemyTeam();

                    // Counts the pet's current team list. A team of one returns false, so the last
                    // member left is not saved.
                    foreach (Pet mem in list)
                        count++;

                    return count > 1; // 独苗的时候无效
                }
            }

            return false;
        }

        public override string GetDescription()
        {
            return Localization.Get("buff_807_desc");
        }
    }

    public class Buff808 : BuffDamageReflect // 伤人法阵2
    {
        public override void Setup(CoreGameSystem core, Pet pet, bool passive)
        {
            base.Setup(core, pet, passive);
            dontRemove = passive;
            showOnDetail = true;
        }

        public override string GetDescription()
        {
            // The text shows only v.
            return Localization.Format("buff_808_desc",v);
        }
    }

    public class Buff809 : StatusLimit // 不拘古法3
    {
        /// <summary>
        /// Combo values, one of which is picked at random for each new shield.
        /// </summary>
        public SecretInt[] list = new SecretInt[] { 3, 4, 5 };

        public override void Setup(CoreGameSystem core, Pet pet, bool passive)
        {
            base.Setup(core, pet, passive);

            isPositive = true;   // 对自己有利
            isNegative = false;  // 对敌方不利
            defaultIcon = "s3";
            dontRemove = passive;
        }

        public override void WhenAddBuff(Status_Buff buff)
        {
            // The shield check runs after every buff is added and at every move start.
            base.WhenAddBuff(buff); Check();
        }

        public override void WhenMoveStart()
        {
            base.WhenMoveStart(); Check();
        }

        private void Check()
        {
            // A new Combo shield is made only when the pet has none. Its combo is a random entry
            // from list, its timing is set to (1, 4), and FirstRound is set from justBattleIn
            // after it has been added.
            if (!pet.AnyBuff<BuffPositive.BuffShield.Combo>())
            {
                BuffPositive.BuffShield.Combo shield = new BuffPositive.BuffShield.Combo();
                shield.combo = list[core._arcR.Next(list.Length, RandomTable.RT_KEY_AFFECT)];
                shield.SetTiming(1, 4);
                shield.affectId = 12;
                shield.isEffect = true;
                core.AddBuff(pet, pet, shield);
                shield.FirstRound = core.Mode.justBattleIn;
            }
        }

        public override string GetDescription()
        {
            return Localization.Get("buff_809_desc");
        }
    }

    public class Buff810 : StatusLimit // 真名封解9
    {
        public SecretFloat percent = 1f;

        public BlockType[] list = new BlockType[] { BlockType.COLOR_RED, BlockType.COLOR_BLUE, BlockType.COLOR_GREEN, BlockType.COLOR_YELLOW };

        public override void Setup(CoreGameSystem core, Pet pet, bool passive)
        {
            base.Setup(core, pet, passive);

            isPositive = true;   // 对自己有利
            isNegative = false;  // 对敌方不利
            defaultIcon = "s3";
            dontRemove = passive;
        }

        public override void WhenAddBuff(Status_Buff buff)
        {
            base.WhenAddBuff(buff); Check();
        }

        public override void WhenMoveStart()
        {
            base.WhenMoveStart(); Check();
        }

        private void Check()
        {
            // Same re-add pattern as the combo shield. Here a random color from list is chosen,
            // and this buff's percent is copied onto the shield.
            if (!pet.AnyBuff<BuffPositive.BuffShield.Rune>())
            {
                BuffPositive.BuffShield.Rune shield = new BuffPositive.BuffShield.Rune();
                shield.type = list[core._arcR.Next(list.Length, RandomTable.RT_KEY_AFFECT)];
                shield.SetTiming(1, 4);
                shield.percent.Value = percent;
                shield.affectId = 12;
                shield.isEffect = true;
                core.AddBuff(pet, pet, shield);
                shield.FirstRound = core.Mode.justBattleIn;
            }
        }

        public override string GetDescription()
        {
            return Localization.Get("buff_810_desc");
        }
    }
    public class Buff811 : StatusLimit // 拼了！11 临死反抗
    {
        public SecretInt deadAttack = 0;

        public override int AfterAttack(Pet attacker, Pet hitter, int damage, bool isSkill)
        {
            base.AfterAttack(attacker, hitter, damage, isSkill);

            // Only when this buff's pet is dead after the hit is it flagged and deadAttack
            // returned to the AfterAttack caller; otherwise the result is 0.
            if ( hitter == pet && pet.IsDead())
            {
                hitter.deadWithBoooom = true;
                return deadAttack;
            }

            return 0;
        }

        public override string GetDescription()
        {
            return Localization.Format("buff_811_desc", deadAttack.Value);
        }

        public override string GetIcon()
        {
            return "s1";
        }
    }

    public class Buff812 : StatusLimit // 裂纹错乱1
    {
        public SecretInt each = 0; // 每几个回合

        public override void Setup(CoreGameSystem core, Pet pet, bool passive)
        {
            base.Setup(core, pet, passive);
            defaultIcon = "s1";
        }

        public override void WhenRoundEnd()
        {
            base.WhenRoundEnd();

            if (!core.IsPVP)
            {
                // Rounds are counted from the pet's entry round, not from when the buff was added.
                // For example, with each 3 the board reloads 3, 6, 9 rounds after entry. Nothing
                // happens in PVP.
                int r = core.Mode.roundTotal - pet.petEntryRound;
                if (r > 0 && r % each == 0)
                {
                    core.ReloadBlocks();
                }
            }
        }

        public override string GetDescription()
        {
            return Localization.Format("buff_812_desc", each);
        }

        public override void WriteFull(BattleBuffWriter writer)
        {
            base.WriteFull(writer);
            writer["each"] = new JSONData(each.Value);
        }
    }

    public class Buff813 : BuffPositive.Death // 血量高于阈值时免死
    {
        /// <summary>
        /// A percentage: IsUndead compares against whenAbove × 0.01.
        /// </summary>
        public SecretFloat whenAbove = 0f;

        /// <summary>
        /// Absolute HP, recorded when a buff is added, at move start and after this pet is hit.
        /// </summary>
        public SecretFloat lastHP = 0f;

        public override void Setup(CoreGameSystem core, Pet pet, bool passive)
        {
            base.Setup(core, pet, passive);
            defaultIcon = "s3";
            anyCondition = true;
        }

        public override void WhenAddBuff(Status_Buff buff)
        {
            base.WhenAddBuff(buff);

            // Records HP and refreshes the pet's buff status whenever any buff is added.
            lastHP.Value = pet.GetHP();
            pet.CheckBuffStatus();
        }

        public override void WhenMoveStart()
        {
            base.WhenMoveStart();

            lastHP.Value = pet.GetHP();
            pet.CheckBuffStatus();
        }

        public override bool IsUndead(Pet attacker, Pet victim, int damageOnTarget, bool isSkill)
        {
            if (base.IsUndead(attacker, victim, damageOnTarget, isSkill))
            {
                if (core.IsPVP || victim == pet)
                {
                    // A recorded HP of 0 or less never saves. Otherwise the ratio is clamped to 0
                    // to 1. For example, lastHP 600, max 1000 and whenAbove 50 give 0.6 > 0.5, so
                    // the pet is saved. In PVP this applies whoever the victim is.
                    float hp = lastHP.Value;
                    if (hp.CompareTo(0f) > 0)
                        return UnityEngine.Mathf.Clamp01((float)lastHP / pet.GetMaxHP(true)).CompareTo((float)whenAbove * 0.01f) > 0;
                }
            }

            return false;
        }

        public override int AfterAttack(Pet attacker, Pet hitter, int damage, bool isSkill)
        {
            base.AfterAttack(attacker, hitter, damage, isSkill);

            if (hitter == pet)
            {
                // Refreshes the reading after this pet takes a hit, so the next check uses the HP
                // left after that hit.
                lastHP.Value = pet.GetHP();
            }

            return 0;
        }

        public override string GetDescription()
        {
            return Localization.Format("buff_813_desc", whenAbove);
        }

        public override void WriteFull(BattleBuffWriter writer)
        {
            base.WriteFull(writer);
            writer["above"] = new JSONData(whenAbove.Value.ToString("0.0##"));
            writer["lastHP"] = new JSONData(lastHP.Value.ToString("0.0##"));
        }
    }

    /// <summary>
    /// Declares no members, so all of its behavior comes from RunePlus.
    /// </summary>
    public class Buff814 : BuffPositive.BuffShield.RunePlus
    {
    }

    public class Buff816 : BuffPositive.Death   // 按记录的血量比例判断免死
    {
        /// <summary>
        /// A percentage, compared as whenAbove × 0.01 against the stored ratio.
        /// </summary>
        public SecretFloat whenAbove = 0f;

        /// <summary>
        /// Unlike Buff813, this holds an HP ratio from 0 to 1, not absolute HP.
        /// </summary>
        public SecretFloat lastHP = 0f;

        public override void Setup(CoreGameSystem core, Pet pet, bool passive)
        {
            base.Setup(core, pet, passive);
            defaultIcon = "s3";
        }

        public override void WhenRoundEnd()
        {
            base.WhenRoundEnd();
            MarkHP();
        }

        public override void AfterAttackFlow()
        {
            base.AfterAttackFlow();
            MarkHP();
        }

        private void MarkHP()
        {
            // Taken at round end and after each attack flow, so a hit during the current flow is
            // judged against the earlier reading.
            this.lastHP = UnityEngine.Mathf.Clamp01(pet.GetHP() / pet.GetMaxHP(true));
            pet.CheckBuffStatus();
        }

        public override bool IsUndead(Pet attacker, Pet victim, int damageOnTarget, bool isSkill)
        {
            if (base.IsUndead(attacker, victim, damageOnTarget, isSkill))
            {
                if (core.IsPVP || victim == pet)
                {
                    // For example, a stored ratio of 0.4 with whenAbove 30 gives 0.4 > 0.3, so the
                    // pet is saved. A stored 0 never saves.
                    if (this.lastHP.Value.CompareTo(0f) > 0)
                        return this.lastHP.Value.CompareTo((float)whenAbove * 0.01f) > 0;
                    else
                        return false;
                }
            }

            return false;
        }

        public override string GetDescription()
        {
            return Localization.Format("buff_816_desc", whenAbove);
        }

        public override void WriteFull(BattleBuffWriter writer)
        {
            base.WriteFull(writer);
            writer["above"] = new JSONData(whenAbove.Value.ToString("0.0##"));
            writer["lastHP"] = new JSONData(lastHP.Value.ToString("0.0##"));
        }
    }

    public class Buff818 : StatusLimit // 隐藏结界2
    {
        public SecretInt howMany = 1; // 每回合隐藏几块

        public override void Setup(CoreGameSystem core, Pet pet, bool passive)
        {
            base.Setup(core, pet, passive);
            isPositive = true;   // 对自己有利
            isNegative = false;  // 对敌方不利
            defaultIcon = "s3";
        }

        public override void WhenRoundEnd()
        {
            base.WhenRoundEnd();
            HideBlocks(howMany);
        }

        public void HideBlocks(int count)
        {
            // Nothing is hidden in PVP or when count is 0 or less.
            if (core.IsPVP)
                return;

            if (count <= 0)
                return;

            BlockAppendage appen = core.blocks.appendage;
            List<Block> stack = core.SC_RunesInBoard(99);
            // Board runes are visited in a shuffled order. Blocks that already have an appendage
            // are skipped, so fewer than count blocks are hidden when too few are free.
            List<int> list = core.ShuffleIndex(stack.Count, RandomTable.RT_KEY_AFFECT);
            int listR = 0;
            int i = 0;
            Block b = null;

            for (; count > 0 && listR < list.Count; listR++)
            {
                i = list[listR];
                b = stack[i];

                if (b != null && !appen.HasBlock(b))
                {
                    appen.LockByHide(b);
                    count--;
                }
            }
        }

        public override string GetDescription()
        {
            return Localization.Format("buff_818_desc", howMany);
        }

        public override void WriteFull(BattleBuffWriter writer)
        {
            base.WriteFull(writer);
            writer["howmany"] = new JSONData(howMany.Value);
        }
    }

    public class Buff819 : StatusLimit // 伤人法阵3
    {
        public SecretInt howMany = 5; // 每回合烧几个块

        public SecretFloat v = 10f;

        public SecretInt u = 1;

        public override void Setup(CoreGameSystem core, Pet pet, bool passive)
        {
            base.Setup(core, pet, passive);
            isPositive = true;   // 对自己有利
            isNegative = false;  // 对敌方不利
            defaultIcon = "s1";
        }

        public override void WhenRoundEnd()
        {
            base.WhenRoundEnd();
            Arson();
        }

        public void Arson()
        {
            if (core.IsPVP)
                return;

            BlockAppendage appen = core.blocks.appendage;
            // Does nothing in PVP, or when the appendage layer reports that nothing more can be
            // added.
            if (!appen.CouldAppend())
                return;

            int[] nums = new int[] { 7, 11, 13, 17, 19, 23, 29, 31, 37, 41 };

            // The draw depends on the move total, round total and the pet's list index, so it
            // changes from move to move and from pet to pet.
            int rand = (core.Mode.moveTotal + core.Mode.roundTotal + pet.listIndex) * 37;
            
            int num = nums[core._arcR.Next(RandomTable.RT_KEY_AFFECT, rand) % nums.Length];

            List<int> dist = new List<int>();

            int i = 0;
            int r = 0;

            // Builds 35 cell indices by stepping num modulo 35, starting at num. For example, num
            // 11 gives 11, 22, 33, 9, and so on.
            for (i = 0; i < 35; i++)
            {
                r += num;
                r %= 35;
                dist.Add(r);
            }

            int h = 0;
            int w = 0;

            i = 0;

            for (int count = (int)howMany; count > 0 && i < dist.Count; i++)
            {
                // A cell index becomes row index / 5 and column index % 5. For example, 33 gives
                // row 6, column 3.
                h = dist[i] / 5;
                w = dist[i] - h * 5;

                // Cells that already hold an appendage are skipped. Each new flame takes this
                // buff's v and u and a countdown of 1, and the loop stops once howMany flames are
                // placed or all 35 entries have been tried.
                if (!appen.AnyHoldAppend(h, w))
                {
                    HoleFlame flam = appen.Fire(h, w, 1);
                    flam.v.Value = v;
                    flam.u.Value = u;
                    flam.Countdown(1);
                    count--;
                }
            }
        }

        public override string GetDescription()
        {
            return Localization.Format("buff_819_desc", howMany, DescVU(v, u));
        }

        public override void WriteFull(BattleBuffWriter writer)
        {
            base.WriteFull(writer);
            writer["howmany"] = new JSONData(howMany.Value);
            writer["v"] = new JSONData(v.Value.ToString("0.0##"));
            writer["u"] = new JSONData(u.Value);
        }
    }
}
