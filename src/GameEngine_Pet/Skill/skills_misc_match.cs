/*
 * Holds two survival buffs: a revive counter that is spent one charge at a time, and a
 * damage-spread setting whose percent is only described and serialized here.
 */
using System;

using SimpleJSON;
using Mathf = UnityEngine.Mathf;
using Random = UnityEngine.Random;

namespace GameEngine_Pet.Skill
{
    public class BuffReborn : StatusLimit
    {
        public SecretInt times = 1;
        public SecretFloat heal = 1f;

        public override void Setup(CoreGameSystem core, Pet pet, bool passive)
        {
            base.Setup(core, pet, passive);
            dontRemove = true;
            isCountdown = true;
            this.isPositive = true;
            this.isNegative = false;
            this.defaultIcon = "s3";
        }

        /// <summary>
        /// Each true result consumes one charge and shows the reborn text. The detail view is
        /// hidden once the count reaches 0, and from then on the method returns false.
        /// </summary>
        public virtual bool ShouldReborn()
        {
            if (times > 0)
            {
                times -= 1;
                showOnDetail = times > 0;
                core.displayBuffText(Localization.Get("battle_reborn"), pet, 0);
                return true;
            }
            return false;
        }

        public virtual float GetHeal()
        {
            return heal;
        }

        /// <summary>
        /// heal is a fraction and is shown multiplied by 100, so the default 1 reads as 100.
        /// </summary>
        public override string GetDescription()
        {
            return Localization.Format("buff_reborn", (float)heal * 100);
        }

        public override string GetTurnRemain()
        {
            return Localization.Format("buff_remain_times", times);
        }

        public override void WriteFull(BattleBuffWriter writer)
        {
            base.WriteFull(writer);
            writer["times"] = new JSONData(times.Value);
            writer["heal"] = new JSONData(heal.Value.ToString("0.0##"));
        }
    }

    public class BuffDamageSpread : StatusLimit
    {
        public SecretFloat percent = 0.5f;

        public override void Setup(CoreGameSystem core, Pet pet, bool passive)
        {
            base.Setup(core, pet, passive);
            this.isPositive = true;
            this.isNegative = false;
            this.defaultIcon = "s3";
        }

        public override string GetDescription()
        {
            // percent is also a fraction, so the default 0.5 is shown as 50.
            return Localization.Format("buff_spread", (float)percent * 100);
        }

        public override void WriteFull(BattleBuffWriter writer)
        {
            base.WriteFull(writer);
            writer["pc"] = new JSONData(percent.Value.ToString("0.0##"));
        }
    }
}
