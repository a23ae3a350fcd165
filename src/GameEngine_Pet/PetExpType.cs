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

        /// <summary>The experience from level 1 to the top level (200).</summary>
        public long ExpValue
        {
            get { return MaxExp; }
        }

        public PetExpType(int id, string name, long maxExp)
        {
            ID = id;
            Name = name;
            MaxExp = maxExp;
        }
    }
}
