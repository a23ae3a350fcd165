/*
 * Loads one skill at a chosen level from JSON, from the settings tree or from an encrypted
 * per-skill file. The requested zero-based level is clamped against level_limit and stored
 * one-based in lv. It is then used to pick per-level entries from array-valued cd and
 * final_description fields. Past the array end the last element is used, and when the field is not
 * an array the plain value is used. The cooldown is forced to at least 1, and the property entries
 * become SkillProperty_v2 objects.
 */
using SimpleJSON;
using System;
using System.Collections.Generic;

namespace GameEngine_Pet.Skill
{
    public class SkillInfo_v2
    {
        public int SkillID;

        public string Name;

        public string Description;

        public SecretInt[] GCD;

        /// <summary>
        /// One-based level; the JSON constructor stores the clamped zero-based level plus one.
        /// </summary>
        public int lv = 1;

        /// <summary>
        /// cd, cdMax and mp start at 99 and keep that value when the JSON gives none; the
        /// constructor sets cd and cdMax together.
        /// </summary>
        public SecretInt cd = 99;

        public SecretInt cdMax = 99;

        public SecretInt mp = 99;

        public SecretInt ConditionLimit = 0;

        public SecretInt RoundLimit = 0;

        public List<SkillProperty_v2> Properties = new List<SkillProperty_v2>();

        public string IconId = "";

        private SkillType _skillType;

        public SkillType PetSkillType
        {
            get
            {
                return _skillType;
            }
            set
            {
                _skillType = value;
            }
        }

        public SkillInfo_v2()
        {
        }

        public SkillInfo_v2(JSONNode json) : this(json, 0)
        {
        }

        public SkillInfo_v2(JSONNode json, int lv)
        {
            SkillID = json["id"].AsInt;
            Name = Localization.Get(json["skill_name"].Value);
            int num = json["level_limit"].AsInt;
            // Clamps to the range 0 to level_limit - 1. For example, lv 7 with a level_limit of 5
            // becomes 4 and is stored as lv 5, while lv -2 becomes 0 and is stored as 1.
            if (lv < 0)
            {
                lv = 0;
            }
            if (lv > num - 1)
            {
                lv = num - 1;
            }
            this.lv = lv + 1;
            if (json["cd"] != null)
            {
                JSONArray asArray = json["cd"].AsArray;
                JSONNode jSONNode = null;
                // With cd [3, 2, 1], level index 1 picks 2 and index 5 picks the last value, 1; a
                // plain number is used unchanged for every level.
                jSONNode = ((asArray != null) ? ((lv >= asArray.Count) ? asArray[asArray.Count - 1] : asArray[lv]) : json["cd"]);
                cdMax.Value = jSONNode.AsInt;
                cd.Value = cdMax.Value;
            }
            // A cooldown of 0 or below is raised to 1 for both cdMax and cd; the 99 default passes
            // unchanged.
            if (cdMax < 1)
            {
                cd.Value = (cdMax.Value = 1);
            }
            if (json["final_description"] != null)
            {
                JSONArray asArray2 = json["final_description"].AsArray;
                JSONNode jSONNode2 = null;
                // Uses the same per-level selection as cd, then localizes the chosen text.
                jSONNode2 = ((asArray2 != null) ? ((lv >= asArray2.Count) ? asArray2[asArray2.Count - 1] : asArray2[lv]) : json["final_description"]);
                Description = Localization.Get(jSONNode2.Value);
            }
            else if (json["description"] != null)
            {
                Description = Localization.Get(json["description"].Value);
            }
            // Runs before the limits and icon are read; it replaces Properties only when a
            // property key exists.
            LoadProperty(json);
            if (json["condition_limit"] != null)
            {
                ConditionLimit = json["condition_limit"].AsInt;
            }
            if (json["round_limit"] != null)
            {
                RoundLimit = json["round_limit"].AsInt;
            }
            if (json["icon_id"] != null)
            {
                IconId = json["icon_id"].Value;
            }
        }

        public bool ShowPassiveIcon()
        {
            // Returns false only for skill 74076 and true for every other id.
            return SkillID != 74076;
        }

        public void LoadProperty(JSONNode json)
        {
            if (json["property"] != null)
            {
                // Clearing first makes a repeated call replace the properties rather than append
                // to them; when the key is absent, the current list is kept.
                Properties.Clear();
                foreach (JSONNode node in json["property"].GetNodes())
                {
                    SkillProperty_v2 item = new SkillProperty_v2(node);
                    Properties.Add(item);
                }
            }
        }

        /// <summary>
        /// Placeholder with one empty SkillProperty_v2, level 1, and the 99 defaults for cd, cdMax
        /// and mp.
        /// </summary>
        public SkillInfo_v2(int ID, string skillName = "")
        {
            SkillID = ID;
            Name = skillName;
            Properties.Add(new SkillProperty_v2());
            Description = "";
        }

        public static SkillInfo_v2 FromJson(JSONNode json, int lv)
        {
            return new SkillInfo_v2(json, lv);
        }

        /// <summary>The skill of that id in the server's skill settings (skill_base_info), at level lv; null when absent.</summary>
        public static SkillInfo_v2 FromSettings(int id, int lv)
        {
            JSONNode json = Config.CurrentSetting[ConfigKey.kSkillSetting]["skill_setting"]["skill_base_info"][id.ToString()];
            return json != null ? FromJson(json, lv) : null;
        }

        /// <summary>
        /// The file's top-level keys are one-based levels, so lv 0 is looked up under "1". The
        /// method returns null when the file text is empty or that level key is missing, and
        /// otherwise FromJson clamps lv again.
        /// </summary>
        public static SkillInfo_v2 FromFile(int id, int lv)
        {
            string text = AssetsManager.LoadEncryptedJsonFile($"{Config.PersistentAssetsDirectory}/settings/temp_skills_settings/temp_skills_settings_{id}.puzzlerpg", ThreadSave._key, ThreadSave._iv);
            if (!string.IsNullOrEmpty(text))
            {
                JSONNode jSONNode = JSONNode.Parse(text);
                string aKey = (lv + 1).ToString();
                if (jSONNode[aKey] != null)
                {
                    return FromJson(jSONNode[aKey], lv);
                }
            }
            return null;
        }
    }
}
