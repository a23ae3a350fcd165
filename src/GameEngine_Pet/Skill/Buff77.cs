/*
 * A rebirth buff that also raises attack on other pets after its pet is reborn. ShouldReborn
 * records a successful base rebirth in hasReborn, and WhenMoveStart clears it. AfterAttackFlow
 * then gives each pet found by SC_FindTargets with f, m, p and c a one-battle Attack Up of atk
 * with unit 1.
 */
using UnityEngine;
using SimpleJSON;
using GameEngine_Pet;
namespace GameEngine_Pet.Skill
{
    public class Buff77 : BuffReborn
    {
        public SecretInt f = 1;
        public SecretInt m = 2;

        public SecretInt p = 0; //block type
        public SecretInt c = 0; //clan
        public SecretFloat atk = 0f; //attack

        public bool hasReborn;

        public override void WhenMoveStart()
        {
            base.WhenMoveStart();
            // This class clears hasReborn only here, so every AfterAttackFlow later in the same
            // move grants the buffs again.
            hasReborn = false;
        }

        public override bool ShouldReborn()
        {
            if(base.ShouldReborn())
            {
                hasReborn = true;
                return true;
            }

            return false;
        }

        public override void AfterAttackFlow()
        {
            base.AfterAttackFlow();
            if(hasReborn)
            {
                foreach (Pet target in core.SC_FindTargets(pet, f, m, p, c, true))
                {
                    BuffAbility.Up buff = new BuffAbility.Up();
                    buff.SetTiming(1, SkillConditionUnit.Battle);
                    buff.whichAbility = BuffAbility.Which.Attack;
                    buff.v = atk;
                    buff.u = 1;
                    core.AddBuff(pet, target, buff, true);
                    // FirstRound follows core.Mode.justBattleIn and is set once the buff has been
                    // added.
                    buff.FirstRound = core.Mode.justBattleIn;
                }

            }
        }

        public override string GetDescription()
        {
            return Localization.Format("buff_77_desc", heal.Value * 100f, GetFName(f), GetMName(m), atk);
        }

        public override void WriteFull(BattleBuffWriter writer)
        {
            base.WriteFull(writer);

            writer["f"] = new JSONData(f.Value);
            writer["m"] = new JSONData(m.Value);
            writer["p"] = new JSONData(p.Value);
            writer["c"] = new JSONData(c.Value);

            writer["atk"] = new JSONData(atk.Value.ToString("0.0##"));
            // hasReborn is stored under the key had.
            writer["had"] = new JSONData(hasReborn);
        }

    }
}
