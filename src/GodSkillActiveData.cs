using SimpleJSON;

/// <summary>
/// The active and passive skill levels a god has from one god level on.
/// </summary>
public class GodSkillActiveData
{
    public int godLevel;
    public int activeSkillLevel = 1;
    public int passiveSkillLevel = 1;

    public GodSkillActiveData(int godLevel, int activeSkillLevel, int passiveSkillLevel)
    {
        this.godLevel = godLevel;
        this.activeSkillLevel = activeSkillLevel;
        this.passiveSkillLevel = passiveSkillLevel;
    }

    public GodSkillActiveData(JSONNode node)
    {
        godLevel = node["level"].AsInt;
        activeSkillLevel = node["active_skill_level"].AsInt;
        passiveSkillLevel = node["passive_skill_level"].AsInt;
    }
}
