/*
 * Builds a battle pet from a server JSON node and works out its combat stats. setupData reads
 * identity, flags, rewards, star and quality entries and skill lists. It then copies the pet's
 * template from ServerSettingManager through importBaseInfo before computing HP, attack and
 * recovery, so that order must hold. The LoadSkill overloads turn the node's id, level and
 * cooldown fields into SkillInfo_v2 objects, and ResetPassive restores the passive skills saved
 * during setup. The team, explore, level-cap and experience helpers read global player and
 * settings state at call time, and IsTeamPet recomputes its flag from the teams on each read.
 */
namespace GameEngine_Pet
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using GameEngine_Pet.Skill;
    using SimpleJSON;
    using UnityEngine;

    // Token: 0x02000080 RID: 128
    public class PetSerializedData_v2 : CharacterBaseInfo_v2
    {
        // Token: 0x02000081 RID: 129
        public enum AttackType
        {
            // Token: 0x04000372 RID: 882
            Melee,
            // Token: 0x04000373 RID: 883
            Ranged,
            // Token: 0x04000374 RID: 884
            All
        }
        // Token: 0x04000378 RID: 888
        public string           SerialId;
        // Token: 0x04000379 RID: 889
        public string           UserID;
        // Token: 0x0400037A RID: 890
        public long             EXP;

        /// <summary>
        /// setupData or ResetInitialStat write CurrentHP, Attack and RecoveryHP, and FullHP is kept
        /// at least as high as CurrentHP. RemainHP is only set from the node's "current_hp".
        /// </summary>
        public SecretInt        FullHP        = 1;
        public SecretInt        CurrentHP     = 1;
        public SecretInt        RemainHP      = 1;
        public SecretInt        RecoveryHP    = 0;
        public SecretInt        Attack        = 0;
        // Token: 0x0400037C RID: 892
        public double           MaxHP;
        // Token: 0x0400037D RID: 893
        public int              currentLv = 1;
        // Token: 0x0400037E RID: 894
        public float            MaxAttack;
        // Token: 0x0400037F RID: 895
        public AttackType       attackType;
        // Token: 0x04000380 RID: 896
        public UserGlyph[]      equipedGlyph    = new UserGlyph[5];
        // Token: 0x04000381 RID: 897
        public UserGlyph[]      pvpEquipedGlyph = new UserGlyph[5];
        // Token: 0x04000382 RID: 898
        public int              pvp_glyph_set_lv;
        // Token: 0x04000383 RID: 899
        public int              pve_glyph_set_lv;

        /// <summary>
        /// Both start at 1, and setupData writes the same "cd" value into each, so a freshly loaded
        /// pet starts with its cooldown at the maximum.
        /// </summary>
        public SecretInt           AttackCD            = 1;
        public SecretInt           AttackMaxCd         = 1;
        /// <summary>
        /// Stays -1 unless the node carries a "sort" value.
        /// </summary>
        public int                 standPositionIndex  = -1;
        public bool                IsGodPet;

        // Token: 0x0400038A RID: 906
        public List<SkillInfo_v2> SolidSkill = new List<SkillInfo_v2>();
        // Token: 0x0400038C RID: 908
        public List<SkillInfo_v2> ActiveSkills = new List<SkillInfo_v2>();
        // Token: 0x0400038B RID: 907
        public List<SkillInfo_v2> PassiveSkills = new List<SkillInfo_v2>();
        // Token: 0x0400038D RID: 909
        private List<SkillInfo_v2> OriPassiveSkills = new List<SkillInfo_v2>();
        // Token: 0x0400038E RID: 910
        public List<SkillInfo_v2> PvpSkills = new List<SkillInfo_v2>();

        public int                 friendMaxLv;

        // Token: 0x04000390 RID: 912
        public bool                IsBoss;
        // Token: 0x04000391 RID: 913
        public bool                canTransform;
        // Token: 0x04000392 RID: 914
        public bool                IsGiant;
        // Token: 0x04000393 RID: 915
        public bool                withEntry;

        // Token: 0x04000394 RID: 916
        public List<RewardData>    RewardList;
        // Token: 0x04000396 RID: 918
        public int                 starId;
        // Token: 0x04000397 RID: 919
        public int                 qualityId;
        // Token: 0x04000398 RID: 920
        public PetStarData         starData;


        // Token: 0x04000399 RID: 921
        protected PetQualityData   qualityData;
        // Token: 0x0400039B RID: 923
        protected PlayerBattleTeam teamData;
        // Token: 0x0400039A RID: 922
        private bool               teamPet = false;
        // Token: 0x0400039C RID: 924
        public bool                isFriendPet;

        // Token: 0x1700012F RID: 303
        // (get) Token: 0x0600089E RID: 2206
        public int maxLv
        {
            // Raises the player's level to at least 10 and then caps it at pet_level_limit. For
            // example, level 5 gives 10, and level 95 with a limit of 80 gives 80; if the limit is
            // below 10 the limit wins because it is applied last.
            get
            {
                int pLv = MainGameController.RunningGame.playerInfo.Level;
                if (pLv <= 10)
                    pLv = 10;
                if (pLv > ServerSettingManager.Instance.pet_level_limit)
                    pLv = ServerSettingManager.Instance.pet_level_limit;
                return pLv;
            }
        }

        // Token: 0x17000130 RID: 304
        // (get) Token: 0x06000899 RID: 2201 RVA: 0x0000C200 File Offset: 0x0000A400
        // (set) Token: 0x0600089A RID: 2202 RVA: 0x0000C208 File Offset: 0x0000A408
        public PetQualityData QualityData
        {
            get
            {
                return this.qualityData;
            }

            set
            {
                this.qualityData = value.Clone();
            }
        }

        // Token: 0x17000132 RID: 306
        // (get) Token: 0x0600089C RID: 2204 RVA: 0x0000B56A File Offset: 0x0000976A
        // (set) Token: 0x0600089D RID: 2205 RVA: 0x0000B572 File Offset: 0x00009772
        public virtual PlayerBattleTeam TeamData
        {
            get
            {
                return this.teamData;
            }

            set
            {
                this.teamData = value;
            }
        }

        // Token: 0x17000136 RID: 310
        // (get) Token: 0x060008A0 RID: 2208
        public bool IsTeamPet
        {
            // Scans every player battle team and then the PVP tower team, and a match sets the
            // cached flag true. The flag is cleared before the scan, so a pet no longer in any
            // team reads false.
            get
            {
                this.teamPet = false;
                foreach (PlayerBattleTeam playerBattleTeam in MainGameController.RunningGame.playerInfo.battleTeams)
                {
                    if (playerBattleTeam.HasPet(this.SerialId))
                    {
                        this.teamPet = true;
                    }
                }

                if (PVPTowerManager.instance.playerTeam.HasPet(this.SerialId))
                {
                    this.teamPet = true;
                }

                return this.teamPet;
            }

            set
            {
                this.teamPet = value;
            }
        }

        // Token: 0x17000137 RID: 311
        // (get) Token: 0x060008A1 RID: 2209
        public bool IsExplorePet
        {
            get
            {
                // Only pets owned by the current player count, and only team index 7 is checked;
                // with seven or fewer teams the result is false.
                if (this.UserID == MainGameController.RunningGame.playerInfo.UserID)
                {
                    PlayerBattleTeam playerBattleTeam = null;
                    if (MainGameController.RunningGame.playerInfo.battleTeams.Count > 7)
                    {
                        playerBattleTeam = MainGameController.RunningGame.playerInfo.battleTeams[7];
                    }

                    if (playerBattleTeam != null && playerBattleTeam.HasPet(this.SerialId))
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        // Token: 0x060008A5 RID: 2213 RVA: 0x0000C588 File Offset: 0x0000A788
        // Token: 0x060008A6 RID: 2214 RVA: 0x0000C5D8 File Offset: 0x0000A7D8
        private int calFinalPetValueByLevel(int targetLevel, int levelLimit, float baseValue, float maxValue, float growth_parameter)
        {
            return (int) Math.Round(baseValue + (maxValue - baseValue) * Math.Pow((1f * (targetLevel - 1)) / (levelLimit - 1), growth_parameter));
        }

        // Token: 0x060008A7 RID: 2215 RVA: 0x0000C3D8 File Offset: 0x0000A5D8
        public PetSerializedData_v2()
            : base(null)
        {
        }

        // Token: 0x060008A8 RID: 2216 RVA: 0x0000C5E5 File Offset: 0x0000A7E5
        public PetSerializedData_v2(JSONNode petDataNode)
            : base(petDataNode)
        {
        }

        // Token: 0x060008A9 RID: 2217 RVA: 0x0000C600 File Offset: 0x0000A800
        public override void setupData(JSONNode petDataNode = null)
        {
            // Any exception while parsing is caught below, so a bad node keeps the fields written
            // before the failure and shows an alert instead of propagating.
            try
            {
                base.setupData(petDataNode);
                // The "null" string check covers a JSON null literal. In either empty case only
                // the base setup has run and nothing else changes.
                if (petDataNode != null && petDataNode.Value != "null")
                {
                    if (petDataNode["pet_serial_id"] != null)
                    {
                        this.SerialId = petDataNode["pet_serial_id"].Value;
                    }

                    // rarity and collectType keep their previous values when pet_id is not in the
                    // template table.
                    this.pet_id = petDataNode["pet_id"].Value;
                    if (ServerSettingManager.Instance.dict_AllPetBaseInfo.ContainsKey(this.pet_id))
                    {
                        this.rarity = ServerSettingManager.Instance.dict_AllPetBaseInfo[this.pet_id].rarity;
                        this.collectType = ServerSettingManager.Instance.dict_AllPetBaseInfo[this.pet_id].collectType;
                    }

                    this.UserID = petDataNode["user_id"].Value;
                    this.IsBoss = petDataNode["is_boss"].AsBool;
                    if (petDataNode["is_scale_up"] != null)
                    {
                        this.IsGiant = petDataNode["is_scale_up"].AsBool;
                    }

                    if (petDataNode["is_special_appear"] != null)
                    {
                        this.withEntry = petDataNode["is_special_appear"].AsBool;
                    }

                    // attack_range from the node wins, and otherwise the pet config's attackType
                    // is cast. With neither, the previous value stays, which is Melee on a new
                    // object.
                    if (petDataNode["attack_range"] != null)
                    {
                        this.attackType = (AttackType) petDataNode["attack_range"].AsInt;
                    }
                    else if (PetConfigManager.instance.GetPetConfigData(this.pet_id) != null)
                    {
                        this.attackType = (AttackType) PetConfigManager.instance.GetPetConfigData(this.pet_id).attackType;
                    }

                    if (petDataNode["cd"] != null)
                    {
                        this.AttackMaxCd.Value = petDataNode["cd"].AsInt;
                        this.AttackCD.Value = petDataNode["cd"].AsInt;
                    }

                    // reward
                    if (petDataNode["reward"] != null && petDataNode["reward"].AsArray != null)
                    {
                        // RewardList is only created when a reward array exists; otherwise it
                        // keeps its previous value, null on a new object.
                        this.RewardList = new List<RewardData>();
                        foreach (JSONNode rewardNode in petDataNode["reward"].AsArray)
                        {
                            RewardData tRewardData = new RewardData(rewardNode);
                            this.RewardList.Add(tRewardData);
                        }
                    }

                    if (petDataNode["sort"] != null)
                    {
                        this.standPositionIndex = petDataNode["sort"].AsInt;
                    }

                    // star_id must be a key of PetStarDataDict, or the lookup throws and the catch
                    // below ends the setup.
                    if (petDataNode["star_id"] != null && !petDataNode["star_id"].Value.Equals("null"))
                    {
                        int tempStarID = petDataNode["star_id"].AsInt;
                        this.starId   = tempStarID;
                        this.starData = ServerSettingManager.Instance.PetStarDataDict[tempStarID].Clone();
                    }

                    // The lists are cleared first, so calling setupData again on the same object
                    // replaces the skills instead of appending duplicates.
                    this.SolidSkill.Clear();
                    this.PassiveSkills.Clear();
                    this.OriPassiveSkills.Clear();
                    this.ActiveSkills.Clear();
                    this.PvpSkills.Clear();

                    this.ActiveSkills.AddRange(this.LoadSkill(petDataNode, SkillType.Active));
                    this.SolidSkill.AddRange(this.LoadSkill(petDataNode, SkillType.Solid1));
                    this.SolidSkill.AddRange(this.LoadSkill(petDataNode, SkillType.Solid2));
                    this.PassiveSkills.AddRange(this.LoadSkill(petDataNode, SkillType.Passive));
                    // This is a separate list holding the same skill objects, so later adds or
                    // removes on PassiveSkills leave this snapshot intact for ResetPassive.
                    this.OriPassiveSkills = new List<SkillInfo_v2>(this.PassiveSkills);
                    this.PvpSkills.AddRange(this.LoadSkill(petDataNode, SkillType.PVP));

                    this.currentLv = petDataNode["level"].AsInt;
                    this.EXP       = petDataNode["exp"].AsLong;

                    // A missing or "null" quality falls back to entry 0 while qualityId keeps its
                    // value. qualityData must be set before importBaseInfo, because that method
                    // writes its MaterialList.
                    if (petDataNode["quality"] != null && !petDataNode["quality"].Value.Equals("null"))
                    {
                        int tempQualityId = petDataNode["quality"].AsInt;
                        this.qualityId   = tempQualityId;
                        this.qualityData = ServerSetingDefaultValue.PetQualityDataMapping[tempQualityId].Clone();
                    }
                    else
                    {
                        this.qualityData = ServerSetingDefaultValue.PetQualityDataMapping[0].Clone();
                    }

                    // A drop in star spirit raises the prompt only when charPromptRoot has exactly
                    // one child, and a rise only when it does not. The comparison uses the old
                    // starSoul, so it must run before the assignment, and petInfoChange publishes
                    // true whenever the field is present.
                    if (petDataNode["star_spirit"] != null)
                    {
                        bool IsShowPetSpiritPromptEvent = false;
                        if (this.starSoul > petDataNode["star_spirit"].AsInt && MainSceneController.Instance != null)
                        {
                            if (MainSceneController.Instance.charPromptRoot.transform.childCount == 1)
                                IsShowPetSpiritPromptEvent = true;
                        }
                        else if (this.starSoul < petDataNode["star_spirit"].AsInt && MainSceneController.Instance != null)
                        {
                            if (MainSceneController.Instance.charPromptRoot.transform.childCount != 1)
                                IsShowPetSpiritPromptEvent = true;
                        }

                        this.starSoul = petDataNode["star_spirit"].AsInt;
                        petInfoChange.OnNext(true);

                        if (IsShowPetSpiritPromptEvent)
                            MainSceneController.Instance.CheckCharactorPrompts(true, true, this.pet_id);
                    }

                    if (petDataNode["create_time"] != null)
                    {
                        // Convert.ToDateTime parses with the current culture, and a malformed
                        // string throws and lands in the catch.
                        this.create_time = Convert.ToDateTime(petDataNode["create_time"].Value);
                    }

                    if (petDataNode["last_update_time"] != null)
                    {
                        this.last_update_time = Convert.ToDateTime(petDataNode["last_update_time"].Value);
                    }

                    // Without a pet_serial_id, the id is pet_id followed by this object's hash
                    // code; for example, pet 1203 with hash 4567 gives "12034567".
                    if (this.SerialId == null)
                    {
                        this.SerialId = this.pet_id.ToString() + this.GetHashCode();
                    }

                    // Template values such as base, max and growth numbers and ClanList are copied
                    // here, and the stat formula below depends on them.
                    if (ServerSettingManager.Instance.dict_AllPetBaseInfo.ContainsKey(this.pet_id))
                    {
                        this.importBaseInfo(ServerSettingManager.Instance.dict_AllPetBaseInfo[this.pet_id]);
                    }

                    // Uses the same formula as ResetInitialStat, but only when both star and
                    // quality data exist; otherwise the stats come straight from the node.
                    if (this.starData != null && this.QualityData != null)
                    {
                        float tempHP, tempATK, tempRHP;
                        int   qualityExtra = 0;
                        int[] tQualityMappingValue;

                        tempATK = CharacterBaseInfo_v2.CalcAbility(this.base_atk, this.max_atk, this.currentLv, this.ATK_growth, 200);
                        tempHP = CharacterBaseInfo_v2.CalcAbility(this.base_hp, this.max_hp, this.currentLv, this.HP_growth, 200);
                        tempRHP = CharacterBaseInfo_v2.CalcAbility(this.base_rhp, this.max_rhp, this.currentLv, this.RHP_growth, 200);
                        
                        // The multiplier is 1 plus both additions; for example, quality 0.1 and
                        // star 0.2 give 1.3. The star addition is looked up again by ID in
                        // PetStarDataDict rather than read from the cloned starData.
                        float tempStarC = 1 + this.QualityData.AbilityAddition + (float) ServerSettingManager.Instance.PetStarDataDict[this.starData.ID].AbilityAddition;

                        tQualityMappingValue = ServerSetingDefaultValue.PetQualityExtraValueMapping[this.rarity];
                        // Adds the rarity's mapping entries at indices 0 through QualityData.Id.
                        // With entries {0, 50, 80, 120} and Id 2, qualityExtra is 130.
                        for (int i = 0; i < tQualityMappingValue.Length; i++)
                            if (this.QualityData.Id >= i)
                                qualityExtra += tQualityMappingValue[i];

                        // The first clan's proportions split qualityExtra among HP, attack and
                        // recovery, and with no clan each gets a third. Example: tempHP 1000.7
                        // truncates to 1000; (2,1,1) gives 130*2/4 = 65; (1000+65)*1.3 = 1384.5,
                        // which floors to 1384.
                        Vector3 tMulti = this.ClanList.Count > 0 ? ServerSetingDefaultValue.PetQualityExtraValueProportionMapping[this.ClanList[0].ID] : Vector3.one;
                        float   divide = tMulti.x + tMulti.y + tMulti.z;
                        this.CurrentHP.Value  = Mathf.FloorToInt(((int) tempHP  + qualityExtra * tMulti.x / divide) *  tempStarC);
                        this.Attack.Value     = Mathf.FloorToInt(((int) tempATK + qualityExtra * tMulti.y / divide) *  tempStarC);
                        this.RecoveryHP.Value = Mathf.FloorToInt(((int) tempRHP + qualityExtra * tMulti.z / divide) *  tempStarC);
                    }
                    else if (petDataNode["current_hp"] != null)
                    {
                        this.CurrentHP.Value  = petDataNode["current_hp"].AsInt;
                        this.RemainHP.Value   = petDataNode["current_hp"].AsInt;
                        this.Attack.Value     = petDataNode["current_atk"].AsInt;
                        this.RecoveryHP.Value = petDataNode["current_rhp"].AsInt;
                    }
                    else
                    {
                        // This fallback reads flat "lv", "hp" and "atk" keys, and RecoveryHP keeps
                        // its prior value.
                        if (petDataNode["lv"] != null)
                            this.currentLv  = petDataNode["lv"].AsInt;
                        if (petDataNode["hp"] != null)
                            this.CurrentHP.Value = petDataNode["hp"].AsInt;
                        if (petDataNode["atk"] != null)
                            this.Attack.Value = petDataNode["atk"].AsInt;
                    }

                    // FullHP is never below CurrentHP. With current 900, a full_hp of 1200 gives
                    // 1200 and a full_hp of 800 gives 900.
                    int fullHP = (int)this.CurrentHP;
                    if (petDataNode["full_hp"] != null)
                        fullHP = Mathf.Max(fullHP, petDataNode["full_hp"].AsInt);
                    this.FullHP.Value = fullHP;
                }
            }
            catch (Exception ex)
            {
                // Dismissing the dialog with OK taps the back button.
                Utility.ShowAlertMessageBox("", Localization.Get("ConfigDataError(P)"), "OK", delegate()
                {
                    PagesManager.TapBackButton();
                }, NGUIText.Alignment.Center);

                return;
            }
        }

        /// <summary>
        /// 根據目前角色升階與星等的值重算初始值
        /// </summary>
        public void ResetInitialStat()
        {
            float tempHP,   tempATK,   tempRHP;
            int   qualityExtra = 0;
            int[] tQualityMappingValue;

            // starData and QualityData must both be non-null here, since both are dereferenced;
            // setupData leaves them set whenever star and quality data were present.
            tempATK = CharacterBaseInfo_v2.CalcAbility(this.base_atk, this.max_atk, this.currentLv, this.ATK_growth, 200);
            tempHP  = CharacterBaseInfo_v2.CalcAbility(this.base_hp , this.max_hp , this.currentLv, this.HP_growth , 200);
            tempRHP = CharacterBaseInfo_v2.CalcAbility(this.base_rhp, this.max_rhp, this.currentLv, this.RHP_growth, 200);

            float tempStarC = 1 + this.QualityData.AbilityAddition + (float) ServerSettingManager.Instance.PetStarDataDict[starData.ID].AbilityAddition;

            tQualityMappingValue = ServerSetingDefaultValue.PetQualityExtraValueMapping[this.rarity];
            for (int i = 0; i < tQualityMappingValue.Length; i++)
                if (this.QualityData.Id >= i)
                    qualityExtra += tQualityMappingValue[i];

            Vector3 tMulti = this.ClanList.Count > 0 ? ServerSetingDefaultValue.PetQualityExtraValueProportionMapping[this.ClanList[0].ID] : Vector3.one;
            float   divide = tMulti.x + tMulti.y + tMulti.z;
            this.CurrentHP.Value  = Mathf.FloorToInt(((int) tempHP  + qualityExtra * tMulti.x / divide) *  tempStarC);
            this.Attack.Value     = Mathf.FloorToInt(((int) tempATK + qualityExtra * tMulti.y / divide) *  tempStarC);
            this.RecoveryHP.Value = Mathf.FloorToInt(((int) tempRHP + qualityExtra * tMulti.z / divide) *  tempStarC);
            // Unlike setupData, FullHP ignores any server full_hp, and RemainHP is left as it was.
            this.FullHP.Value     = this.CurrentHP.Value;
        }

        /// <summary>
        /// 將角色被動技能恢復到原有狀態
        /// </summary>
        public void ResetPassive()
        {
            // Restores a fresh copy of the snapshot taken in setupData, so later edits to
            // PassiveSkills still never reach the snapshot.
            PassiveSkills = new List<SkillInfo_v2>(OriPassiveSkills);
        }

        // Token: 0x06000B2E RID: 2862 RVA: 0x0000E58C File Offset: 0x0000C78C
        public static JSONNode SkillFromFile(int id, int lv = 0)
        {
            // Reads the encrypted settings file for skill id and returns the entry keyed lv+1, so
            // lv is zero-based: lv 0 reads key "1". Empty or missing text returns null.
            string valueJson = AssetsManager.LoadEncryptedJsonFile(string.Format("{0}/settings/temp_skills_settings/temp_skills_settings_{1}.puzzlerpg", Config.PersistentAssetsDirectory , id), ThreadSave._key, ThreadSave._iv);
            if (!string.IsNullOrEmpty(valueJson))
            {
                return JSON.Parse(valueJson)[(lv + 1).ToString()];
            }
            return null;
        }

        // Token: 0x06000B2F RID: 2863 RVA: 0x0000E5CC File Offset: 0x0000C7CC
        private bool LoadSkill(JSONNode node, int idx, string sid, string slv, string scd, out int id, out int lv, out int cd)
        {
            // The outs are reset to 0 so a missing field reads as zero. Returning false when id is
            // 0 is what ends the caller's loop.
            id = 0;
            lv = 0;
            cd = 0;
            if (node[sid] != null)
            {
                // 指定技能模式
                JSONArray skillIds = node[sid].AsArray;
                // An array gives one id per index. A scalar counts only for index 0, so from index
                // 1 on the id stays 0 and the loop stops.
                if (skillIds != null)
                {
                    id = skillIds[idx].AsInt;
                }
                else if(idx == 0)
                {
                    id = node[sid].AsInt;
                }
            }

            if (node[slv] != null)
            {
                JSONArray tMulti = node[slv].AsArray;
                // Server levels are one-based and are stored zero-based, so "3" becomes 2. An
                // unparsable value leaves lv at 0.
                if (int.TryParse(tMulti != null ? tMulti[idx].Value : node[slv].Value , out lv))
                {
                    lv -= 1;
                }
            }

            // A level of 0 or less, such as a server level of 1 or none at all, takes the star ID
            // instead, and any negative value is then clamped to 0.
            if (lv <= 0 && this.starData != null)
            {
                lv = this.starData.ID;
            }

            if (lv < 0)
            {
                lv = 0;
            }

            // A scalar cooldown applies to every index, while an array gives one cooldown per
            // index.
            if (node[scd] != null)
            {
                JSONArray skillCds = node[scd].AsArray;
                if (skillCds != null)
                {
                    cd = skillCds[idx].AsInt;
                }else{
                    cd = node[scd].AsInt;
                }
            }

            return id > 0;
        }

        // Token: 0x06000B30 RID: 2864 RVA: 0x0000E680 File Offset: 0x0000C880
        public IEnumerable<SkillInfo_v2> LoadSkill(JSONNode node, SkillType type)
        {
            // This is a lazy iterator, so nothing runs until it is enumerated; setupData
            // enumerates it at once through AddRange.
            int id = 0;  // 技能ID
            int lv = 0;  // 技能等級
            int cd = 0;  // 冷卻時間

            // 資料來源
            var    nid  = string.Empty;
            var    scd  = string.Empty;
            var    slv  = string.Empty;
            var    sid  = string.Empty;
            
            // 判斷技能類型
            switch (type)
            {
                case SkillType.Active:
                {
                    nid  = "active_skills";
                    sid  = "active_skills_id";
                    slv  = "active_skills_lv";
                    scd  = "active_skills_cd";
                    break;
                }
                case SkillType.Passive:
                {
                    nid  = "passive_skills";
                    sid  = "passive_skills_id";
                    slv  = "passive_skills_lv";
                    scd  = "passive_skills_cd";
                    break;
                }
                case SkillType.PVP:
                {
                    nid  = "pvp_active_skills";
                    sid  = "pvp_active_skills_id";
                    slv  = "pvp_active_skills_lv";
                    scd  = "pvp_active_skills_cd";
                    break;
                }
                case SkillType.Solid1:
                {
                    nid  = "solid_passive";
                    sid  = "solid_passive_skills_id";
                    slv  = "solid_passive_skills_lv";
                    scd  = "solid_passive_skills_cd";
                    break;
                }
                case SkillType.Solid2:
                {
                    nid  = "solid_passive_2";
                    sid  = "solid_passive_skills_id_2";
                    slv  = "solid_passive_skills_lv_2";
                    scd  = "solid_passive_skills_cd_2";
                    break;
                }
            }

            int idx = 0;
            bool done = false;
            // Walks indices until the private LoadSkill finds no id. Example: ids [101,102] with
            // levels [3,1] give skill 101 at lv 2, then skill 102 at lv 0 or the star ID, and
            // index 2 ends the loop.
            do
            {
                SkillInfo_v2 info = null;
                if (node != null)
                {
                    if (this.LoadSkill(node, idx, sid, slv, scd, out id, out lv, out cd))
                    {
                        // The skill file wins, then the skill settings' entry, and FromJson on the
                        // whole node is the fallback.
                        info = (SkillInfo_v2.FromFile(id, lv) ?? SkillInfo_v2.FromSettings(id, lv) ?? SkillInfo_v2.FromJson(node, lv));
                    }
                    else
                    {
                        // When an index has no id, the nid list is tried once at the lv left by
                        // the failed read, and the loop ends either way.
                        if (info == null && node[nid] != null && node[nid][lv] != null)
                        {
                            info = SkillInfo_v2.FromJson(node[nid][lv], lv);
                            done = true;
                        }
                        else
                        {
                            done = true;
                        }
                    }
                }
                if (info != null)
                {
                    info.PetSkillType = type;
                    // A positive server cooldown overwrites both cd and cdMax, while zero keeps
                    // the skill's own values.
                    if (cd > 0)
                    {
                        info.cd.Value    = info.cdMax.Value = cd;
                    }
                    yield return info;
                }
                idx++;
            }
            while (!done);
            yield break;
        }

        // Token: 0x060008B4 RID: 2228 RVA: 0x0000C6D4 File Offset: 0x0000A8D4
        private void importBaseInfo(CharacterBaseInfo_v2 baseInfo)
        {
            // A null baseInfo does nothing. MaterialList is generated last because the generator
            // receives this pet and should see the copied fields; qualityData must already be set.
            if (baseInfo != null)
            {
                this.Name          = baseInfo.Name;
                this.ClanList      = baseInfo.ClanList;
                this.PropertyList  = baseInfo.PropertyList;
                this.ExpType       = baseInfo.ExpType;
                this.HP_growth     = baseInfo.HP_growth;
                this.ATK_growth    = baseInfo.ATK_growth;
                this.RHP_growth    = baseInfo.RHP_growth;
                this.base_hp       = baseInfo.base_hp;
                this.base_atk      = baseInfo.base_atk;
                this.base_rhp      = baseInfo.base_rhp;
                this.max_hp        = baseInfo.max_hp;
                this.max_atk       = baseInfo.max_atk;
                this.max_rhp       = baseInfo.max_rhp;
                this.qualityType   = baseInfo.qualityType;
                this.evolve_itemID1 = baseInfo.evolve_itemID1;
                this.evolve_itemID2 = baseInfo.evolve_itemID2;
                this.clan_set      = baseInfo.clan_set;
                this.defaultStar   = baseInfo.defaultStar;
                this.qualityData.MaterialList = PetQualityMaterialGenerator.GeneratePetQualityMaterials(this);
            }
        }

        // Token: 0x060008BC RID: 2236 RVA: 0x0000C938 File Offset: 0x0000AB38
        public void UpdateSoulAfterRecycle(JSONNode soulNode)
        {
            // Only the value changes; unlike setupData, this neither publishes petInfoChange nor
            // checks prompts.
            this.starSoul = soulNode["star_spirit"].AsInt;
        }

        // Token: 0x1700013A RID: 314
        // (get) Token: 0x060008BF RID: 2239 RVA: 0x0000C9A4 File Offset: 0x0000ABA4
        public string LvDisplayString
        {
            get
            {
                return currentLv.ToString();
            }
        }

        // Token: 0x1700013B RID: 315
        // (get) Token: 0x060008C0 RID: 2240 RVA: 0x0000C9AD File Offset: 0x0000ABAD
        public int levelEXP
        {
            get
            {
                // Subtracts ExpValue scaled by ((lv-1)/199)^2. Level 1 subtracts nothing and level
                // 200 the full ExpValue; at level 100, 99/199 ≈ 0.497, which squared removes about
                // a quarter.
                return (int) (this.EXP - (int) (this.ExpType.ExpValue * Mathf.Pow((1f * this.currentLv - 1f) / 199f, 2f)));
            }
        }

        // Token: 0x1700013C RID: 316
        // (get) Token: 0x060008C1 RID: 2241 RVA: 0x0000C9ED File Offset: 0x0000ABED
        public int nextLevelEXPLimit
        {
            get
            {
                // Looks up the current level in the pet level table.
                return ServerSettingManager.Instance.dict_AllPetLevelExpinfo[this.currentLv].Next_Level_Exp_Needed;
            }
        }

        // Token: 0x060008C6 RID: 2246 RVA: 0x0000CB60 File Offset: 0x0000AD60
        public long calTotalExpToLevel(int targetLevel)
        {
            // Returns the table's Accumulate_Exp for targetLevel, which is a total rather than a
            // difference from EXP. Levels at or below the current level return 0.
            if (targetLevel > this.currentLv)
            {
                return ServerSettingManager.Instance.dict_AllPetLevelExpinfo[targetLevel].Accumulate_Exp; 
            }
            return 0L;
        }
    }
}
