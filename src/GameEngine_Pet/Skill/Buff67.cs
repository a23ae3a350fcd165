/*
 * A positive shield on its pet that cuts incoming damage and later heals part of what it cut.
 * BeforeAttack takes a slice of each positive hit on the pet, caps it at limit, returns it as a
 * negative adjustment and banks a share of it in absorb. AfterAttack then heals the banked amount,
 * adds the attackers seen to count, and ends the buff once count reaches times.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using GameEngine_Pet;
namespace GameEngine_Pet.Skill
{
    public class Buff67 : StatusLimit
    {
        public SecretInt v1;
        public SecretInt u1;

        public SecretInt v2;
        public SecretInt u2;

        public SecretInt limit;
        public SecretInt times;

        private SecretFloat absorb = 0f;
        private SecretInt count = 0;

        /// <summary>
        /// Holds the listIndex of each attacker absorbed since the last heal and is cleared after
        /// each heal.
        /// </summary>
        private List<int> who = new List<int>();

        public override void Setup(CoreGameSystem core, Pet pet, bool passive)
        {
            base.Setup(core, pet, passive);
            isPositive = true;
            isNegative = false;
            defaultIcon = "s1";
        }

        public override int BeforeAttack(Pet attacker, Pet hitter, int damage, bool isSkill)
        {
            if(hitter == pet && damage > 0)
            {
                // An attacker already in who is always let through. A new attacker is let through
                // only while fewer than times are listed, so who never holds more than times
                // entries.
                if(who.Count < times || who.Contains(attacker.listIndex))
                {
                    int preview = Mathf.FloorToInt(CalcVU(v1, u1, damage));
                    // Example: with damage 1000, CalcVU giving 300 and limit 200, preview becomes
                    // 200.
                    if (preview > limit) preview = limit;
                    absorb += CalcVU(v2, u2, preview);
                    who.AddUnqiue(attacker.listIndex);
                    return -preview;
                }
            }

            return 0;
        }

        public override int AfterAttack(Pet attacker, Pet hitter, int damage, bool isSkill)
        {
            if(hitter == pet)
            {
                if(absorb > 0)
                {
                    int heal = Mathf.FloorToInt(absorb);
                    absorb = 0f;
                    GiveHeal(pet, heal);
                    count += who.Count;
                    // Example: with times 2, one attacker in the first batch brings count to 1,
                    // and two new attackers in a later batch bring it to 3, so the buff ends.
                    isEnd |= count >= times;
                    who.Clear();
                }
            }

            return base.AfterAttack(attacker, hitter, damage, isSkill);
        }

        public override string GetDescription()
        {
            return Localization.Format("buff_67_desc", DescVU(v1, u1), DescVU(v2, u2), limit);
        }

        public override void WriteFull(BattleBuffWriter writer)
        {
            base.WriteFull(writer);

            writer["v1"] = new JSONData(v1.Value.ToString("0.0##"));
            writer["u1"] = new JSONData(u1.Value);

            writer["v2"] = new JSONData(v2.Value.ToString("0.0##"));
            writer["u2"] = new JSONData(u2.Value);

            writer["limit"] = new JSONData(limit.Value);
            writer["times"] = new JSONData(times.Value);

            writer["absorb"] = new JSONData(absorb.Value.ToString("0.0##"));
            writer["count"] = new JSONData(count.Value);
            writer["who"] = BattleWriter.GetJSON(who);
        }

    }
}
