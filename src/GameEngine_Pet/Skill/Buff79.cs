/*
 * A positive buff that adds bonus damage when its pet attacks a pet matching block type p and clan
 * c. The bonus is CalcVU of v and u against the attacker's attack, multiplied by the block factor
 * between the two pets' properties, then floored. The PVP factor table is used in PVP and the
 * normal table everywhere else.
 */
using UnityEngine;
using SimpleJSON;
using GameEngine_Pet;
namespace GameEngine_Pet.Skill
{
    public class Buff79 : Status_Buff
    {
        public SecretInt p = 0; //block
        public SecretInt c = 0; //clan
        public SecretFloat v = 0f; //damage
        public SecretInt u = 0;

        public override void Setup(CoreGameSystem core, Pet pet, bool passive)
        {
            base.Setup(core, pet, passive);
            isPositive = true;
            isNegative = false;
            defaultIcon = "s1";
        }

        public override int BeforeAttack(Pet attacker, Pet hitter, int damage, bool isSkill)
        {
            bool isThis = true;

            // The base result is not used; only this bonus is returned, and 0 for any other
            // attack.
            base.BeforeAttack(attacker, hitter, damage, isSkill);
            if (attacker == pet && isThis && core.SC_FindTypePet(hitter, p) && core.SC_FindClanPet(hitter, c))
            {
                float res = CalcVU(v, u, attacker.GetAttack(true));
                if (core.IsPVP) res *= BlockFactor.PVPDamageFactor(attacker.GetProperty(true), hitter.GetProperty(true));
                else res *= BlockFactor.DamageFactor(attacker.GetProperty(true), hitter.GetProperty(true));
                // Example: a bonus of 50 against a factor of 1.5 gives 75.
                return Mathf.FloorToInt(res);
            }

            return 0;
        }

        public override string GetDescription()
        {
            return Localization.Format("buff_79_desc", GetBlockName((BlockType)(int)p), Pet.GetClanName(c), DescVU(v, u));
        }

        public override void WriteFull(BattleBuffWriter writer)
        {
            base.WriteFull(writer);

            writer["p"] = new JSONData(p.Value);
            writer["c"] = new JSONData(c.Value);
            writer["v"] = new JSONData(v.Value.ToString("0.0##"));
            writer["u"] = new JSONData(u.Value);
        }

    }
}
