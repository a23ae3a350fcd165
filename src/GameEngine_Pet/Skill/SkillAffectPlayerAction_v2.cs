/*
 * Parameter with a read-only integer ID and a description whose null becomes an empty string, so
 * ToString always gives "ID. Description", for example "2. " when no description is passed.
 */
namespace GameEngine_Pet.Skill
{
public class SkillAffectPlayerAction_v2 : SkillTypeParameter_v2
{
    private int id;
    private string description;

    public int ID { get { return this.id; } }
    /// <summary>
    /// 説明
    /// </summary>
    public override string Description { get { return this.description; }}

    public SkillAffectPlayerAction_v2(int id, string description = null)
    {
        this.id = id;
        this.description = description ?? string.Empty;
    }
    public override string ToString()
    {
        return this.ID + ". " + this.Description;
    }
}
}
