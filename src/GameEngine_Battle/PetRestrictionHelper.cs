using System.Collections.Generic;
using GameEngine_Pet;
using SimpleJSON;

namespace GameEngine_Battle
{
    /// <summary>
    /// Reads a battle's "pet_limitation" and tells which pets a restriction touches.
    /// </summary>
    public static class PetRestrictionHelper
    {
        /// <summary>
        /// One restriction per entry of an array (or of an object's values): {"type", "value",
        /// "param"}. Entries of no known type are left out.
        /// </summary>
        public static List<PetRestriction> toPetRestrictions(JSONNode node)
        {
            List<PetRestriction> list = new List<PetRestriction>();
            if (node == null)
            {
                return list;
            }
            IEnumerable<JSONNode> entries = node.AsArray != null ? node.AsArray.Childs : node.Childs;
            foreach (JSONNode entry in entries)
            {
                int type = entry["type"].AsInt;
                if (type <= (int)PetRestrictionType.NoRestriction || !System.Enum.IsDefined(typeof(PetRestrictionType), type))
                {
                    continue;
                }
                list.Add(new PetRestriction((PetRestrictionType)type, entry["value"].AsInt, entry["param"].AsInt));
            }
            return list;
        }

        public static PetRestrictionType getRestrictionType(PetRestriction restriction)
        {
            return restriction == null ? PetRestrictionType.NoRestriction : restriction.getRestrictionType();
        }

        /// <summary>
        /// Whether the pet falls under the restriction: one of its clans is the restriction's clan
        /// (clan kinds), or one of its properties is the restriction's block colour (colour kinds).
        /// </summary>
        public static bool isAffectPet(PetRestriction restriction, CharacterBaseInfo_v2 pet)
        {
            if (restriction == null || pet == null || restriction.type == PetRestrictionType.NoRestriction)
            {
                return false;
            }
            if (restriction.IsClanRestriction)
            {
                foreach (PetClan clan in pet.ClanList)
                {
                    if (clan != null && clan.ID == restriction.value) return true;
                }
                return false;
            }
            foreach (CharacterProperty property in pet.PropertyList)
            {
                if (property != null && property.ID == restriction.value) return true;
            }
            return false;
        }
    }
}
