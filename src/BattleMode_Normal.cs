/*
 * Runs normal story and event stages on top of the link-match layer: chapter music, mission
 * tracking, coin or energy drops and round limits. StartSystem sets up the mission checks from
 * server config and shows controls outside guide and coop battles, then StartBattle reads the
 * player's finished missions and team colors to preset the mission flags. Energy-mode stages and
 * three fixed stage ids use a round limit, and there the result at the limit depends on whether
 * any enemy is still alive.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Enhance;
using BestHTTP;

using Hashtable = System.Collections.Hashtable;
using Newtonsoft.Json.Linq;
using Object = System.Object;
using ExploreType = GameEngine_Battle.ExploreType;
using BattleMeta = GameEngine_Battle.BattleMeta;
using BattleMission = GameEngine_Battle.BattleMission;
using BattleSettings = GameEngine_Battle.BattleSettings;
using BattleDrop = GameEngine_Battle.BattleDrop;
using BattleAction = GameEngine_Battle.BattleAction;
using BattleWaveInfo = GameEngine_Battle.BattleWaveInfo;
using BattleUseItem = GameEngine_Battle.BattleUseItem;
using Console = Assets.Scripts.Framework.Utils.Console;
using SimpleJSON;


public class BattleMode_Normal : BattleMode_LinkGame
{
    public MissionNormal missionMarker = null;
    public SecretInt coinDropped = 0;

    public override bool HasEaster {
        get { return battle.Meta.AllowRespawn; }
    }

    public override string BGM {
        get {
            if (battle != null) {
                // A chapter track is used only if its file exists under the persistent bgm folder,
                // e.g. chapter 12 uses battle_12.mp3; otherwise the base music plays.
                string bgm = string.Format("battle_{0}.mp3", battle.ChapterId);
                if (File.Exists(string.Format("{0}/bgm/{1}", Config.PersistentAssetsDirectory, bgm))) {
                    return bgm;
                }
            }
            return base.BGM;
        }
    }

    public override IEnumerator StartSystem() {
        yield return StartCoroutine(base.StartSystem());

        missionMarker = gameObject.AddComponent<MissionNormal>();
        if (Config.CurrentSetting[ConfigKey.kSysConfig]["battle_mission_setting"] != null) {
            // Each key under battle_mission_setting becomes one mission the marker tracks.
            foreach (var m in Config.CurrentSetting[ConfigKey.kSysConfig]["battle_mission_setting"].AsObject) {
                missionMarker.AddNeed(m.Key);
            }
        }

        ui.battleWave.ui.gameObject.SetActive(true);
        ui.battleWave.wave.text = "";
        // Guide and coop battles get no pause, auto or pass buttons and no drop counters.
        if (!core.isGuide && !core.IsCoopBattle) {
            ui.btnPause.gameObject.SetActive(true);
            EventDelegate.Set(ui.btnPause.onClick, core.OnPauseTapped);

            ui.btnSemiAuto.gameObject.SetActive(EnableAutoBattle);
            ui.btnAuto.gameObject.SetActive(EnableAutoBattle);
            ui.btnPass.gameObject.SetActive(EnablePassRound);


            ui.dropChest.widget.gameObject.SetActive(true);
            ui.dropCoins.widget.gameObject.SetActive(true);
        }
        // The coin change display shows only on energy-mode stages.
        ui.dropCoins.change.transform.parent.gameObject.SetActive(IsStageGold());

        if (battle.Meta != null) {            
            switch (battle.Meta.coinType) {
                case GameEngine_Battle.CoinRewardType.energy:
                    ui.dropCoins.icon.spriteName = "SystemIcon_Energy_big";
                    break;
                case GameEngine_Battle.CoinRewardType.gold:
                    ui.dropCoins.icon.spriteName = "SystemIcon_Coin_big";
                    break;
            }
        }
    }

    public override IEnumerator StartBattle()
    {
        PlayerData me = MainGameController.RunningGame.playerInfo;
        yield return StartCoroutine(base.StartBattle());
        
        // all mission done
        JArray missionIndex = null;
        // Chapters 997 and 998 read finished missions from event_battle_mission, others from
        // battle_mission; both are keyed by chapter id, then battle id.
        if (battle.ChapterId == "997" || battle.ChapterId == "998") {
            foreach (var sub1 in (JObject) me.MetaNode["event_battle_mission"]) {
                if (sub1.Key == battle.ChapterId) {
                    foreach (var sub2 in (JObject) sub1.Value) {
                        if (sub2.Key == battle.BattleId) {
                            missionIndex = sub2.Value.ToObject<JArray>();
                        }
                    }
                }
            }
        } else {
            foreach (var sub1 in (JObject) me.MetaNode["battle_mission"]) {
                if (sub1.Key == battle.ChapterId) { // global level id
                    foreach (var sub2 in (JObject) sub1.Value) {
                        if (sub2.Key == battle.BattleId) { // battle level id
                            missionIndex = sub2.Value.ToObject<JArray>();
                        }
                    }
                }
            }
        }
        int countTotal = 0, countDone = 0;
        // Only the first three missions are checked; a mission counts as done when its SerialId
        // appears in the finished list, and with no missions 0 >= 0 marks all done.
        for (int j = 0; j < 3; j++) {
            if (j < battle.Meta.Missions.Count) {                
                BattleMission mission = battle.Meta.Missions[j];
                countTotal++;
                if (missionIndex != null) {
                    foreach (var i2 in missionIndex) {
                        if (i2.ToString() == mission.SerialId) {
                            countDone++;
                            break;
                        }
                    }                    
                }
            }
        }
        core.allMissionDone = countDone >= countTotal;
        //宠物系列
        foreach (Pet pet in core._playerPets) {
            switch (pet.GetProperty(true)) {
                case BlockType.COLOR_RED: missionMarker.countPetRed++; break;
                case BlockType.COLOR_BLUE: missionMarker.countPetBlue++; break;
                case BlockType.COLOR_GREEN: missionMarker.countPetGreen++; break;
                case BlockType.COLOR_YELLOW: missionMarker.countPetYellow++; break;
                case BlockType.COLOR_DARK: missionMarker.countPetDark++; break;
            }
        }
        // Each of these flags is true when the team has no pet of that color.
        missionMarker.mission10 = missionMarker.countPetBlue <= 0;
        missionMarker.mission11 = missionMarker.countPetRed <= 0;
        missionMarker.mission12 = missionMarker.countPetGreen <= 0;
        missionMarker.mission13 = missionMarker.countPetYellow <= 0;
        missionMarker.mission14 = missionMarker.countPetDark <= 0;

        // Round limits apply only to energy-mode and item stages; elsewhere the extra-attack gauge
        // takes the round-limit widget's spot.
        if (IsStageGold() || IsStageItem()) {
            roundLimit.Value = battle.Meta.roundLimit;
            if (ui.roundLimit != null) {
                ui.roundLimit.widget.gameObject.SetActive(true);
                ui.roundLimit.limit = roundLimit;
                ui.roundLimit.SetRound(1);
            }
        } else {
            if (ui.extraEnemyAttack != null && ui.roundLimit != null) {
                ui.extraEnemyAttack.widget.transform.localPosition = ui.roundLimit.widget.transform.localPosition;
            }
        }

        if (battle.Meta.enemyExtraAttackDataList.Count > 0 && ui.extraEnemyAttack != null) {
            ui.extraEnemyAttack.widget.gameObject.SetActive(true);
            ui.extraEnemyAttack.SetPercent(0);
        }
    }

    #region new round limits
    public bool IsStageGold() {
        return battle.Meta.winMode == GameEngine_Battle.WinMode.energy;
    }

    public bool IsStageItem() {
        string stage = battle.StageId;
        // Stages 1070, 1071 and 1072 are treated as item stages.
        if (stage == "1070" || stage == "1071" || stage == "1072") {
            return true;
        }
        return false;
    }

    public override bool IsOverRoundLimit() {
        return roundLimit > 0 && roundTotal > roundLimit;
    }

    public override bool LostIfOverRoundLimit() {
        // On limited stages, passing the limit is a loss only while an enemy is alive.
        if (IsStageGold() || IsStageItem()) {
            return !core.isAllEnemyDead(false);
        }
        return base.LostIfOverRoundLimit();
    }

    public override int GetEnemyHPMax(bool withBuff = true) {
        // Returns the floored max HP of the first enemy from GetEnemyTeam(true), or 0 when there
        // is none.
        foreach (Pet enemy in core.GetEnemyTeam(true)) {
            return Mathf.FloorToInt(enemy.GetMaxHP(true));
        }
        return 0;
    }

    public override int GetEnemyHP() {
        // Returns the floored current HP of that same first enemy, or 0 when there is none.
        foreach (Pet enemy in core.GetEnemyTeam(true)) {
            return Mathf.FloorToInt(enemy.GetHP());
        }
        return 0;
    }
    #endregion
}
