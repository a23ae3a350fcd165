namespace Far
{
    /// <summary>
    /// A card of the element system. Attribute shares its numbers with the pet element ids
    /// (CharacterProperty.ID: 1 fire/red, 2 water/blue, 3 thunder/green, 4 virtue/yellow), so a
    /// god's property id compares straight against it.
    /// </summary>
    public class Card
    {
        public enum Attribute
        {
            Fire = 1,
            Water = 2,
            Thunder = 3,
            Virtue = 4,
        }
    }
}
