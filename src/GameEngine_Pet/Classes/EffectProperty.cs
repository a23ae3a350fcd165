/*
 * Builds one skill effect entry from a JSON object. Each known key is read as text, and the
 * matching descriptor object is created only when that text is not the literal "null"; otherwise
 * the field keeps its default. Type, affect type, property and rune keys are passed on as strings.
 * Characteristic, player action, ability value and buff keys are read as integers. The two affect
 * values start as zero-valued SkillValue objects, so an entry without them still has usable
 * numbers, while the other reference fields stay null when skipped.
 */
using SimpleJSON;

namespace GameEngine_Pet.Classes
{
    public class EffectProperty
    {
        public string PairUpId;

        public SkillType Type;

        public SkillAffectType AffectType;

        public SkillAffectProperty AffectProperty1;

        public SkillAffectProperty AffectProperty2;

        public SkillAffectRune AffectRune1;

        public SkillAffectRune AffectRune2;

        public SkillAffectCharacteristic AffectCharacteristic;

        public SkillAffectPlayerAction AffectPlayerAction;

        public SkillAffectAbilityValue AffectAbilityValue1;

        public SkillAffectAbilityValue AffectAbilityValue2;

        public SkillAffectBuff AffectBuff1;

        public SkillAffectBuff AffectBuff2;

        /// <summary>
        /// Starts as a zero SkillValue, so code reading it works even when the JSON gives no
        /// affect_value_1; the JSON constructor replaces it only when the key's text is not "null".
        /// </summary>
        public SkillValue AffectValue1 = new SkillValue(0f);

        public SkillValue AffectValue2 = new SkillValue(0f);

        /// <summary>
        /// Leaves every descriptor null except the two zero-valued affect values; SkillInfo's
        /// id-only constructor uses this and then sets Type itself.
        /// </summary>
        public EffectProperty()
        {
        }

        public EffectProperty(JSONNode dataNode)
        {
            PairUpId = dataNode["pair_up_id"].Value;
            // Only a value whose text is exactly "null" is skipped, and Type then stays null;
            // SkillInfo reads Type.ID right after construction, so entries it loads need a
            // skill_type_id.
            if (dataNode["skill_type_id"].Value != "null")
            {
                Type = new SkillType(dataNode["skill_type_id"].Value);
            }
            if (dataNode["affect_type_id"].Value != "null")
            {
                AffectType = new SkillAffectType(dataNode["affect_type_id"].Value);
            }
            if (dataNode["affect_value_1"].Value != "null")
            {
                // AsFloat parses the node, and the result is wrapped in a new SkillValue that
                // replaces the zero default.
                AffectValue1 = new SkillValue(dataNode["affect_value_1"].AsFloat);
            }
            if (dataNode["affect_value_2"].Value != "null")
            {
                AffectValue2 = new SkillValue(dataNode["affect_value_2"].AsFloat);
            }
            if (dataNode["affect_property1"].Value != "null")
            {
                AffectProperty1 = new SkillAffectProperty(dataNode["affect_property1"].Value);
            }
            if (dataNode["affect_property2"].Value != "null")
            {
                AffectProperty2 = new SkillAffectProperty(dataNode["affect_property2"].Value);
            }
            if (dataNode["affect_rune1"].Value != "null")
            {
                AffectRune1 = new SkillAffectRune(dataNode["affect_rune1"].Value);
            }
            if (dataNode["affect_rune2"].Value != "null")
            {
                AffectRune2 = new SkillAffectRune(dataNode["affect_rune2"].Value);
            }
            if (dataNode["affect_characteristic"].Value != "null")
            {
                // From here on the ids are read with AsInt rather than as text, matching the
                // int-based constructors of these descriptor types.
                AffectCharacteristic = new SkillAffectCharacteristic(dataNode["affect_characteristic"].AsInt);
            }
            if (dataNode["affect_player_action"].Value != "null")
            {
                AffectPlayerAction = new SkillAffectPlayerAction(dataNode["affect_player_action"].AsInt);
            }
            if (dataNode["affect_ability_value1"].Value != "null")
            {
                AffectAbilityValue1 = new SkillAffectAbilityValue(dataNode["affect_ability_value1"].AsInt);
            }
            if (dataNode["affect_ability_value2"].Value != "null")
            {
                AffectAbilityValue2 = new SkillAffectAbilityValue(dataNode["affect_ability_value2"].AsInt);
            }
            if (dataNode["affect_buffs1"].Value != "null")
            {
                AffectBuff1 = new SkillAffectBuff(dataNode["affect_buffs1"].AsInt);
            }
            if (dataNode["affect_buffs2"].Value != "null")
            {
                AffectBuff2 = new SkillAffectBuff(dataNode["affect_buffs2"].AsInt);
            }
        }
    }
}
