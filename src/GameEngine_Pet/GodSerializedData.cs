/*
 * Builds one owned god from a server node. setupData lets the base read the node first, then
 * copies the kind's shared fields from ServerSettingManager.dict_AllGodBaseInfo and reads the
 * serial id, owner, level, star soul and star. It then loads skills at levels picked from the god
 * level, and finally sets HP, attack and recovery. Stats come either straight from the node or
 * from CalcAbility on the kind's curve, scaled by the star's addition, and FullHP copies the
 * resulting HP. maxLv, AreaData and CalcAbilityTable read the level-up areas of pet_id, so they
 * depend on currentLv and on the kind fields that setupData sets.
 */
using System.Collections.Generic;
using GameEngine_Pet.Skill;
using SimpleJSON;

namespace GameEngine_Pet
{
    /// <summary>
    /// A god the player owns ("pet_god_serial" nodes): its level, star, skills and stats. The
    /// god's kind comes from ServerSettingManager.dict_AllGodBaseInfo; stats follow the kind's curve
    /// at the god's level (levels up to 200), raised by the star's addition, unless the node gives
    /// "current_hp"/"current_atk"/"current_rhp". Skill levels follow the god level through
    /// ServerSetingDefaultValue.GodSkillActiveDataMapping.
    /// </summary>
    public class GodSerializedData : GodBaseInfo
    {
        public string SerialId;
        public string UserID;
        /// <summary>
        /// Starts at 1 so that SkillLevels and the stat curve have a level before any node gives
        /// "level".
        /// </summary>
        public SecretInt currentLv = 1;
        /// <summary>
        /// Set equal to CurrentHP at the end of each setupData that reaches the stat step.
        /// </summary>
        public SecretInt FullHP = 1;
        public SecretInt CurrentHP = 1;
        public SecretInt RecoveryHP = 0;
        public SecretInt Attack = 0;
        /// <summary>
        /// Kept until a node gives "star_id"; setupData reads its AbilityAddition when it computes
        /// stats.
        /// </summary>
        public GodStarData starData = new GodStarData(-1, 0f);
        public List<SkillInfo_v2> ActiveSkills = new List<SkillInfo_v2>();
        public SkillInfo_v2 PassiveSkill;

        public GodSerializedData(JSONNode node)
            : base(node)
        {
        }

        public override void setupData(JSONNode node = null)
        {
            base.setupData(node);
            // A missing node or a JSON null keeps only what base.setupData read; none of the
            // fields below change.
            if (node == null || node.Value == "null")
            {
                return;
            }
            GodBaseInfo baseInfo;
            // The baseInfo != this test skips the copy when this object is itself the entry stored
            // for pet_id. A missing dictionary or an unknown id keeps what the base read.
            if (ServerSettingManager.Instance.dict_AllGodBaseInfo != null
                && ServerSettingManager.Instance.dict_AllGodBaseInfo.TryGetValue(pet_id, out baseInfo)
                && baseInfo != this)
            {
                importBaseInfo(baseInfo);
            }
            if (node["pet_god_serial_id"] != null) SerialId = node["pet_god_serial_id"].Value;
            if (node["user_id"] != null) UserID = node["user_id"].Value;
            if (node["level"] != null) currentLv.Value = node["level"].AsInt;
            if (node["star_spirit"] != null)
            {
                starSoul = node["star_spirit"].AsInt;
                // Raised only when the node carries "star_spirit", so observers of petInfoChange
                // see the new starSoul.
                petInfoChange.OnNext(true);
            }
            // A JSON null "star_id" keeps the previous starData. An id missing from
            // GodStarDataMapping gets a GodStarData built from the id, with 0f as its second
            // argument.
            if (node["star_id"] != null && node["star_id"].Value != "null")
            {
                GodStarData star;
                int starId = node["star_id"].AsInt;
                starData = ServerSetingDefaultValue.GodStarDataMapping.TryGetValue(starId, out star) ? star : new GodStarData(starId, 0f);
            }
            // Only when no serial id is set yet, either from this node or from an earlier setup,
            // pet_id is used as SerialId.
            if (SerialId == null)
            {
                SerialId = pet_id;
            }
            // Skills load after "level" is read, because LoadSkills picks skill levels from
            // currentLv.
            LoadSkills(node);

            // When "current_hp" is present, "current_atk" and "current_rhp" are read with it and
            // no curve is computed.
            if (node["current_hp"] != null)
            {
                CurrentHP.Value = node["current_hp"].AsInt;
                Attack.Value = node["current_atk"].AsInt;
                RecoveryHP.Value = node["current_rhp"].AsInt;
            }
            else
            {
                // Example: an AbilityAddition of 0.1 gives 1.1, so a curve HP of 1000 becomes
                // 1100. The int cast drops fractions, so 1234.9 becomes 1234. 200 is passed as the
                // top level of the curve.
                float addition = 1f + starData.AbilityAddition;
                CurrentHP.Value = (int)(CalcAbility(base_hp, max_hp, currentLv, HP_growth, 200) * addition);
                Attack.Value = (int)(CalcAbility(base_atk, max_atk, currentLv, ATK_growth, 200) * addition);
                RecoveryHP.Value = (int)(CalcAbility(base_rhp, max_rhp, currentLv, RHP_growth, 200) * addition);
            }
            // Both branches end here, so a god set up from a node starts with CurrentHP equal to
            // FullHP.
            FullHP.Value = CurrentHP.Value;
        }

