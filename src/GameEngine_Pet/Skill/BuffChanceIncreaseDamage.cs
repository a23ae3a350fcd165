/*
 * Attack-damage increase that applies only while a roll made at each round end has succeeded, and
 * only for the hit kinds set by effectNormal and effectSkill. Buff401 is a plain subclass.
 */
namespace GameEngine_Pet.Skill
{
    /// <summary>
    /// 불가해한 존재
    /// </summary>
    public class BuffChanceIncreaseDamage : BuffAttackDamage.Up
    {
        public bool effectNormal = true;
        public bool effectSkill = true;
        public float activePercent;
        public bool isActive;

        public override float GetAttack(Pet victim, float damage, bool isSkill = false)
        {
            if (isActive)
            {
                if (isSkill == effectSkill || !isSkill == effectNormal)
                    return base.GetAttack(victim, damage, isSkill);
            }
            return 0;
        }

        public override void WhenRoundEnd()
        {
            RollActive();
        }

        void RollActive()
        {
            // The roll uses the Skill401 key with activePercent out of 100, and isActive stays as
            // it is until the first round end.
            if (core._arcR.NextSuccess("Skill401", 100, activePercent))
            {
                isActive = true;
                return;
            }
            isActive = false;
        }
    }

    public class Buff401 : BuffChanceIncreaseDamage
    {

    }
}
