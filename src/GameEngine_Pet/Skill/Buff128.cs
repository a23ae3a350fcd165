/*
 * Continuous heal buff whose only change is a localized description built from v and u.
 */
using UnityEngine;

namespace GameEngine_Pet.Skill
{
    /// <summary>
    /// 체력 회복
    /// </summary>
    public class Buff128 : BuffPositive.KeepHeal
    {

        public override string GetDescription()
        {
            return Localization.Format("buff_128_desc", DescVU(v, u));
        }
    }
}
