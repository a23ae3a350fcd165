/*
 * Status buffs built on StatusLimit and related bases. Many Setups mark the buff positive and pick
 * an icon, and several set dontRemove when passive. Buff142 and Buff143 act when any pet dies,
 * taking over its positive buffs or adding its ability stats. Buff149 lets a limited team-wide
 * pool of lethal hits be survived, and Buff151 scales an ability by the count of positive enemy
 * buffs. Buff159 and Buff153 add helper buffs at move start or round end.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameEngine_Pet.Skill
{
    /// <summary>
    /// 회의적인 신자
    /// </summary>
    public class BuffStealth : StatusLimit
    {
        /// <summary>
        /// Set true by Buff145 and false by Buff147.
        /// </summary>
        public bool lastStand;
        public override void Setup(CoreGameSystem core, Pet pet, bool passive)
        {
            base.Setup(core, pet, passive);
            isPositive = true;
            isNegative = false;
            defaultIcon = "s3";
        }
    }

    public class BuffEffectExtend : StatusLimit
    {
        public int cdExtend;

        public override void Setup(CoreGameSystem core, Pet pet, bool passive)
        {
            base.Setup(core, pet, passive);
            isPositive = true;
            isNegative = false;
            defaultIcon = "s3";
        }
    }

    public class BuffCDReduction : StatusLimit
    {
        public int cdReduce;

        public override void Setup(CoreGameSystem core, Pet pet, bool passive)
        {
            base.Setup(core, pet, passive);
            isPositive = true;
            isNegative = false;
            defaultIcon = "s1";
        }
    }

    /// <summary>
    /// 어빌 자이르건 소환 메시지용
    /// </summary>
    public class BuffMirrorBuff : StatusLimit
    {
    }

    /// <summary>
    /// 재생의 축복
    /// </summary>
    public class Buff142 : StatusLimit
    {
        public override void Setup(CoreGameSystem core, Pet pet, bool passive)
        {
            base.Setup(core, pet, passive);
            isPositive = true;
            isNegative = false;
            defaultIcon = "s1";
        }

        public override void SomeoneDead(Pet who)
        {
            // Deaths after the game has ended are ignored, so no buffs move.
            if (core._gameEnd)
                return;

            base.SomeoneDead(who);

            // Both lists are copied first because the dead pet's lists are cleared after the loop.
            var buffs = new List<Status_Buff>();
            buffs.AddRange(who.buffPassive);
            buffs.AddRange(who.buffActives);

            foreach (var buff in buffs)
            {
                // Only positive buffs carry over, and the others are dropped when the lists are
                // cleared.
                if (buff.isPositive == false)
                    continue;

                // Passive buffs are marked dontRemove, and active StatusLimit buffs have their
                // remaining time reset to refill, which is 3 rounds by default. Any other active
                // buff keeps its timing.
                if (buff.isPassive)
                    buff.dontRemove = true;
                else if (buff is StatusLimit)
                    ((StatusLimit)buff).SetRemain(refill);

                pet.AddBuff(buff);
                buff.readyDisplayed = false;
                buff.ActiveBuff(true);
            }

            // Clearing the dead pet's lists leaves each moved buff only on the holder's side.
            who.buffPassive.Clear();
            who.buffActives.Clear();
        }

        public override string GetDescription()
        {
            return Localization.Format("buff_142_desc", UnitVU(refill, SkillConditionUnit.Round));
        }

        public SecretInt refill = 3;
    }

    /// <summary>
    /// 방호의 축복
    /// </summary>
    public class Buff143 : StatusLimit
    {
        public override void Setup(CoreGameSystem core, Pet pet, bool passive)
        {
            base.Setup(core, pet, passive);
            isPositive = true;
            isNegative = false;
            defaultIcon = "s1";
        }

        public override void SomeoneDead(Pet who)
        {
            if (core._gameEnd)
                return;

            base.SomeoneDead(who);

            var total = who.GetAbility();

            var ce = pet.Ability;
            ce.hpMax += total.hpMax;
            ce.atk += total.atk;
            ce.rhp += total.rhp;

            // Target HP is hpMax times recovery: hpMax 1000 with recovery 1 gives 1000. It is
            // applied only when above current HP, so this never lowers HP.
            var amount = ce.hpMax * (float)recovery;
            if (amount.CompareTo(pet.GetHP()) > 0)
            {
                pet.setHP(amount);
                int nowHp;
                int maxHp;
                core.GetHP(pet, out nowHp, out maxHp);
                // The player's bar is updated for the player, and the enemy bar only in PVP.
                if (pet.IsPlayer)
                {
                    core.ui.playerHpBar.Set(nowHp, maxHp);
                }
                else if (core.IsPVP)
                {
                    core.ui.enemyHpBar.Set(nowHp, maxHp);
                }
                core.displayBuffText(GetBubbleDesc(), pet, 0);
            }
        }

        public override string GetDescription()
        {
            // recovery is shown as a percent, so 1 displays as 100.
            return Localization.Format("buff_143_desc", (float)recovery * 100f);
        }

        public override string GetBubbleDesc()
        {
            return Localization.Get("buff_143_bubble");
        }

        public SecretFloat recovery = 1f;
    }

    /// <summary>
    /// 영묘한 신자
    /// </summary>
    public class Buff145 : BuffStealth
    {
        public override void Setup(CoreGameSystem core, Pet pet, bool passive)
        {
            base.Setup(core, pet, passive);
            lastStand = true;
        }

        public override string GetDescription()
        {
            return Localization.Get("buff_145_desc");
        }

        public override string GetBubbleDesc()
        {
            return Localization.Get("buff_145_bubble");
        }
    }

    /// <summary>
    /// 어둠의 시선
    /// </summary>
    public class Buff147 : BuffStealth
    {
        public override void Setup(CoreGameSystem core, Pet pet, bool passive)
        {
            base.Setup(core, pet, passive);
            lastStand = false;
        }

        public override string GetDescription()
        {
            return Localization.Get("buff_147_desc");
        }

        public override string GetBubbleDesc()
        {
            return Localization.Get("buff_147_bubble");
        }
    }


    /// <summary>
    /// 죽지 않을거야
    /// </summary>
    public class Buff149 : BuffPositive.Death
    {
        /// <summary>
        /// Static, so every Buff149 on the same side draws from one shared pool.
        /// </summary>
        public static SecretInt remain_player = 0;
        public static SecretInt remain_enemy = 0;

        public override void WhenRoundEnd()
        {
            base.WhenRoundEnd();

            // |= keeps the buff ended once set, and it also ends when the team pool is empty.
            isEnd |= GetTeamRemain() <= 0;
            showOnDetail = !isEnd;
        }

        public int GetTeamRemain()
        {
            return pet.IsPlayer ? remain_player : remain_enemy;
        }

        public override bool IsUndead(Pet attacker, Pet victim, int damageOnTarget, bool isSkill)
        {
            // Survival needs remaining uses on this buff, a non-empty team pool, the holder as
            // victim and the holder's AOE flag false.
            return GetRemain() > 0 && GetTeamRemain() > 0 && victim == pet && !pet.AOE;
        }

        public override void ReduceDamage(int remainHp, ref int damageOnTarget)
        {
            // Only a lethal hit, one with damage at least the remaining HP, uses a charge. For
            // example, 120 damage against 100 HP with a pool of 2 runs the base reduction and
            // leaves 1.
            if (damageOnTarget >= remainHp && GetRemain() > 0 && GetTeamRemain() > 0)
            {
                base.ReduceDamage(remainHp, ref damageOnTarget);
                if (pet.IsPlayer)
                {
                    remain_player--;
                }
                else
                {
                    remain_enemy--;
                }

                isEnd |= GetTeamRemain() <= 0;
                showOnDetail = !isEnd;
            }
        }

        public override string GetDescription()
        {
            return Localization.Format("buff_149_desc", GetTeamRemain());
        }

        public override string GetBubbleDesc()
        {
            return Localization.Get("buff_149_bubble");
        }
    }

    /// <summary>
    /// 적 버프 당 어빌리티 상승
    /// </summary>
    public class Buff151 : BuffAbility.Up
    {
        public SecretFloat max = 0.0f;
        public BuffAbility.Which which = BuffAbility.Which.Attack;

        // 적 버프 갯수 만큼의 v 값의 어블리티 상승. 최대치 = max.
        public override float CalcVU(float v, int u, float factor)
        {
            // v is multiplied by the positive enemy buff count and capped at max, so v 0.1 with 4
            // buffs and max 0.3 gives 0.3.
            v *= CountEnemyBuff();

            if (v.CompareTo(max) > 0)
            {
                v = max;
            }

            // The incoming factor is replaced by the holder's current stat chosen by which, with
            // attack as the default.
            switch (which)
            {
                case Which.HP:
                    factor = pet.GetHP();
                    break;
                case Which.Recovery:
                    factor = pet.GetRHP(true);
                    break;
                case Which.MaxHP:
                    factor = pet.GetMaxHP();
                    break;
                default:
                    factor = pet.GetAttack();
                    break;
            } 
            return base.CalcVU(v, u, factor);
        }

        private int CountEnemyBuff()
        {
            int count = 0;
            // Glyph-effect buffs, such as the inner buffs of ConditionActivateBuff, are excluded
            // before positive buffs are counted.
            foreach (var buff in core.GetAllBuffs<Status_Buff>(pet.IsEnemy, pet.IsPlayer, true, false, true, true).Where(x => x.isGlyphEffect == false))
            {
                if (buff.isPositive)
                {
                    count++;
                }
            }
            return count;
        }

        public override string GetDescription()
        {
            return Localization.Format("buff_151_desc", AbilityName(which), DescVU(v, u), DescVU(max, u), DescVU(v, u));
        }

        public override string GetBubbleDesc()
        {
            return Localization.Get("buff_151_bubble");
        }

        public override string GetDetailDesc()
        {
            // Repeats the capped value from CalcVU for the popup text.
            float val = Mathf.Min(((float)v) * CountEnemyBuff(), max);
            return Localization.Format("buff_151_pop", AbilityName(which), DescVU(val, u), DescVU(max, u), DescVU(v, u));
        }
    }

    /// <summary>
    /// 체력이 일정 비율 아래로 떨어지면 은신과 지속 회복
    /// </summary>
    public class Buff159 : StatusLimit
    {
        public SecretFloat below = 0.5f;
        public SecretInt round = 1;
        public SecretFloat heal = 10f;
        public bool onceOnly = true;
        public SecretInt count = 0;

        public override void Setup(CoreGameSystem core, Pet pet, bool passive)
        {
            base.Setup(core, pet, passive);
            isPositive = true;
            isNegative = false;
            defaultIcon = "s1";

            dontRemove = passive;
        }

        public override void WhenMoveStart()
        {
            BelowCheck();
            base.WhenMoveStart();
        }

        private void BelowCheck()
        {
            int nowHp;
            int maxHp;
            core.GetHP(pet, out nowHp, out maxHp);

            // Fires below the HP ratio: with below 0.5, 400 of 1000 HP gives 0.4 and triggers.
            // With onceOnly, a count above 0 blocks further triggers.
            if (((float)nowHp / maxHp).CompareTo(below) < 0 && (!onceOnly || count <= 0))
            {
                // Stealth and KeepHeal are each added only if the holder has none, so repeated
                // triggers do not stack them.
                if (!pet.AnyBuff<Stealth>(true, true, true, null))
                {
                    var stealth = new Stealth();
                    stealth.SetTiming(round, SkillConditionUnit.Round);
                    stealth.isEffect = true;
                    core.AddBuff(pet, pet, stealth);
                    stealth.FirstRound = core.Mode.justBattleIn;
                }

                if (!pet.AnyBuff<KeepHeal>(true, true, true, null))
                {
                    var keepHeal = new KeepHeal();
                    keepHeal.SetTiming(round, SkillConditionUnit.Round);
                    keepHeal.v = heal;
                    keepHeal.isEffect = true;
                    core.AddBuff(pet, pet, keepHeal);
                    keepHeal.FirstRound = core.Mode.justBattleIn;
                }

                // count rises even when both helper buffs already existed.
                count++;
            }

            // The detail entry is hidden once a once-only trigger has fired.
            showOnDetail = !onceOnly || count <= 0;
        }

        public override string GetDescription()
        {
            return Localization.Format("buff_159_desc", below.Value * 100f, heal.Value, round.Value);
        }

        public class Stealth : Buff147
        {
        }

        public class KeepHeal : BuffPositive.KeepHeal
        {
            public override void Heal()
            {
                int nowHp;
                int maxHp;
                core.GetHP(pet, out nowHp, out maxHp);

                // u is passed as 1 instead of the field, so the amount depends only on v and max
                // HP.
                int del = Mathf.FloorToInt(CalcVU(v, 1, maxHp));
                GiveHeal(pet, del);
            }

            public override string GetDescription()
            {
                return Localization.Format("buff_continue_heal_max", UnitVU(every, unit), DescVU(v, u));
            }
        }
    }

    /// <summary>
    /// 마성에서 빠져나갈 자
    /// </summary>
    public class Buff153 : StatusLimit
    {
        /// <summary>
        /// Counts round ends since setup and drives the every-N schedule.
        /// </summary>
        private int pass = 0;
        public SkillConditionUnit unit = SkillConditionUnit.Round;
        public SecretInt every = 1;
        public SecretInt round = 1;

        public override void Setup(CoreGameSystem core, Pet pet, bool passive)
        {
            base.Setup(core, pet, passive);
            isPositive = true;
            isNegative = false;
            defaultIcon = "s3";

            dontRemove = passive;
        }

        public override void WhenRoundEnd()
        {
            base.WhenRoundEnd();

            // pass starts at 0, so the first round end adds a buff; with every 3, buffs are added
            // at passes 0, 3 and 6.
            if (pass % every == 0)
            {
                AddBuff();
            }
            pass++;
        }

        public void AddBuff()
        {
            var buff = new Buff153Exchange();
            // Each added exchange lasts round rounds and takes its trigger unit from this buff.
            buff.SetTiming(round, SkillConditionUnit.Round);

            buff.unit = unit;

            buff.isEffect = true;
            core.AddBuff(pet, pet, buff);
            buff.FirstRound = core.Mode.justBattleIn;
        }

        public override string GetDescription()
        {
            return Localization.Format("buff_153_desc", every.Value, round.Value);
        }

        public class Buff153Exchange : BuffBlockExchange
        {
            public SkillConditionUnit unit = SkillConditionUnit.Round;

            public override void Setup(CoreGameSystem core, Pet pet, bool passive)
            {
                base.Setup(core, pet, passive);
                dontRemove = passive;

                howMany = 35;
                blockFrom = 15;
                withLevel = false;
                isSpecial = true;
                addRock = true;
                lockTurn = 1;
            }

            public override void WhenMoveStart()
            {
                base.WhenMoveStart();
                // Exchange runs at move start or at round end depending on unit, never both.
                if (unit == SkillConditionUnit.Move)
                    Exchange();
            }

            public override void WhenRoundEnd()
            {
                base.WhenRoundEnd();
                if (unit == SkillConditionUnit.Round)
                    Exchange();
            }

            public override string GetBubbleDesc()
            {
                return Localization.Get("buff_153_bubble");
            }

            public override string GetDescription()
            {
                if (unit == SkillConditionUnit.Round)
                {
                    return Localization.Get("buff_153_round");
                }
                else
                {
                    return Localization.Get("buff_153_move");
                }
            }
        }
    }

    /// <summary>
    /// 스토커의 저주
    /// </summary>
    public class Buff154 : Status_Move
    {
        public override void Setup(CoreGameSystem core, Pet pet, bool passive)
        {
            base.Setup(core, pet, passive);
            isPositive = false;
            isNegative = true;
        }

        public override string GetDescription()
        {
            // Abs makes a negative extra display as a positive decrease.
            return Localization.Format("buff_move_dec", Mathf.Abs(extra));
        }
    }
    /// <summary>
    /// 박차를 가하고
    /// </summary>
    public class Buff155 : BuffPositive
    {
        public override string GetDescription()
        {
            return Localization.Get("buff_155_desc");
        }
    }

    /// <summary>
    /// 자신을 제외한 속성에 대한 피해감소
    /// </summary>
    public class BuffDamageDownFromOtherProperty : BuffSelfDamage.Down
    {
        public BlockType targetProperty;
        public override float GetAttack(float damage, BlockType type = BlockType.ANY_COLOR, bool isSkill = false)
        {
            // Reduction applies to every block type except targetProperty, which gets 0.
            if (type != targetProperty)
            {
                return base.GetAttack(damage, type,isSkill);
            }
            return 0;
        }

        public override string GetDetailDesc()
        {
            return Localization.Format("buff_rune_except", Block.GetBlockName(targetProperty)) + Localization.Get("buff_dec") + DescVU(v, u);
        }
    }
}
