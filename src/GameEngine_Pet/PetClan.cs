using System.Collections.Generic;

namespace GameEngine_Pet
{
    /// <summary>
    /// A pet clan (role): its id and name.
    /// </summary>
    public class PetClan
    {
        public int ID;
        public string Name;

        public PetClan(int id, string name)
        {
            ID = id;
            Name = name;
        }

        static readonly Dictionary<int, PetClan> clans = new Dictionary<int, PetClan>();

        /// <summary>
        /// The one PetClan of an id (named after PetClanEnum), so clans compare by reference; id 0
        /// is the blank clan.
        /// </summary>
        public static PetClan Get(int id)
        {
            PetClan clan;
            if (!clans.TryGetValue(id, out clan))
            {
                clan = new PetClan(id, System.Enum.IsDefined(typeof(PetClanEnum), id) ? ((PetClanEnum)id).ToString() : string.Empty);
                clans[id] = clan;
            }
            return clan;
        }
    }
}
