/*
 * Fills and drives the stage detail popup. Setup reads a BattleObject and the running player's
 * data to show the stage name, AP cost, difficulty, rewards, mission crowns, pet restrictions and
 * enemy elements. DailySetup or EventSetup can then switch entry counting to daily or event rules.
 * The fields dailyRemain, resetCount, maxResetCount, cost and n are shared state that
 * CheckButtonState turns into the enabled state of the add, battle and sweep buttons. With entries
 * left, the battle button enters through an AP check; with none left, it opens AddButtonClick,
 * where a confirmed purchase posts one of three reset requests and refreshes the counts on
 * success.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using Newtonsoft.Json.Linq;
using GameEngine_Battle;

public class StageDetailPopup : PopupPageContainer
{
    /// <summary>
    /// Difficulty key shown in modeLabel; it must be set before Setup, which reads it once.
    /// </summary>
    public string                          nowmode = "";

    public GameObject RewardIconPrefab;
    public StageObject StageObj;
    private DataEventStage dataEventStage;
    private BattleObject battleObj;
    private PlayerData playerData;

    public PetRestrictionIcon PetRestrictionIcon;

    /// <summary>
    /// dailyStage and eventStage select which branch AddButtonClick takes; with neither set, the
    /// hard-battle reset rules apply.
    /// </summary>
    public bool     dailyStage          = false;
    public bool     eventStage          = false;
    /// <summary>
    /// Running counters that Setup never resets. j numbers reward icon names, k indexes crowns per
    /// mission, and n counts missions the player has completed, which gates sweeping at exactly 3.
    /// </summary>
    public int      j                   = 0;
    public int      k                   = 0;
    public int      n                   = 0;
    /// <summary>
    /// resetCount and maxResetCount hold how many paid resets were used and allowed; a negative
    /// maxResetCount hides the add button in CheckButtonState.
    /// </summary>
    public int      resetCount          = 0;
    public int      maxResetCount       = 0;
    public int      battleDailyEntering = 0;
    public int      playerDailyComplete = 0;
    /// <summary>
    /// Entries left today; it is set to unlimited when the stage has no daily limit, so the "no
    /// entries left" checks never fire.
    /// </summary>
    public int      dailyRemain         = 0;
    /// <summary>
    /// Gem price chosen in AddButtonClick and sent by the Reset methods, so it must be set before
    /// the confirm callback runs.
    /// </summary>
    public int      cost                = 10;
    /// <summary>
    /// Sentinel for "no limit", used for both dailyRemain and maxResetCount.
    /// </summary>
    public int      unlimited           = 99999;

    public UILabel  nameLabel;
    public UILabel completeLimitLabel;
    public UILabel needAPLabel;
    public UILabel modeLabel;
    public UILabel[] targetLabels = new UILabel[3];

    public UIGrid       rewardGrid;
    public UIGrid petRestrictionGrid;

    public UIButton     addBtn;
    public UIButton     battleBtn;
    public UIButton     sweepBtn;
    public UIButton     closeBtn;

    public UISprite[]       crowns  = new UISprite[3];
    public List<UISprite>   element;

    public GameObject GuidePopupPrefab;

    /// <summary>
    /// Optional extra data from the caller; enterBattle copies only its page_id and pet_id keys
    /// into the battle parameters.
    /// </summary>
    private Hashtable   battleInfo;
    /// <summary>
    /// Builds the whole popup for one battle. Call it once per instance, because the j, k and n
    /// counters and the instantiated icons accumulate across calls.
    /// </summary>
    public void     Setup(BattleObject battleObj, Hashtable battleinfo = null)
    {
        this.battleObj = battleObj;
        // A null argument keeps any battleInfo already stored rather than clearing it.
        if (battleinfo != null)
        {
            battleInfo = battleinfo;
        }

        playerData = MainGameController.RunningGame.playerInfo;

        battleDailyEntering = battleObj.Meta.DailyEntering;

        // Without a player record for this battle, resetCount keeps its current value (0 on a
        // fresh popup), and AddButtonClick's hard-battle branch later reads that value.
        if (playerData.DataEventBattleList.ContainsKey(battleObj.BattleId))
        {
            playerDailyComplete = playerData.DataEventBattleList[battleObj.BattleId].DailyCompleteCount;
            resetCount = playerData.DataEventBattleList[battleObj.BattleId].ResetCount;
        }
        else
        {
            playerDailyComplete = 0;
        }

        // A DailyEntering of 0 means no daily cap; otherwise, for example, a cap of 5 with 2
        // completed gives dailyRemain 3 and the label "3/5".
        if (battleDailyEntering == 0)
        {
            dailyRemain = unlimited;
            completeLimitLabel.text = "∞";
        }
        else
        {
            dailyRemain = battleDailyEntering - playerDailyComplete;
            completeLimitLabel.text = dailyRemain + "/" + battleDailyEntering;
        }

        nameLabel.text = Localization.Get(battleObj.BattleName);
        needAPLabel.text = battleObj.Meta.ApCost.ToString();
        // Falls back to the raw uppercased mode text when no "Difficulty_" localization key
        // exists.
        if (Localization.Exists("Difficulty_" + nowmode.ToUpper()))
        {
            modeLabel.text = Localization.Get("Difficulty_" + nowmode.ToUpper());
        }
        else
        {
            modeLabel.text = nowmode.ToUpper();
        }

        foreach (KeyValuePair<string, RewardData> pair in battleObj.Meta.RewardsPool)
        {
            RewardIconController r = Instantiate(RewardIconPrefab).GetComponent<RewardIconController>();
            r.SetupRewardData(pair.Value);
            // Assigning transform.parent keeps the world transform, so the local scale is reset to
            // 1 afterwards to match the grid.
            r.transform.parent = rewardGrid.transform;
            r.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            r.name = "RewardIcon_" + j;
            r.setDepth(22);

            // Amount labels are hidden, so the icons show only which rewards are possible.
            r.CommonAmountLabel.gameObject.SetActive(false);
            j++;
        }

        JArray completeMissionList = null;

        // These chapter ids and subspace stages read completed missions from
        // "event_battle_mission"; all other stages read "battle_mission". Both nodes are keyed
        // first by chapter id, then by battle id, and each holds an array of completed mission
        // serial ids.
        if (battleObj.ChapterId == "997" || battleObj.ChapterId == "998" || battleObj.ChapterId == "99999" || battleObj.IsSubspaceStage)
        {
            foreach (KeyValuePair<string, JToken> pair1 in (JObject)playerData.MetaNode["event_battle_mission"])
            {
                if(pair1.Key == battleObj.ChapterId)
                {
                    foreach (KeyValuePair<string, JToken> pair2 in (JObject)pair1.Value)
                    {
                        if(pair2.Key == battleObj.BattleId)
                        {
                            completeMissionList = pair2.Value.ToObject<JArray>();
                            // This break leaves only the inner loop; the outer loop still visits
                            // the remaining chapter keys.
                            break;
                        }
                    }
                }
            }
        }
        else if( playerData.MetaNode["battle_mission"] != null)
        {
            foreach (KeyValuePair<string, JToken> pair1 in (JObject)playerData.MetaNode["battle_mission"])
            {
                if (pair1.Key == battleObj.ChapterId)
                {
                    foreach (KeyValuePair<string, JToken> pair2 in (JObject)pair1.Value)
                    {
                        if (pair2.Key == battleObj.BattleId)
                        {
                            completeMissionList = pair2.Value.ToObject<JArray>();
                            break;
                        }
                    }
                }
            }
        }

        // Walks missions in order, with k pointing at the matching crown. A crown ends up active
        // when any serial id in the completed list equals the mission's SerialId, and each match
        // adds one to n. With three missions and two matched, n becomes 2 and sweeping stays off.
        foreach (BattleMission battleMission in battleObj.Meta.Missions)
        {
            if(completeMissionList != null)
            {
                foreach (var serialId in completeMissionList)
                {
                    if (serialId.ToString() == battleMission.SerialId)
                    {
                        ++n;
                        crowns[k].gameObject.SetActive(true);
                        break;
                    }
                    // Runs for every non-matching id before a match, so a later match still turns
                    // the crown on. An empty list leaves the crown untouched.
                    crowns[k].gameObject.SetActive(false);
                }
            }
            else
            {
                crowns[k].gameObject.SetActive(false);
            }
            ++k;
        }

        // Restriction icons are added only when both the prefab and the grid are assigned: one
        // icon per pet restriction, plus one shared team icon if any team restriction exists.
        if (PetRestrictionIcon != null && petRestrictionGrid != null)
        {
            foreach (var restriction in battleObj.getPetRestrictions())
            {
                var icon = Instantiate(PetRestrictionIcon, petRestrictionGrid.transform);
                icon.transform.localScale = Vector3.one;
                icon.setRestriction(restriction);
            }

            if (battleObj.getTeamRestriction().Count > 0)
            {
                var icon = Instantiate(PetRestrictionIcon, petRestrictionGrid.transform);
                icon.setTeamRestriction();
            }

            // Lays out the icons just added under the grid.
            petRestrictionGrid.Reposition();
        }

        if (battleObj.Meta.Missions.Count > 0)
        {
            // Looks up each target text in the system config under battle_mission_setting, keyed
            // by the localized mission id, and reads its description key. This indexes Missions by
            // targetLabels' positions.
            for (int i = 0; i < targetLabels.Length; i++)
            {
                targetLabels[i].text = Localization.Get(Config.CurrentSetting[ConfigKey.kSysConfig]["battle_mission_setting"][Localization.Get(battleObj.Meta.Missions[i].MissionId)]["description"].Value);
            }
        }

        // Each element sprite is grayed when its enemy flag is false; if the list lengths differ,
        // every sprite is grayed.
        if (battleObj.Meta.enemyElementList.Count == element.Count)
        {
            for (int i = 0; i < element.Count; ++i)
            {
                if (!battleObj.Meta.enemyElementList[i])
                {
                    element[i].color = Color.gray;
                }
            }
        }
        else
        {
            for (int i = 0; i < element.Count; ++i)
            {
                element[i].color = Color.gray;
            }
        }

        // Sweeping needs all three missions completed; CheckButtonState may enable it again only
        // when n is 3.
        if (n != 3)
        {
            sweepBtn.isEnabled = false;
        }

        CheckButtonState();
        CheckTutorial();
    }

    /// <summary>
    /// Blocks entry outside the battle's timeslot, then delegates the AP check to a
    /// CheckAPBeforeBattle component, added once and reused.
    /// </summary>
    public void     enterBattle(BattleObject battleObject)
    {
        PlayerData playerInfo = MainGameController.RunningGame.playerInfo;
        if (playerInfo.battleTimeslots.ContainsKey(battleObject.BattleId) && !playerInfo.battleTimeslots[battleObject.BattleId].inTime())
        {
            Utility.ShowAlertMessageBox(Localization.Get("notice"), Localization.Get("battleClosed"));
            return;
        }
        int needAP = battleObject.Meta.ApCost;

        NGUITools.AddMissingComponent<CheckAPBeforeBattle>(gameObject).CheckAP(needAP, () => {
            // Player info is read again inside the callback and AP is compared again, because the
            // callback can run after the AP check's own flow has finished.
            PlayerData playerInfo2 = MainGameController.RunningGame.playerInfo;

            if (playerInfo2.APAmount >= needAP)
            {
                Hashtable battleExtraParam = new Hashtable();
                // "complete" records whether this battle was cleared before the run; "stage"
                // passes the stage object set by EventSetup or by a caller.
                battleExtraParam.Add("complete", playerInfo2.IsCompleteBattle(battleObject.BattleId));
                battleExtraParam.Add("stage", StageObj);

                if(battleInfo != null)
                {
                    if (battleInfo.ContainsKey("page_id"))
                    {
                        battleExtraParam.Add("page_id", battleInfo["page_id"]);
                    }
                    if (battleInfo.ContainsKey("pet_id"))
                    {
                        battleExtraParam.Add("pet_id", battleInfo["pet_id"]);
                    }
                }
                
                ToolTip.hiddenToolTip();
                // Prepares the battle with the assembled parameters before the friend selection
                // page is pushed for it.
                GameEngine_Battle.BattleManager.PrepareBattle(battleObject, battleExtraParam);
                FriendSelectionPage.PushPage(battleObject);
            }
        });
    }

    /// <summary>
    /// Exactly 0 entries left turns the battle button into a reset offer; any other value enters
    /// the battle and closes this popup. The popup is closed right after the AP check is requested,
    /// not after it completes.
    /// </summary>
    public void     BattleButtonClick()
    {
        if(dailyRemain == 0)
        {
            AddButtonClick();
        }
        else
        {
            enterBattle(battleObj);
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Hands the stage and battle to a newly shown expedition popup, then closes this one. The
    /// handoff is skipped if the loaded prefab has no ExpeditionPopupPage.
    /// </summary>
    public void     SweepButtonClick()
    {
        GameObject popup = CommonMethod.ShowPopUpPage(Resources.Load("Prefabs/Pages UI/Expedition/ExpeditionPopupPage") as GameObject);

        if (popup.GetComponent<ExpeditionPopupPage>() != null)
        {
            ExpeditionPopupPage page = popup.GetComponent<ExpeditionPopupPage>();
            page.StageObj = StageObj;
            page.SetBattle(battleObj);
        }
        Destroy(gameObject);
    }

    public void     CloseButtonClick()
    {
        Destroy (gameObject);
    }

    /// <summary>
    /// Offers a paid reset of the entry count. Daily, event and hard stages each use their own
    /// counters, limits and cost tables, and each sends a different reset request.
    /// </summary>
    public void      AddButtonClick()
    {
        ProgressionSetting  playerProgressionSetting    = MainGameController.RunningGame.playerInfo.GetCurrentProgressionSetting();

        if(dailyStage == true)
        {
            resetCount      = MainGameController.RunningGame.playerInfo.dailyBattleResetCount.Value;
            maxResetCount   = playerProgressionSetting.resetDailyChapterCountLimit;

            if(resetCount < maxResetCount)
            {
                // The index is clamped to the last price, so resets past the table's end repeat
                // the final cost; for example, resetCount 4 with three prices uses index 2.
                cost = ServerSettingManager.Instance.dailyBattleResetCost[Math.Min(resetCount, ServerSettingManager.Instance.dailyBattleResetCost.Length-1)];
                Utility.ShowConfirmPurchaseDialog(Localization.Get("popup_reset_challenge"), Localization.Get("popup_reset_challenge_confirm"), RewardType.Gem, cost, string.Empty, () =>
                {
                    ResetDailyLimit();
                }, null, true, "(" + Localization.Get("purchaseChances") + " " + (maxResetCount - resetCount) + "/" + maxResetCount + ")");
            }
            else
            {
                // At or beyond the top progression level only a notice is shown; below it, the
                // dialog leads to the VIP page through the nav bar.
                if (MainGameController.RunningGame.playerInfo.progressionLevel >= ServerSettingManager.Instance.dict_ProgressionSetting.Count)
                {
                    Utility.ShowConfirmDialog(Localization.Get("notice"), Localization.Get("outOfResetChances_VIPMax"), null, null, true, true);
                }
                else
                {
                    Utility.ShowConfirmVIPDialog(Localization.Get("notice"), Localization.Get("outOfResetChances"), () =>
                    {
                        NavBar.Instance.navTopBar.OnVIPButtonClick();
                    }, null, true);
                }
            }
        }
        else if (eventStage)
        {
            // Nothing happens unless EventSetup found a player record for this stage, because
            // dataEventStage stays null otherwise.
            if (StageObj != null && dataEventStage != null)
            {
                resetCount = dataEventStage.ResetCount;
                maxResetCount = StageObj.ResetCountLimit;

                // A reset limit of 0 means unlimited resets, shown as ∞ in the purchase dialog.
                if (maxResetCount == 0)
                {
                    maxResetCount = unlimited;
                }

                if (resetCount < maxResetCount)
                {
                    string resetCt = "";
                    if (maxResetCount == unlimited)
                    {
                        resetCt = "(" + Localization.Get("purchaseChances") + " ∞)";
                    }
                    else
                    {
                        resetCt = "(" + Localization.Get("purchaseChances") + " " + (maxResetCount - resetCount) + "/" + maxResetCount + ")";
                    }

                    cost = ServerSettingManager.Instance.stageBattleResetCost[Math.Min(resetCount, ServerSettingManager.Instance.stageBattleResetCost.Length - 1)];
                    Utility.ShowConfirmPurchaseDialog(Localization.Get("popup_reset_challenge"), Localization.Get("popup_reset_challenge_confirm"), RewardType.Gem, cost, string.Empty, () =>
                    {
                        ResetEventLimit();
                    }, null, true, resetCt);
                }
                else
                {
                    Utility.ShowConfirmDialog(Localization.Get("notice"), Localization.Get("outOfResetChances_VIPMax"), null, null, true, false);
                }
            }
        }
        else
        {
            // Hard battles use resetCount as loaded by Setup and index the cost table directly,
            // without clamping.
            maxResetCount   = playerProgressionSetting.resetHardBattleLimit;

            if (resetCount < maxResetCount)
            {
                cost = ServerSettingManager.Instance.StageResetCost[resetCount];
                Utility.ShowConfirmPurchaseDialog(Localization.Get("popup_reset_challenge"), Localization.Get("popup_reset_challenge_confirm"), RewardType.Gem, cost, string.Empty, () =>
                {
                    ResetLimit();
                }, null, true, "(" + Localization.Get("purchaseChances") + " " + (playerProgressionSetting.resetHardBattleLimit - resetCount) + "/" + playerProgressionSetting.resetHardBattleLimit + ")");
            }
            else
            {
                if (MainGameController.RunningGame.playerInfo.progressionLevel >= ServerSettingManager.Instance.dict_ProgressionSetting.Count)
                {
                    Utility.ShowConfirmDialog(Localization.Get("notice"), Localization.Get("outOfResetChances_VIPMax"), null, null, true, true);
                }
                else
                {
                    Utility.ShowConfirmVIPDialog(Localization.Get("notice"), Localization.Get("outOfResetChances"), () =>
                    {
                        NavBar.Instance.navTopBar.OnVIPButtonClick();
                    }, null, true);
                }
            }
        }
    }

    /// <summary>
    /// Posts a reset for one battle, with its id as an integer and the cost chosen in
    /// AddButtonClick. On success, the remaining entries are recomputed from the battle meta and
    /// the player's record for this battle; the failure callback does nothing.
    /// </summary>
    private void        ResetLimit()
    {
        string path = APIPath.ResetBattleCount.Replace("%battleId%", battleObj.BattleId);
        Hashtable postArg = new Hashtable();

        postArg.Add("battle_id", int.Parse(battleObj.BattleId));
        postArg.Add("cost", cost);

        APIRequest.APICall(path, NetworkHandler.HTTP_METHOD_POST, postArg, (SimpleJSON.JSONNode responseJSONNode) =>
        {
            dailyRemain = battleObj.Meta.DailyEntering - playerData.DataEventBattleList[battleObj.BattleId].DailyCompleteCount;
            completeLimitLabel.text = dailyRemain + "/" + battleDailyEntering;
            CheckButtonState();
        }, () =>
        {
        });
    }

    /// <summary>
    /// On success, the daily remaining count is recomputed from the player's daily battle count,
    /// which the response handling is expected to have refreshed.
    /// </summary>
    private void        ResetDailyLimit()
    {
        string path = APIPath.ResetDailyBattleCount;
        Hashtable postArg = new Hashtable();
        postArg.Add("cost", cost);

        APIRequest.APICall(path, NetworkHandler.HTTP_METHOD_POST, postArg, (SimpleJSON.JSONNode responseJSONNode) =>
        {
            dailyRemain = battleDailyEntering - MainGameController.RunningGame.playerInfo.dailyBattleCount.Value;
            completeLimitLabel.text = dailyRemain + "/" + battleDailyEntering;
            CheckButtonState();
        }, () =>
        {
        });
    }

    /// <summary>
    /// Resets an event stage's entry count. On success, it repeats EventSetup's calculation from
    /// the stage record now held by the player data, including the unlimited case and the new
    /// resetCount.
    /// </summary>
    private void        ResetEventLimit()  
    {
        string path = APIPath.ResetEventBattleCount.Replace("%stageId%", StageObj.StageId);
        Hashtable postArg = new Hashtable();
        postArg.Add("cost", cost);

        APIRequest.APICall(path, NetworkHandler.HTTP_METHOD_POST, postArg, (SimpleJSON.JSONNode responseJSONNode) =>
        {
            if (MainGameController.RunningGame.playerInfo.DataEventStageList.TryGetValue(StageObj.StageId, out dataEventStage))
            {
                battleDailyEntering = StageObj.DailyEntering;
                playerDailyComplete = dataEventStage.DailyCompleteCount;

                if (battleDailyEntering == 0)
                {
                    dailyRemain = unlimited;
                    completeLimitLabel.text = "∞";
                }
                else
                {
                    dailyRemain = battleDailyEntering - playerDailyComplete;
                    completeLimitLabel.text = dailyRemain + "/" + battleDailyEntering;
                }

                resetCount = dataEventStage.ResetCount;
                CheckButtonState();
            }
        }, () =>
        {
        });
    }

    /// <summary>
    /// Switches the popup to daily rules: the shared daily cap from server settings minus the
    /// player's daily battle count; for example, a cap of 10 with 4 played shows "6/10". Setup
    /// should run first, because CheckButtonState reads battleObj.
    /// </summary>
    public void     DailySetup()
    {
        dailyStage          = true;
        battleDailyEntering = ServerSettingManager.Instance.dailyBattleEnterLimit;
        playerDailyComplete = MainGameController.RunningGame.playerInfo.dailyBattleCount.Value;
        dailyRemain = battleDailyEntering - playerDailyComplete;

        completeLimitLabel.text = dailyRemain + "/" + battleDailyEntering;

        CheckButtonState();
    }

    /// <summary>
    /// Switches the popup to event rules using the stage's own cap and reset limit. Without a
    /// player record for the stage, the counts start from zero and dataEventStage stays null.
    /// </summary>
    public void     EventSetup(StageObject StageObj)
    {
        eventStage = true;
        this.StageObj = StageObj;

        if (MainGameController.RunningGame.playerInfo.DataEventStageList.TryGetValue(StageObj.StageId, out dataEventStage))
        {
            battleDailyEntering = StageObj.DailyEntering;
            playerDailyComplete = dataEventStage.DailyCompleteCount;

            if (battleDailyEntering == 0)
            {
                dailyRemain = unlimited;
                completeLimitLabel.text = "∞";
            }
            else
            {
                dailyRemain = battleDailyEntering - playerDailyComplete;
                completeLimitLabel.text = dailyRemain + "/" + battleDailyEntering;
            }

            resetCount = dataEventStage.ResetCount;
            maxResetCount = StageObj.ResetCountLimit;
            CheckButtonState();
        }
        else
        {
            battleDailyEntering = StageObj.DailyEntering;
            playerDailyComplete = 0;

            if (battleDailyEntering == 0)
            {
                dailyRemain = unlimited;
                completeLimitLabel.text = "∞";
            }
            else
            {
                dailyRemain = battleDailyEntering - playerDailyComplete;
                completeLimitLabel.text = dailyRemain + "/" + battleDailyEntering;
            }

            resetCount = 0;
            maxResetCount = StageObj.ResetCountLimit;
            CheckButtonState();
        }
    }

    /// <summary>
    /// Derives the button states from dailyRemain, maxResetCount and n. With no entries left,
    /// subspace stages lock everything; other stages allow only adding and battling. With entries
    /// left, sweeping requires three crowns and a sweepable battle. When n is not 3, sweepBtn keeps
    /// whatever state it already had.
    /// </summary>
    private void       	CheckButtonState()  
    {
        if(maxResetCount < 0)
        {
            addBtn.gameObject.SetActive(false);
        }

        if(dailyRemain <= 0)
        {
            if (battleObj.IsSubspaceStage)
            {
                addBtn.gameObject.SetActive(false);
                battleBtn.isEnabled = false;
                sweepBtn.isEnabled = false;
                return;
            }

            addBtn.isEnabled = true;
            battleBtn.isEnabled = true;
            sweepBtn.isEnabled = false;
        }
        else
        {
            addBtn.isEnabled = false;
            battleBtn.isEnabled = true;

            if (n == 3)
            {
                if (battleObj.Meta.CanSweep)
                {
                    sweepBtn.isEnabled = true;
                }
                else
                {
                    sweepBtn.isEnabled = false;
                }
            }
        }
    }

    /// <summary>
    /// Adds tutorial overlays for three steps; any other step leaves the popup unchanged. The
    /// forced finger targets the battle button in each case.
    /// </summary>
    private void CheckTutorial()
    {
        PagesManager pagesManager = MainGameController.RunningGame.pageManager;
        
        switch (TutorialManager.CurrentTutorial.CurrentTutorialStep())
        {
            case TutorialStepID.Stage1Battle1:
                GuideDialog.ShowGuideText(Localization.Get("guide_msg_12.02.4"), GuideDialogPosition.Bottom, ()=>{
                    SoundManger.Instance.StopVoice();
                    GuideDialog.DismissGuideText();
                    pagesManager.TutorialControl.ShowFingerOnTarget(battleBtn.GetComponent<UIWidget>(), TutorialManager.TutorialMode.Forcibly, () => { });
                    pagesManager.TutorialControl.FingerScale = Vector3.one;
                });
                break;

            case TutorialStepID.CompanionAnimationUnlocked:
                pagesManager.TutorialControl.ShowFingerOnTarget(battleBtn.GetComponent<UIWidget>(), TutorialManager.TutorialMode.Forcibly, () => { });
            break;

            // Chains four guide texts, each shown from the previous one's callback. The finger
            // marks the add button during the second text and crown 1 during the third; after the
            // fourth, the forced finger on the battle button ends the sequence by hiding the text
            // and the tutorial control.
            case TutorialStepID.PreStageBattle1:
                GuideDialog.ShowGuideText(Localization.Get("tutorial_11"), GuideDialogPosition.Bottom, () =>
                {
                    GuideDialog.DismissGuideText();
                    GuideDialog.ShowGuideText(Localization.Get("tutorial_12"), GuideDialogPosition.Center, () =>
                    {
                        GuideDialog.DismissGuideText();
                        GuideDialog.ShowGuideText(Localization.Get("tutorial_13"), GuideDialogPosition.Center, () =>
                        {
                            GuideDialog.DismissGuideText();
                            GuideDialog.ShowGuideText(Localization.Get("tutorial_14"), GuideDialogPosition.Center, () =>
                            {
                                pagesManager.TutorialControl.ShowFingerOnTarget(battleBtn.GetComponent<UIWidget>(), TutorialManager.TutorialMode.Forcibly, () =>
                                {
                                    GuideDialog.DismissGuideText();
                                    pagesManager.TutorialControl.Hide();
                                });
                            });
                            
                        });
                        GuideDialog.ShowFingerOnTarget(crowns[1].gameObject);
                    });
                    GuideDialog.ShowFingerOnTarget(addBtn.gameObject);
                });
                break;
        } 
    }

    /// <summary>
    /// Opens the element guide as a sibling of this popup and fixes its draw order one frame later.
    /// </summary>
    public void OnClickElementTip()
    {
        var guidePopup = Instantiate(GuidePopupPrefab, transform.parent);
        StartCoroutine(SetupElementTip(guidePopup));
    }

    /// <summary>
    /// Waits until the end of the frame, then puts the guide's panel 10 sorting steps above this
    /// popup's panel so that it draws on top. Both objects need a UIPanel.
    /// </summary>
    public IEnumerator SetupElementTip(GameObject obj)
    {
        yield return new WaitForEndOfFrame();
        obj.GetComponent<UIPanel>().sortingOrder = gameObject.GetComponent<UIPanel>().sortingOrder + 10;
    }
}
