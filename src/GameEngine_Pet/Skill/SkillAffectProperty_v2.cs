/*
 * Parameter with a read-only integer ID and description; a null description stays null, so
 * Description can return null and ToString then prints only the ID followed by ". ".
 */
namespace GameEngine_Pet.Skill
{
public class SkillAffectProperty_v2 : SkillTypeParameter_v2
{
    private int id;
    private string description;
    public int ID
    {
        get
        {
            return this.id;
        }
    }
    public override string Description
    {
        get
        {
            return this.description;
        }
    }

    public SkillAffectProperty_v2(int id, string description = null)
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
