/*
 * Turns damage aimed at its own pet into healing: it heals absorbPercent percent of the damage,
 * then returns the base NoDamage reduction. Damage to other pets returns 0. For example, 400
 * damage at 25 heals 100.
 */
using System;

namespace GameEngine_Pet.Skill
{
[Serializable]
public class BuffAbsorbDamage : BuffPositive.NoDamage
{
    public float absorbPercent = 0;

    public override  int ReduceDamage(Pet attacker, Pet victim, int damage, int rune, bool isSkill)
    {
        if (victim == pet)
        {
            float healV = damage * absorbPercent / 100f;
            if (pet.IsPlayer)
                core.healOnPlayer(healV, victim);
            else
                core.healOnPet(healV, victim);
            return base.ReduceDamage(attacker, victim, damage, rune, isSkill);
        }
        return 0;
    }

}
}
