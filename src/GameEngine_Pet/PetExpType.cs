namespace GameEngine_Pet
{
    /// <summary>
    /// A pet experience curve: its id, shown label and the total experience it takes to the top.
    /// </summary>
    public class PetExpType
    {
        public int ID;
        public string Name;
        public long MaxExp;

        public PetExpType(int id, string name, long maxExp)
        {
            ID = id;
            Name = name;
            MaxExp = maxExp;
        }
    }
}
