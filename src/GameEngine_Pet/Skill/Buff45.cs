/*
 * Configures a shield-store buff that blocks skill damage but not normal damage and counts down.
 * Setup sizes the shield's point once from v, u and @base, and GetDescription and WriteFull then
 * report those values.
 */
using SimpleJSON;
using Mathf = UnityEngine.Mathf;

namespace GameEngine_Pet.Skill
{
    public class Buff45 : BuffPositive.BuffShield.Store
    {
        public SecretFloat @base;
        public SecretFloat v;
        public SecretInt u;

        public override void Setup(CoreGameSystem core, Pet pet, bool passive)
        {
            base.Setup(core, pet, passive);
            blockNormal = false;
            blockSkill = true;
            isCountdown = true;
            // When u is 2, v is raised by 1 before the shield is sized. That raised v is also what
            // WriteFull later writes.
            if ((int)u == 2) v += 1f;
            this.point = Mathf.FloorToInt(CalcVU(v, u, @base));
        }

        public override string GetDescription()
        {
            return Localization.Format("buff_45_desc", this.point.ToString());
        }

        public override void WriteFull(BattleBuffWriter writer)
        {
            base.WriteFull(writer);

            writer["base"] = new JSONData(@base.Value.ToString("0.0##"));
            writer["v"] = new JSONData(v.Value.ToString("0.0##"));
            writer["u"] = new JSONData(u.Value);
        }
    }
}
