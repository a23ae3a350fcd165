namespace GameEngine_Pet.Skill
{
    /// <summary>
    /// Kind of a pet skill, which also names the skill lists of a pet's JSON it is read from:
    /// Active ("active_skills"), Passive ("passive_skills"), PVP ("pvp_active_skills"), Solid1 and
    /// Solid2 (the two fixed passives, "solid_passive" and "solid_passive_2"), and Resonance.
    /// </summary>
    public enum SkillType
    {
        Active,
        Passive,
        Resonance,
        PVP,
        Solid1,
        Solid2,
    }
}
