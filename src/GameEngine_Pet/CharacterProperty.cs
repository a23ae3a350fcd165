namespace GameEngine_Pet
{
    /// <summary>
    /// A pet's element (fire, water, wind, storm, dark): its id and shown name.
    /// </summary>
    public class CharacterProperty
    {
        public int ID;
        public string Name;

        public CharacterProperty(int id, string name)
        {
            ID = id;
            Name = name;
        }
    }
}
