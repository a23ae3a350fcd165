/*
 * Holds one episode's unlock data read from a SimpleJSON node: its id, required slave level,
 * required count of level-5 skills and a localized description.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class EpisodeSetting
{
    private List<RewardData> m_RewardList;
    private int m_ID;
    private int m_slaveLevel;
    private int m_numSkillAchiveLv5;
    private string m_Description;

    /// <summary>
    /// A null node or a key whose node compares equal to null leaves that field at its default of 0
    /// or null. The description is localized at load time, so the stored text is already
    /// translated.
    /// </summary>
    public EpisodeSetting(JSONNode node)
    {
        if (node != null)
        {
            if (node["id"] != null)
                ID = node["id"].AsInt;

            if (node["slave_lv"] != null)
                m_slaveLevel = node["slave_lv"].AsInt;
            if (node["description"] != null)
                m_Description = Localization.Get((string)node["description"]);

            if (node["num_skill_lv_5"] != null)
                m_numSkillAchiveLv5 = node["num_skill_lv_5"].AsInt;
        }
    }

    public int ID
    {
        get { return m_ID; }
        set { m_ID = value; }
    }

    public int SlaveLv
    {
        get { return m_slaveLevel; }
        set { m_slaveLevel = value; }
    }

    public string Description
    {
        get { return m_Description; }
        set { m_Description = value; }
    }
    public int SkillAchieveLv5
    {
        get { return m_numSkillAchiveLv5; }
        set { m_numSkillAchiveLv5 = value; }
    }
}
