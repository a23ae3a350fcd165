/// <summary>
/// The active skill level a god has from one god level on.
/// </summary>
public class GodSkillActiveData
{
}
