/*
 * Parameter that pairs an integer ID with a description; the constructor turns a null description
 * into an empty string, and only ID can change afterwards. ToString joins them as "ID.
 * Description", so ID 3 with description Fire gives "3. Fire".
 */
namespace GameEngine_Pet.Skill
{
public class SkillAffectCharacteristic_v2 : SkillTypeParameter_v2
{
    private int id;
    private string description;

    public int ID
    {
        get
        {
            return id;
        }
        set
        {
            id = value;
        }
    }
  
    public override string Description
    {
        get
        {
            return description;
        }
    }
    		
    public SkillAffectCharacteristic_v2(int id, string description = null)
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
