/*
 * Fills the PVE and PVP skill panels for one pet. With serialized data that has a valid star ID,
 * it copies the data's own skill lists. Otherwise it builds skills from the pet and skill setting
 * JSON in the config. Either way, both panels are then unhidden and show their first skill.
 */
using System;
using System.Collections.Generic;
using GameEngine_Pet;
using GameEngine_Pet.Skill;
using SimpleJSON;

public class PetSkillPage : PopupPageContainer
{
	public PetDetailPveSkill pve;

	public PetDetailPvpSkill pvp;

	public void SetSkillInfo(string petId, PetSerializedData_v2 serial)
	{
		JSONNode jSONNode = Config.CurrentSetting[ConfigKey.kPetSetting]["pet_setting"];
		JSONNode skill_setting = Config.CurrentSetting[ConfigKey.kSkillSetting]["skill_setting"];
		// The serialized path needs the data to exist and the star ID to be zero or more.
		bool flag = serial != null && serial.starData.ID >= 0;
		pve.skills.Clear();
		pvp.skills.Clear();
		if (flag)
		{
			// Passive skills are appended after the mode's own skills in both panels.
			pve.skills.AddRange(serial.ActiveSkills);
			pve.skills.AddRange(serial.PassiveSkills);
			pvp.skills.AddRange(serial.PvpSkills);
			pvp.skills.AddRange(serial.PassiveSkills);
		}
		else
		{
			JSONNode jSONNode2 = skill_setting["skill_base_info"];
			if (jSONNode2 != null)
			{
				List<string> source = new List<string>();
				List<string> source2 = new List<string>();
				string[] array = new string[3] { "pet_active_skill", "pet_passive_skill", "pet_passive_skill2" };
				foreach (string key in array)
				{
					JSONNode jSONNode3 = jSONNode[key];
					// Entries that are missing, or whose value is the literal text "null", are
					// skipped.
					if (jSONNode3 != null && jSONNode3[petId] != null && !jSONNode3[petId].Value.Equals("null"))
					{
						// Each of the three keys can add one PVE ID and one PVP ID to its list.
						source.AddUnqiue(jSONNode3[petId]["skill_id"].Value);
						source2.AddUnqiue(jSONNode3[petId]["pvp_skill_id"].Value);
					}
				}
				foreach (string item in source2)
				{
					// IDs with no entry under skill_base_info are skipped silently.
					if (jSONNode2[item] != null)
					{
						pvp.skills.Add(new SkillInfo_v2(jSONNode2[item], 0));
					}
				}
				foreach (string item2 in source)
				{
					if (jSONNode2[item2] != null)
					{
						pve.skills.Add(new SkillInfo_v2(jSONNode2[item2], 0));
					}
				}
			}
		}
		// Hidden mode is turned off before showing. With an empty list, Show(0) returns false and
		// leaves the panel as it was.
		pve.hiddenMode = false;
		pvp.hiddenMode = false;
		pve.Show(0);
		pvp.Show(0);
	}
}
