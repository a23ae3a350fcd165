/*
 * Continuous heal whose Heal restores an amount from the holder's maximum HP through CalcVUHeal
 * with v and u, floored.
 */
using UnityEngine;

namespace GameEngine_Pet.Skill
{
    /// <summary>
    /// 회복값만큼 회복
    /// </summary>
    public class Buff96 : BuffPositive.KeepHeal
    {
        public override void Heal()
        {
            int nowHp;
            int maxHp;
            // Only maxHp is used from this call.
            core.GetHP(pet, out nowHp, out maxHp);

            int del = Mathf.FloorToInt(CalcVUHeal(v, u, maxHp));
            GiveHeal(pet, del);
        }

        public override string GetDescription()
        {
            return Localization.Format("buff_96_desc", DescVU(v, u));
        }
    }
}
