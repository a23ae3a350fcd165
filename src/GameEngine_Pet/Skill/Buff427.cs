/*
 * When the owner's attack leaves the target dead, it heals the owner by CalcVU of v and u on an HP
 * value from core.GetHP. Enemies use the pet heal path and all others the player path.
 */
using System;
using UnityEngine;

namespace GameEngine_Pet.Skill
{
[Serializable]
public class Buff427 : StatusLimit
{
    public SecretFloat v;
    public SecretInt u;

    public override int AfterAttack(Pet attacker, Pet hitter, int damage, bool isSkill)
    {
        if (attacker == pet)
            if (hitter.IsDead())
            {
                int maxDmg;
                int totalDmg = 0;
                // totalDmg receives the second out value, which Buff425 names maxHp, and the heal
                // is based on it; maxDmg receives the first.
                core.GetHP(attacker, out maxDmg, out totalDmg);
                if (isGlyphEffect)
                    core.ShowPassiveEffect(pet);
                if (pet.IsEnemy)
                {
                    core.healOnPet(this.CalcVU(v, u, totalDmg), attacker);
                }
                else
                {
                    core.healOnPlayer(this.CalcVU(v, u, totalDmg), attacker);
                }

            }
            
        return 0;
    }

}
}
