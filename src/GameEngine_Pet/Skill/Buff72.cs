/*
 * An Attack ability buff for one battle whose value starts at 0 and grows by v2 on each step,
 * capped at v3. Steps come at move end when u1 is 12 or at round end when u1 is 4, and the first
 * such event is skipped. Example: v2 5 and v3 12 give 0, then 5, 10 and 12.
 */
using UnityEngine;
using SimpleJSON;
using GameEngine_Pet;
namespace GameEngine_Pet.Skill
{
    public class Buff72 : BuffAbility
    {
        public SecretInt v1;
        public SecretInt u1;
        public SecretInt v2;
        public SecretInt v3;

        public override void Setup(CoreGameSystem core, Pet pet, bool passive)
        {
            // v and u are set before base.Setup so they are already in place when it runs.
            v = 0f;
            u = 1;
            base.Setup(core, pet, passive);
            SetTiming(1, SkillConditionUnit.Battle);
            isPositive = true;
            isNegative = false;
            putIntoPositive = true;
            defaultIcon = "s1";
            whichAbility = Which.Attack;
        }

        public override void WhenMoveEnd()
        {
            if(u1 == 12 && !FirstMove) Step();
            FirstMove = false;
        }

        public override void WhenRoundEnd()
        {
            if(u1 == 4 && !FirstRound) Step();
            FirstRound = false;
        }

        private void Step()
        {
            v.Value = Mathf.Min((float)v + v2, (float)v3);
        }

        public override void WriteFull(BattleBuffWriter writer)
        {
            base.WriteFull(writer);

            writer["v1"] = new JSONData(v1.Value);
            writer["u1"] = new JSONData(u1.Value);

            writer["v2"] = new JSONData(v2.Value);
            writer["v3"] = new JSONData(v3.Value);
        }

    }
}
