/*
 * A positive buff that keeps an AttackCount shield of times hits on its pet and replaces it
 * periodically. The first shield is added when this buff itself is added. At round end, once
 * passed reaches every, the tracked shield is ended and a fresh one lasting round rounds is added.
 */
using UnityEngine;
using SimpleJSON;
using GameEngine_Pet;
namespace GameEngine_Pet.Skill
{
    public class Buff84 : StatusLimit
    {
        public SecretInt times = 1;
        public SecretInt round = 1;
        public SecretInt every = 1;
        public SecretInt passed = 0; // increment

        /// <summary>
        /// Only the most recently added shield is tracked, and only that shield is ended on
        /// refresh.
        /// </summary>
        private StatusLimit shield;

        public override void Setup(CoreGameSystem core, Pet pet, bool passive)
        {
            base.Setup(core, pet, passive);
            isPositive = true;
            isNegative = false;
            defaultIcon = "s3";
        }

        public override void WhenAddBuff(Status_Buff buff)
        {
            base.WhenAddBuff(buff);
            if (buff == this) AddShield();
        }

        public override void WhenRoundEnd()
        {
            base.WhenRoundEnd();
            if(passed >= every)
            {
                RemoveShield();
                AddShield();
                passed = 0;
            }
            // passed grows after the check, so with every 2 the first refresh comes at the third
            // round end and then at every second one.
            passed++;
        }

        private void AddShield()
        {
            BuffPositive.BuffShield.AttackCount i = new BuffPositive.BuffShield.AttackCount();
            i.SetTiming(round, SkillConditionUnit.Round);
            i.shieldTimes = times.Value;
            i.isEffect = true;
            core.AddBuff(pet, pet, i, true);
            i.FirstRound = core.Mode.justBattleIn;
            shield = i;
        }

        private void RemoveShield()
        {
            if(shield != null)
            {
                shield.SetRemain(0);
                shield.isEnd = true;
            }
        }

        public override string GetDescription()
        {
            return Localization.Format("buff_84_desc", every, round, times);
        }

        public override void WriteFull(BattleBuffWriter writer)
        {
            base.WriteFull(writer);

            writer["times"] = new JSONData(times.Value);
            writer["round"] = new JSONData(round.Value);

            writer["every"] = new JSONData(every.Value);
            writer["passed"] = new JSONData(passed.Value);
        }
    }
}
