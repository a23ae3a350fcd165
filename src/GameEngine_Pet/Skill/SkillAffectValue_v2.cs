/*
 * Wraps a float in a SecretFloat Value with a protected setter, and uses that value's ToString as
 * its Description.
 */
namespace GameEngine_Pet.Skill
{
public class SkillAffectValue_v2 : SkillTypeParameter_v2
{
    public SecretFloat Value { get; protected set; }

    public override string Description { get { return this.Value.ToString(); } }

    public SkillAffectValue_v2(float value)
    {
        this.Value = value;
    }
}
}
