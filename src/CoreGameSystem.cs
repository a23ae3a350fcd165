/*
 * Builds the enemy side of a battle wave and runs the passive effects on both teams.
 * createEnemyPets is a coroutine that clears the previous enemies and spawns the optional god pet.
 * It then spawns each live enemy through a callback that places it and stacks clan building, bond,
 * companion, god-share, mode and PvP bonuses onto its stats. Finally it logs the results and fills
 * the enemy HP bar. The CheckPassiveSkills chain strips removable passive buffs, reapplies clan
 * building buffs, then applies god, solid and passive skill properties and ticks delayed skills,
 * each gated by checkConditionProperties. applyGlyphAffect turns one glyph effect into either a
 * flat stat raise or a permanent passive buff.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameEngine_Battle;
using GameEngine_Pet;
using GameEngine_Pet.Skill;
using SymeniaAPI.NGUI_Editor.Interaction;
using SimpleJSON;
using UnityEngine;

public partial class CoreGameSystem : MonoBehaviour
{
  /// <summary>
  /// Coroutine, so it only does its work when started through StartCoroutine. It fills _enemyPets,
  /// _enemyGodPet, enemyMaxHP, petStand, enemyGuild and the game logs.
  /// </summary>
  protected virtual IEnumerator createEnemyPets()
  {
    // Cleared for every wave and set back to true further down only when a visible boss is among
    // the spawned enemies.
    this._isBossWave = false;
    this.clearEnemyPets();
    // Yields one frame between clearing the previous enemies and rebuilding the enemy holder.
    yield return (object) new WaitForEndOfFrame();
    this.initEnemyPetHolder();
    // PvP always reads the first wave, while other modes map the 1-based Mode.wave to a list
    // index, so wave 3 reads _waves[2].
    int waveIndex = this.IsPVPBattle ? 0 : (int) this.Mode.wave - 1;
    BattleWave wave = this._waves[waveIndex];
    // Both values are passed by ref, so the check may switch to another wave. When it returns
    // false nothing is spawned and the coroutine simply ends.
    if (this.checkWaveEnemyAlive(ref waveIndex, ref wave))
    {
      // Taken from the full enemy list and used later as the number of pets the wait loop expects
      // to exist.
      int petNumMax = wave.Enemies.Count;
      // Per-wave log tree, later filled with enemy_hp, enemy_pet (keyed by serial id) and
      // enemy_god.
      JSONNode enyLog = JSON.Parse("{}");
      JSONNode petLog = JSON.Parse("{}");
      JSONNode godLog = JSON.Parse("{}");
      // Raw god stats gathered here are scaled by the god's level percent and then added to every
      // enemy's GodAbility.
      float godHpPc = 0.0f;
      float godAtk = 0.0f;
      float godRhp = 0.0f;
      // A single yield instruction reused by the polling loop below.
      WaitForEndOfFrame eof = new WaitForEndOfFrame();
      if (wave.GodPets.Count > 0)
      {
        // Only the first god pet in the wave is used. Its callback hides the panel, marks the god
        // as an enemy and resets its skill cooldown when it has a skill.
        this.createGodPanelObject(wave.GodPets[0], true, (Action<PetPanel>) (value =>
        {
          PetPanel petPanel = value;
          petPanel.gameObject.SetActive(false);
          petPanel.setStandByPostion(new Vector3(0.0f, 0.0f, 0.0f));
          this._enemyGodPet = petPanel._petObject.GetComponent<Pet>();
          this._enemyGodPet.setIsEnemy(true);
          if (this._enemyGodPet.runtimeSkill.HasSkill)
            this._enemyGodPet.RestoreSkillCD();
          Utility.ResetRenderOrder(this._enemyGodPet.gameObject, 10, true);
        }));
        // The god is only known once the creation callback runs, which can be on a later frame, so
        // this polls every frame. There is no timeout.
        while ((UnityEngine.Object) this._enemyGodPet == (UnityEngine.Object) null)
          yield return (object) eof;
      }
      // The god is spawned regardless, but it shares stats only when the mode allows god
      // abilities, and each Config flag picks which stat is shared.
      if ((UnityEngine.Object) this._enemyGodPet != (UnityEngine.Object) null && this.Mode.HasGodAbiliy)
      {
        if (Config.godHPInTeam)
          godHpPc += (float) this._enemyGodPet.Ability.hpMax;
        if (Config.godATKInTeam)
          godAtk += (float) this._enemyGodPet.Ability.atk;
        if (Config.godRecoverInTeam)
          godRhp += (float) this._enemyGodPet.Ability.rhp;
        float percent = Config.godInTeamPercent((int) this._enemyGodPet.GodData.currentLv);
        // The log records the stats before scaling, because the multiplication by percent happens
        // after these lines.
        godLog["id"] = (JSONNode) new JSONData(this._enemyGodPet.GodData.pet_id);
        godLog["lv"] = (JSONNode) new JSONData((int) this._enemyGodPet.GodData.currentLv);
        godLog["pc"] = (JSONNode) new JSONData(percent);
        godLog["hp"] = (JSONNode) new JSONData(godHpPc);
        godLog["rhp"] = (JSONNode) new JSONData(godRhp);
        godLog["atk"] = (JSONNode) new JSONData(godAtk);
        if (this._enemyGodPet.runtimeSkill.HasSkill)
          godLog["skill"] = (JSONNode) new JSONData(this._enemyGodPet.runtimeSkill.skill.SkillID);
        else
          godLog["skill"] = (JSONNode) new JSONData(0);
        // For example, a god hpMax of 2000 with a percent value of 0.05 gives 100 extra HP to each
        // enemy.
        godHpPc *= percent;
        godAtk *= percent;
        godRhp *= percent;
      }
      List<PetSerializedData_v2> list = new List<PetSerializedData_v2>((IEnumerable<PetSerializedData_v2>) wave.Enemies.ExceptNull<PetSerializedData_v2>());
      list.Sort((Comparison<PetSerializedData_v2>) ((x, y) => x.standPositionIndex.CompareTo(y.standPositionIndex)));
      JSONNode petKizunaList = (JSONNode) null;
      // Bonds load for PvP against an opponent at or above kizunaOpenRank, or in death match.
      // Since && binds tighter than ||, death match needs no rank check.
      if (this.IsPVPBattle && this._currentBattle.Meta.OpponentData != null && this._currentBattle.Meta.OpponentData.Level >= Config.kizunaOpenRank || this.IsDeathMatch)
        petKizunaList = this._currentBattle.Meta.pvpKizunaEnemy;
      // Rebuilt for every wave, so building bonuses from an earlier opponent do not carry over.
      this.enemyGuild = new Dictionary<string, GuildBuildingItem>();
      if (this.IsPVP && this._currentBattle.Meta.pvpEnemyBuilding != (object) null)
      {
        JSONNode pvpGuilds = this._currentBattle.Meta.pvpEnemyBuilding;
        // Walks the server's full building catalogue and keeps a copy of each building the
        // opponent has, set to the opponent's level.
        using (Dictionary<string, GuildBuildingItem>.Enumerator enumerator = ServerSettingManager.Instance.dict_GuildBuildingsInfo.GetEnumerator())
        {
          while (enumerator.MoveNext())
          {
            KeyValuePair<string, GuildBuildingItem> current = enumerator.Current;
            if (pvpGuilds[current.Key] != (object) null)
            {
              GuildBuildingItem guildBuildingItem = new GuildBuildingItem(current.Value);
              guildBuildingItem.Level = pvpGuilds[current.Key]["lv"].AsInt;
              // Addition grows linearly from 0 at level 1: level 4 with _additionPerLv 2 gives 6.
              guildBuildingItem.Addition = (SecretFloat) ((guildBuildingItem.Level - 1) * guildBuildingItem._additionPerLv);
              this.enemyGuild[current.Key] = guildBuildingItem;
            }
          }
        }
      }
      this.Mode.GetPlayerHPMax(false);
      // Clears slot occupancy so each wave assigns stand slots from scratch.
      for (int index = 0; index < this.petStand.Length; ++index)
        this.petStand[index] = false;
      for (int listIndex = 0; listIndex < petNumMax; ++listIndex)
      {
        Pet _pet = (Pet) null;
        PetSerializedData_v2 petData = wave.Enemies[listIndex];
        // Pets that fail the alive check are not spawned, so they take no stand slot and leave
        // their enemyMaxHP entry untouched.
        if (this.checkPetAlive(petData))
        {
          // The for variable is shared across iterations in closures, so this copy gives each
          // callback its own index.
          int index = listIndex;
          // Bonuses inside the callback are applied in a fixed order: PvP HP override, DataAbility
          // snapshot, clan buildings, bonds, companions, god share, mode extras, then PvP
          // multipliers. The multipliers therefore scale everything added before them.
          this.createPetPanelObject(petData, false, (Action<PetPanel>) (value =>
          {
            PetPanel petPanel = value;
            petPanel.transform.parent = this._PetHoldEnemys.transform;
            _pet = petPanel._petObject.GetComponent<Pet>();
            _pet.core = this;
            _pet.listIndex = index;
            _pet._tag = index;
            _pet.petEntryRound = (int) this.Mode.roundTotal;
            _pet.petEntryMove = (int) this.Mode.moveTotal;
            _pet.setIsEnemy(true);
            if ((UnityEngine.Object) _pet.HPBarObject != (UnityEngine.Object) null)
              _pet.HPBarObject.SetActive(false);
            _pet.AttackCD.Value = _pet.PetData.AttackCD.Value;
            this._enemyPets.Add(_pet);
            if (this.IsPVP)
            {
              // In PvP the opponent's current HP becomes the pet's maximum, so a pet that arrives
              // damaged has a lower max.
              _pet.Ability.hpMax = (int) petData.CurrentHP;
              _pet.PetData.FullHP = petData.CurrentHP;
            }
            // Snapshot taken before any bonus is added, so DataAbility holds the pet's own stats.
            _pet.DataAbility = new PetAbility() { hp = _pet.Ability.hpMax, atk = _pet.Ability.atk, rhp = _pet.Ability.rhp };
            // standPositionIndex is 1-based. A value of 1 or less gives 0 or less, which falls
            // back to the list index, or to slot 5 for a boss.
            int standPos = petData.standPositionIndex - 1;
            if (standPos <= 0)
              standPos = !_pet.PetData.IsBoss ? index : 5;
            // When the chosen slot is taken, the first free slot is used instead. If every slot is
            // taken, standPos stays as it was.
            if (this.petStand[standPos])
            {
              for (int index1 = 0; index1 < this.petStand.Length; ++index1)
              {
                if (!this.petStand[index1])
                {
                  standPos = index1;
                  break;
                }
              }
            }
            this.petStand[standPos] = true;
            Vector3 vector3 = this.Mode.GetEnemyPosition(standPos);
            petPanel.setStandByPostion(vector3);
            // The negative X scale mirrors the pet so enemies face the other way from the player's
            // pets.
            _pet.transform.localScale = Vector3.Scale(this.petScale, new Vector3(-1f, 1f, 1f));
            if (!petData.IsBoss && !petData.withEntry)
              _pet.IdlePlay();
            // Created fresh for each pet, so GuildAbility records only this wave's building bonus.
            _pet.GuildAbility = new PetAbility();
            if (this.IsPVP && this.enemyGuild != null)
            {
              foreach (KeyValuePair<string, GuildBuildingItem> keyValuePair in this.enemyGuild)
              {
                switch (keyValuePair.Key)
                {
                  case "3":
                    // Key 3 raises max HP, key 4 recovery and key 5 attack, each by a percent of
                    // the stat's current value. For example, hpMax 5000 with Addition 6 adds 300
                    // to both hpMax and GuildAbility.hp.
                    float hpBonus = (float) _pet.Ability.hpMax * (float) keyValuePair.Value.Addition / 100f;
                    _pet.Ability.hpMax += hpBonus;
                    _pet.GuildAbility.hp += hpBonus;
                    continue;
                  case "4":
                    float rhpBonus = (float) _pet.Ability.rhp * (float) keyValuePair.Value.Addition / 100f;
                    _pet.Ability.rhp += rhpBonus;
                    _pet.GuildAbility.rhp += rhpBonus;
                    continue;
                  case "5":
                    float atkBonus = (float) _pet.Ability.atk * (float) keyValuePair.Value.Addition / 100f;
                    _pet.Ability.atk += atkBonus;
                    _pet.GuildAbility.atk += atkBonus;
                    continue;
                  default:
                    continue;
                }
              }
            }
            _pet.BubbyAbility = new PetAbility();
            // Bonds apply only in PvP with a loaded bond list. kizuna is cleared before it is
            // refilled, so respawning the same pet does not stack entries.
            if (this.IsPVP && petKizunaList != (object) null)
            {
              _pet.kizunaOpen = true;
              _pet.kizuna.Clear();
              _pet.kizuna.AddRange((IEnumerable<Kizuna.Battle>) KizunaManager.GetActive(petData.pet_id, petKizunaList));
              foreach (Kizuna.Battle battle in _pet.kizuna)
              {
                if (battle != null && battle.affect != null)
                  battle.affect.AffectTo(_pet, battle.value);
              }
            }
            if (this._currentBattle.Meta.OpponentCompanionSkills != null)
            {
              // Companion bonuses from the opponent's companion skills apply in every mode, not
              // just PvP.
              Dictionary<string, BattleAbility> skillEffect = CompanionManager.Instance.GetAllSkillEffect(this._currentBattle.Meta.OpponentCompanionSkills);
              BattleAbility companionBonus = CompanionManager.Instance.GetCompanionBonus(_pet.PetData, skillEffect);
              _pet.Ability += companionBonus;
            }
            // The god share raises both hpMax and hp of GodAbility, so the extra health starts
            // full.
            _pet.GodAbility.hp = (_pet.GodAbility.hpMax += godHpPc);
            _pet.GodAbility.atk += godAtk;
            _pet.GodAbility.rhp += godRhp;
            // Mode-specific extras receive the pet by ref after every bonus above has been added.
            this.GameModeExtraAbility(ref _pet);
            if (this.IsPVPBattle)
            {
              // hp is reassigned to the new max, so the pet starts at full health after the PvP
              // scaling.
              _pet.Ability.hp = _pet.Ability.hpMax *= Config.pvpHpMultiple;
              _pet.Ability.atk *= Config.pvpAtkMultiple;
              _pet.Ability.rhp *= Config.pvpRhpMultiple;
              _pet.GodAbility.hp = _pet.GodAbility.hpMax *= Config.pvpHpMultiple;
              _pet.GodAbility.atk *= Config.pvpAtkMultiple;
              _pet.GodAbility.rhp *= Config.pvpRhpMultiple;
            }
            // Stored by list index, not by stand slot.
            this.enemyMaxHP[index] = Mathf.CeilToInt(_pet.GetMaxHP(false));
            // Bosses whose id is four characters and starts with "1", and all giants, are drawn
            // 1.3 times larger.
            if (_pet.PetData.IsBoss && _pet.PetData.pet_id.Length == 4 && _pet.PetData.pet_id.StartsWith("1") || (_pet.PetData.IsGiant))
              _pet.transform.localScale *= 1.3f;
            // Each enemy gets its own hidden target marker, parented to its panel and placed on
            // the pet object, and linked back to both the pet and this system.
            GameObject element = UnityEngine.Object.Instantiate<GameObject>(this.prefabTargetMarker);
            element.transform.SetParent(petPanel.transform);
            element.transform.Reset();
            element.transform.position = petPanel._petObject.transform.position;
            element.gameObject.SetActive(false);
            TargetMarker targetMarker = NGUITools.AddMissingComponent<TargetMarker>(element);
            targetMarker.core = this;
            targetMarker.pet = _pet;
            _pet.targetMarker = targetMarker;
            // The collider takes the sprite's size when the pet has a UISprite, so long presses
            // hit the visible pet. Otherwise the collider keeps its default size.
            BoxCollider boxCollider = petPanel._petObject.AddComponent<BoxCollider>();
            if ((UnityEngine.Object) _pet.GetComponent<UISprite>() != (UnityEngine.Object) null)
              boxCollider.size = new Vector3((float) _pet.GetComponent<UISprite>().width, (float) _pet.GetComponent<UISprite>().height, 0.0f);
            // The long-press handler is looked up by the method name "onPetLongpressed", so
            // renaming that method breaks this binding without a compile error.
            petPanel._petObject.AddComponent<SymeniaEventTrigger>().onLongPress.Add(new EventDelegate((MonoBehaviour) this, "onPetLongpressed")
            {
              parameters = {
                [0] = new EventDelegate.Parameter((object) _pet)
              }
            });
          }));
        }
      }
      // Starts every enemy's skill cooldown fresh for the wave.
      foreach (Pet enemyPlayer in this.GetEnemyTeam(true))
        enemyPlayer.RestoreSkillCD();
      // Waits up to 30 frames for every expected pet to exist and be alive. Guild boss mode skips
      // the wait entirely.
      if (this.Mode != this.modeGuildBoss)
      {
        int retry = 30;
        while ((this._enemyPets.Count < petNumMax || !Enumerable.All<Pet>((IEnumerable<Pet>) this._enemyPets, (Func<Pet, bool>) (p => p.IsAlive()))) && retry > 0)
        {
          --retry;
          yield return (object) new WaitForEndOfFrame();
        }
        // When the wait times out, this logs the expected and actual counts and each pet's alive
        // state, then carries on with whatever pets exist.
        if (retry <= 0)
        {
          string logStr = "petList: " + (object) petNumMax + " panelcount: " + (object) this._enemyPets.Count + " petGod: " + ((UnityEngine.Object) this._enemyGodPet == (UnityEngine.Object) null ? (object) "None" : (object) this._enemyGodPet.GodData.pet_id) + "\n";
          foreach (Pet enemyPet in this._enemyPets)
            logStr = logStr + "pet: " + enemyPet.PetData.SerialId + "->alive: " + (object) enemyPet.IsAlive() + "\n";
          Debug.LogErrorFormat("CreateEnemy pet Error : \n{0}", (object) logStr);
        }
      }
      // Enemy passives run after the spawn wait, so team-based conditions see the spawned team.
      this.CheckPassiveSkills(false);
      float Hp = 0.0f;
      float MaxHP = 0.0f;
      foreach (Pet enemyPlayer in this.GetEnemyTeam(true))
      {
        JSONNode petNode = JSON.Parse("{}");
        petNode["hp"] = (JSONNode) new JSONData(enemyPlayer.GetMaxHP(true));
        petNode["rhp"] = (JSONNode) new JSONData(enemyPlayer.GetRHP(true));
        petNode["atk"] = (JSONNode) new JSONData(enemyPlayer.GetAttack(true, BlockType.ANY_COLOR));
        if (enemyPlayer.runtimeSkill.HasSkill)
          petNode["skill"] = (JSONNode) new JSONData(enemyPlayer.runtimeSkill.skill.SkillID);
        else
          petNode["skill"] = (JSONNode) new JSONData(0);
        petLog[enemyPlayer.PetData.SerialId] = petNode;
        // BaseAbility snapshots the stats after the passives above have been applied.
        enemyPlayer.BaseAbility = new PetAbility() { hp = enemyPlayer.GetHP(), atk = enemyPlayer.GetAttack(false, BlockType.ANY_COLOR), rhp = enemyPlayer.GetRHP(false) };
        // Clamped to at least 1 so every pet adds some maximum to the team total.
        float petMaxHp = Mathf.Max(1f, enemyPlayer.GetMaxHP(true));
        float petHp = petMaxHp;
        this.TeamHPCalculate(enemyPlayer, ref petHp, ref petMaxHp, ref Hp, ref MaxHP);
        if (enemyPlayer.PetData.IsBoss && !enemyPlayer.IsHidden)
          this._isBossWave = true;
        // Subspace bosses keep their remaining HP. This is set after TeamHPCalculate, so the team
        // total was computed from full health.
        if (this.IsSubspaceBoss)
          enemyPlayer.setHP((int) enemyPlayer.PetData.RemainHP);
      }
      this.Mode.SetEnemyHP(Mathf.FloorToInt(Hp), true);
      enyLog["enemy_hp"] = (JSONNode) new JSONData(this.Mode.GetEnemyHPMax(true));
      enyLog["enemy_pet"] = petLog;
      enyLog["enemy_god"] = godLog;
      // The wave log is keyed by wave string. PvP stores only this wave's log, while other modes
      // store the whole per-wave map.
      waveEnyLog[this.Mode.WaveString.ToString()] = enyLog;
      if (this.IsPVP)
        gameLog["enemy"] = enyLog;
      else
        gameLog["enemy"] = waveEnyLog;
      if ((UnityEngine.Object) this.currentMode.ui != (UnityEngine.Object) null && (UnityEngine.Object) this.currentMode.ui.enemyHpBar != (UnityEngine.Object) null)
        this.currentMode.ui.enemyHpBar.Set(Mathf.FloorToInt(Hp), Mathf.FloorToInt(MaxHP), false);
      this.RoundWriter.Reset();
      // RoundWriter is reset and the enemy base HP recorded only after all stats are final.
      this.RoundWriter.enemy.@base.MarkHP(this, this._enemyPets);
      this.updateTurnUI();
      // When move-in is enabled, the enemy holder is offset by 400 on X.
      if (Config.battlePetMoveIn)
        this._PetHoldEnemys.transform.localPosition = new Vector3(400f, 0.0f, 0.0f);
      // Enemies created while the game is paused are paused as well.
      if (this._gameState == GameState.GAME_PAUSED)
        this.pauseAllChildrenOnGameObject(this._PetHoldEnemys, true);
      yield return (object) null;
    }
  }

  protected virtual void SetPetIconMode(PetIconController_v2 iconController, PetSerializedData_v2 petData)
  {
    // A null controller is ignored. Otherwise the icon's skill-ready mask is registered on the
    // grid's single SkillReadyLightControl, which is added only if missing.
    if (!((UnityEngine.Object) iconController != (UnityEngine.Object) null))
      return;
    iconController.setupIcon((CharacterBaseInfo_v2) petData, PetIconController_v2.Mode.BattleIcon, false, true, false);
    NGUITools.AddMissingComponent<SkillReadyLightControl>(this._playerPetsGrid.gameObject).Add(iconController._petSkillReadyMask);
  }

  protected virtual void PetGridMoveIn()
  {
    if (!((UnityEngine.Object) this._playerPetsGrid != (UnityEngine.Object) null))
      return;
    // The grid component is disabled so the manual child positions set here are not re-laid out.
    // Children are spaced evenly and the grid starts at its tween start position.
    this._playerPetsGrid.enabled = false;
    for (int index = 0; index < this._playerPetsGrid.transform.childCount; ++index)
      this._playerPetsGrid.transform.GetChild(index).localPosition = new Vector3(ECoreGameComp.PLAYER_PET_GRID_CHILD_X_POS * (float) index, 0.0f, 0.0f);
    this._playerPetsGrid.gameObject.transform.localPosition = ECoreGameComp.PLAYER_PET_GRID_TWEEN_START_POS;
  }

  protected void applyGlyphAffect(Pet pet, GlyphEffect glyphEffect, float bounes, GlyphGrade grade, int star, int level, bool isPVP)
  {
    // statsUp is looked up by grade, star, PvP flag and effect type.
    int statsUp = (int) InfoManagerOf<GlyphLevelStatSetting>.instance.Get(GlyphLevelStatSetting.GenKey(grade, star, isPVP, glyphEffect.effectType)).statsUp;
    Status_Buff statusBuff = (Status_Buff) null;
    switch (glyphEffect.effectType)
    {
      case GlyphEffectType.IncreaseAtk:
        // Stat effects add level*statsUp + statsUp*(star-1)*10 + bonus + baseValue. For example,
        // level 5, star 2, statsUp 3, bonus 0 and baseValue 20 give 15 + 30 + 20 = 65.
        pet.Ability.atk += (float) (level * statsUp + statsUp * (star - 1) * 10) + bounes + glyphEffect.baseValue;
        break;
      case GlyphEffectType.IncHp:
        pet.Ability.hpMax += (float) (level * statsUp + statsUp * (star - 1) * 10) + bounes + glyphEffect.baseValue;
        break;
      case GlyphEffectType.IncRHP:
        pet.Ability.rhp += (float) (level * statsUp + statsUp * (star - 1) * 10) + bounes + glyphEffect.baseValue;
        break;
      case GlyphEffectType.ReduceCD:
        // Cooldown reduction ignores level and star and truncates toward zero: baseValue 1.5 plus
        // bonus 0.7 gives 2.2, which lowers the cooldown by 2.
        pet.runtimeSkill.AddExtraCD(-(int) ((double) glyphEffect.baseValue + (double) bounes));
        break;
      case GlyphEffectType.IncSpeed:
        pet.Ability.speed += (float) (level * statsUp + statsUp * (star - 1) * 10) + bounes + glyphEffect.baseValue;
        break;
      case GlyphEffectType.CriticalRate:
        pet.Ability.critRate += (float) (level * statsUp + statsUp * (star - 1) * 10) + bounes + glyphEffect.baseValue;
        break;
      case GlyphEffectType.CriticalPercent:
        pet.Ability.critDamage += (float) (level * statsUp + statsUp * (star - 1) * 10) + bounes + glyphEffect.baseValue;
        break;
      case GlyphEffectType.BlockPercent:
        pet.Ability.blockPercent += (float) (level * statsUp + statsUp * (star - 1) * 10) + bounes + glyphEffect.baseValue;
        break;
      case GlyphEffectType.BlockRate:
        pet.Ability.blockRate += (float) (level * statsUp + statsUp * (star - 1) * 10) + bounes + glyphEffect.baseValue;
        break;
      case GlyphEffectType.AdditionalAttack:
        pet.Ability.additionalDamage += (float) (level * statsUp + statsUp * (star - 1) * 10) + bounes + glyphEffect.baseValue;
        break;
      case GlyphEffectType.PropertyIncAtk:
        // Damage effects become buffs that carry only baseValue + bonus, so level and star do not
        // scale them. The property variant sets p from effectParam, the clan variant sets c.
        statusBuff = (Status_Buff) new BuffAttackDamage.Up() { p = (SecretInt) glyphEffect.effectParam, v = (SecretFloat) (glyphEffect.baseValue + bounes), u = (SecretInt) 1 };
        break;
      case GlyphEffectType.ClanIncAttack:
        statusBuff = (Status_Buff) new BuffAttackDamage.Up() { c = (SecretInt) glyphEffect.effectParam, v = (SecretFloat) (glyphEffect.baseValue + bounes), u = (SecretInt) 1 };
        break;
      case GlyphEffectType.AllDamage:
        statusBuff = (Status_Buff) new BuffAttackDamage.Up() { v = (SecretFloat) (glyphEffect.baseValue + bounes), u = (SecretInt) 1 };
        break;
      case GlyphEffectType.DmgReduction:
        statusBuff = (Status_Buff) new BuffSelfDamage.Down() { v = (SecretFloat) (glyphEffect.baseValue + bounes), u = (SecretInt) 1 };
        break;
      case GlyphEffectType.DmgReductionFromClan:
        statusBuff = (Status_Buff) new BuffSelfDamageFromClan.Down() { clanOnly = PetClan.Get(glyphEffect.effectParam), v = (SecretFloat) (glyphEffect.baseValue + bounes) };
        break;
      case GlyphEffectType.DmgReductionFromProperty:
        statusBuff = (Status_Buff) new BuffSelfDamage.Down() { v = (SecretFloat) (glyphEffect.baseValue + bounes), u = (SecretInt) 1, typeOnly = (BlockType) glyphEffect.effectParam };
        break;
    }
    // Flat stat effects end here and create no buff.
    if (statusBuff == null)
      return;
    statusBuff.pet = pet;
    statusBuff.showOnDetail = false;
    statusBuff.isEffect = true;
    statusBuff.isPassive = true;
    // dontRemove keeps glyph buffs through the passive cleanup in CheckPassiveSkills.
    statusBuff.dontRemove = true;
    statusBuff.Setup((CoreGameSystem) this, pet, true);
    pet.AddBuffPassive(statusBuff);
  }

  /// <summary>
  /// Turns clan building additions into team-wide attack buffs, one per colour for keys 7 to 11.
  /// Any other key produces nothing.
  /// </summary>
  protected void checkGuildAddtionEffect(Dictionary<string, GuildBuildingItem> dict, IEnumerable<Pet> team)
  {
    if (dict == null)
      return;
    List<Status_Buff> statusBuffList = new List<Status_Buff>();
    using (Dictionary<string, GuildBuildingItem>.Enumerator enumerator = dict.GetEnumerator())
    {
      while (enumerator.MoveNext())
      {
        KeyValuePair<string, GuildBuildingItem> current = enumerator.Current;
        float addition = (float) current.Value.Addition;
        // The value is floored but the sign uses the unfloored addition. An addition of 0.5
        // therefore gives a positive buff of value 0, and -0.5 gives a negative buff of -1.
        int additionValue = Mathf.FloorToInt(addition);
        int sign = addition.CompareTo(0.0f);
        if (sign != 0)
        {
          Status_Buff statusBuff = (Status_Buff) null;
          switch (current.Key)
          {
            case "7":
              statusBuff = (Status_Buff) new BuffAttack() { u = (SecretInt) 1, v = (SecretFloat) (float) additionValue, block = BlockType.COLOR_RED, affectId = 49 };
              break;
            case "8":
              statusBuff = (Status_Buff) new BuffAttack() { u = (SecretInt) 1, v = (SecretFloat) (float) additionValue, block = BlockType.COLOR_BLUE, affectId = 50 };
              break;
            case "9":
              statusBuff = (Status_Buff) new BuffAttack() { u = (SecretInt) 1, v = (SecretFloat) (float) additionValue, block = BlockType.COLOR_GREEN, affectId = 51 };
              break;
            case "10":
              statusBuff = (Status_Buff) new BuffAttack() { u = (SecretInt) 1, v = (SecretFloat) (float) additionValue, block = BlockType.COLOR_YELLOW, affectId = 52 };
              break;
            case "11":
              statusBuff = (Status_Buff) new BuffAttack() { u = (SecretInt) 1, v = (SecretFloat) (float) additionValue, block = BlockType.COLOR_DARK, affectId = 53 };
              break;
          }
          if (statusBuff != null)
          {
            statusBuff.showOnDetail = false;
            statusBuff.isEffect = true;
            statusBuff.isPassive = true;
            statusBuff.isPositive = sign > 0;
            statusBuff.isNegative = sign < 0;
            statusBuffList.Add(statusBuff);
          }
        }
      }
    }
    if (statusBuffList.Count <= 0)
      return;
    List<SoundManger.SoundEffectType> soundEffectTypeList = new List<SoundManger.SoundEffectType>();
    bool flag = false;
    using (List<Status_Buff>.Enumerator enumerator = statusBuffList.GetEnumerator())
    {
      while (enumerator.MoveNext())
      {
        Status_Buff statusBuff = enumerator.Current;
        // Collects one sound per distinct icon id. Icon ids other than s1 to s4 add no sound.
        switch (statusBuff.GetBuffAffect().IconId.ToLower())
        {
          case "s1":
            soundEffectTypeList.AddUnqiue<SoundManger.SoundEffectType>(SoundManger.SoundEffectType.battle_buff01);
            break;
          case "s2":
            soundEffectTypeList.AddUnqiue<SoundManger.SoundEffectType>(SoundManger.SoundEffectType.battle_debuff01);
            break;
          case "s3":
            soundEffectTypeList.AddUnqiue<SoundManger.SoundEffectType>(SoundManger.SoundEffectType.battle_buff02);
            break;
          case "s4":
            soundEffectTypeList.AddUnqiue<SoundManger.SoundEffectType>(SoundManger.SoundEffectType.battle_debuff02);
            break;
        }
        // The same buff instance is added to every team member.
        using (IEnumerator<Pet> enumerator1 = team.GetEnumerator())
        {
          while (enumerator1.MoveNext())
          {
            Pet current = enumerator1.Current;
            current.AddBuffPassive(statusBuff);
            flag = true;
          }
        }
      }
    }
    // Sounds play only outside battle initialisation and only if at least one buff was handed to a
    // pet.
    if (!this.isInitBattle & flag)
    {
      using (List<SoundManger.SoundEffectType>.Enumerator enumerator = soundEffectTypeList.GetEnumerator())
      {
        while (enumerator.MoveNext())
          SoundManger.PlaySound(enumerator.Current);
      }
    }
  }

  protected void CheckPassiveSkills()
  {
    // blockDestroyPassive is cleared once, before both sides run, and then the player side runs
    // before the enemy side.
    this.blockDestroyPassive.Clear();
    this.CheckPassiveSkills(true);
    this.CheckPassiveSkills(false);
  }

  protected void CheckPassiveSkills(bool isPlayer)
  {
    // The side's team plus its god pet, which is included here so its passive skills and buffs are
    // processed too.
    List<Pet> list = new List<Pet>((IEnumerable<Pet>) this.GetTeam(isPlayer, !isPlayer, true));
    if (isPlayer)
    {
      if ((UnityEngine.Object) this._godPet != (UnityEngine.Object) null)
        list.Add(this._godPet);
    }
    else if ((UnityEngine.Object) this._enemyGodPet != (UnityEngine.Object) null)
      list.Add(this._enemyGodPet);
    foreach (Pet pet in list)
    {
      int index = 0;
      // Removes every passive buff without dontRemove. The index advances only when a buff is
      // kept, so removals never skip an entry. Building buffs lack dontRemove, so they are rebuilt
      // on each call.
      while (index < pet.buffPassive.Count)
      {
        if (!pet.buffPassive[index].dontRemove)
          pet.buffPassive.RemoveAt(index);
        else
          ++index;
      }
    }
    // Player building buffs are skipped in coop battles, and enemy building buffs apply only in
    // PvP.
    if (isPlayer && !this.IsCoopBattle && this.playerGuild != null && this.playerGuild.Count > 0)
      this.checkGuildAddtionEffect(this.playerGuild, (IEnumerable<Pet>) this.GetPlayerTeam(true));
    if (!isPlayer && this.IsPVP && (this.enemyGuild != null && this.enemyGuild.Count > 0))
      this.checkGuildAddtionEffect(this.enemyGuild, (IEnumerable<Pet>) this.GetEnemyTeam(true));
    // Passive skills are applied before delayed skills tick.
    this.CheckPassiveSkills(list);
    this.CheckDelayedSkills(list);
  }

  protected void CheckPassiveSkills(List<Pet> list)
  {
    using (List<Pet>.Enumerator enumerator = list.GetEnumerator())
    {
      while (enumerator.MoveNext())
      {
        Pet current1 = enumerator.Current;
        if (!((UnityEngine.Object) current1 == (UnityEngine.Object) null) && current1.InBattle())
        {
          using (IEnumerator<SkillProperty_v2> enumerator1 = this.GetPassiveSkills(current1).GetEnumerator())
          {
            while (enumerator1.MoveNext())
            {
              SkillProperty_v2 current2 = enumerator1.Current;
              // A skill property with no conditions always applies. Otherwise its conditions are
              // checked with unit id 99.
              if (current2.Conditions.Count <= 0 || this.checkConditionProperties(current1, current2.Conditions, 99))
                this.checkAffectProperties(current1, current2.Affects, false, true);
            }
          }
        }
      }
    }
  }

  /// <summary>
  /// Lazy iterator that yields god passive properties first, then solid skill properties, then
  /// passive skill properties. A pet with both god and pet data yields all of them.
  /// </summary>
  protected IEnumerable<SkillProperty_v2> GetPassiveSkills(Pet pet)
  {
    if (pet.GodData != null)
    {
      GodSerializedData data = pet.GodData;
      if (data.PassiveSkill != null)
      {
        using (List<SkillProperty_v2>.Enumerator enumerator = data.PassiveSkill.Properties.GetEnumerator())
        {
          while (enumerator.MoveNext())
            yield return enumerator.Current;
        }
      }
    }
    if (pet.PetData != null)
    {
      PetSerializedData_v2 data = pet.PetData;
      using (List<SkillInfo_v2>.Enumerator enumerator1 = data.SolidSkill.GetEnumerator())
      {
        while (enumerator1.MoveNext())
        {
          SkillInfo_v2 current = enumerator1.Current;
          using (List<SkillProperty_v2>.Enumerator enumerator2 = current.Properties.GetEnumerator())
          {
            while (enumerator2.MoveNext())
              yield return enumerator2.Current;
          }
        }
      }
      using (List<SkillInfo_v2>.Enumerator enumerator1 = data.PassiveSkills.GetEnumerator())
      {
        while (enumerator1.MoveNext())
        {
          SkillInfo_v2 current = enumerator1.Current;
          using (List<SkillProperty_v2>.Enumerator enumerator2 = current.Properties.GetEnumerator())
          {
            while (enumerator2.MoveNext())
              yield return enumerator2.Current;
          }
        }
      }
    }
  }

  protected void CheckDelayedSkills(List<Pet> list)
  {
    // Conditions and countdowns use the Move unit while moves remain, and the Round unit once they
    // run out.
    SkillConditionUnit skillConditionUnit = SkillConditionUnit.Move;
    if (this.MoveGetRemain() <= 0)
      skillConditionUnit = SkillConditionUnit.Round;
    using (List<Pet>.Enumerator enumerator = list.GetEnumerator())
    {
      while (enumerator.MoveNext())
      {
        Pet current = enumerator.Current;
        if (!((UnityEngine.Object) current == (UnityEngine.Object) null) && current.InBattle())
        {
          int index = 0;
          while (index < current.delaySkill.Count)
          {
            DelayedSkill delayedSkill = current.delaySkill[index];
            // Entries already at 0 or below skip triggering but still fall through to removal
            // below.
            int remaining = (int) delayedSkill.remain;
            if (remaining > 0)
            {
              using (List<SkillProperty_v2>.Enumerator enumerator1 = delayedSkill.skill.Properties.GetEnumerator())
              {
                while (enumerator1.MoveNext())
                {
                  SkillProperty_v2 current1 = enumerator1.Current;
                  if (this.checkConditionProperties(current, current1.Conditions, (int) skillConditionUnit))
                  {
                    this.checkAffectProperties(current, current1.Affects, true, false);
                    // A removeAfterActive value of "true" marks the entry for removal after it
                    // triggers. The remaining properties of the same skill are still evaluated in
                    // this pass.
                    if ((string) delayedSkill.removeAfterActive == "true")
                      remaining = 0;
                  }
                }
              }
            }
            // The countdown ticks only in passes whose unit matches the skill's. For example,
            // remain 2 with a Round unit drops to 1 in the first round pass and is removed in the
            // next.
            if (delayedSkill.when == skillConditionUnit)
              --remaining;
            if (remaining <= 0)
            {
              // The index is not advanced after a removal, so the next entry moves into this
              // position.
              current.delaySkill.RemoveAt(index);
            }
            else
            {
              delayedSkill.remain.Value = remaining;
              ++index;
            }
          }
        }
      }
    }
  }

  protected bool checkConditionProperties(Pet sender, List<EffectProperty_v2> conditions, int unitId = 0)
  {
    // All conditions must hold, checking stops at the first failure, and an empty list returns
    // true.
    bool flag = true;
    SkillConditionUnit skillConditionUnit = (SkillConditionUnit) unitId;
    using (List<EffectProperty_v2>.Enumerator enumerator = conditions.GetEnumerator())
    {
      while (enumerator.MoveNext())
      {
        EffectProperty_v2 current = enumerator.Current;
        bool matched = false;
        if (current.Type.ID == EPetSkill.SKILL_TYPE_CHARS_ON_STAGE)
        {
          // Passes on the Passive unit or when the unit matches the condition's unit. It then
          // counts pets on the sender's side when the faction id is 1, or on the other side
          // otherwise, that have the required colour, where a colour of 5 or above counts every
          // pet. The condition holds when that count is below the value: value 3 with 2 matching
          // pets passes.
          matched |= skillConditionUnit == SkillConditionUnit.Passive;
          matched |= unitId == current.AffectUnits[0].ID;
          if (matched)
          {
            List<Pet> list = current.AffectFactions[0].ID == 1 ? (!sender.IsEnemy ? this._playerPets : this._enemyPets) : (!sender.IsEnemy ? this._enemyPets : this._playerPets);
            int blockType = CoreGameHelper.BlockTypeIntFromPropertyId(current.AffectPropertys[0].ID);
            int count = 0;
            foreach (Pet pet in list)
            {
              if (blockType >= 5 || blockType == (int) pet.GetProperty(true))
                ++count;
            }
            matched &= (float) count < (float) current.AffectValues[0].Value;
          }
        }
        else if (current.Type.ID == EPetSkill.SKILL_TYPE_ROUND_PET_STATUS)
        {
          // Matches only when the unit id is positive and equals the condition's unit id.
          if (unitId > 0 && unitId == current.AffectUnits[0].ID)
            matched = true;
        }
        else if (current.Type.ID == "31")
        {
          // Type "31" matches only when the unit id is 4.
          if (unitId > 0 && unitId == 4)
            matched = true;
        }
        else if (current.Type.ID == EPetSkill.SKILL_TYPE_ACTION_DEL_GLYPH)
          matched = this.SCC101(current, skillConditionUnit);
        else if (current.Type.ID == EPetSkill.SKILL_TYPE_TEAM_PROPERTY)
          matched = this.SCC102(current, skillConditionUnit);
        else if (current.Type.ID == EPetSkill.SKILL_TYPE_COMBO_IN_ROUND)
          matched = this.SCC105(current, skillConditionUnit);
        else if (current.Type.ID == EPetSkill.SKILL_TYPE_BLOCK_DEL_COUNT_ONCE)
          matched = this.SCC108(current, skillConditionUnit);
        else if (current.Type.ID == EPetSkill.SKILL_TYPE_GLYPH_DEL_EVERY)
          matched = this.SCC109(current, skillConditionUnit) > 0;
        else if (current.Type.ID == EPetSkill.SKILL_TYPE_GLYPH_DEL_ONCE)
          matched = this.SCC110(current, skillConditionUnit);
        else if (current.Type.ID == EPetSkill.SKILL_TYPE_BLOCK_DEL_2_PROP)
          matched = this.SCC111(current, skillConditionUnit);
        else if (current.Type.ID == EPetSkill.SKILL_TYPE_BLOCK_DEL_4_PROP)
          matched = this.SCC112(current, skillConditionUnit);
        // Condition types not handled above leave matched false, which fails the whole check.
        flag &= matched;
        if (!flag)
          break;
      }
    }
    return flag;
  }
}
