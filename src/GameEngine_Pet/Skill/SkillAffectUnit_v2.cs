/*
 * Holds a read-only integer ID; nothing assigns description, so Description returns null.
 */
namespace GameEngine_Pet.Skill
{
public class SkillAffectUnit_v2 : SkillTypeParameter_v2
{
    private int id;
    private string description;

    public int ID { get { return id; } }
    public override string Description { get { return description; } }

    public SkillAffectUnit_v2(int aId)
    {
        id = aId;
    }
}
}
