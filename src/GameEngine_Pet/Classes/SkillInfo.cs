/*
 * Builds a skill from JSON. Every entry of the property array becomes an EffectProperty, which is
 * wrapped in a SkillTypeDescription for the description list and also kept in Properties. The
 * description list holds at most one entry per pair-up id and stays sorted by skill-type priority.
 * Every add or remove rebuilds Description by joining the entries with 同時 between them. Optional
 * limits and a condition object are read after the properties; a non-empty condition yields
 * ConditionProperty and its text.
 */
using SimpleJSON;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameEngine_Pet.Classes
{
    public class SkillInfo
    {
        public EffectProperty ConditionProperty;

        private List<SkillTypeDescription> _skillTypeDescriptionList = new List<SkillTypeDescription>();

        public SecretInt CDTurns = 0;

        public SecretInt ConditionLimit = 0;

        public SecretInt RoundLimit = 0;

        public string ConditionDescription = "";

        public List<EffectProperty> Properties = new List<EffectProperty>();

        public int ID
        {
            get;
            protected set;
        }

        public string Name
        {
            get;
            protected set;
        }

        public string Description
        {
            get;
            protected set;
        }

        public List<SkillTypeDescription> SkillTypeDescriptionList => _skillTypeDescriptionList;

        public SkillInfo(JSONNode dataNode)
        {
            ID = dataNode["skill_id"].AsInt;
            Name = dataNode["skill_name"].Value;
            CDTurns.Value = dataNode["cd"].AsInt;
            foreach (JSONNode item in dataNode["property"].AsArray)
            {
                EffectProperty effectProperty = new EffectProperty(item);
                // Entries of skill type "16" or "22" get their characteristic replaced by id 5
                // before the description is built, so the description text sees the replaced
                // value.
                if (effectProperty.Type.ID == "16" || effectProperty.Type.ID == "22")
                {
                    effectProperty.AffectCharacteristic = new SkillAffectCharacteristic(5);
                }
                // Goes to the description list before Properties; the list may drop it as a
                // duplicate pair-up id, while Properties still keeps every entry.
                addSkillTypeDescription(new SkillTypeDescription(effectProperty));
                Properties.Add(effectProperty);
            }
            // When this check fails, the limit keeps its initial 0.
            if (dataNode["condition_limit"] != null)
            {
                ConditionLimit.Value = dataNode["condition_limit"].AsInt;
            }
            if (dataNode["round_limit"] != null)
            {
                RoundLimit.Value = dataNode["round_limit"].AsInt;
            }
            // For an empty condition, Count is 0, so ConditionProperty stays null and
            // ConditionDescription stays "".
            if (dataNode["condition"].Count > 0)
            {
                ConditionProperty = new EffectProperty(dataNode["condition"]);
                ConditionDescription = new SkillTypeDescription(ConditionProperty).ToString();
            }
        }

        /// <summary>
        /// Placeholder skill with a single EffectProperty of type "999" and an empty description;
        /// the description list stays empty.
        /// </summary>
        public SkillInfo(int ID, string skillName = null)
        {
            this.ID = ID;
            Name = skillName;
            Properties.Add(new EffectProperty());
            Properties[0].Type = new SkillType("999");
            Description = "";
        }

        /// <summary>
        /// A second entry with an existing PairupID is ignored even if its text differs. Otherwise
        /// the entry is added, the list is re-sorted by priority, with OrderBy keeping the
        /// earlier-added item first on equal priority, and Description is rebuilt.
        /// </summary>
        public void addSkillTypeDescription(SkillTypeDescription inputSkillTypeDescription)
        {
            for (int i = 0; i < _skillTypeDescriptionList.Count; i++)
            {
                if (_skillTypeDescriptionList[i].PairupID == inputSkillTypeDescription.PairupID)
                {
                    return;
                }
            }
            _skillTypeDescriptionList.Add(inputSkillTypeDescription);
            // Reassigns the field to a new sorted list, so a reference taken earlier from
            // SkillTypeDescriptionList no longer reflects later changes.
            _skillTypeDescriptionList = _skillTypeDescriptionList.OrderBy((SkillTypeDescription x) => x.skillType.Priority).ToList();
            Description = getCurrentDescription();
        }

        /// <summary>
        /// Removal goes by Contains and Remove equality, and Description is rebuilt even when
        /// nothing was removed.
        /// </summary>
        public void removeSkillTypeDescription(SkillTypeDescription inputSkillTypeDescription)
        {
            if (_skillTypeDescriptionList.Contains(inputSkillTypeDescription))
            {
                _skillTypeDescriptionList.Remove(inputSkillTypeDescription);
            }
            Description = getCurrentDescription();
        }

        /// <summary>
        /// Writes to the Description property while building and also returns the result. For
        /// example, entries A, B and C give "A同時B同時C", and an empty list gives "".
        /// </summary>
        private string getCurrentDescription()
        {
            Description = "";
            for (int i = 0; i < _skillTypeDescriptionList.Count; i++)
            {
                string text = (i != 0) ? "同時" : "";
                Description = Description + text + _skillTypeDescriptionList[i];
            }
            return Description;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
