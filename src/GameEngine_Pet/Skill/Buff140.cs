/*
 * Damage-over-time buff that recomputes its damage from the owner's attack before the base
 * end-of-attack handling runs, and whose description names the attack ability.
 */
using UnityEngine;

namespace GameEngine_Pet.Skill
{
    // 2-5 : 암의 저주. 대미지는 공격력에 비례
    public class Buff140 : DOT
    {
        public override void AfterAttackEnd()
        {
            // Refreshing damage here makes the coming tick use the current attack value.
            damage = CalcDamage();
            base.AfterAttackEnd();
        }

        public override SecretInt CalcDamage(Pet from, Pet target, float v, int u)
        {
            // The parameters are ignored, and the result is CalcVU of v2 and u2 against the
            // owner's attack, floored.
            float atk = pet.GetAttack(true);
            return (SecretInt)Mathf.FloorToInt(CalcVU(v2, u2, atk));
        }

        public override string GetDescription()
        {
            return Localization.Format("buff_140_desc", BuffAbility.AbilityName(BuffAbility.Which.Attack), DescVU(v, u));
        }

        public override string GetBubbleDesc()
        {
            return Localization.Get("buff_140_bubble");
        }
    }
}
