/*
 * Ability buff that forces its holder's attack to zero and ends itself once the pet stored in who
 * dies. Its remaining-turns text names that pet.
 */
using UnityEngine;

namespace GameEngine_Pet.Skill
{
    public class Buff97 : BuffAbility
    {
        public Pet who;

        public override void ForceAttack(ref float atk, BlockType blk = BlockType.ANY_COLOR)
        {
            base.ForceAttack(ref atk, blk);
            // Zeroing after the base call overrides any value the base set.
            atk = 0;
        }

        public override void SomeoneDead(Pet who)
        {
            base.SomeoneDead(who);

            if (who == this.who)
            {
                ActiveBuff(false);
                isEnd = true;
                SetRemain(0);
            }
        }

        public override string GetDescription()
        {
            return Localization.Get("buff_97_desc");
        }

        public override string GetTurnRemain()
        {
            return Localization.Format("buff_97_desc_remain", this.who.PetData.Name);
        }
    }
}
