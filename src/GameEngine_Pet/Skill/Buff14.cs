/*
 * A positive buff that grows stronger with each round that ends while it lasts, and switches
 * itself off once its own pet is hit. WhenRoundEnd counts the rounds, and CalcVU multiplies v by
 * that count. The AfterAttack hook marks the buff as hit and ended.
 */
using SimpleJSON;

namespace GameEngine_Pet.Skill
{
    public class Buff14 : BuffAbility  // 越打越猛BUFF  每回合结束累计一次，被击中后失效
    {
        /// <summary>
        /// Rounds ended since the buff was added. CalcVU multiplies v by this, so with v = 5 after
        /// 3 round ends the effect is computed from 15.
        /// </summary>
        public int roundPass = 0;

        public bool getHit = false;

        public override void Setup(CoreGameSystem core, Pet pet, bool passive)
        {
            base.Setup(core, pet, passive);
            isPositive = true;   // 对自己有利
            isNegative = false;  // 对敌方不利
            affectId = 9;
            getHit = false;
            u = 1;
        }

        public override string GetTurnRemain()
        {
            return string.Empty;
        }

        public override int GetRemain()
        {
            // Reports 99 as an open-ended remaining count until the pet is hit, then 0.
            if (!getHit)
                return 99;
            else
                return 0;
        }

        public override void WhenRoundEnd()
        {
            base.WhenRoundEnd();
            roundPass++;
        }

        public override int AfterAttack(Pet attacker, Pet hitter, int damage, bool isSkill)
        {
            base.AfterAttack(attacker, hitter, damage, isSkill);

            // Only a hit on this buff's own pet counts. A hit deactivates the buff and marks it
            // ended, so it does not grow again.
            if (hitter == pet)
            {
                getHit = true;
                ActiveBuff(false);
                isEnd = true;
            }

            return 0;
        }

        public override float CalcVU(float v, int u, float factor)
        {
            // v is scaled by rounds passed and the unit is forced to 1, so the effect is zero
            // before the first round end.
            return base.CalcVU(v * roundPass, 1, factor);
        }

        public override string GetDescription()
        {
            // Uses the plain text before any round has passed, then shows the accumulated value v
            // × roundPass.
            if (roundPass <= 0)
                return Localization.Get("buff_14_desc");
            else return Localization.Format("buff_14_desc2", new object[] { (float)v * roundPass });
        }

        public override void WriteFull(BattleBuffWriter writer)
        {
            base.WriteFull(writer);
            writer["round"] = new JSONData(roundPass);
            writer["hit"] = new JSONData(getHit);
        }
    }
}
