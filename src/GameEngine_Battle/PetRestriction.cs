namespace GameEngine_Battle
{
    /// <summary>
    /// A rule of a battle that changes or bars pets of one clan or element.
    /// </summary>
    public class PetRestriction
    {
    }
}
