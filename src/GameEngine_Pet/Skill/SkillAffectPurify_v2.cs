/*
 * Holds only a read-only integer ID from the constructor; nothing assigns description, so
 * Description returns null.
 */
namespace GameEngine_Pet.Skill
{
public class SkillAffectPurify_v2 : SkillTypeParameter_v2
{
    private int id;
    private string description;

    public int ID { get { return this.id; } }
    public override string Description { get { return this.description; }
    }
    public SkillAffectPurify_v2(int aId)
    {
        this.id = aId;
    }
}
}
