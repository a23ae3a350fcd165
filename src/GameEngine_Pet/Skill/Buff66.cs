/*
 * A damage-over-time debuff on its own pet: each round it calls HitMeBaby with percent and unit 1,
 * and its CalcDamage override sizes the hit from an HP pool chosen by f. includeFirst is set in
 * Setup along with the negative flags and icon.
 */
using UnityEngine;
using SimpleJSON;
using GameEngine_Pet;
namespace GameEngine_Pet.Skill
{
    public class Buff66 : BuffDamage.Self
    {
        public SecretInt f = 0;
        public SecretFloat percent = 0f;

        public override void Setup(CoreGameSystem core, Pet pet, bool passive)
        {
            base.Setup(core, pet, passive);
            isPositive = false;
            isNegative = true;
            defaultIcon = "s4";
            includeFirst = true;
        }

        public override void Round()
        {
            HitMeBaby(percent, 1);
        }

        public override int CalcDamage(float v, int u)
        {
            float hp = 0f;
            // If f is outside 1 to 4, hp stays at 0 and CalcVU gets a zero base.
            switch (f.Value)
            {
                case 1: hp = pet.IsPlayer ? core.Mode.GetPlayerHP() : core.Mode.GetEnemyHP(); break; // me
                case 2: hp = pet.IsPlayer ? core.Mode.GetEnemyHP() : core.Mode.GetPlayerHP(); break; // enemy
                case 3: hp = core.Mode.GetEnemyHP() + core.Mode.GetPlayerHP(); break; // all
                case 4: hp = pet.GetHP(); break; // self
            }

            // The result is floored, so any fractional damage is dropped.
            return Mathf.FloorToInt(CalcVU(v, u, hp));
        }

        public override string GetDescription()
        {
            return Localization.Format("buff_66_desc", everyV, GetFName(f), percent);
        }

        public override void WriteFull(BattleBuffWriter writer)
        {
            base.WriteFull(writer);

            writer["f"] = new JSONData(f.Value);
        }

    }
}