        /// <summary>
        /// Copies the kind's name, rarity, clans, properties, stat curves, star, skill cost and
        /// material type, which the stat and level-up code below reads.
        /// </summary>
        void importBaseInfo(GodBaseInfo baseInfo)
        {
            Name = baseInfo.Name;
            rarity = baseInfo.rarity;
            ClanList = baseInfo.ClanList;
            PropertyList = baseInfo.PropertyList;
            ExpType = baseInfo.ExpType;
            base_hp = baseInfo.base_hp;
            base_atk = baseInfo.base_atk;
            base_rhp = baseInfo.base_rhp;
            max_hp = baseInfo.max_hp;
            max_atk = baseInfo.max_atk;
            max_rhp = baseInfo.max_rhp;
            HP_growth = baseInfo.HP_growth;
            ATK_growth = baseInfo.ATK_growth;
            RHP_growth = baseInfo.RHP_growth;
            defaultStar = baseInfo.defaultStar;
            skillConsum = baseInfo.skillConsum;
            levelMaterialType = baseInfo.levelMaterialType;
        }

        /// <summary>
        /// "active_skills_id" (one id or a list) and "passive_skills_id"; each at the level that
        /// the god's level gives (the last GodSkillActiveDataMapping key not above it).
        /// </summary>
        void LoadSkills(JSONNode node)
        {
            GodSkillActiveData levels = SkillLevels();
            if (node["active_skills_id"] != null)
            {
                // A fresh list replaces the earlier active skills only when the node names some;
                // without the key, the previous list stays.
                ActiveSkills = new List<SkillInfo_v2>();
                // AsArray is null for a single id, which the else branch reads as one int.
                JSONArray ids = node["active_skills_id"].AsArray;
                if (ids != null)
                {
                    foreach (JSONNode id in ids)
                    {
                        AddSkill(ActiveSkills, id.AsInt, levels.activeSkillLevel, node);
                    }
                }
                else
                {
                    AddSkill(ActiveSkills, node["active_skills_id"].AsInt, levels.activeSkillLevel, node);
                }
            }
            if (node["passive_skills_id"] != null)
            {
                List<SkillInfo_v2> passive = new List<SkillInfo_v2>();
                JSONArray ids = node["passive_skills_id"].AsArray;
                // Only the first id of a passive list is used.
                AddSkill(passive, ids != null ? ids[0].AsInt : node["passive_skills_id"].AsInt, levels.passiveSkillLevel, node);
                // PassiveSkill becomes null when the id is 0 or less, because AddSkill then adds
                // nothing.
                PassiveSkill = passive.Count > 0 ? passive[0] : null;
            }
        }

