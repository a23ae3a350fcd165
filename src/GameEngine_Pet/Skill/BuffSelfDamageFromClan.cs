using System;
using SimpleJSON;

namespace GameEngine_Pet.Skill
{
    /// <summary>
    /// Changes the damage its pet takes from attackers of clanOnly (null: any clan): GetAttack
    /// gives the amount for a hit by an attacker of clan, v in unit u of the damage, limited to
    /// normal attacks or skills by affectNormal / affectSkill. Up's amount is added to the hit (a
    /// debuff), Down's is taken off it.
    /// </summary>
    [Serializable]
    public abstract class BuffSelfDamageFromClan : StatusLimit
    {
        public SecretFloat v = 0f;
        public SecretInt u = 1;
        public PetClan clanOnly;
        public bool affectNormal = true;
        public bool affectSkill = true;

        public bool IsAffected(PetClan clan, bool isSkill)
        {
            if (isSkill ? !affectSkill : !affectNormal)
                return false;
            if (clanOnly == null)
                return true;
            return clan != null && clan.ID == clanOnly.ID;
        }

        public virtual float GetAttack(float damage, PetClan clan, bool isSkill = false)
        {
            if (!IsAffected(clan, isSkill))
                return 0f;
            return CalcVU(v, u, damage);
        }

        protected string ClanText()
        {
            return clanOnly == null ? string.Empty : Localization.Format("buff_clan_only", Pet.GetClanName(clanOnly.ID));
        }

        public override void WriteFull(BattleBuffWriter writer)
        {
            base.WriteFull(writer);
            writer["v"] = new JSONData(v.Value.ToString("0.0##"));
            writer["u"] = new JSONData(u.Value);
            writer["clan"] = new JSONData(clanOnly == null ? 0 : clanOnly.ID);
        }

        [Serializable]
        public class Up : BuffSelfDamageFromClan
        {
            public override void Setup(CoreGameSystem core, Pet pet, bool passive)
            {
                base.Setup(core, pet, passive);
                isPositive = false;
                isNegative = true;
                defaultIcon = "s4";
            }

            public override string GetDescription()
            {
                return ClanText() + Localization.Get("buff_damage_taken") + Localization.Get("buff_inc") + DescVU(v, u);
            }
        }

        [Serializable]
        public class Down : BuffSelfDamageFromClan
        {
            public override void Setup(CoreGameSystem core, Pet pet, bool passive)
            {
                base.Setup(core, pet, passive);
                isPositive = true;
                isNegative = false;
                defaultIcon = "s3";
            }

            public override string GetDescription()
            {
                return ClanText() + Localization.Get("buff_damage_taken") + Localization.Get("buff_dec") + DescVU(v, u);
            }
        }
    }
}
