/*
 * Builds the enemy side of each battle wave and re-applies passive effects to both teams. The
 * createEnemyPets coroutine first clears old enemies. It then spawns the wave's optional god pet
 * and each enemy through panel-creation callbacks, and stacks guild, kizuna, companion, god and
 * mode bonuses onto every enemy. After waiting for them to appear, it totals enemy HP and writes a
 * per-wave stats log into gameLog. CheckPassiveSkills strips removable passive buffs from a team,
 * re-adds guild colour buffs, runs passive skill properties whose conditions hold and counts down
 * delayed skills. State such as _enemyPets, _enemyGodPet, petStand, enemyGuild and enemyMaxHP is
 * shared across these steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameEngine_Pet;
using System.Linq;
using GameEngine_Battle;
using SimpleJSON;
using NGUISelfMedia;
using SymeniaAPI.NGUI_Editor.Interaction;

public partial class CoreGameSystem : MonoBehaviour
{
    protected virtual IEnumerator createEnemyPets()
    {
        this._isBossWave = false;
        this.clearEnemyPets();
        // This cached yield object is reused only by the god-pet wait loop; the first yield below
        // allocates its own, so one frame passes after clearing before the holder is set up.
        WaitForEndOfFrame eof = new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        this.initEnemyPetHolder();
        // PVP always reads the first wave; otherwise Mode.wave is 1-based, so wave 3 reads
        // _waves[2].
        int waveIndex = (this.IsPVPBattle) ? 0 : (this.Mode.wave - 1);
        BattleWave wave = this._waves[waveIndex];
        // waveIndex and wave are passed by ref and may be replaced; when the check fails, the
        // coroutine ends without creating any enemy.
        if (!this.checkWaveEnemyAlive(ref waveIndex, ref wave))
        {
            yield break;
        }
        int totalPetNum = wave.Enemies.Count;
        JSONNode enyLog = JSON.Parse("{}");
        JSONNode petLog = JSON.Parse("{}");
        JSONNode godLog = JSON.Parse("{}");
        // These stay zero unless an enemy god exists and the mode has god ability, so the per-pet
        // god additions further down then add nothing.
        float addGodHp = 0f;
        float addGodAtk = 0f;
        float addGodRhp = 0f;
        if (wave.GodPets.Count > 0)
        {
            // Only the first god pet of the wave is created; the callback assigns _enemyGodPet,
            // and the loop below yields every frame until that assignment has happened.
            this.createGodPanelObject(wave.GodPets[0], true, delegate(PetPanel value)
            {
                PetPanel petPanel = value;
                petPanel.gameObject.SetActive(false);
                petPanel.setStandByPostion(new Vector3(0f, 0f, 0f));
                this._enemyGodPet = petPanel._petObject.GetComponent<Pet>();
                this._enemyGodPet.setIsEnemy(true);
                if (this._enemyGodPet.runtimeSkill.HasSkill)
                {
                    this._enemyGodPet.RestoreSkillCD();
                }
                Utility.ResetRenderOrder(this._enemyGodPet.gameObject, 10, true);
            });
            while (this._enemyGodPet == null)
            {
                yield return eof;
            }
        }
        // Each god stat is counted only when its Config flag is on, then scaled by the level-based
        // percent. Example: hpMax 1000 with percent 0.2 gives 200 added to every enemy's
        // GodAbility. The log is written before the scaling, so it records the unscaled 1000.
        if (this._enemyGodPet != null && this.Mode.HasGodAbiliy)
        {
            BattleAbility dataAbility = this._enemyGodPet.Ability;
            if (Config.godHPInTeam)
            {
                addGodHp += dataAbility.hpMax;
            }
            if (Config.godATKInTeam)
            {
                addGodAtk += dataAbility.atk;
            }
            if (Config.godRecoverInTeam)
            {
                addGodRhp += dataAbility.rhp;
            }
            float godPercent = Config.godInTeamPercent((int)this._enemyGodPet.GodData.currentLv);
            godLog["id"] = this._enemyGodPet.GodData.pet_id;
            godLog["lv"] = new JSONData((int)this._enemyGodPet.GodData.currentLv);
            godLog["pc"] = new JSONData(godPercent);
            godLog["hp"] = new JSONData(addGodHp);
            godLog["rhp"] = new JSONData(addGodRhp);
            godLog["atk"] = new JSONData(addGodAtk);
            if (this._enemyGodPet.runtimeSkill.HasSkill)
            {
                godLog["skill"] = new JSONData(this._enemyGodPet.runtimeSkill.skill.SkillID);
            }
            else
            {
                godLog["skill"] = new JSONData(0);
            }
            addGodHp *= godPercent;
            addGodAtk *= godPercent;
            addGodRhp *= godPercent;
        }
        // Null entries are dropped and the rest sorted by stand position, but only the count is
        // used: it becomes the number of enemies the wait loop expects.
        List<PetSerializedData_v2> list = wave.Enemies.ExceptNull<PetSerializedData_v2>().ToList<PetSerializedData_v2>();
        list.Sort((PetSerializedData_v2 x, PetSerializedData_v2 y) => x.standPositionIndex.CompareTo(y.standPositionIndex));
        totalPetNum = list.Count;
        JSONNode jsonKizuna = null;
        // Enemy kizuna data is picked up for PVP against an opponent at or above kizunaOpenRank,
        // or for death match. It is applied further down only when IsPVP also holds.
        if ((this.IsPVPBattle && this._currentBattle.Meta.OpponentData != null && this._currentBattle.Meta.OpponentData.Level >= Config.kizunaOpenRank) || this.IsDeathMatch)
        {
            jsonKizuna = this._currentBattle.Meta.pvpKizunaEnemy;
        }
        // Rebuilt on every call. In PVP each known building present in the enemy JSON is copied
        // with the JSON level, and Addition = (Level - 1) * _additionPerLv. So level 1 adds 0, and
        // level 4 at 5 per level adds 15.
        this.enemyGuild = new Dictionary<string, GuildBuildingItem>();
        if (this.IsPVP && this._currentBattle.Meta.pvpEnemyBuilding != null)
        {
            JSONNode buildingJson = this._currentBattle.Meta.pvpEnemyBuilding;
            using (Dictionary<string, GuildBuildingItem>.Enumerator enumerator = ServerSettingManager.Instance.dict_GuildBuildingsInfo.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    KeyValuePair<string, GuildBuildingItem> keyValuePair = enumerator.Current;
                    if (buildingJson[keyValuePair.Key] != null)
                    {
                        GuildBuildingItem guildBuildingItem = new GuildBuildingItem(keyValuePair.Value);
                        guildBuildingItem.Level = buildingJson[keyValuePair.Key]["lv"].AsInt;
                        guildBuildingItem.Addition = (guildBuildingItem.Level - 1) * guildBuildingItem._additionPerLv;
                        this.enemyGuild[keyValuePair.Key] = guildBuildingItem;
                    }
                }
            }
        }
        // The returned value is not used here.
        this.Mode.GetPlayerHPMax(false);
        // petStand marks occupied enemy slots; it is reset before this wave's pets claim
        // positions.
        for (int i = 0; i < this.petStand.Length; i++)
        {
            this.petStand[i] = false;
        }
        // Each pet is finished inside its creation callback. thisPet and k are declared per
        // iteration, so every closure keeps its own pet and original list index, null or dead
        // entries included in the numbering.
        for (int j = 0; j < wave.Enemies.Count; j++)
        {
            Pet thisPet = null;
            PetSerializedData_v2 petData = wave.Enemies[j];
            if (this.checkPetAlive(petData))
            {
                int k = j;
                this.createPetPanelObject(petData, false, delegate(PetPanel value)
                {
                    PetPanel petPanel = value;
                    petPanel.transform.parent = this._PetHoldEnemys.transform;
                    thisPet = petPanel._petObject.GetComponent<Pet>();
                    thisPet.core = this;
                    thisPet.listIndex = k;
                    thisPet._tag = k;
                    thisPet.petEntryRound = this.Mode.roundTotal;
                    thisPet.petEntryMove = this.Mode.moveTotal;
                    thisPet.setIsEnemy(true);
                    if (thisPet.HPBarObject != null)
                    {
                        thisPet.HPBarObject.SetActive(false);
                    }
                    // The cooldown counter starts from the pet data's attack cooldown.
                    thisPet.AttackCD.Value = thisPet.PetData.AttackCD.Value;
                    this._enemyPets.Add(thisPet);
                    // In PVP the serialized current HP becomes both the ability maximum and the
                    // data's full HP, before any bonus is added.
                    if (this.IsPVP)
                    {
                        thisPet.Ability.hpMax = (int)petData.CurrentHP;
                        thisPet.PetData.FullHP = petData.CurrentHP;
                    }
                    // DataAbility snapshots the stats before guild, kizuna, companion, god and
                    // mode bonuses are stacked on.
                    thisPet.DataAbility = new PetAbility
                    {
                        hp = thisPet.Ability.hpMax,
                        atk = thisPet.Ability.atk,
                        rhp = thisPet.Ability.rhp
                    };
                    // standPositionIndex is 1-based. Position 3 maps to slot 2, while positions 0
                    // and 1 both fall back: bosses go to slot 5, others to their list index k.
                    int standIndex = petData.standPositionIndex - 1;
                    if (standIndex <= 0)
                    {
                        if (thisPet.PetData.IsBoss)
                        {
                            standIndex = 5;
                        }
                        else
                        {
                            standIndex = k;
                        }
                    }
                    // A taken slot is replaced by the lowest free slot; if none is free the taken
                    // index is kept and shared.
                    if (this.petStand[standIndex])
                    {
                        for (int slot = 0; slot < this.petStand.Length; slot++)
                        {
                            if (!this.petStand[slot])
                            {
                                standIndex = slot;
                                break;
                            }
                        }
                    }
                    this.petStand[standIndex] = true;
                    Vector3 standbyPos = this.Mode.GetEnemyPosition(standIndex);
                    petPanel.setStandByPostion(standbyPos);
                    // Enemies use the configured pet scale mirrored on X.
                    thisPet.transform.localScale = Vector3.Scale(this.petScale, new Vector3(-1f, 1f, 1f));
                    // Bosses and pets with an entry are not put into idle here.
                    if (!petData.IsBoss && !petData.withEntry)
                    {
                        thisPet.IdlePlay();
                    }
                    // Guild keys "3", "4" and "5" raise hpMax, rhp and atk by Addition percent of
                    // the current value, and the same amount is tracked in GuildAbility. Example:
                    // hpMax 2000 with Addition 15 gives +300.
                    thisPet.GuildAbility = new PetAbility();
                    if (this.IsPVP && this.enemyGuild != null)
                    {
                        foreach (KeyValuePair<string, GuildBuildingItem> building in this.enemyGuild)
                        {
                            switch (building.Key)
                            {
                                case "3":
                                    float hpBonus = (float)thisPet.Ability.hpMax * (float)building.Value.Addition / 100f;
                                    thisPet.Ability.hpMax += hpBonus;
                                    thisPet.GuildAbility.hp += hpBonus;
                                    break;
                                case "4":
                                    float rhpBonus = (float)thisPet.Ability.rhp * (float)building.Value.Addition / 100f;
                                    thisPet.Ability.rhp += rhpBonus;
                                    thisPet.GuildAbility.rhp += rhpBonus;
                                    break;
                                case "5":
                                    float atkBonus = (float)thisPet.Ability.atk * (float)building.Value.Addition / 100f;
                                    thisPet.Ability.atk += atkBonus;
                                    thisPet.GuildAbility.atk += atkBonus;
                                    break;
                            }
                        }
                    }
                    // For PVP with kizuna data, the pet's kizuna list is replaced by the entries
                    // active for its pet_id, and each non-empty affect is applied with its value.
                    thisPet.BubbyAbility = new PetAbility();
                    if (this.IsPVP && jsonKizuna != null)
                    {
                        thisPet.kizunaOpen = true;
                        thisPet.kizuna.Clear();
                        thisPet.kizuna.AddRange(KizunaManager.GetActive(petData.pet_id, jsonKizuna));
                        foreach (Kizuna.Battle battle in thisPet.kizuna)
                        {
                            if (battle != null && battle.affect != null)
                            {
                                battle.affect.AffectTo(thisPet, battle.value);
                            }
                        }
                    }
                    // Opponent companion skills add a per-pet bonus straight onto Ability.
                    if (this._currentBattle.Meta.OpponentCompanionSkills != null)
                    {
                        Dictionary<string, BattleAbility> allSkillEffect = CompanionManager.Instance.GetAllSkillEffect(this._currentBattle.Meta.OpponentCompanionSkills);
                        BattleAbility companionBonus = CompanionManager.Instance.GetCompanionBonus(thisPet.PetData, allSkillEffect);
                        thisPet.Ability += companionBonus;
                    }
                    // The god HP share raises both the current and maximum HP of GodAbility
                    // through the chained assignment.
                    thisPet.GodAbility.hp = (thisPet.GodAbility.hpMax += addGodHp);
                    thisPet.GodAbility.atk += addGodAtk;
                    thisPet.GodAbility.rhp += addGodRhp;
                    // Mode extras and PVP scaling come last, so enemyMaxHP[k], indexed by the
                    // original list position, holds the ceiling of the fully boosted maximum HP.
                    this.GameModeExtraAbility(ref thisPet);
                    this.ScalePVP(thisPet);
                    this.enemyMaxHP[k] = Mathf.CeilToInt(thisPet.GetMaxHP(false));
                    // Bosses whose four-character pet_id starts with "1", and giant pets, are
                    // drawn 1.3 times larger.
                    if ((thisPet.PetData.IsBoss && thisPet.PetData.pet_id.Length == 4 && thisPet.PetData.pet_id.StartsWith("1")) || thisPet.PetData.IsGiant)
                    {
                        thisPet.transform.localScale *= 1.3f;
                    }
                    // A hidden target marker is parented to the panel, placed on the pet and
                    // linked both ways with it.
                    GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.prefabTargetMarker);
                    gameObject.transform.SetParent(petPanel.transform);
                    gameObject.transform.Reset();
                    gameObject.transform.position = petPanel._petObject.transform.position;
                    gameObject.gameObject.SetActive(false);
                    TargetMarker targetMarker = NGUITools.AddMissingComponent<TargetMarker>(gameObject);
                    targetMarker.core = this;
                    targetMarker.pet = thisPet;
                    thisPet.targetMarker = targetMarker;
                    // The collider takes the sprite's width and height when the pet has a
                    // UISprite, with zero depth; a long press calls onPetLongpressed with this pet
                    // as its parameter.
                    BoxCollider boxCollider = petPanel._petObject.AddComponent<BoxCollider>();
                    if (thisPet.GetComponent<UISprite>() != null)
                    {
                        float width = (float)thisPet.GetComponent<UISprite>().width;
                        float height = (float)thisPet.GetComponent<UISprite>().height;
                        boxCollider.size = new Vector3(width, height, 0f);
                    }
                    SymeniaEventTrigger eventTrigger = petPanel._petObject.AddComponent<SymeniaEventTrigger>();
                    EventDelegate eventDelegate = new EventDelegate(this, "onPetLongpressed");
                    eventDelegate.parameters[0] = new EventDelegate.Parameter(thisPet);
                    eventTrigger.onLongPress.Add(eventDelegate);
                });
            }
        }
        // Outside guild-boss mode, this waits up to 30 frames for the expected count of enemies to
        // exist and be alive. On timeout it logs the counts and each pet's alive state, then
        // carries on anyway.
        if (this.Mode != this.modeGuildBoss)
        {
            int retry = 30;
            while ((this._enemyPets.Count < totalPetNum || !this._enemyPets.All((Pet p) => p.IsAlive())) && retry > 0)
            {
                retry--;
                yield return new WaitForEndOfFrame();
            }
            if (retry <= 0)
            {
                string text = string.Concat(new object[]
                {
                    "petList: ",
                    totalPetNum,
                    " panelcount: ",
                    this._enemyPets.Count,
                    " petGod: ",
                    (this._enemyGodPet == null) ? "None" : this._enemyGodPet.GodData.pet_id,
                    "\n"
                });
                foreach (Pet enemy in this._enemyPets)
                {
                    text = string.Concat(new object[]
                    {
                        text,
                        "pet: ",
                        enemy.PetData.SerialId,
                        "->alive: ",
                        enemy.IsAlive(),
                        "\n"
                    });
                }
                Debug.LogErrorFormat("CreateEnemy pet Error : \n{0}", new object[]
                {
                    text
                });
            }
        }
        // Skill cooldowns are restored for the enemy team returned by GetEnemyTeam(true).
        foreach (Pet enemy in this.GetEnemyTeam(true))
        {
            enemy.RestoreSkillCD();
        }
        // Enemy passives run before the stats are read, so their changes show up in the log and
        // the HP totals.
        this.CheckPassiveSkills(false);
        float teamHp = 0f;
        float teamHpMax = 0f;
        using (IEnumerator<Pet> enumerator2 = this.GetEnemyTeam(true).GetEnumerator())
        {
            while (enumerator2.MoveNext())
            {
                Pet item = enumerator2.Current;
                // Each enemy logs full stats (true flag) under its SerialId, while BaseAbility
                // snapshots the false-flag values.
                JSONNode jsonobj = JSON.Parse("{}");
                jsonobj["hp"] = new JSONData(item.GetMaxHP(true));
                jsonobj["rhp"] = new JSONData(item.GetRHP(true));
                jsonobj["atk"] = new JSONData(item.GetAttack(true, BlockType.ANY_COLOR));
                if (item.runtimeSkill.HasSkill)
                {
                    jsonobj["skill"] = new JSONData(item.runtimeSkill.skill.SkillID);
                }
                else
                {
                    jsonobj["skill"] = new JSONData(0);
                }
                petLog[item.PetData.SerialId] = jsonobj;
                item.BaseAbility = new PetAbility
                {
                    hp = item.GetHP(),
                    atk = item.GetAttack(false, BlockType.ANY_COLOR),
                    rhp = item.GetRHP(false)
                };
                // Max HP is floored at 1, and current HP is taken as full before TeamHPCalculate
                // adds this pet into the team totals.
                float maxHp = Mathf.Max(1f, item.GetMaxHP(true));
                float hp = maxHp;
                this.TeamHPCalculate(item, ref hp, ref maxHp, ref teamHp, ref teamHpMax);
                // Any visible boss marks the whole wave as a boss wave.
                if (item.PetData.IsBoss && !item.IsHidden)
                {
                    this._isBossWave = true;
                }
                // Subspace bosses get their remaining HP only after their full HP was added to the
                // team totals.
                if (this.IsSubspaceBoss)
                {
                    item.setHP((int)item.PetData.RemainHP);
                }
            }
        }
        // Team HP is floored to an int for the mode and the HP bar; the log stores the mode's
        // maximum enemy HP.
        this.Mode.SetEnemyHP(Mathf.FloorToInt(teamHp), true);
        enyLog["enemy_hp"] = new JSONData(this.Mode.GetEnemyHPMax(true));
        enyLog["enemy_pet"] = petLog;
        enyLog["enemy_god"] = godLog;
        // Each wave's log is keyed by the wave string. PVP stores only the current wave's log
        // under "enemy", other modes store all waves logged so far.
        this.waveEnyLog[this.Mode.WaveString.ToString()] = enyLog;
        if (this.IsPVP)
        {
            this.gameLog["enemy"] = enyLog;
        }
        else
        {
            this.gameLog["enemy"] = this.waveEnyLog;
        }
        if (this.currentMode.ui != null && this.currentMode.ui.enemyHpBar != null)
        {
            this.currentMode.ui.enemyHpBar.Set(Mathf.FloorToInt(teamHp), Mathf.FloorToInt(teamHpMax), false);
        }
        // The round writer starts fresh and records the new enemies' HP as its base.
        this.RoundWriter.Reset();
        this.RoundWriter.enemy.@base.MarkHP(this, this._enemyPets);
        this.updateTurnUI();
        if (Config.battlePetMoveIn)
        {
            // With move-in on, the enemy holder is placed at local x 400.
            this._PetHoldEnemys.transform.localPosition = new Vector3(400f, 0f, 0f);
        }
        // Enemies created while the game is paused are paused too.
        if (this._gameState == GameState.GAME_PAUSED)
        {
            this.pauseAllChildrenOnGameObject(this._PetHoldEnemys, true);
        }
        yield return null;
    }

    /// <summary>
    /// Does nothing for a null icon controller; otherwise it sets battle-icon mode and registers
    /// the skill-ready mask on the player grid's SkillReadyLightControl, adding that component if
    /// missing.
    /// </summary>
    protected virtual void SetPetIconMode(PetIconController_v2 iconController, PetSerializedData_v2 petData)
    {
        if (iconController != null)
        {
            iconController.setupIcon(petData, PetIconController_v2.Mode.BattleIcon, false, true, false);
            NGUITools.AddMissingComponent<SkillReadyLightControl>(this._playerPetsGrid.gameObject).Add(iconController._petSkillReadyMask);
        }
    }

    /// <summary>
    /// The grid component is disabled so its layout does not override the manual spacing. Child i
    /// sits at PLAYER_PET_GRID_CHILD_X_POS * i, and the grid itself moves to the tween start
    /// position.
    /// </summary>
    protected virtual void PetGridMoveIn()
    {
        if (this._playerPetsGrid != null)
        {
            this._playerPetsGrid.enabled = false;
            for (int i = 0; i < this._playerPetsGrid.transform.childCount; i++)
            {
                this._playerPetsGrid.transform.GetChild(i).localPosition = new Vector3(ECoreGameComp.PLAYER_PET_GRID_CHILD_X_POS * i, 0f, 0f);
            }
            this._playerPetsGrid.gameObject.transform.localPosition = ECoreGameComp.PLAYER_PET_GRID_TWEEN_START_POS;
        }
    }

    /// <summary>
    /// Stat glyphs add level * statsUp + statsUp * (star - 1) * 10 + bounes + baseValue. Example:
    /// statsUp 2, level 5, star 3, base 10, bounes 0 gives 10 + 40 + 0 + 10 = 60. Cooldown and buff
    /// glyphs use only baseValue + bounes. Effect types not listed change nothing.
    /// </summary>
    protected void applyGlyphAffect(Pet pet, GlyphEffect glyphEffect, float bounes, GlyphGrade grade, int star, int level, bool isPVP)
    {
        // The level setting is looked up by grade, star, the PVP flag and the effect type.
        GlyphLevelStatSetting setting = InfoManagerOf<GlyphLevelStatSetting>.instance.Get(GlyphLevelStatSetting.GenKey(grade, star, isPVP, glyphEffect.effectType));
        int statsUp = setting.statsUp;
        float statValue = level * statsUp + statsUp * (star - 1) * 10 + bounes + glyphEffect.baseValue;
        float buffValue = glyphEffect.baseValue + bounes;
        GameEngine_Pet.Skill.Status_Buff buff = null;
        switch (glyphEffect.effectType)
        {
            case GlyphEffectType.IncreaseAtk:
                pet.Ability.atk += statValue;
                break;
            case GlyphEffectType.IncHp:
                pet.Ability.hpMax += statValue;
                break;
            case GlyphEffectType.IncRHP:
                pet.Ability.rhp += statValue;
                break;
            case GlyphEffectType.ReduceCD:
                // The buff value is truncated to an int and applied as a negative extra cooldown.
                pet.runtimeSkill.AddExtraCD(-(int)buffValue);
                break;
            case GlyphEffectType.IncSpeed:
                pet.Ability.speed += statValue;
                break;
            case GlyphEffectType.CriticalRate:
                pet.Ability.critRate += statValue;
                break;
            case GlyphEffectType.CriticalPercent:
                pet.Ability.critDamage += statValue;
                break;
            case GlyphEffectType.BlockPercent:
                pet.Ability.blockPercent += statValue;
                break;
            case GlyphEffectType.BlockRate:
                pet.Ability.blockRate += statValue;
                break;
            case GlyphEffectType.AdditionalAttack:
                pet.Ability.additionalDamage += statValue;
                break;
            case GlyphEffectType.PropertyIncAtk:
                buff = new GameEngine_Pet.Skill.BuffAttackDamage.Up
                {
                    p = (SecretInt)glyphEffect.effectParam,
                    v = (SecretFloat)buffValue,
                    u = (SecretInt)1
                };
                break;
            case GlyphEffectType.ClanIncAttack:
                buff = new GameEngine_Pet.Skill.BuffAttackDamage.Up
                {
                    c = (SecretInt)glyphEffect.effectParam,
                    v = (SecretFloat)buffValue,
                    u = (SecretInt)1
                };
                break;
            case GlyphEffectType.AllDamage:
                buff = new GameEngine_Pet.Skill.BuffAttackDamage.Up
                {
                    v = (SecretFloat)buffValue,
                    u = (SecretInt)1
                };
                break;
            case GlyphEffectType.DmgReduction:
                buff = new GameEngine_Pet.Skill.BuffSelfDamage.Down
                {
                    v = (SecretFloat)buffValue,
                    u = (SecretInt)1
                };
                break;
            case GlyphEffectType.DmgReductionFromClan:
                buff = new GameEngine_Pet.Skill.BuffSelfDamageFromClan.Down
                {
                    clanOnly = PetClan.Get(glyphEffect.effectParam),
                    v = (SecretFloat)buffValue
                };
                break;
            case GlyphEffectType.DmgReductionFromProperty:
                buff = new GameEngine_Pet.Skill.BuffSelfDamage.Down
                {
                    v = (SecretFloat)buffValue,
                    u = (SecretInt)1,
                    typeOnly = (BlockType)glyphEffect.effectParam
                };
                break;
        }
        // Buffs are marked passive, hidden from details and dontRemove, so the clearing pass in
        // CheckPassiveSkills(bool) keeps them across re-checks.
        if (buff != null)
        {
            buff.pet = pet;
            buff.showOnDetail = false;
            buff.isEffect = true;
            buff.isPassive = true;
            buff.dontRemove = true;
            buff.Setup(this, pet, true);
            pet.AddBuffPassive(buff);
        }
    }

    /// <summary>
    /// Null dict does nothing. Buildings "7" to "11" with a nonzero Addition each produce one
    /// colour attack buff, and others are skipped. The same buff instance is added to every pet in
    /// team. Its sound plays once per kind, and only outside battle init when at least one pet
    /// received a buff.
    /// </summary>
    protected void checkGuildAddtionEffect(Dictionary<string, GuildBuildingItem> dict, IEnumerable<Pet> team)
    {
        if (dict == null)
        {
            return;
        }
        List<GameEngine_Pet.Skill.Status_Buff> buffs = new List<GameEngine_Pet.Skill.Status_Buff>();
        foreach (KeyValuePair<string, GuildBuildingItem> building in dict)
        {
            float addition = (float)building.Value.Addition;
            // The sign comes from the unfloored value, so an Addition of 0.5 still counts as
            // positive even though its floored value is 0.
            int sign = addition.CompareTo(0f);
            if (sign == 0)
            {
                continue;
            }
            BlockType block;
            int affectId;
            switch (building.Key)
            {
                case "7":
                    block = BlockType.COLOR_RED;
                    affectId = 49;
                    break;
                case "8":
                    block = BlockType.COLOR_BLUE;
                    affectId = 50;
                    break;
                case "9":
                    block = BlockType.COLOR_GREEN;
                    affectId = 51;
                    break;
                case "10":
                    block = BlockType.COLOR_YELLOW;
                    affectId = 52;
                    break;
                case "11":
                    block = BlockType.COLOR_DARK;
                    affectId = 53;
                    break;
                default:
                    continue;
            }
            GameEngine_Pet.Skill.Status_Buff buff = new GameEngine_Pet.Skill.BuffAttack
            {
                u = (SecretInt)1,
                v = (SecretFloat)(float)Mathf.FloorToInt(addition),
                block = block,
                affectId = affectId
            };
            buff.showOnDetail = false;
            buff.isEffect = true;
            buff.isPassive = true;
            buff.isPositive = sign > 0;
            buff.isNegative = sign < 0;
            buffs.Add(buff);
        }
        if (buffs.Count > 0)
        {
            List<SoundManger.SoundEffectType> sounds = new List<SoundManger.SoundEffectType>();
            bool buffAdded = false;
            foreach (GameEngine_Pet.Skill.Status_Buff buff in buffs)
            {
                // Sounds are chosen by the buff icon id, case-insensitively; AddUnqiue keeps each
                // sound kind once.
                switch (buff.GetBuffAffect().IconId.ToLower())
                {
                    case "s1":
                        sounds.AddUnqiue(SoundManger.SoundEffectType.battle_buff01);
                        break;
                    case "s2":
                        sounds.AddUnqiue(SoundManger.SoundEffectType.battle_debuff01);
                        break;
                    case "s3":
                        sounds.AddUnqiue(SoundManger.SoundEffectType.battle_buff02);
                        break;
                    case "s4":
                        sounds.AddUnqiue(SoundManger.SoundEffectType.battle_debuff02);
                        break;
                }
                foreach (Pet pet in team)
                {
                    pet.AddBuffPassive(buff);
                    buffAdded = true;
                }
            }
            if (!this.isInitBattle && buffAdded)
            {
                foreach (SoundManger.SoundEffectType sound in sounds)
                {
                    SoundManger.PlaySound(sound);
                }
            }
        }
    }

    /// <summary>
    /// Clears blockDestroyPassive, then re-checks the player side before the enemy side.
    /// </summary>
    protected void CheckPassiveSkills()
    {
        this.blockDestroyPassive.Clear();
        this.CheckPassiveSkills(true);
        this.CheckPassiveSkills(false);
    }

    protected void CheckPassiveSkills(bool isPlayer)
    {
        // The team includes that side's god pet, if any, so god passives are re-run as well.
        List<Pet> team = new List<Pet>(this.GetTeam(isPlayer, !isPlayer, true));
        if (isPlayer)
        {
            if (this._godPet != null)
            {
                team.Add(this._godPet);
            }
        }
        else if (this._enemyGodPet != null)
        {
            team.Add(this._enemyGodPet);
        }
        foreach (Pet pet in team)
        {
            int i = 0;
            // The index advances only when an entry is kept, so a removal does not skip the next
            // buff. Buffs marked dontRemove, such as glyph buffs, survive.
            while (i < pet.buffPassive.Count)
            {
                if (!pet.buffPassive[i].dontRemove)
                {
                    pet.buffPassive.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
        }
        // Guild colour buffs go to the player team outside co-op battles and to the enemy team
        // only in PVP, each time the passives are re-checked.
        if (isPlayer && !this.IsCoopBattle && this.playerGuild != null && this.playerGuild.Count > 0)
        {
            this.checkGuildAddtionEffect(this.playerGuild, this.GetPlayerTeam(true));
        }
        if (!isPlayer && this.IsPVP && this.enemyGuild != null && this.enemyGuild.Count > 0)
        {
            this.checkGuildAddtionEffect(this.enemyGuild, this.GetEnemyTeam(true));
        }
        this.CheckPassiveSkills(team);
        this.CheckDelayedSkills(team);
    }

    /// <summary>
    /// Only in-battle pets are checked; a property with no conditions always applies, others are
    /// tested with condition unit 99.
    /// </summary>
    protected void CheckPassiveSkills(List<Pet> list)
    {
        foreach (Pet pet in list)
        {
            if (pet != null && pet.InBattle())
            {
                foreach (GameEngine_Pet.Skill.SkillProperty_v2 property in this.GetPassiveSkills(pet))
                {
                    if (property.Conditions.Count <= 0 || this.checkConditionProperties(pet, property.Conditions, 99))
                    {
                        this.checkAffectProperties(pet, property.Affects, false, true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Lazily yields god passive properties first, then the pet's solid skills, then its passive
    /// skills; a pet without god or pet data yields nothing from that part.
    /// </summary>
    protected IEnumerable<GameEngine_Pet.Skill.SkillProperty_v2> GetPassiveSkills(Pet pet)
    {
        if (pet.GodData != null)
        {
            GodSerializedData godData = pet.GodData;
            if (godData.PassiveSkill != null)
            {
                foreach (GameEngine_Pet.Skill.SkillProperty_v2 property in godData.PassiveSkill.Properties)
                {
                    yield return property;
                }
            }
        }
        if (pet.PetData != null)
        {
            PetSerializedData_v2 data = pet.PetData;
            foreach (GameEngine_Pet.Skill.SkillInfo_v2 skill in data.SolidSkill)
            {
                foreach (GameEngine_Pet.Skill.SkillProperty_v2 property in skill.Properties)
                {
                    yield return property;
                }
            }
            foreach (GameEngine_Pet.Skill.SkillInfo_v2 skill in data.PassiveSkills)
            {
                foreach (GameEngine_Pet.Skill.SkillProperty_v2 property in skill.Properties)
                {
                    yield return property;
                }
            }
        }
    }

    /// <summary>
    /// Conditions are judged in move units while moves remain, else in round units. A delayed skill
    /// with remain above 0 applies each property whose conditions pass. Its counter drops only when
    /// its when matches the current unit, and any entry ending at 0 or below is removed. Example:
    /// remain 1 with when Round during rounds ends at 0 and is dropped.
    /// </summary>
    protected void CheckDelayedSkills(List<Pet> list)
    {
        SkillConditionUnit unit = SkillConditionUnit.Move;
        if (this.MoveGetRemain() <= 0)
        {
            unit = SkillConditionUnit.Round;
        }
        foreach (Pet pet in list)
        {
            if (pet != null && pet.InBattle())
            {
                int i = 0;
                while (i < pet.delaySkill.Count)
                {
                    DelayedSkill delayed = pet.delaySkill[i];
                    int remain = (int)delayed.remain;
                    if (remain > 0)
                    {
                        foreach (GameEngine_Pet.Skill.SkillProperty_v2 property in delayed.skill.Properties)
                        {
                            if (this.checkConditionProperties(pet, property.Conditions, (int)unit))
                            {
                                this.checkAffectProperties(pet, property.Affects, true, false);
                                // removeAfterActive is compared as the string "true"; when it
                                // matches, the entry is dropped after this pass.
                                if ((string)delayed.removeAfterActive == "true")
                                {
                                    remain = 0;
                                }
                            }
                        }
                    }
                    if (delayed.when == unit)
                    {
                        remain--;
                    }
                    // Removing without advancing i keeps the following entry from being skipped; a
                    // kept entry stores its new count.
                    if (remain <= 0)
                    {
                        pet.delaySkill.RemoveAt(i);
                    }
                    else
                    {
                        delayed.remain.Value = remain;
                        i++;
                    }
                }
            }
        }
    }
}