        static void AddSkill(List<SkillInfo_v2> list, int id, int level, JSONNode node)
        {
            // Ids of 0 or below are skipped, so they add no skill.
            if (id <= 0)
            {
                return;
            }
            // Example: mapping level 3 becomes 2, and level 1 or 0 becomes 0.
            int lv = System.Math.Max(0, level - 1);
            // When FromFile returns null, a SkillInfo_v2 built from the id alone is added instead.
            list.Add(SkillInfo_v2.FromFile(id, lv) ?? new SkillInfo_v2(id));
        }

        GodSkillActiveData SkillLevels()
        {
            // Returned as is when no mapping key is at or below currentLv.
            GodSkillActiveData result = new GodSkillActiveData(0, 1, 1);
            int best = int.MinValue;
            // Scans the whole mapping instead of relying on key order. Example: keys 1, 10 and 30
            // with currentLv 25 pick key 10.
            foreach (KeyValuePair<int, GodSkillActiveData> pair in ServerSetingDefaultValue.GodSkillActiveDataMapping)
            {
                if (pair.Key <= currentLv && pair.Key > best)
                {
                    best = pair.Key;
                    result = pair.Value;
                }
            }
            return result;
        }

        /// <summary>The top level of the god's level-up areas (its current level without any).</summary>
        public int maxLv
        {
            get
            {
                // Starting from currentLv keeps the result at or above the current level, even
                // when there are no areas.
                int max = currentLv;
                foreach (GodLevelUpAreaData area in GodLevelAreaDataGenerator.SharedGenerator.GetAreas(pet_id))
                {
                    if (area.ToLevel > max)
                    {
                        max = area.ToLevel;
                    }
                }
                return max;
            }
        }

        /// <summary>The level-up area that holds the next level, or null at the top.</summary>
        public GodLevelUpAreaData AreaData
        {
            get
            {
                // Example: at currentLv 10 with areas 1–10 and 11–20, next is 11 and the second
                // area is returned. The first area in GetAreas order that holds next wins.
                int next = currentLv + 1;
                foreach (GodLevelUpAreaData area in GodLevelAreaDataGenerator.SharedGenerator.GetAreas(pet_id))
                {
                    if (area.FromLevel <= next && next <= area.ToLevel)
                    {
                        return area;
                    }
                }
                return null;
            }
        }

        /// <summary>The materials each level of this god takes.</summary>
        public GodLevelUpMaterialTypeSetting LevelUpMaterialTypeSetting
        {
            // Looks the setting up by levelMaterialType, so it follows the kind copied in
            // importBaseInfo.
            get { return GodLevelAreaDataGenerator.SharedGenerator.getMaterialTypeSetting(levelMaterialType); }
        }

        /// <summary>
        /// ATK, HP and recovery at each level from 0 to maxLv (index = level), on the kind's curve
        /// without the star's addition; Utility.ValueGap turns them into per-level gains.
        /// </summary>
        public void CalcAbilityTable(out List<int> atk, out List<int> hp, out List<int> rhp)
        {
            atk = new List<int>();
            hp = new List<int>();
            rhp = new List<int>();
            int top = maxLv;
            // Index equals level, so a maxLv of 3 yields four entries, 0 to 3.
            for (int level = 0; level <= top; level++)
            {
                // Level 0 is computed as level 1, so entries 0 and 1 are equal.
                int lv = System.Math.Max(1, level);
                atk.Add(CalcAbility(base_atk, max_atk, lv, ATK_growth, 200));
                hp.Add(CalcAbility(base_hp, max_hp, lv, HP_growth, 200));
                rhp.Add(CalcAbility(base_rhp, max_rhp, lv, RHP_growth, 200));
            }
        }
    }
}
