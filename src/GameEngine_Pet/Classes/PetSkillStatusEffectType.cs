namespace GameEngine_Pet.Classes
{
    /// <summary>
    /// Kind of a PetSkillStatusEffect; nothing in the game reads its values yet.
    /// </summary>
    public enum PetSkillStatusEffectType
    {
        None,
    }
}
