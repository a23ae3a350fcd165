using System;
using SimpleJSON;
using UnityEngine;

namespace GameEngine_Pet.Skill
{
    /// <summary>
    /// Damage over time: after each attack flow of a round the pet takes damage, worked out from
    /// the whichAbility of the sender (the caster) with v2 in unit u2. Burn, Poison and Plague are
    /// the kinds (Pet.CheckBuffStatus sets the matching negative flag); BuffPositive.BurnReduce
    /// and PoisonReduce on the pet cut their damage.
    /// </summary>
    [Serializable]
    public class DOT : StatusLimit
    {
        public Pet sender;
        public BuffAbility.Which whichAbility = BuffAbility.Which.Attack;
        public SecretFloat v = 0f;
        public SecretInt u = 1;
        public SecretFloat v2 = 0f;
        public SecretInt u2 = 1;
        public SecretInt damage = 0;

        public override void Setup(CoreGameSystem core, Pet pet, bool passive)
        {
            base.Setup(core, pet, passive);
            isPositive = false;
            isNegative = true;
            defaultIcon = "s4";
        }

        /// <summary>
        /// Lasts round rounds.
        /// </summary>
        public void SetTiming(int round)
        {
            SetTiming(round, SkillConditionUnit.Round);
        }

        public SecretInt CalcDamage()
        {
            return CalcDamage(sender != null ? sender : pet, pet, v2, u2);
        }

        /// <summary>
        /// v in unit u of one ability: attack, recovery (or all, as attack) of from; HP and max
        /// HP of target. Example: attack 200 with v 10 in percent gives 20. Floored, never below 0.
        /// </summary>
        public virtual SecretInt CalcDamage(Pet from, Pet target, float v, int u)
        {
            float factor = 0f;
            switch (whichAbility)
            {
                case BuffAbility.Which.HP:
                    factor = target != null ? target.GetHP() : 0f;
                    break;
                case BuffAbility.Which.MaxHP:
                    factor = target != null ? target.GetMaxHP(true) : 0f;
                    break;
                case BuffAbility.Which.Recovery:
                    factor = from != null ? from.GetRHP(true) : 0f;
                    break;
                default:
                    factor = from != null ? from.GetAttack(true) : 0f;
                    break;
            }
            // Unit 2 (multiple) counts the whole product here, as a heal does.
            return (SecretInt)Mathf.Max(0, Mathf.FloorToInt(CalcVUHeal(v, u, factor)));
        }

        public override void AfterAttackEnd()
        {
            base.AfterAttackEnd();
            if (isEnd || !isEffect || pet == null || pet.IsDead())
                return;
            if (damage <= 0)
                damage = CalcDamage();
            int hit = Mathf.FloorToInt(damage * (1f - ReducePercent()));
            if (hit > 0)
                GiveDamage(pet, hit);
        }

        /// <summary>
        /// Share (0 to 1) of this damage the pet's reduce buffs take away.
        /// </summary>
        protected virtual float ReducePercent()
        {
            return 0f;
        }

        public override string GetDescription()
        {
            return Localization.Format("buff_dot_desc", BuffAbility.AbilityName(whichAbility), DescVU(v2, u2));
        }

        public override void WriteFull(BattleBuffWriter writer)
        {
            base.WriteFull(writer);
            writer["which"] = new JSONData((int)whichAbility);
            writer["v2"] = new JSONData(v2.Value.ToString("0.0##"));
            writer["u2"] = new JSONData(u2.Value);
            writer["damage"] = new JSONData(damage.Value);
        }

        [Serializable]
        public class Burn : DOT
        {
            protected override float ReducePercent()
            {
                float p = 0f;
                foreach (BuffPositive.BurnReduce r in pet.GetAllBuffs<BuffPositive.BurnReduce>())
                    if (r.isEffect && !r.isEnd) p = Mathf.Max(p, r.percent);
                return Mathf.Clamp01(p);
            }

            public override string GetDescription()
            {
                return Localization.Format("buff_burn_desc", DescVU(v2, u2));
            }
        }

        [Serializable]
        public class Poison : DOT
        {
            protected override float ReducePercent()
            {
                float p = 0f;
                foreach (BuffPositive.PoisonReduce r in pet.GetAllBuffs<BuffPositive.PoisonReduce>())
                    if (r.isEffect && !r.isEnd) p = Mathf.Max(p, r.percent);
                return Mathf.Clamp01(p);
            }

            public override string GetDescription()
            {
                return Localization.Format("buff_poison_desc", DescVU(v2, u2));
            }
        }

        [Serializable]
        public class Plague : DOT
        {
            public override string GetDescription()
            {
                return Localization.Format("buff_plague_desc", DescVU(v2, u2));
            }
        }
    }
}
