/*
 * Same shape as the integer-ID parameters but keyed by a string ID; a null description becomes
 * empty, and ToString joins the two as "ID. Description".
 */
namespace GameEngine_Pet.Skill
{
public class SkillAffectType_v2 : SkillTypeParameter_v2
{
    private string id;
    private string description;

    public string ID { get { return this.id; } }
    public override string Description { get { return this.description; }}

    public SkillAffectType_v2(string id, string description = null)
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
