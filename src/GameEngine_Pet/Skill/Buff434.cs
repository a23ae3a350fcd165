/*
 * Negative status that, each time DoingDamage is called, hurts its own holder by an amount scaled
 * from a given attack damage through v2 and u2.
 */
using UnityEngine;

namespace GameEngine_Pet.Skill
{
    /// <summary>
    /// 신성한 보호막 또는 해당 효과
    /// </summary>
    public class Buff434 : StatusLimit
    {
        public float v2;
        public int u2;
        public int damage;
        public int attackDamage;
        public override void Setup(CoreGameSystem core, Pet pet, bool passive)
        {
            base.Setup(core, pet, passive);
            isPositive = false;
            isNegative = true;
            defaultIcon = "s4";
        }
        public void DoingDamage(int attackDamage = 0)
        {
            // attackDamage is stored first because CalcDamage reads the field, not a parameter.
            this.attackDamage = attackDamage;
            damage = CalcDamage(v2, u2);
            // A zero or negative result skips GiveDamage entirely.
            if (damage > 0)
            {
                GiveDamage(pet, damage);
            }
        }
        public SecretInt CalcDamage(float v, int u)
        {
            // The result is floored, so any value below 1 becomes 0.
            return Mathf.FloorToInt(CalcVU(v, u, attackDamage));
        }

        public override string GetDescription()
        {
            return Localization.Format("buff_434_desc", DescVU(v2, u2));
        }
    }
}
