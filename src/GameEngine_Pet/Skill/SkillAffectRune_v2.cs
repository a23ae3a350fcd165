/*
 * Read-only integer ID with an optional description stored as given, null included; ToString
 * prints "ID. Description", and a null description adds nothing after the dot and space.
 */
namespace GameEngine_Pet.Skill
{
public class SkillAffectRune_v2 : SkillTypeParameter_v2
{
    private int id;
    private string description;
    public int ID { get { return this.id; } }
    public override string Description { get { return this.description; }}

    public SkillAffectRune_v2(int id, string description = null)
    {
        this.id = id;
        this.description = description;
    }

    public override string ToString()
    {
        return this.ID + ". " + this.Description;
    }
}
}
