/*
 * Builds a skill effect from JSON in a list-based form. The type is read from skill_type_id unless
 * its text is "null". Each affect key that passes its check is treated as a collection, and every
 * child node becomes one descriptor in the matching list. Values are parsed as floats and all
 * other entries as integers. Keys that fail the check leave their lists empty, never null. Clan
 * ids reuse the property descriptor type but land in AffectClans rather than AffectPropertys.
 */
using SimpleJSON;
using System;
using System.Collections.Generic;

namespace GameEngine_Pet.Skill
{
    public class EffectProperty_v2
    {
        /// <summary>
        /// Stays null when skill_type_id is "null"; SkillProperty_v2 drops effects whose Type is
        /// null.
        /// </summary>
        public SkillType_v2 Type;

        public List<SkillAffectFaction_v2> AffectFactions = new List<SkillAffectFaction_v2>();

        public List<SkillAffectCharacteristic_v2> AffectCharacteristics = new List<SkillAffectCharacteristic_v2>();

        public List<SkillAffectAbilityValue_v2> AffectAbilityValues = new List<SkillAffectAbilityValue_v2>();

        public List<SkillAffectBuff_v2> AffectBuffs = new List<SkillAffectBuff_v2>();

        public List<SkillAffectProperty_v2> AffectPropertys = new List<SkillAffectProperty_v2>();

        public List<SkillAffectRune_v2> AffectRunes = new List<SkillAffectRune_v2>();

        public List<SkillAffectPurify_v2> AffectPurifies = new List<SkillAffectPurify_v2>();

        public List<SkillAffectValue_v2> AffectValues = new List<SkillAffectValue_v2>();

        public List<SkillAffectUnit_v2> AffectUnits = new List<SkillAffectUnit_v2>();

        public List<SkillAffectPlayerAction_v2> AffectPlayerActions = new List<SkillAffectPlayerAction_v2>();

        public List<SkillAffectProperty_v2> AffectClans = new List<SkillAffectProperty_v2>();

        public List<SkillAffectAttackType_v2> AffectAttackType = new List<SkillAffectAttackType_v2>();

        /// <summary>
        /// Starts as an empty parsed JSON object; the JSON constructor does not fill it.
        /// </summary>
        public JSONNode ConditionMeta = JSON.Parse("{}");

        /// <summary>
        /// Leaves Type null and every list empty.
        /// </summary>
        public EffectProperty_v2()
        {
        }

        public EffectProperty_v2(JSONNode dataNode)
        {
            if (dataNode["skill_type_id"].Value != "null")
            {
                Type = new SkillType_v2(dataNode["skill_type_id"].Value);
            }
            // A key that fails this check leaves its list empty rather than null.
            if (dataNode["affect_values"] != null)
            {
                // Each child yields one entry in source order, so [10, 2.5] becomes two values, 10
                // and 2.5, keeping fractions.
                foreach (JSONNode node in dataNode["affect_values"].GetNodes())
                {
                    AffectValues.Add(new SkillAffectValue_v2(node.AsFloat));
                }
            }
            if (dataNode["affect_ability_values"] != null)
            {
                foreach (JSONNode node2 in dataNode["affect_ability_values"].GetNodes())
                {
                    // Ability values are kept as integer ids, unlike affect_values above, which
                    // keep fractions.
                    AffectAbilityValues.Add(new SkillAffectAbilityValue_v2(node2.AsInt, null));
                }
            }
            if (dataNode["affect_buffs"] != null)
            {
                foreach (JSONNode node3 in dataNode["affect_buffs"].GetNodes())
                {
                    AffectBuffs.Add(new SkillAffectBuff_v2(node3.AsInt));
                }
            }
            if (dataNode["affect_purifies"] != null)
            {
                foreach (JSONNode node4 in dataNode["affect_purifies"].GetNodes())
                {
                    AffectPurifies.Add(new SkillAffectPurify_v2(node4.AsInt));
                }
            }
            if (dataNode["affect_characteristics"] != null)
            {
                foreach (JSONNode node5 in dataNode["affect_characteristics"].GetNodes())
                {
                    AffectCharacteristics.Add(new SkillAffectCharacteristic_v2(node5.AsInt, null));
                }
            }
            if (dataNode["affect_properties"] != null)
            {
                foreach (JSONNode node6 in dataNode["affect_properties"].GetNodes())
                {
                    // Property ids are integers here, whereas the older EffectProperty passes them
                    // as strings.
                    AffectPropertys.Add(new SkillAffectProperty_v2(node6.AsInt, null));
                }
            }
            if (dataNode["affect_runes"] != null)
            {
                foreach (JSONNode node7 in dataNode["affect_runes"].GetNodes())
                {
                    AffectRunes.Add(new SkillAffectRune_v2(node7.AsInt, null));
                }
            }
            if (dataNode["affect_units"] != null)
            {
                foreach (JSONNode node8 in dataNode["affect_units"].GetNodes())
                {
                    AffectUnits.Add(new SkillAffectUnit_v2(node8.AsInt));
                }
            }
            if (dataNode["affect_factions"] != null)
            {
                foreach (JSONNode node9 in dataNode["affect_factions"].GetNodes())
                {
                    AffectFactions.Add(new SkillAffectFaction_v2(node9.AsInt));
                }
            }
            if (dataNode["affect_player_actions"] != null)
            {
                foreach (JSONNode node10 in dataNode["affect_player_actions"].GetNodes())
                {
                    AffectPlayerActions.Add(new SkillAffectPlayerAction_v2(node10.AsInt, null));
                }
            }
            if (dataNode["affect_clans"] != null)
            {
                foreach (JSONNode node11 in dataNode["affect_clans"].GetNodes())
                {
                    // Clan ids are built as SkillAffectProperty_v2 but kept in their own list, so
                    // code reading AffectPropertys does not see them.
                    AffectClans.Add(new SkillAffectProperty_v2(node11.AsInt, null));
                }
            }
            if (dataNode["affect_attack_ranges"] != null)
            {
                foreach (JSONNode node12 in dataNode["affect_attack_ranges"].GetNodes())
                {
                    // The JSON key is affect_attack_ranges while the list is AffectAttackType;
                    // each id becomes one SkillAffectAttackType_v2.
                    AffectAttackType.Add(new SkillAffectAttackType_v2(node12.AsInt));
                }
            }
        }
    }
}
