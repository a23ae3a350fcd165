/*
 * A positive buff that grants another buff each time its pet's HP drops from above a threshold to
 * below it. IsMeet compares HP with v1, as a percentage when u1 is 1 or as an absolute value when
 * u1 is 3, and stores the result in below and over. Check calls AddBuff only when the stored state
 * was over and the fresh state is below. The granted buff is built by CoreGameSystem.BuffFromID
 * from s2, v2 and u2, with timing v3 and u3.
 */
using UnityEngine;
using SimpleJSON;
using GameEngine_Pet;
namespace GameEngine_Pet.Skill
{
    public class Buff81 : StatusLimit
    {
        public SecretInt v1 = 0;
        public SecretInt u1 = 0;

        public SecretInt v2 = 1;
        public SecretInt u2 = 1;

        public SecretInt s2 = 0;

        public SecretInt v3 = 1;
        public SecretInt u3 = 4;
        public string desc = string.Empty;

        private bool over;
        private bool below;

        /// <summary>
        /// This runs for every added buff and refreshes both the cached text and the HP state.
        /// </summary>
        public override void WhenAddBuff(Status_Buff buff)
        {
            base.WhenAddBuff(buff);
            AskDesc();
            below = IsMeet();
            over = !below;
        }

        private void AskDesc()
        {
            StatusLimit i = CoreGameSystem.BuffFromID(pet, pet, s2, v2, u2);
            if(i != null)
            {
                i.SetTiming(v3, (SkillConditionUnit)u3.Value);
                desc = i.GetDescription();
            }
            else
                desc = string.Empty;
        }

        public override void WhenMoveStart()
        {
            base.WhenMoveStart();
            Check();
        }

        public override int AfterAttack(Pet attacker, Pet hitter, int damage, bool isSkill)
        {
            // HP is rechecked at move start, after skill hits on this pet and after reflects on a
            // player pet. Any other HP change is noticed only at the next of these checks.
            if(hitter == pet && isSkill)
                Check();
            return base.AfterAttack(attacker, hitter, damage, isSkill);
        }

        public override void AfterReflect(Pet pet, int damage)
        {
            if(pet == this.pet && pet.IsPlayer)
                Check();
            base.AfterReflect(pet, damage);
        }

        private void Check()
        {
            if(isEffect && !isEnd && pet.IsAlive())
            {
                bool shouldOver = over;
                // IsMeet also rewrites over and below, so shouldOver must be read first. Example:
                // v1 30, u1 1 and max 1000: at 400 HP over is set, and a hit down to 250 fires
                // once. A later drop to 200 does not fire again until HP is seen at 300 or more.
                bool shouldBelow = IsMeet();
                if(shouldOver && shouldBelow)
                    AddBuff();
            }
        }

        public bool IsMeet()
        {
            int cur = 0;
            int max = 1;
            core.GetHP(pet, out cur, out max);
            if(u1 == 1)
                below = (cur / (float)max).CompareTo(v1 / 100f) < 0;
            else if(u1 == 3)
                below = Mathf.FloorToInt(cur) < v1;

            over = !below;
            return below;
        }

        public void AddBuff()
        {
            StatusLimit i = CoreGameSystem.BuffFromID(pet, pet, s2, v2, u2);
            if(i != null)
            {
                i.SetTiming(v3, u3);
                core.AddBuff(pet, pet, i, true);
                i.FirstRound = core.Mode.justBattleIn;
            }
        }

        public override string GetDescription()
        {
            return Localization.Format("buff_81_desc", DescVU(v1, u1), UnitVU(v2, (SkillConditionUnit)u2.Value), desc);
        }

        public override void WriteFull(BattleBuffWriter writer)
        {
            base.WriteFull(writer);

            writer["v1"] = new JSONData(v1.Value);
            writer["u1"] = new JSONData(u1.Value);
            writer["v2"] = new JSONData(v2.Value);
            writer["u2"] = new JSONData(u2.Value);
            writer["s2"] = new JSONData(s2.Value);
            writer["v3"] = new JSONData(v3.Value);
            writer["u3"] = new JSONData(u3.Value);

            writer["over"] = new JSONData(over);
            writer["below"] = new JSONData(below);
        }

    }
}
