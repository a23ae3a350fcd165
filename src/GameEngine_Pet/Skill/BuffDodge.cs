/*
 * Dodge that cancels all the damage of a matching hit: ReduceDamage returns the full damage when
 * the attack kind and the attacker's attackType match and an activePercent roll succeeds.
 * Paralysis, Restrict, IceSeal or Restrict2 on the pet stop it. dodged and dodgedTarget record the
 * last success. AfterAttack clears dodged when a different attacker acts, and WhenMoveStart clears
 * it for each move.
 */
using System;

namespace GameEngine_Pet.Skill
{
[Serializable]
public class BuffDodge : BuffPositive.DamageReduce
{
	public SecretFloat activePercent;
	public int activeType;
    public bool dodgeAttack = true;
    private bool dodged;
    private Pet dodgedTarget;
	public bool skillActive()
	{
		return core._arcR.NextSuccess ("BuffDodge",100,activePercent);
	}

    //0近接 1遠隔 2全て

    public override int ReduceDamage(Pet attacker, Pet victim, int damage, int rune, bool isSkill)
    {
        // Cleared on every call, so only a dodge from this call leaves a target behind.
        dodgedTarget = null;
        if (pet.negative.Paralysis||pet.negative.Restrict||pet.negative.IceSeal||pet.negative.Restrict2)
            return 0;

        // A dodgeAttack of true matches normal attacks only; false matches skills only.
        if (dodgeAttack == !isSkill)
        {
            // An activeType of 2 accepts any attackType; any other value must equal the attacker's
            // attackType cast to int.
            if ((int)(attacker.PetData.attackType) == activeType || activeType == 2)
            {
                dodged = skillActive();
                if (dodged)
                {
                    dodgedTarget = attacker;
                    return damage;
                }
            }
        }
            
        return 0;
    }

    /// <summary>
    /// The empty override stops the base WhenAcceptBuff logic from running for this buff.
    /// </summary>
    public override void WhenAcceptBuff(Status_Buff other)
    {

    }

    public override int AfterAttack(Pet attacker, Pet hitter, int damage, bool isSkill)
    {
        if (attacker != dodgedTarget)
        {
            dodged = false;
        }
        return 0;
    }

    public override void WhenMoveStart()
    {
        dodged = false;
    }

    public override string GetDescription()
    {
        return Localization.Get("buff_dodge_desc");
    }
}
}
