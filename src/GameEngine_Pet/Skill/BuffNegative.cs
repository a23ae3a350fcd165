using System;
using SimpleJSON;
using UnityEngine;

namespace GameEngine_Pet.Skill
{
    /// <summary>
    /// Base of the harmful states. Each nested type is one state: Pet.CheckBuffStatus reads the
    /// type to set the pet's negative flags, which the battle code checks (a paralysed pet cannot
    /// act, a silenced one cannot use its skill ...). IsControlBuff tells the states that stop
    /// the pet acting, which cleanses remove.
    /// </summary>
    [Serializable]
    public class BuffNegative : StatusLimit
    {
        public override void Setup(CoreGameSystem core, Pet pet, bool passive)
        {
            base.Setup(core, pet, passive);
            isPositive = false;
            isNegative = true;
            defaultIcon = "s4";
        }

        public static bool IsControlBuff(BuffNegative buff)
        {
            return buff is Paralysis || buff is Sleep || buff is Silence || buff is Taunt
                || buff is Restrict || buff is Restrict2 || buff is IceSeal;
        }

        [Serializable]
        public class Paralysis : BuffNegative
        {
            public override string GetDescription()
            {
                return Localization.Get("buff_paralysis");
            }
        }

        [Serializable]
        public class Taunt : BuffNegative
        {
            public override string GetDescription()
            {
                return Localization.Get("buff_taunt");
            }
        }

        [Serializable]
        public class Sleep : BuffNegative
        {
            public override string GetDescription()
            {
                return Localization.Get("buff_sleep");
            }
        }

        [Serializable]
        public class Silence : BuffNegative
        {
            public override string GetDescription()
            {
                return Localization.Get("buff_silence");
            }
        }

        /// <summary>
        /// B (the pet it sits on) is held by A, its caster; the hold ends when A dies.
        /// </summary>
        [Serializable]
        public class Restrict : BuffNegative
        {
            public Pet A;
            public Pet B;

            public override void SomeoneDead(Pet who)
            {
                base.SomeoneDead(who);
                if (A != null && who == A)
                    SetRemain(0);
            }

            public override string GetDescription()
            {
                return Localization.Get("buff_restrict");
            }
        }

        [Serializable]
        public class Restrict2 : BuffNegative
        {
            public override string GetDescription()
            {
                return Localization.Get("buff_restrict");
            }
        }

        /// <summary>
        /// At each round end the pet loses lost percent of its max HP.
        /// </summary>
        [Serializable]
        public class Penalty : BuffNegative
        {
            public SecretFloat lost = 0f;

            public override void WhenRoundEnd()
            {
                base.WhenRoundEnd();
                if (isEnd || !isEffect || pet.IsDead())
                    return;
                int damage = Mathf.FloorToInt(CalcVU(lost, 1, pet.GetMaxHP(true)));
                GiveDamage(pet, damage);
            }

            public override string GetDescription()
            {
                return Localization.Format("buff_penalty", lost.Value);
            }

            public override void WriteFull(BattleBuffWriter writer)
            {
                base.WriteFull(writer);
                writer["lost"] = new JSONData(lost.Value.ToString("0.0##"));
            }
        }

        [Serializable]
        public class Gravity : BuffNegative
        {
            public override string GetDescription()
            {
                return Localization.Get("buff_gravity");
            }
        }

        [Serializable]
        public class Darkness : BuffNegative
        {
            public override string GetDescription()
            {
                return Localization.Get("buff_darkness");
            }
        }

        [Serializable]
        public class Corruption : BuffNegative
        {
            public override string GetDescription()
            {
                return Localization.Get("buff_corruption");
            }
        }

        /// <summary>
        /// Frozen: the pet cannot act and its passive effects do not fire; reduce is the percent
        /// taken off what it deals.
        /// </summary>
        [Serializable]
        public class IceSeal : BuffNegative
        {
            public SecretFloat reduce = 90f;

            public override string GetDescription()
            {
                return Localization.Format("buff_ice_seal", reduce.Value);
            }

            public override void WriteFull(BattleBuffWriter writer)
            {
                base.WriteFull(writer);
                writer["reduce"] = new JSONData(reduce.Value.ToString("0.0##"));
            }
        }
    }
}
