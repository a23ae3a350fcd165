/*
 * Self-inflicted round damage that cannot take the pet below 1 HP. Round skips the hit at 1 HP or
 * less, and CalcDamage caps the base result at floor(HP) minus 1.
 */
using UnityEngine;
using SimpleJSON;
using GameEngine_Pet;
namespace GameEngine_Pet.Skill
{
    public class Buff700 : BuffDamage.Self
    {
        public SecretFloat v;
        public override void Round()
        {
            if (pet.GetHP() > 1f)
                HitMeBaby(v, 1);
        }

        public override int CalcDamage(float v, int u)
        {
            int d = base.CalcDamage(v, u);
            int max = Mathf.FloorToInt(pet.GetHP());
            // Example: HP 50.7 gives max 50, so a computed 60 becomes 49.
            if (d >= max) d = max - 1;

            return d;
        }

        public override string GetDescription()
        {
            return Localization.Format("buff_700_desc", everyV, DescVU(v, 1));
        }

        public override void WriteFull(BattleBuffWriter writer)
        {
            base.WriteFull(writer);

            writer["v"] = new JSONData(v.Value.ToString("0.0##"));
        }

    }
}
