namespace GameEngine_Pet.Classes
{
    /// <summary>
    /// Column of an old-format skill effect row that is handed to SkillTypeDescription.importParameter.
    /// </summary>
    public enum SKILL_PARAMETER_IMPORT
    {
        Skill_Type,
        Affect_Type,
        Value1,
        Value2,
        Property1,
        Property2,
        Rune1,
        Rune2,
        AbilityValue1,
        AbilityValue2,
        Buff1,
        Buff2,
        Characteristic,
        PlayerAction,
    }
}
