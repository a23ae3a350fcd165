/*
 * A life-steal buff whose healing is capped at limit until Reset. AbsorbHeal floors damage times
 * percent, trims it to what is left under the cap, and adds it to both vampire and round. Reset
 * clears round.
 */
using UnityEngine;
using SimpleJSON;
using GameEngine_Pet;
namespace GameEngine_Pet.Skill
{
    public class Buff73 : BuffPositive.Vampire
    {
        public SecretInt limit = 0;
        public SecretInt round = 0;

        public override void AbsorbHeal(Pet victim, float damage)
        {
            // Example: limit 100, round 80, damage 50 and percent 0.6 give 30, which is trimmed to
            // 20.
            int recover = Mathf.Max(0, limit - round);
            int actual = Mathf.FloorToInt(damage * percent);
            if (actual > recover) actual = recover;

            vampire += actual;
            round += actual;
        }

        public override void Reset()
        {
            base.Reset();
            round = 0;
        }

        public override string GetDescription()
        {
            return Localization.Format("buff_vampire_73", (float)percent * 100f, limit);
        }

        public override string GetBubbleDesc()
        {
            return Localization.Format("buff_vampire_percent", (float)percent * 100f);
        }

        public override void WriteFull(BattleBuffWriter writer)
        {
            base.WriteFull(writer);

            writer["limit"] = new JSONData(limit.Value);
            writer["round"] = new JSONData(round.Value);
        }
    }
}
