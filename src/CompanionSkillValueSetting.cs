/*
 * Reads one level of a companion skill from JSON, with its effect value and its skill point and
 * gold costs. The float effect_value is truncated toward zero, so 12.7 becomes 12.
 */
using UnityEngine;

public struct CompanionSkillValueSetting
{

    public string cid;
    public string skillId;
    public int effectValue;
    public int requiredSkillPoint;
    public int requiredGold;
    public int level;


    public CompanionSkillValueSetting(SimpleJSON.JSONNode node)
    {
        cid = node["c_id"];
        skillId = (string)node["skill_id"];
        level = (int)node["level"].AsInt;
        requiredSkillPoint = node["required_skill_point"].AsInt;
        requiredGold = node["required_gold"].AsInt;
        effectValue = (int)node["effect_value"].AsFloat;
    }

}
