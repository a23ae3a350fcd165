/*
 * Builds a skill description from a template whose placeholders ($t, $m, $p, $r, $v, $a, $b, $s)
 * are filled by typed slots, tracks how complete it is, and exports the chosen slots as
 * column/value pairs. checkStage derives the stage from the skill type and the filled slots, using
 * WhatParameterNeeded, which counts each placeholder in the template after $t is substituted.
 * importParameter fills or clears one slot, accepting a value only if the current count asks for
 * it, then re-runs checkStage; so the skill type must come first, then $t, then the rest. ToString
 * substitutes filled slots into the template, and exportSQLParameterDict answers only once the
 * stage is Ready.
 */
using System.Collections.Generic;
using LitJson;
using System;
namespace GameEngine_Pet.Classes
{
    public class SkillTypeDescription
    {
        public SkillType skillType;
        public SkillAffectType skill_t;
        public SkillAffectCharacteristic skill_m;
        /// <summary>
        /// Numbered pairs such as p1 and p2 fill the first and second occurrence of the same
        /// placeholder in template order; with only one occurrence, only the first slot of the pair
        /// is used.
        /// </summary>
        public SkillAffectProperty skill_p1;
        public SkillAffectProperty skill_p2;
        public SkillAffectRune skill_r1;
        public SkillAffectRune skill_r2;
        public SkillValue skill_v1;
        public SkillValue skill_v2;
        public SkillAffectPlayerAction skill_a;
        public SkillAffectAbilityValue skill_b1;
        public SkillAffectAbilityValue skill_b2;
        public SkillAffectBuff skill_s1;
        public SkillAffectBuff skill_s2;
        /// <summary>
        /// Cached completeness; refreshed by checkStage, which runs in both constructors, after
        /// every importParameter, in ToString and on every read of Stage.
        /// </summary>
        protected SKILL_DESCRIPTION_STAGE stage;
        /// <summary>
        /// Reading this can change state: with no skill type, checkStage nulls every slot before
        /// the stage is returned.
        /// </summary>
        public SKILL_DESCRIPTION_STAGE Stage
        {
            get
            {
                checkStage();
                return stage;
            }
        }
        /// <summary>
        /// Exported as pair_up_id only when it parses as an integer above zero.
        /// </summary>
        public string PairupID
        {
            get;
            set;
        }
        /// <summary>
        /// Template with every $t replaced by skill_t's description. While skill_t is null, or the
        /// template has no $t, the raw template comes back; with no skill type the result is empty.
        /// Example: 'Raise $t by $v' with skill_t described as 'attack' gives 'Raise attack by $v'.
        /// </summary>
        protected string DescriptionWithSkill_t
        {
            get
            {
                if (skillType == null)
                {
                    return "";
                }
                if (skillType.Description.Contains("$t"))
                {
                    if (skill_t == null)
                    {
                        return skillType.Description;
                    }
                    return skillType.Description.Replace("$t", skill_t.Description);
                }
                return skillType.Description;
            }
        }
        /// <summary>
        /// Shared result of WhatParameterNeeded, mapping a placeholder kind to how many times it
        /// appears. It is cleared and refilled on each call, so a dictionary a caller holds changes
        /// on the next call.
        /// </summary>
        protected System.Collections.Generic.Dictionary<SKILL_PARAMETER_TYPE, int> dict_missing_parameters = new System.Collections.Generic.Dictionary<SKILL_PARAMETER_TYPE, int>();
        /// <summary>
        /// Starts with no skill type, so checkStage sets Need_Skill_Type.
        /// </summary>
        public SkillTypeDescription()
        {
            checkStage();
        }
        /// <summary>
        /// Copies every slot from the effect properties and derives the stage from them.
        /// SqlColumnName is not set on the copied slots, so export uses whatever names those
        /// objects already carry.
        /// </summary>
        public SkillTypeDescription(EffectProperty properties)
        {
            PairupID = properties.PairUpId;
            skillType = properties.Type;
            skill_t = properties.AffectType;
            skill_m = properties.AffectCharacteristic;
            skill_p1 = properties.AffectProperty1;
            skill_p2 = properties.AffectProperty2;
            skill_r1 = properties.AffectRune1;
            skill_r2 = properties.AffectRune2;
            skill_v1 = properties.AffectValue1;
            skill_v2 = properties.AffectValue2;
            skill_a = properties.AffectPlayerAction;
            skill_b1 = properties.AffectAbilityValue1;
            skill_b2 = properties.AffectAbilityValue2;
            skill_s1 = properties.AffectBuff1;
            skill_s2 = properties.AffectBuff2;
            checkStage();
        }
        /// <summary>
        /// Recomputes the stage from scratch: Need_Skill_Type, else Need_Skill_t, else one of the
        /// two parameter stages, promoted to Ready once every counted placeholder has its slots
        /// filled.
        /// </summary>
        private void checkStage()
        {
            // With no skill type every slot is dropped, so a skill type set later starts from
            // empty slots.
            if (skillType == null)
            {
                stage = SKILL_DESCRIPTION_STAGE.Need_Skill_Type;
                skill_t = null;
                skill_m = null;
                skill_p1 = null;
                skill_p2 = null;
                skill_r1 = null;
                skill_r2 = null;
                skill_v1 = null;
                skill_v2 = null;
                skill_a = null;
                skill_b1 = null;
                skill_b2 = null;
                skill_s1 = null;
                skill_s2 = null;
                return;
            }
            // Chooses between the $t stages; a template without $t skips skill_t entirely.
            if (skillType.Description.Contains("$t"))
            {
                if (skill_t == null)
                {
                    stage = SKILL_DESCRIPTION_STAGE.Need_Skill_t;
                }
                else
                {
                    stage = SKILL_DESCRIPTION_STAGE.Skill_t_Need_Other_Parameter;
                }
            }
            else
            {
                stage = SKILL_DESCRIPTION_STAGE.Need_Parameter_With_NO_Skill_t;
            }
            // WhatParameterNeeded reads the stage assigned just above, and it counts placeholders
            // only in these parameter stages, so the stage must be set before this call.
            if (stage == SKILL_DESCRIPTION_STAGE.Skill_t_Need_Other_Parameter || stage == SKILL_DESCRIPTION_STAGE.Need_Parameter_With_NO_Skill_t)
            {
                Dictionary<SKILL_PARAMETER_TYPE, int> dictionary = WhatParameterNeeded();
                // Stays true only if every counted kind has its slots. An empty map, from a
                // template with no placeholders, keeps it true, so the stage becomes Ready at
                // once.
                bool flag = true;
                using (Dictionary<SKILL_PARAMETER_TYPE, int>.Enumerator enumerator = dictionary.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        var pair = enumerator.Current;
                        int value = pair.Value;
                        switch (pair.Key)
                        {
                            // Any number of $m is served by the single skill_m slot.
                            case SKILL_PARAMETER_TYPE.Characteristic:
                                if (skill_m == null)
                                {
                                    flag = false;
                                }
                                break;
                            // A count of 1 needs p1 and a count of 2 needs both; a count above 2
                            // matches neither test and leaves flag unchanged. Runes, ability
                            // values and buffs follow the same pattern.
                            case SKILL_PARAMETER_TYPE.Property:
                                if (value == 1 && skill_p1 == null)
                                {
                                    flag = false;
                                }
                                else
                                {
                                    if (value == 2 && (skill_p1 == null || skill_p2 == null))
                                    {
                                        flag = false;
                                    }
                                }
                                break;
                            case SKILL_PARAMETER_TYPE.Rune:
                                if (value == 1 && skill_r1 == null)
                                {
                                    flag = false;
                                }
                                else
                                {
                                    if (value == 2 && (skill_r1 == null || skill_r2 == null))
                                    {
                                        flag = false;
                                    }
                                }
                                break;
                            // Value slots must also be non-zero: a SkillValue of 0 counts as
                            // missing. Example: template 'Deal $v' with skill_v1 holding 0 stays
                            // at the parameter stage.
                            case SKILL_PARAMETER_TYPE.Value:
                                if (value == 1)
                                {
                                    if (skill_v1 == null)
                                    {
                                        flag = false;
                                    }
                                    else
                                    {
                                        if ((double)skill_v1.Value == 0.0)
                                        {
                                            flag = false;
                                        }
                                    }
                                }
                                else
                                {
                                    if (value == 2)
                                    {
                                        if (skill_v1 == null)
                                        {
                                            flag = false;
                                        }
                                        else
                                        {
                                            if ((double)skill_v1.Value == 0.0)
                                            {
                                                flag = false;
                                            }
                                        }
                                        if (skill_v2 == null)
                                        {
                                            flag = false;
                                        }
                                        else
                                        {
                                            if ((double)skill_v2.Value == 0.0)
                                            {
                                                flag = false;
                                            }
                                        }
                                    }
                                }
                                break;
                            // Any number of $a is served by the single skill_a slot.
                            case SKILL_PARAMETER_TYPE.PlayerAction:
                                if (skill_a == null)
                                {
                                    flag = false;
                                }
                                break;
                            case SKILL_PARAMETER_TYPE.AbilityValue:
                                if (value == 1)
                                {
                                    if (skill_b1 == null)
                                    {
                                        flag = false;
                                    }
                                }
                                else
                                {
                                    if (value == 2)
                                    {
                                        if (skill_b1 == null)
                                        {
                                            flag = false;
                                        }
                                        if (skill_b2 == null)
                                        {
                                            flag = false;
                                        }
                                    }
                                }
                                break;
                            case SKILL_PARAMETER_TYPE.Buff:
                                if (value == 1)
                                {
                                    if (skill_s1 == null)
                                    {
                                        flag = false;
                                    }
                                }
                                else
                                {
                                    if (value == 2)
                                    {
                                        if (skill_s1 == null)
                                        {
                                            flag = false;
                                        }
                                        if (skill_s2 == null)
                                        {
                                            flag = false;
                                        }
                                    }
                                }
                                break;
                        }
                    }
                }
                // Ready is reached only here; otherwise the parameter stage set earlier stays.
                if (flag)
                {
                    stage = SKILL_DESCRIPTION_STAGE.Ready;
                }
            }
        }
        /// <summary>
        /// Fills or clears one slot. The needed-parameter map is taken before the change, from the
        /// current stage, so a value whose placeholder is not yet counted is ignored: importing
        /// Value1 before the skill type, or before skill_t when the template has $t, leaves
        /// skill_v1 untouched. A null parameter clears its slot whatever the map says. A non-null
        /// parameter must be of the slot's type or the cast throws, and the slot's SqlColumnName is
        /// set on the passed instance itself.
        /// </summary>
        public void importParameter(SKILL_PARAMETER_IMPORT parameterImportType, object parameter)
        {
            Dictionary<SKILL_PARAMETER_TYPE, int> dictionary = WhatParameterNeeded();
            if (dictionary != null)
            {
                switch (parameterImportType)
                {
                    // A null clears the skill type; checkStage at the end then clears every other
                    // slot too.
                    case SKILL_PARAMETER_IMPORT.Skill_Type:
                        if (parameter == null)
                        {
                            skillType = null;
                            stage = SKILL_DESCRIPTION_STAGE.Need_Skill_Type;
                        }
                        else
                        {
                            // A new skill type leaves the older slots in place; checkStage at the
                            // end only re-evaluates them against the new template.
                            skillType = (SkillType)parameter;
                            skillType.SqlColumnName = "skill_type_id";
                        }
                        break;
                    // skillType must already be set for a non-null parameter here, since its
                    // description is read. The stage set in this branch is provisional; checkStage
                    // below recomputes it.
                    case SKILL_PARAMETER_IMPORT.Affect_Type:
                        if (parameter != null)
                        {
                            if (skillType.Description.Contains("$t"))
                            {
                                skill_t = (SkillAffectType)parameter;
                                skill_t.SqlColumnName = "affect_type_id";
                                stage = SKILL_DESCRIPTION_STAGE.Skill_t_Need_Other_Parameter;
                            }
                            else
                            {
                                skill_t = null;
                            }
                        }
                        else
                        {
                            skill_t = null;
                        }
                        break;
                    case SKILL_PARAMETER_IMPORT.Characteristic:
                        if (parameter != null)
                        {
                            // Characteristic needs a count above zero; each numbered slot below
                            // needs a count of at least its own index, so p2 is accepted only when
                            // the template has two or more $p.
                            if (dictionary.ContainsKey(SKILL_PARAMETER_TYPE.Characteristic) && dictionary[SKILL_PARAMETER_TYPE.Characteristic] > 0)
                            {
                                skill_m = (SkillAffectCharacteristic)parameter;
                                skill_m.SqlColumnName = "affect_characteristic";
                            }
                        }
                        else
                        {
                            skill_m = null;
                        }
                        break;
                    case SKILL_PARAMETER_IMPORT.Property1:
                        if (parameter != null)
                        {
                            if (dictionary.ContainsKey(SKILL_PARAMETER_TYPE.Property) && dictionary[SKILL_PARAMETER_TYPE.Property] >= 1)
                            {
                                skill_p1 = (SkillAffectProperty)parameter;
                                skill_p1.SqlColumnName = "affect_property1";
                            }
                        }
                        else
                        {
                            skill_p1 = null;
                        }
                        break;
                    case SKILL_PARAMETER_IMPORT.Property2:
                        if (parameter != null)
                        {
                            if (dictionary.ContainsKey(SKILL_PARAMETER_TYPE.Property) && dictionary[SKILL_PARAMETER_TYPE.Property] >= 2)
                            {
                                skill_p2 = (SkillAffectProperty)parameter;
                                skill_p2.SqlColumnName = "affect_property2";
                            }
                        }
                        else
                        {
                            skill_p2 = null;
                        }
                        break;
                    case SKILL_PARAMETER_IMPORT.Rune1:
                        if (parameter != null)
                        {
                            if (dictionary.ContainsKey(SKILL_PARAMETER_TYPE.Rune) && dictionary[SKILL_PARAMETER_TYPE.Rune] >= 1)
                            {
                                skill_r1 = (SkillAffectRune)parameter;
                                skill_r1.SqlColumnName = "affect_rune1";
                            }
                        }
                        else
                        {
                            skill_r1 = null;
                        }
                        break;
                    case SKILL_PARAMETER_IMPORT.Rune2:
                        if (parameter != null)
                        {
                            if (dictionary.ContainsKey(SKILL_PARAMETER_TYPE.Rune) && dictionary[SKILL_PARAMETER_TYPE.Rune] >= 2)
                            {
                                skill_r2 = (SkillAffectRune)parameter;
                                skill_r2.SqlColumnName = "affect_rune2";
                            }
                        }
                        else
                        {
                            skill_r2 = null;
                        }
                        break;
                    case SKILL_PARAMETER_IMPORT.Value1:
                        if (parameter != null)
                        {
                            if (dictionary.ContainsKey(SKILL_PARAMETER_TYPE.Value) && dictionary[SKILL_PARAMETER_TYPE.Value] >= 1)
                            {
                                skill_v1 = (SkillValue)parameter;
                                skill_v1.SqlColumnName = "affect_value_1";
                            }
                        }
                        else
                        {
                            skill_v1 = null;
                        }
                        break;
                    case SKILL_PARAMETER_IMPORT.Value2:
                        if (parameter != null)
                        {
                            if (dictionary.ContainsKey(SKILL_PARAMETER_TYPE.Value) && dictionary[SKILL_PARAMETER_TYPE.Value] >= 2)
                            {
                                skill_v2 = (SkillValue)parameter;
                                skill_v2.SqlColumnName = "affect_value_2";
                            }
                        }
                        else
                        {
                            skill_v2 = null;
                        }
                        break;
                    case SKILL_PARAMETER_IMPORT.PlayerAction:
                        if (parameter != null)
                        {
                            if (dictionary.ContainsKey(SKILL_PARAMETER_TYPE.PlayerAction) && dictionary[SKILL_PARAMETER_TYPE.PlayerAction] > 0)
                            {
                                skill_a = (SkillAffectPlayerAction)parameter;
                                skill_a.SqlColumnName = "affect_player_action";
                            }
                        }
                        else
                        {
                            skill_a = null;
                        }
                        break;
                    case SKILL_PARAMETER_IMPORT.AbilityValue1:
                        if (parameter != null)
                        {
                            if (dictionary.ContainsKey(SKILL_PARAMETER_TYPE.AbilityValue) && dictionary[SKILL_PARAMETER_TYPE.AbilityValue] >= 1)
                            {
                                skill_b1 = (SkillAffectAbilityValue)parameter;
                                skill_b1.SqlColumnName = "affect_ability_value1";
                            }
                        }
                        else
                        {
                            skill_b1 = null;
                        }
                        break;
                    case SKILL_PARAMETER_IMPORT.AbilityValue2:
                        if (parameter != null)
                        {
                            if (dictionary.ContainsKey(SKILL_PARAMETER_TYPE.AbilityValue) && dictionary[SKILL_PARAMETER_TYPE.AbilityValue] >= 2)
                            {
                                skill_b2 = (SkillAffectAbilityValue)parameter;
                                skill_b2.SqlColumnName = "affect_ability_value2";
                            }
                        }
                        else
                        {
                            skill_b2 = null;
                        }
                        break;
                    case SKILL_PARAMETER_IMPORT.Buff1:
                        if (parameter != null)
                        {
                            if (dictionary.ContainsKey(SKILL_PARAMETER_TYPE.Buff) && dictionary[SKILL_PARAMETER_TYPE.Buff] >= 1)
                            {
                                skill_s1 = (SkillAffectBuff)parameter;
                                skill_s1.SqlColumnName = "affect_buffs1";
                            }
                        }
                        else
                        {
                            skill_s1 = null;
                        }
                        break;
                    case SKILL_PARAMETER_IMPORT.Buff2:
                        if (parameter != null)
                        {
                            if (dictionary.ContainsKey(SKILL_PARAMETER_TYPE.Buff) && dictionary[SKILL_PARAMETER_TYPE.Buff] >= 2)
                            {
                                skill_s2 = (SkillAffectBuff)parameter;
                                skill_s2.SqlColumnName = "affect_buffs2";
                            }
                        }
                        else
                        {
                            skill_s2 = null;
                        }
                        break;
                }
            }
            // The stage is re-derived after every call, including when the map check rejected the
            // parameter.
            checkStage();
            analyzeDescription();
        }
        protected void analyzeDescription()
        {
        }
        /// <summary>
        /// Counts one placeholder kind in the $t-substituted template and records it if present. It
        /// uses Add, so it relies on WhatParameterNeeded clearing the map first and asking for each
        /// kind once.
        /// </summary>
        protected void checkParameterNeeded(SKILL_PARAMETER_TYPE parameType)
        {
            if (stage == SKILL_DESCRIPTION_STAGE.Need_Parameter_With_NO_Skill_t || stage == SKILL_DESCRIPTION_STAGE.Skill_t_Need_Other_Parameter || stage == SKILL_DESCRIPTION_STAGE.Ready)
            {
                string parameter = "";
                switch (parameType)
                {
                    case SKILL_PARAMETER_TYPE.Characteristic:
                        parameter = "$m";
                        break;
                    case SKILL_PARAMETER_TYPE.Property:
                        parameter = "$p";
                        break;
                    case SKILL_PARAMETER_TYPE.Rune:
                        parameter = "$r";
                        break;
                    case SKILL_PARAMETER_TYPE.Value:
                        parameter = "$v";
                        break;
                    case SKILL_PARAMETER_TYPE.PlayerAction:
                        parameter = "$a";
                        break;
                    case SKILL_PARAMETER_TYPE.AbilityValue:
                        parameter = "$b";
                        break;
                    case SKILL_PARAMETER_TYPE.Buff:
                        parameter = "$s";
                        break;
                    default:
                        return;
                }
                // Example: 'Swap $p with $p' records a count of 2 for Property.
                if (DescriptionWithSkill_t.Contains(parameter))
                {
                    int num = indexsOfString(parameter, DescriptionWithSkill_t).Length;
                    if (num > 0)
                    {
                        dict_missing_parameters.Add(parameType, num);
                    }
                }
            }
        }
        /// <summary>
        /// In any stage other than the three parameter-or-Ready stages, the map comes back empty.
        /// $t is never counted here; it is handled by the stage instead.
        /// </summary>
        public System.Collections.Generic.Dictionary<SKILL_PARAMETER_TYPE, int> WhatParameterNeeded()
        {
            dict_missing_parameters.Clear();
            if (stage == SKILL_DESCRIPTION_STAGE.Need_Skill_t || stage == SKILL_DESCRIPTION_STAGE.None)
            {
                return dict_missing_parameters;
            }
            if (stage == SKILL_DESCRIPTION_STAGE.Skill_t_Need_Other_Parameter || stage == SKILL_DESCRIPTION_STAGE.Need_Parameter_With_NO_Skill_t || stage == SKILL_DESCRIPTION_STAGE.Ready)
            {
                checkParameterNeeded(SKILL_PARAMETER_TYPE.Value);
                checkParameterNeeded(SKILL_PARAMETER_TYPE.Property);
                checkParameterNeeded(SKILL_PARAMETER_TYPE.Rune);
                checkParameterNeeded(SKILL_PARAMETER_TYPE.Characteristic);
                checkParameterNeeded(SKILL_PARAMETER_TYPE.PlayerAction);
                checkParameterNeeded(SKILL_PARAMETER_TYPE.AbilityValue);
                checkParameterNeeded(SKILL_PARAMETER_TYPE.Buff);
            }
            return dict_missing_parameters;
        }
        /// <summary>
        /// Splits on the placeholder and records the length of each piece that precedes an
        /// occurrence, so the array has one entry per occurrence; callers use only its length.
        /// Example: '$v or $v' split on '$v' gives '', ' or ', '', so entries 0 and 4 and a count
        /// of 2.
        /// </summary>
        private int[] indexsOfString(string parameter, string targetString)
        {
            List<int> list = new List<int>();
            string[] array = targetString.Split(new string[]
            {
                parameter
            }, StringSplitOptions.None);
            for (int i = 0; i < array.Length - 1; i++)
            {
                list.Add(array[i].Length);
            }
            return list.ToArray();
        }
        /// <summary>
        /// Missing slots leave their placeholders in the text, so a partial description still
        /// renders. In stages outside Need_Skill_t and the parameter stages the result is empty.
        /// </summary>
        public override string ToString()
        {
            checkStage();
            if (stage == SKILL_DESCRIPTION_STAGE.None)
            {
                return "";
            }
            // Returns the raw template with $t still in it.
            if (stage == SKILL_DESCRIPTION_STAGE.Need_Skill_t)
            {
                return skillType.Description;
            }
            if (stage == SKILL_DESCRIPTION_STAGE.Need_Parameter_With_NO_Skill_t || stage == SKILL_DESCRIPTION_STAGE.Skill_t_Need_Other_Parameter || stage == SKILL_DESCRIPTION_STAGE.Ready)
            {
                string text = DescriptionWithSkill_t;
                // Counts come from the same $t-substituted template held in text, so positions
                // line up.
                System.Collections.Generic.Dictionary<SKILL_PARAMETER_TYPE, int> dictionary = WhatParameterNeeded();
                // Each kind is substituted in turn on the running text, and the counts decide
                // which slots are used.
                text = getDescriptionByParameter(text, SKILL_PARAMETER_TYPE.Characteristic, dictionary, new SkillTypeParameter[]
                {
                    skill_m
                }, "$m");
                text = getDescriptionByParameter(text, SKILL_PARAMETER_TYPE.Value, dictionary, new SkillTypeParameter[]
                {
                    skill_v1,
                    skill_v2
                }, "$v");
                text = getDescriptionByParameter(text, SKILL_PARAMETER_TYPE.Property, dictionary, new SkillTypeParameter[]
                {
                    skill_p1,
                    skill_p2
                }, "$p");
                text = getDescriptionByParameter(text, SKILL_PARAMETER_TYPE.Rune, dictionary, new SkillTypeParameter[]
                {
                    skill_r1,
                    skill_r2
                }, "$r");
                text = getDescriptionByParameter(text, SKILL_PARAMETER_TYPE.PlayerAction, dictionary, new SkillTypeParameter[]
                {
                    skill_a
                }, "$a");
                text = getDescriptionByParameter(text, SKILL_PARAMETER_TYPE.AbilityValue, dictionary, new SkillTypeParameter[]
                {
                    skill_b1,
                    skill_b2
                }, "$b");
                return getDescriptionByParameter(text, SKILL_PARAMETER_TYPE.Buff, dictionary, new SkillTypeParameter[]
                {
                    skill_s1,
                    skill_s2
                }, "$s");
            }
            return "";
        }
        /// <summary>
        /// Leaves the text unchanged unless the kind was counted and its count fits the slots
        /// supplied: two $m or three $v fall outside this and keep their placeholders. With one
        /// occurrence the match takes slot 0; with more, the i-th occurrence takes slot i, and a
        /// null slot puts the placeholder back.
        /// </summary>
        private string getDescriptionByParameter(string currentDescription, SKILL_PARAMETER_TYPE parameType, System.Collections.Generic.Dictionary<SKILL_PARAMETER_TYPE, int> dict_parameters, SkillTypeParameter[] parameters, string splitPatame)
        {
            string result = currentDescription;
            if (dict_parameters.ContainsKey(parameType) && dict_parameters[parameType] <= parameters.Length && dict_parameters[parameType] > 0)
            {
                if (dict_parameters[parameType] == 1)
                {
                    if (parameters[0] != null)
                    {
                        result = result.Replace(splitPatame, parameters[0].Description);
                    }
                }
                else
                {
                    if (dict_parameters[parameType] >= 2)
                    {
                        // Example: 'Heal $v then $v', with v1 and v2 described as 10 and 5, splits
                        // into 'Heal ', ' then ', '' and rejoins as 'Heal 10 then 5'.
                        string[] array = result.Split(new string[]
                        {
                            splitPatame
                        }, StringSplitOptions.None);
                        string text = array[0];
                        for (int i = 0; i < dict_parameters[parameType]; i++)
                        {
                            text = string.Concat(new string[]
                            {
                                text,
                                (parameters[i] != null) ? parameters[i].Description : splitPatame,
                                array[i + 1]
                            });
                        }
                        result = text;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Returns null unless the description is Ready; reading Stage re-runs checkStage first.
        /// Every non-null slot is exported under its SqlColumnName, or under its own slot's column
        /// name when both slots of a pair hold the same object, whether or not the current
        /// template uses it.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, string> exportSQLParameterDict()
        {
            if (Stage != SKILL_DESCRIPTION_STAGE.Ready)
            {
                return null;
            }
            System.Collections.Generic.Dictionary<string, string> dictionary = new System.Collections.Generic.Dictionary<string, string>();
            // A PairupID that is null, empty, non-numeric or zero is left out.
            int pairupId;
            if (int.TryParse(PairupID, out pairupId) && pairupId > 0)
            {
                string key = "pair_up_id";
                string text = PairupID;
                dictionary.Add(key, text);
            }
            if (skillType != null)
            {
                // Keys come from each slot's SqlColumnName, which importParameter sets;
                // Dictionary.Add throws if two slots carry the same key.
                string sqlColumnName = skillType.SqlColumnName;
                string text = skillType.ID.ToString();
                dictionary.Add(sqlColumnName, text);
            }
            if (skill_t != null)
            {
                string sqlColumnName2 = skill_t.SqlColumnName;
                string text = skill_t.ID.ToString();
                dictionary.Add(sqlColumnName2, text);
            }
            if (skill_m != null)
            {
                string sqlColumnName3 = skill_m.SqlColumnName;
                string text = skill_m.ID.ToString();
                dictionary.Add(sqlColumnName3, text);
            }
            if (skill_p1 != null)
            {
                // When one instance sits in both slots, its SqlColumnName holds only the later
                // import's name, so both entries would share a key; the fixed names keep them
                // apart.
                string sqlColumnName4 = object.ReferenceEquals(skill_p1, skill_p2) ? "affect_property1" : skill_p1.SqlColumnName;
                string text = skill_p1.ID.ToString();
                dictionary.Add(sqlColumnName4, text);
            }
            if (skill_p2 != null)
            {
                string sqlColumnName5 = object.ReferenceEquals(skill_p1, skill_p2) ? "affect_property2" : skill_p2.SqlColumnName;
                string text = skill_p2.ID.ToString();
                dictionary.Add(sqlColumnName5, text);
            }
            if (skill_r1 != null)
            {
                string sqlColumnName6 = object.ReferenceEquals(skill_r1, skill_r2) ? "affect_rune1" : skill_r1.SqlColumnName;
                string text = skill_r1.ID.ToString();
                dictionary.Add(sqlColumnName6, text);
            }
            if (skill_r2 != null)
            {
                string sqlColumnName7 = object.ReferenceEquals(skill_r1, skill_r2) ? "affect_rune2" : skill_r2.SqlColumnName;
                string text = skill_r2.ID.ToString();
                dictionary.Add(sqlColumnName7, text);
            }
            if (skill_v1 != null)
            {
                string sqlColumnName8 = skill_v1.SqlColumnName;
                // Value slots export their number rather than an ID.
                string text = skill_v1.Value.ToString();
                dictionary.Add(sqlColumnName8, text);
            }
            if (skill_v2 != null)
            {
                string sqlColumnName9 = skill_v2.SqlColumnName;
                string text = skill_v2.Value.ToString();
                dictionary.Add(sqlColumnName9, text);
            }
            if (skill_a != null)
            {
                string sqlColumnName10 = skill_a.SqlColumnName;
                string text = skill_a.ID.ToString();
                dictionary.Add(sqlColumnName10, text);
            }
            if (skill_b1 != null)
            {
                string sqlColumnName11 = object.ReferenceEquals(skill_b1, skill_b2) ? "affect_ability_value1" : skill_b1.SqlColumnName;
                string text = skill_b1.ID.ToString();
                dictionary.Add(sqlColumnName11, text);
            }
            if (skill_b2 != null)
            {
                string sqlColumnName12 = object.ReferenceEquals(skill_b1, skill_b2) ? "affect_ability_value2" : skill_b2.SqlColumnName;
                string text = skill_b2.ID.ToString();
                dictionary.Add(sqlColumnName12, text);
            }
            if (skill_s1 != null)
            {
                string sqlColumnName13 = object.ReferenceEquals(skill_s1, skill_s2) ? "affect_buffs1" : skill_s1.SqlColumnName;
                string text = skill_s1.ID.ToString();
                dictionary.Add(sqlColumnName13, text);
            }
            if (skill_s2 != null)
            {
                string sqlColumnName14 = object.ReferenceEquals(skill_s1, skill_s2) ? "affect_buffs2" : skill_s2.SqlColumnName;
                string text = skill_s2.ID.ToString();
                dictionary.Add(sqlColumnName14, text);
            }
            return dictionary;
        }
    }
}
