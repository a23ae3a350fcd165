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
    }
}
