namespace GameEngine_Pet.Classes
{
    /// <summary>
    /// How far a SkillTypeDescription has got towards a complete text.
    /// </summary>
    public enum SKILL_DESCRIPTION_STAGE
    {
        None,
        Need_Skill_Type,
        Need_Skill_t,
        Skill_t_Need_Other_Parameter,
        Need_Parameter_With_NO_Skill_t,
        Ready,
    }
}
