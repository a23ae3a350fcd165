/*
 * Fills one entry of a battle selection list from BattleObj and the running player's data. Start
 * sets the labels, stage icon, reward grid, mission crowns, New/Clear badge, challenge counters,
 * lock overlay and pet restriction lists. Three panels (detail, missions, restrictions) are cycled
 * by SwitchDisplayMode. A locked cell can be opened by spending a key through an unlock request.
 * When raids are enabled, the battle can be swept once or ten times for tickets and AP, and server
 * replies drive the result popup, counter refresh and the assigned update delegates. Start must
 * run before UpdateRaidButtonStatus gives a meaningful answer, because it depends on the crown
 * count that Start computes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameEngine_Battle;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Besides Start, other code calls UpdateRaidButtonStatus and RefreshBattleData to keep the cell in
/// step after raids, and raises the click handlers from UI events.
/// </summary>
public class BattleSelectionCell : MonoBehaviour {

    /// <summary>
    /// Panel shown by the cell. SwitchDisplayMode advances Detail to Mission to Restriction and
    /// back to Detail.
    /// </summary>
    public enum DisplayMode {
        Detail,
        Mission,
        Restriction
    }

    /// <summary>
    /// Raised by OnCellSelected with this cell's GameObject; if no handler is set, a click does
    /// nothing, not even the sound.
    /// </summary>
    public delegate void OnSelectedDelgate(GameObject sender);
    public OnSelectedDelgate OnSelected;
    
    public UILabel NumberLabel;
    public UILabel NameLabel;
    public UILabel ApCostLabel;
    public UILabel WavesLabel;
    public UILabel CountLabel;
    public UILabel CountTitleLabel;
    public UIGrid TreasureBoxesGrid;
    public UI2DSprite IconSprite;
    public UILabel StageType;
    public List<UISprite> Crowns = new List<UISprite>();
    
    public UIGrid StagePetRestrictionGroup;
    public PetRestrictionIcon PetRestrictionIcon;
    public PetRestrictionDescription PetRestrictionDescriptionPrefeb;
    public UIGrid PetRestrictionDescriptionGrid;
    public GameObject PetRestrictionContainer;
    public UIGrid rewardGrid;
    public UIButton AddCountButton;
    public GameObject DetailContainerObj;
    public GameObject MissionContainerObj;
    
    public BattleObject BattleObj;
    public UISprite m_LockSprite;
    public UILabel m_KeyLabel;
    public UILabel m_LevelUnlockLabel;
    public List<RewardIconController> rewardIcons = new List<RewardIconController>();
    public UI2DSprite keyIcon;
    
    public UIButton battleButton;
    public UIButton raidOneButton;
    public UIButton raidTenButton;
    public UI2DSprite ticketSprite1;
    public UI2DSprite ticketSprite2;

    public UILabel challengeLabel;
    
    /// <summary>
    /// MissionCrowns, Crowns and MissionDescLabels are indexed by mission position in Start, so
    /// each needs at least as many entries as BattleObj.Meta.Missions or Start throws.
    /// </summary>
    public List<UISprite> MissionCrowns = new List<UISprite>();
    public List<UILabel> MissionDescLabels = new List<UILabel>();
    
    /// <summary>
    /// Invoked after a successful raid so that outside ticket counters can refresh.
    /// </summary>
    public delegate void UpdateRaidTicketDisplay();
    public GameObject raidResultPopupPrefab;
    /// <summary>
    /// Gates UpdateRaidButtonStatus; when false, canRaid and canRaid10 stay false, so both raid
    /// handlers only show the warning.
    /// </summary>
    public bool hasRaidFunction = false;
    
    public UpdateRaidTicketDisplay updateRaidTicketDisplay;
    
    /// <summary>
    /// Invoked after a successful unlock so that outside key counters can reflect the spent keys.
    /// </summary>
    public delegate void UupdateKeyDisplay();
    public UupdateKeyDisplay updateKeyDisplay;
    
    /// <summary>
    /// Per-battle event counters taken from playerInfo.DataEventBattleList in Start; null when the
    /// player has no entry, and every count is then treated as zero.
    /// </summary>
    private DataEventBattle _dEBattle;
    public  DisplayMode _mode       = DisplayMode.Detail;
    private bool        canRaid      = false;
    private bool        canRaid10      = false;

    public UISprite stageSprite;

    /// <summary>
    /// Unity calls this once; the whole cell is built here, and none of the fields are filled when
    /// BattleObj is unset.
    /// </summary>
    public void Start() {
        DetailContainerObj.SetActive(true);
        MissionContainerObj.SetActive(false);
        if (PetRestrictionContainer != null) {
            PetRestrictionContainer.SetActive(false);
        }
        
        // The lock overlay starts hidden and is shown again further down only when one of the lock
        // branches applies.
        m_LockSprite.transform.parent.gameObject.SetActive(false);
        
        // Both ticket sprites show the icon of item 9004004, the same item UpdateRaidButtonStatus
        // counts as raid tickets.
        if (ticketSprite1 != null) ticketSprite1.sprite2D = AssetsManager.CreateSpriteFromDocumentPath(ServerSettingManager.Instance.dict_AllItemBaseInfo["9004004"].ItemIconPath, true);
        if (ticketSprite2 != null) ticketSprite2.sprite2D = ticketSprite1.sprite2D;

        if (BattleObj != null) {
            
            Utility.Log("Icon file Path: " + BattleObj.Meta.iconPath);
            
            NameLabel.text = Localization.Get(BattleObj.BattleName);
            ApCostLabel.text = BattleObj.Meta.ApCost.ToString();
            WavesLabel.text = BattleObj.WaveCount.ToString();
            NumberLabel.text = Localization.Get(BattleObj.BattleNumber);

            // The type icon is chosen only when no sprite is assigned yet, so a sprite set in the
            // scene or by an earlier call is kept.
            if (IconSprite.sprite2D == null)
            {
                string iconPath = string.Empty;
                string iconText = string.Empty;
                
                switch (BattleObj.ssType)
                {
                    
                    case "coop":
                    case "guild_coop":
                        // Coop stages fall back to the elite icon and text when coop is disabled
                        // in Config.
                        if (Config.coopEnable)
                        {
                            iconPath = "/battle/CoopIcon.png";
                            iconText = "stage_coop";
                        }
                        else
                        {
                            iconPath = "/battle/EliteIcon.png";
                            iconText = "stage_elite";
                        }
                        
                        break;
                    case "normal":
                    case "elite":
                        // Normal and elite battles get a dedicated icon with no type text for the
                        // listed stage ids, and the elite look for every other stage.
                        switch (BattleObj.StageId)
                        {
                            case "34":
                                iconPath = "/battle/Icon_QuestClub.png";
                                iconText = "";
                                break;
                            case "1069":
                                iconPath = "/battle/Icon_QuestElemental.png";
                                iconText = "";
                                break;
                            case "40003":
                                iconPath = "/battle/Icon_QuestEnergy.png";
                                iconText = "";
                                break;
                            case "40004":
                                iconPath = "/battle/Icon_QuestCoin.png";
                                iconText = "";
                                break;
                            case "40005":
                                iconPath = "/battle/Icon_QuestGift.png";
                                iconText = "";
                                break;
                            default:
                                iconPath = "/battle/EliteIcon.png";
                                iconText = "stage_elite";
                                break;
                        }

                        break;
                    case "evo" :
                        iconPath = "/battle/EvoIcon.png";
                        iconText = "stage_evo";
                        break;
                    case "coin":
                        iconPath = "/battle/Coin.png";
                        iconText = "stage_coin";
                        break;
                    default :
                        iconPath = "/battle/StoryIcon.png";
                        iconText = "stage_story";
                        break;
                }
                
                
                IconSprite.sprite2D = AssetsManager.CreateSpriteFromDocumentPath(iconPath, true);
                UILocalize.Set(StageType, iconText);
            }
            
            // A DailyEntering of zero means no daily cap: the try counter is blank for key-locked
            // stages and shows the no-limit text otherwise.
            if(BattleObj.Meta.DailyEntering == 0) {
                if(BattleObj.Meta.NeedUnlock) {
                    CountTitleLabel.text = "";
                    CountLabel.text = "";
                } else {
                    CountTitleLabel.text = Localization.Get("numberOfTries") + ":";
                    CountLabel.text = Localization.Get("noLimit");
                }
            } else {
                CountTitleLabel.text = Localization.Get("numberOfTries") + ":";
                // Remaining tries come from BattleCount modulo the cap. With DailyEntering 3 and
                // BattleCount 7, tmpBtl is 1 and the label is 2/3. With BattleCount 6, tmpBtl is 0
                // and the first branch shows 3/3. With BattleCount 0 the else branch also gives
                // 3/3.
                int tmpBtl = (BattleObj.BattleCount%BattleObj.Meta.DailyEntering);
                if(BattleObj.BattleCount >= BattleObj.Meta.DailyEntering && tmpBtl == 0) {
                    CountLabel.text = BattleObj.Meta.DailyEntering + "/" + BattleObj.Meta.DailyEntering;
                } else {
                    CountLabel.text = (BattleObj.Meta.DailyEntering-tmpBtl) + "/" + BattleObj.Meta.DailyEntering;
                }
            }
            
            var index = 0;
            var rewards = BattleObj.Meta.RewardsPool;
            // Stage 1003 with an empty or missing reward pool gets one placeholder coin reward of
            // value 1, so its reward grid is never empty.
            if (BattleObj.StageId == "1003")
            {
                if (rewards == null || rewards.Count == 0)
                {
                    rewards = new Dictionary<string, RewardData>();
                    var reward = new RewardData(RewardType.Coin, "coin", 1);
                    rewards.Add(reward.AssetId, reward);
                }
            }
            
            // Old grid children are removed before each icon is instantiated from the Resources
            // prefab. Each icon is scaled to 0.6, drawn five depth steps above NumberLabel so it
            // sits over the cell, and has its amount label hidden.
            rewardGrid.RemoveAllChild();
            foreach(var reward in rewards){
                RewardIconController rewardIcon = (Instantiate(Resources.Load("Prefabs/Common/RewardIconPrefab")) as GameObject).GetComponent<RewardIconController>();
                rewardIcon.SetupRewardData(reward.Value);
                rewardIcon.transform.parent = rewardGrid.transform;
                rewardIcon.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
                rewardIcon.name = "RewardIcon_" + index;
                rewardIcon.setDepth(NumberLabel.depth+5);
                rewardIcon.CommonAmountLabel.gameObject.SetActive(false);
                rewardIcons.Add(rewardIcon);
                index++;
            }
            rewardGrid.Reposition();

            var index_1    = 0;
            // numOfCown counts the missions the player has already cleared. It is reset here
            // before counting and read later by UpdateRaidButtonStatus.
            numOfCown = 0;
            
            var me = MainGameController.RunningGame.playerInfo;
            JArray missionEntry = null;
            // Chapters 997 and 998 read cleared missions from the event_battle_mission meta node,
            // and all others from battle_mission. Both paths find the array stored under this
            // chapter and battle id, and missionEntry stays null if either key is absent.
            if(BattleObj.ChapterId == "997" || BattleObj.ChapterId == "998") {
                foreach (KeyValuePair<string, JToken> chapterToken in ((JObject) me.MetaNode["event_battle_mission"])) {
                    if (chapterToken.Key == BattleObj.ChapterId) {
                        foreach (var battleToken in ((JObject) chapterToken.Value)) {
                            if(battleToken.Key == BattleObj.BattleId) {
                                missionEntry = battleToken.Value.ToObject<JArray>();
                                break;
                            }
                        }
                    }
                }
            } else {
                foreach (KeyValuePair<string, JToken> chapterToken in ((JObject) me.MetaNode["battle_mission"])) {
                    if (chapterToken.Key == BattleObj.ChapterId) {
                        foreach (var battleToken in ((JObject) chapterToken.Value)) {
                            if(battleToken.Key == BattleObj.BattleId) {
                                missionEntry = battleToken.Value.ToObject<JArray>();
                                break;
                            }
                        }
                    }
                }
            }

            // Every description label first gets the "none" text, so slots beyond the battle's
            // mission count still read as empty.
            foreach(UILabel mDescLabel in MissionDescLabels) {
                mDescLabel.text = Localization.Get("none");
            }
            foreach (var mission in BattleObj.Meta.Missions) {
                if (missionEntry != null)
                {
                    // Each cleared-mission token is compared with the mission's SerialId. A match
                    // shows the crown, stars the mission crown and counts it, then stops. Each
                    // non-matching token before it hides the crown again.
                    foreach (JToken token in missionEntry) {
                        if (token.ToString() == mission.SerialId) {
                            Crowns[index_1].gameObject.SetActive(true);
                            MissionCrowns[index_1].spriteName = "Map_stage_starsx1";
                            numOfCown++;
                            break;
                        } else {
                            Crowns[index_1].gameObject.SetActive(false);
                        }
                    }
                }
                else
                {
                    Crowns[index_1].gameObject.SetActive(false);
                }
                // The description text key comes from the battle_mission_setting entry for this
                // MissionId in the system config.
                MissionDescLabels[index_1].text = Localization.Get(Config.CurrentSetting[ConfigKey.kSysConfig]["battle_mission_setting"][mission.MissionId]["description"].Value);
                index_1++;
            }

            // The badge and any tween left from an earlier build are reset first, so a rebuilt
            // cell doesn't keep a stale pulsing or scaled badge.
            stageSprite.gameObject.SetActive(false);
            if(ts != null) {
                ts.enabled = false;
            }
            stageSprite.transform.localScale = Vector3.one;
            
            // "Clear" appears only when every mission is crowned and the battle has at least one
            // mission.
            if(numOfCown == BattleObj.Meta.Missions.Count && BattleObj.Meta.Missions.Count > 0) {
                stageSprite.gameObject.SetActive(true);
                stageSprite.spriteName = "Clear";
            }
            // An unplayed battle shows a ping-pong scaling "New" badge instead, overriding
            // "Clear". The tween is stored in ts so the next build can stop it.
            if(!me.IsPlayedBattle(BattleObj.BattleId)) {
                stageSprite.gameObject.SetActive(true);
                stageSprite.spriteName = "New";
                ts = CommonMethod.scaleTo(stageSprite.gameObject, EAnimation.BATTLE_SELECTION_NEW_ICON_SCALE
                                  , EAnimation.BATTLE_SELECTION_NEW_ICON_SCALE_TWEEN_DURATION
                                  , 0f, UITweener.Style.PingPong, UITweener.Method.EaseOut);
                ts.enabled = true;
            }
            
            UpdateRaidButtonStatus();
            
            // The per-battle event data is re-checked against the battle's meta version before its
            // counts are used below.
            if (MainGameController.RunningGame.playerInfo.DataEventBattleList.ContainsKey(BattleObj.BattleId))
            {
                _dEBattle = MainGameController.RunningGame.playerInfo.DataEventBattleList[BattleObj.BattleId];
                _dEBattle.CheckVersion(BattleObj.Meta.version);
            }

            // Only one remaining-count line is shown, in priority order: unlock amount, then
            // completion limit, then daily entries. For example, UnlockAmount 5 with UnlockCount 2
            // shows the unlockRemain text followed by ":3".
            if (BattleObj.Meta.UnlockAmount > 0)
            {
                challengeLabel.text = Localization.Get("unlockRemain") + ":" + (BattleObj.Meta.UnlockAmount - (_dEBattle != null ? _dEBattle.UnlockCount : 0));
            }
            else if (BattleObj.Meta.CompleteLimit > 0)
            {
                challengeLabel.text = Localization.Get("challengeRemain") + ":" + (BattleObj.Meta.CompleteLimit - (_dEBattle != null ? _dEBattle.CompleteCount : 0));
            }
            else if (BattleObj.Meta.DailyEntering > 0)
            {
                challengeLabel.text = Localization.Get("dailyChallengeRemain") + ":" + (BattleObj.Meta.DailyEntering - (_dEBattle != null ? _dEBattle.DailyCompleteCount : 0));
            }
            
            // Four lock states are checked in order. First, a player below UnlockLevel sees the
            // overlay with the level text and no key.
            if (MainGameController.RunningGame.playerInfo.Level < BattleObj.Meta.UnlockLevel)
            {
                m_LockSprite.enabled = true;
                m_LockSprite.transform.parent.gameObject.SetActive(true);
                keyIcon.gameObject.SetActive(false);
                m_KeyLabel.gameObject.SetActive(false);
                m_LevelUnlockLabel.gameObject.SetActive(true);
                m_LevelUnlockLabel.text = Localization.Format("levelLimitUnlock", BattleObj.Meta.UnlockLevel);
            }
            else if (BattleObj.Meta.NeedUnlock)
            {
                m_LockSprite.enabled = true;
                m_LockSprite.transform.parent.gameObject.SetActive((_dEBattle!=null) ? _dEBattle.IsLocked : true);
                var data = RewardData.FindItemDataByRewardData(new RewardData()
                {
                    RewardType = RewardType.Item, 
                    AssetId = BattleObj.Meta.KeyID, 
                    Value = BattleObj.Meta.KeyAmount
                });
                if (data != null)
                {
                    Sprite sprite = AssetsManager.CreateSpriteFromDocumentPath(data.ItemIconPath, true);
                    if (sprite != null)
                    {
                        keyIcon.sprite2D = sprite;
                    }
                }

                m_KeyLabel.text = "x "+ BattleObj.Meta.KeyAmount;

                m_LevelUnlockLabel.gameObject.SetActive(false);
            }
            else if (_dEBattle != null && (
                         (BattleObj.Meta.CompleteLimit > 0 && _dEBattle.CompleteCount >= BattleObj.Meta.CompleteLimit) ||
                         (_dEBattle.IsLocked && BattleObj.Meta.UnlockAmount > 0 && _dEBattle.UnlockCount >= BattleObj.Meta.UnlockAmount) || 
                         (BattleObj.Meta.DailyEntering > 0 && _dEBattle.DailyCompleteCount >= BattleObj.Meta.DailyEntering))
                    )
            {
                m_LockSprite.transform.parent.gameObject.SetActive(true);
                m_LockSprite.enabled = false;
                keyIcon.gameObject.SetActive(false);
                m_KeyLabel.gameObject.SetActive(false);
                m_LevelUnlockLabel.gameObject.SetActive(false);
            }
            else
            {
                m_LockSprite.transform.parent.gameObject.SetActive(false);
            }


            // Restriction icons and descriptions are cleared before rebuilding, so repeated builds
            // don't stack duplicates.
            StagePetRestrictionGroup.RemoveAllChild();
            if (PetRestrictionDescriptionGrid != null) {
                PetRestrictionDescriptionGrid.RemoveAllChild();
            }
            
            
            
            // Each pet restriction gets its own icon and, when the description prefab and grid
            // exist, its own description.
            if (PetRestrictionIcon != null && StagePetRestrictionGroup != null)
            {
                var restrictions = BattleObj.getPetRestrictions();
                foreach (var restriction in restrictions)
                {
                    var icon = Instantiate(this.PetRestrictionIcon, StagePetRestrictionGroup.transform);
                    icon.transform.localScale = Vector3.one;
                    
                    icon.setRestriction(restriction);

                    if (PetRestrictionDescriptionPrefeb != null && PetRestrictionDescriptionGrid != null)
                    {
                        var description = Instantiate(PetRestrictionDescriptionPrefeb, PetRestrictionDescriptionGrid.transform);
                        description.setRestriction(restriction);
                    }
                }
                
                //Team limitation
                var restrictions2 = BattleObj.getTeamRestriction();
                // All team restrictions share one icon, but each still gets its own description
                // line.
                if (restrictions2.Count > 0)
                {
                    var icon = Instantiate(this.PetRestrictionIcon, StagePetRestrictionGroup.transform);
                    icon.setTeamRestriction();

                    foreach (var s in restrictions2)
                    {
                        if (PetRestrictionDescriptionPrefeb != null && PetRestrictionDescriptionGrid != null)
                        {
                            var description = Instantiate(PetRestrictionDescriptionPrefeb, PetRestrictionDescriptionGrid.transform);
                            description.setTeamRestriction(s);
                        }
                    }
                }

                // With neither kind of restriction, a single "no restriction" description is added
                // so the list isn't blank.
                if (restrictions2.Count == 0 && restrictions.Count == 0 && PetRestrictionDescriptionGrid != null)
                {
                    var description = Instantiate(PetRestrictionDescriptionPrefeb, PetRestrictionDescriptionGrid.transform);
                    description.setRestriction(new PetRestriction(PetRestrictionType.NoRestriction));
                }
                
                StagePetRestrictionGroup.Reposition();
                if(PetRestrictionDescriptionGrid != null) {
                    PetRestrictionDescriptionGrid.Reposition();
                }
            
            }

        }

    }
    
    /// <summary>
    /// Raiding needs every mission crowned and enough tickets of item 9004004: at least 1 for a
    /// single raid and at least 10 for ten raids. Disabled buttons are tinted half grey. numOfCown
    /// comes from Start, so calling this earlier compares zero crowns with the mission count.
    /// </summary>
    public void UpdateRaidButtonStatus()
    {
        //Raid Button status update
        if (hasRaidFunction)
        {
            int numOfRaidTicket = MainGameController.RunningGame.playerInfo.itemDict.ContainsKey("9004004") ? MainGameController.RunningGame.playerInfo.itemDict["9004004"].ItemQTY : 0;
            canRaid = (numOfRaidTicket > 0) && (numOfCown == BattleObj.Meta.Missions.Count);
            canRaid10 = (numOfRaidTicket > 9) && (numOfCown == BattleObj.Meta.Missions.Count);

            raidOneButton.defaultColor = raidOneButton.GetComponent<UISprite>().color = canRaid ? Color.white : new Color(0.5f,0.5f,0.5f,1);
            raidTenButton.defaultColor = raidTenButton.GetComponent<UISprite>().color = canRaid10 ? Color.white : new Color(0.5f,0.5f,0.5f,1);
        }
    }

    private int    numOfCown = 0;
    private TweenScale ts;
    /// <summary>
    /// Waits 0.2 s, tweens the badge back to unit scale over 0.3 s, then waits a further 1.2 s
    /// before finishing.
    /// </summary>
    private IEnumerator stageSpriteAnimation() {
        yield return new WaitForSeconds(0.2f);

        CommonMethod.scaleTo(stageSprite.gameObject, Vector3.one, 0.3f, 0, UITweener.Style.Once, UITweener.Method.Linear);
        yield return new WaitForSeconds(1.2f);
    }

    public void SwitchDisplayMode() {
        switch (_mode){
            case DisplayMode.Detail:
                switchToMission();
                break;
            case DisplayMode.Mission:
                switchToRestriction();
                break;
            case DisplayMode.Restriction:
                switchToDetail();
                break;
            default:
                break;
        }   
    }

    /// <summary>
    /// The battle button is shown only in the detail panel. The mission and restriction panels hide
    /// it.
    /// </summary>
    public void switchToMission()
    {
        _mode = DisplayMode.Mission;
        DetailContainerObj.SetActive(false);
        MissionContainerObj.SetActive(true);
        if (PetRestrictionContainer != null)
        {
            PetRestrictionContainer.SetActive(false);
        }
        battleButton.gameObject.SetActive(false);
    }
    
    /// <summary>
    /// The mode becomes Restriction even when there is no restriction container and nothing is
    /// shown. The next SwitchDisplayMode call then returns to Detail.
    /// </summary>
    public void switchToRestriction()
    {
        _mode = DisplayMode.Restriction;
        if (PetRestrictionContainer != null)
        {
            _mode = DisplayMode.Restriction;
            DetailContainerObj.SetActive(false);
            MissionContainerObj.SetActive(false);
            battleButton.gameObject.SetActive(false);
            PetRestrictionContainer.SetActive(true);
        }
        
    }

    public void switchToDetail()
    {
        _mode = DisplayMode.Detail;
        DetailContainerObj.SetActive(true);
        MissionContainerObj.SetActive(false);
        battleButton.gameObject.SetActive(true);
        if(PetRestrictionContainer!= null)
        {
            PetRestrictionContainer.SetActive(false);
        }
    }

    public void OnCellSelected() {
        if(OnSelected != null) {
            SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
            OnSelected(gameObject);
        }
    }

    /// <summary>
    /// Set while an unlock request is in flight, so repeated clicks can't send a second request. It
    /// is cleared by both the success and the failure callback.
    /// </summary>
    private bool dailyUnlocking = false;
    /// <summary>
    /// The request is refused for level-locked battles and for battles whose unlock, completion or
    /// daily limit is used up. Otherwise a confirm dialog shows the key item and amount that
    /// unlocking costs.
    /// </summary>
    public void OnLockedCellClicked()
    {
        if(dailyUnlocking) {
            return;
        }

        if (MainGameController.RunningGame.playerInfo.Level < BattleObj.Meta.UnlockLevel)
            return;

        if (_dEBattle != null && 
            (
                (BattleObj.Meta.UnlockAmount > 0 && _dEBattle.UnlockCount >= BattleObj.Meta.UnlockAmount) ||
                (BattleObj.Meta.CompleteLimit > 0 && _dEBattle.CompleteCount >= BattleObj.Meta.CompleteLimit) ||
                (_dEBattle != null && BattleObj.Meta.DailyEntering > 0 && _dEBattle.DailyCompleteCount >= BattleObj.Meta.DailyEntering)
            )
        ) {
            return;
        }

        var rewardData = new RewardData();
        rewardData.RewardType = RewardType.Item;
        rewardData.AssetId = BattleObj.Meta.KeyID;
        rewardData.Value = BattleObj.Meta.KeyAmount;
        Utility.ShowConfirmUnlockDialog(Localization.Get("unlockMsg"), Localization.Get("unlock"), rewardData, OnConfirmUnlockClicked);
    }

    private void OnConfirmUnlockClicked()
    {
        // The flag is raised before the request is sent. The failure callback clears it and hides
        // the loading indicator, so the cell becomes clickable again.
        dailyUnlocking = true;
        Hashtable requestArgs = new Hashtable();
        requestArgs.Add("battle_id", BattleObj.BattleId);
        Utility.showLoadingIndicator(false,0.5f);
        APIRequest.APICall(APIPath.UnlockBattle,
            NetworkHandler.HTTP_METHOD_POST,
            requestArgs,
            OnUnlockSuccessCallback,() =>
            {
                dailyUnlocking = false;
                Utility.hideHalfLoadingIndicator();

            });
    }

    /// <summary>
    /// On success the overlay is hidden and the key amount is deducted from the local player data.
    /// Then the sound and level-up animation play and the key display delegate is notified.
    /// </summary>
    private void OnUnlockSuccessCallback(JSONNode response)
    {
        dailyUnlocking = false;
        m_LockSprite.transform.parent.gameObject.SetActive(false);
        MainGameController.RunningGame.playerInfo.ReduceAsset(RewardType.Item, BattleObj.Meta.KeyID, BattleObj.Meta.KeyAmount);
        SoundManger.PlaySound(SoundManger.SoundEffectType.func_guild_buildingLevelUp);
        StartCoroutine(AnimationManager.PlayLevelUpAnimation(gameObject.transform, 0.1f, Vector3.zero));
        if (updateKeyDisplay != null)
        {
            updateKeyDisplay();
        }
        Utility.hideHalfLoadingIndicator();
    }
    
    /// <summary>
    /// canRaid reflects the last UpdateRaidButtonStatus call. The AP check component is added only
    /// if missing, and its callback re-checks AP before the confirm popup opens.
    /// </summary>
    public void OnRaidOneTimeClick()
    {
        PlayerData me = MainGameController.RunningGame.playerInfo;
        if (!canRaid)
        {
            PopupAlert.ShowAlertMessage(Localization.Get("raidWarnig"), 2.0f);
            return;
        }

        var needAP = BattleObj.Meta.ApCost;
        var checkApComponent = NGUITools.AddMissingComponent<CheckAPBeforeBattle>(gameObject);
        checkApComponent.CheckAP(needAP, () => {
            if(me.APAmount >= needAP) {
                ShowRaidComfirmPopup();
            }
        });
    }

    public void OnRaidTenTimeClick()
    {
        PlayerData me = MainGameController.RunningGame.playerInfo;
        if (!canRaid10)
        {
            PopupAlert.ShowAlertMessage(Localization.Get("raidWarnig"), 2.0f);
            return;
        }

        // Ten raids need ten times the AP cost; for example, an ApCost of 6 requires 60 AP.
        var needAP = BattleObj.Meta.ApCost * 10;
        var checkApComponent = NGUITools.AddMissingComponent<CheckAPBeforeBattle>(gameObject);
        checkApComponent.CheckAP(needAP, () => {
            if(me.APAmount >= needAP) {
                ShowRaidComfirmPopup(true);
            }
        });
    }

    private int raidTicketCost = 0;
    public void ShowRaidComfirmPopup(bool isMulti = false)
    {
        var rewardData = new RewardData();
        rewardData.RewardType = RewardType.Item;
        rewardData.AssetId = "9004004";
        raidTicketCost = rewardData.Value = (isMulti ? 10 : 1);
        Utility.ShowConfirmUnlockDialog(Localization.Get("raidMsg").Replace("@num", raidTicketCost.ToString()), Localization.Get("raid"), rewardData, () => OnConfirmRaidClicked(isMulti));
    }

    /// <summary>
    /// The server receives the battle id and multi as 1 for ten raids or 0 for one. No failure
    /// callback is passed here.
    /// </summary>
    private void OnConfirmRaidClicked(bool isMulti = false)
    {
        Hashtable requestArgs = new Hashtable();
        requestArgs.Add("battle_id", BattleObj.BattleId);
        requestArgs.Add("multi", isMulti ? 1 : 0);
        APIRequest.APICall(APIPath.BattleRaid,
            NetworkHandler.HTTP_METHOD_POST,
            requestArgs,
            OnRaidSuccessCallback);
    }

    /// <summary>
    /// The result popup is filled from the server response. The raid buttons are then refreshed
    /// from the updated ticket count, and an open pet quality page reloads its pet.
    /// </summary>
    private void OnRaidSuccessCallback(JSONNode response)
    {
        var resultPopup = CommonMethod.ShowPopUpPage(raidResultPopupPrefab);
        if (resultPopup.GetComponent<RaidResultPopup>() != null)
        {
            resultPopup.GetComponent<RaidResultPopup>().InitPage();   
            resultPopup.GetComponent<RaidResultPopup>().SetData(response);
        }

        UpdateRaidButtonStatus();

        if (PetQualityPage.instance != null && PetQualityPage.instance.PetData != null)
            PetQualityPage.instance.setupPetData(PetQualityPage.instance.PetData);
        
        if (updateRaidTicketDisplay != null)
        {
            updateRaidTicketDisplay();
        }
    }

    /// <summary>
    /// Applies sweepCount to the first limited counter, using the same priority as Start: unlock
    /// amount, then completion limit, then daily entries. The label is updated and the cell is
    /// locked once the limit is reached. For example, CompleteLimit 5 with CompleteCount 3 and
    /// sweepCount 2 becomes 5, shows 0 remaining and locks.
    /// </summary>
    public void RefreshBattleData(int sweepCount)
    {
        // Key-locked stages are marked locked again and show the overlay, without touching any
        // counters.
        if (BattleObj.Meta.NeedUnlock)
        {
            if (_dEBattle != null)
            {
                _dEBattle.IsLocked = true;
            }
            m_LockSprite.transform.parent.gameObject.SetActive(true);
            return;
        }
        
        if (_dEBattle != null)
        {
            if (BattleObj.Meta.CompleteLimit > 0 || BattleObj.Meta.UnlockAmount > 0 || BattleObj.Meta.DailyEntering > 0)
            {
                bool isLocked = false;
                if (BattleObj.Meta.UnlockAmount > 0)
                {
                    _dEBattle.UnlockCount += sweepCount;
                    challengeLabel.text = Localization.Get("unlockRemain") + ":" + (BattleObj.Meta.UnlockAmount - _dEBattle.UnlockCount);
                    isLocked = _dEBattle.UnlockCount >= BattleObj.Meta.UnlockAmount;
                }
                else if (BattleObj.Meta.CompleteLimit > 0)
                {
                    _dEBattle.CompleteCount += sweepCount;
                    challengeLabel.text = Localization.Get("challengeRemain") + ":" + (BattleObj.Meta.CompleteLimit - _dEBattle.CompleteCount);
                    isLocked = _dEBattle.CompleteCount >= BattleObj.Meta.CompleteLimit;
                }
                else if (BattleObj.Meta.DailyEntering > 0)
                {
                    _dEBattle.DailyCompleteCount += sweepCount;
                    challengeLabel.text = Localization.Get("dailyChallengeRemain") + ":" + (BattleObj.Meta.DailyEntering - _dEBattle.DailyCompleteCount);
                    isLocked = _dEBattle.DailyCompleteCount >= BattleObj.Meta.DailyEntering;
                }
                
                // A used-up limit shows the same overlay as the used-up branch in Start: no lock
                // sprite, key or level text. A cell that is still open is left unchanged.
                if (isLocked)
                {
                    m_LockSprite.transform.parent.gameObject.SetActive(true);
                    m_LockSprite.enabled = false;
                    keyIcon.gameObject.SetActive(false);
                    m_KeyLabel.gameObject.SetActive(false);
                    m_LevelUnlockLabel.gameObject.SetActive(false);
                }
            }
        }
    }
    
}
