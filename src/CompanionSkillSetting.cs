/*
 * Reads one companion skill from JSON; the integer effect_type is cast straight to
 * CompanionSkillEffectType, which later picks the stat and bonus bucket.
 */
using UnityEngine;

public struct CompanionSkillSetting
{
    public string cid;
    public string skillId;
    public string description;
    public string name;
    public CompanionSkillEffectType effectType;
    
    public CompanionSkillSetting(SimpleJSON.JSONNode node){

        cid = node["c_id"].Value;
        skillId = node["skill_id"];
        name = Localization.Get(node["name"]);
        description = Localization.Get(node["description"]);
        effectType = (CompanionSkillEffectType)node["effect_type"].AsInt;
    }
}
