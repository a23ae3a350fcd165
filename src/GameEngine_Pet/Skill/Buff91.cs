/*
 * Damage-reduction shield for hits on its own holder. It returns an amount computed from the
 * incoming damage with v and u, unless a Breaker applies or CouldReduce rejects the hit. v and u
 * are also written into the full battle record.
 */
using UnityEngine;

namespace GameEngine_Pet.Skill
{
    /// <summary>
    /// 특정속성 피해 감소
    /// </summary>
    public class Buff91 : BuffPositive.BuffShield.Damage
    {
        public override int ReduceDamage(Pet attacker, Pet victim, int damage, int rune, bool isSkill)
        {
            if (victim == pet && damage > 0)
            {
                // A matching Breaker makes this buff contribute 0 for the hit.
                if (AnyBreaker<Breaker>(attacker, victim, damage, rune, isSkill))
                {
                    return 0;
                }
                if (CouldReduce(attacker, victim, damage, rune, isSkill))
                {
                    return Mathf.FloorToInt(CalcVU(v, u, damage));

                }

            }
            return 0;
        }


        public override string GetDescription()
        {
            return Localization.Format("buff_91_desc", Pet.GetRuneName((int)blockPetType), Pet.GetClanName((int)blockPetClan), DescVU(v, u));
        }
        public SecretFloat v = 0.0f;

        public SecretInt u = 1;


        public override void WriteFull(BattleBuffWriter writer)
        {
            base.WriteFull(writer);

            // v is written as text with one to three decimals, so 0.5 becomes "0.5", 0.25 becomes
            // "0.25" and 1 becomes "1.0".
            writer["v"] = new SimpleJSON.JSONData(v.Value.ToString("0.0##"));

            writer["u"] = new SimpleJSON.JSONData(u.Value);
        }
    }
}
