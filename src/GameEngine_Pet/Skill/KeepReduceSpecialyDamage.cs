/*
 * Two no-damage buffs that make an exception for one source: Buff156 keys on the hit's rune and
 * Buff157 on the attacker's clan ID. A matching hit returns 0 instead of the base result, and
 * every other hit goes through the base NoDamage handling.
 */
using UnityEngine;

namespace GameEngine_Pet.Skill
{
    /// <summary>
    /// 특정속성으로 부터 피해 무효화
    /// </summary>
    public class Buff156 : BuffPositive.NoDamage.Both
    {
        public int damageOnlyRune;

        public override int ReduceDamage(Pet attacker, Pet victim, int damage, int rune, bool isSkill)
        {
            if (damageOnlyRune == rune)
            {
                return 0;
            }
            return base.ReduceDamage(attacker, victim, damage, rune, isSkill);
        }

        public override string GetDescription()
        {
            return Localization.Format("buff_156_desc", Pet.GetRuneName(damageOnlyRune));
        }
    }

    /// <summary>
    /// 특정종족으로 부터 피해 무효화
    /// </summary>
    public class Buff157 : BuffPositive.NoDamage.Both
    {
        public int damageOnlyClan;

        public override int ReduceDamage(Pet attacker, Pet victim, int damage, int rune, bool isSkill)
        {
            // attacker is dereferenced here, so this path needs a non-null attacker.
            if (attacker.GetClan().ID == damageOnlyClan)
            {
                return 0;
            }
            return base.ReduceDamage(attacker, victim, damage, rune, isSkill);
        }

        public override string GetDescription()
        {
            return Localization.Format("buff_157_desc", Pet.GetClanName(damageOnlyClan));
        }
    }
}
