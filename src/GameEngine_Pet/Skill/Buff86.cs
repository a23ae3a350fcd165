/*
 * A positive buff that counts positive-damage hits on its pet and, for each full every hits, gives
 * the pet a one-battle Attack Up of v with unit u.
 */
using UnityEngine;
using SimpleJSON;
using GameEngine_Pet;
namespace GameEngine_Pet.Skill
{
    public class Buff86 : StatusLimit
    {
        public SecretInt every = 1;
        public SecretFloat v = 0f;
        public SecretInt u = 1;
        /// <summary>
        /// Counts hits carried toward the next buff; after each hit it stays below every.
        /// </summary>
        protected SecretInt count = 0;

        public override void Setup(CoreGameSystem core, Pet pet, bool passive)
        {
            base.Setup(core, pet, passive);
            isPositive = true;
            isNegative = false;
            defaultIcon = "s1";
        }

        public override int AfterAttack(Pet attacker, Pet hitter, int damage, bool isSkill)
        {
            if(hitter == pet && damage > 0)
            {
                count++;
                // The loop spends count in steps of every, so every must be at least 1. Example:
                // with every 3, the third hit gives a buff and leaves count at 0.
                while(count >= every)
                {
                    count -= every;
                    BuffAbility.Up buff = new BuffAbility.Up();
                    buff.SetTiming(1, SkillConditionUnit.Battle);
                    buff.whichAbility = BuffAbility.Which.Attack;
                    buff.v = v;
                    buff.u = u;
                    buff.isEffect = true;
                    core.AddBuff(pet, pet, buff, true);
                    // FirstRound follows core.Mode.justBattleIn and is set after AddBuff.
                    buff.FirstRound = core.Mode.justBattleIn;
                }
            }

            return base.AfterAttack(attacker, hitter, damage, isSkill);
        }

        public override string GetDescription()
        {
            return Localization.Format("buff_86_desc", every.ToString(), DescVU(v, u));
        }

        public override void WriteFull(BattleBuffWriter writer)
        {
            base.WriteFull(writer);

            writer["every"] = new JSONData(every.Value);
            writer["v"] = new JSONData(v.Value.ToString("0.0##"));
            writer["u"] = new JSONData(u.Value);
        }
    }
}
