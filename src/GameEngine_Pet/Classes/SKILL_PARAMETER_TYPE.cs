namespace GameEngine_Pet.Classes
{
    /// <summary>
    /// Kinds of placeholder a skill-type description template may still be missing.
    /// </summary>
    public enum SKILL_PARAMETER_TYPE
    {
        Characteristic,
        Property,
        Rune,
        Value,
        PlayerAction,
        AbilityValue,
        Buff,
    }
}
