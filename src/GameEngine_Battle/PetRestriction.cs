using GameEngine_Pet;

namespace GameEngine_Battle
{
    /// <summary>
    /// A rule of a battle that changes or bars pets of one clan or element: kind ("type", a
    /// PetRestrictionType), value (the clan id or block colour it targets) and param (the stat cut
    /// in percent or the cooldown change; a negative one is a bonus).
    /// </summary>
    public class PetRestriction
    {
        public PetRestrictionType type = PetRestrictionType.NoRestriction;
        public int value;
        public int param;

        public PetRestriction()
        {
        }

        public PetRestriction(PetRestrictionType type, int value = 0, int param = 0)
        {
            this.type = type;
            this.value = value;
            this.param = param;
        }

        public PetRestrictionType getRestrictionType()
        {
            return type;
        }

        /// <summary>True for the clan kinds; the colour kinds target a block colour.</summary>
        public bool IsClanRestriction
        {
            get
            {
                return type == PetRestrictionType.ClanStatModify || type == PetRestrictionType.ClanCDModify ||
                       type == PetRestrictionType.ClanDisable;
            }
        }

        /// <summary>
        /// The text shown to the player: the localized "petRestriction_{type}" with {0} the target
        /// (clan or colour name) and {1} the size of param, e.g. "Fire pets: ATK/HP -20%".
        /// </summary>
        public override string ToString()
        {
            if (type == PetRestrictionType.NoRestriction)
            {
                return Localization.Get("noRestriction");
            }
            string target = IsClanRestriction
                ? Localization.Get("clan_" + ((PetClanEnum)value).ToString().ToLower())
                : Localization.Get("property_" + ((BlockType)value).ToString().ToLower());
            return Localization.Format("petRestriction_" + type, target, System.Math.Abs(param));
        }
    }
}
