/*
 * Shows the player's explore quests as a sorted scrolling list and handles refreshing quests,
 * claiming rewards and working out success chances. The quest list is always built from
 * `MainGameController.RunningGame.dict_PlayerExploreQuest`. It is sorted by a status score and
 * handed to `scrollModule`, which fills each pooled cell through `UpdateQuestCellFunction`.
 * Refreshing, claiming and the cells' own server calls write new `ExploreQuestData` into that
 * shared dictionary and then call `SetupQuestData` to redraw. `ClamReward` and
 * `CalculateExploreSuccessPercent` are static, so cells on other pages can use them. The static
 * `instance` lets those cells reach the open page.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ExploreMainPage : PageControllerBase
{
    /// <summary>
    /// Set in `Awake`, so it points at the most recently awakened page; `ExploreQuestCell` uses it
    /// to rebuild the list after a reward claim.
    /// </summary>
    public static ExploreMainPage instance;//For reopen
    /// <summary>
    /// Holds quests typed as `object` because the scroll module takes an object list;
    /// `getQuestData` replaces it on every call.
    /// </summary>
    private List<object> m_ExploreQuestList = new List<object>();

    public GameObject overleyPanel;
    public UIScrollModule scrollModule;
    /// <summary>
    /// Passed to every cell in `UpdateQuestCellFunction` and flipped by `SwitchDisplay`, so cells
    /// set up later match the current mode.
    /// </summary>
    public bool showReward = false;

    public UILabel countLabel;
    public UILabel refreshLabel;
    public UILabel exploreRemainLabel;
    public UILabel refreshTipsLabel;

    /// <summary>
    /// Invoked from `OnDisable` when a listener has been assigned.
    /// </summary>
    public delegate void UpdateNotifiationDelegate();
    public UpdateNotifiationDelegate UpdateNotification;

    public UIButton switchBtn;

    public UIPanel bottonButtonPanel;
    public override void pageSignature()
    {
        signature = PageSignature.ExploreMainPage;
    }

    /// <summary>
    /// Comparison for `List.Sort` that orders quests by descending `QuestStatusPoint`. With a in
    /// status 0 (100) and b in status 2 (400), it returns 400 - 100 = 300, which is positive, so b
    /// is placed first. Equal scores give 0, and `List.Sort` does not keep their original order.
    /// </summary>
    private int SortQuestData(object a, object b)
    {
        ExploreQuestData dataA = (ExploreQuestData)a;
        ExploreQuestData dataB = (ExploreQuestData)b;

        int pointA = QuestStatusPoint(dataA);
        int pointB = QuestStatusPoint(dataB);

        return pointB - pointA;
    }

    /// <summary>
    /// Ranks quests as follows: status 2 gets 400, status 1 past its end time gets 300, status 1
    /// still running gets 200, and status 0 gets 100. Any other status gets 0 and sinks to the
    /// bottom.
    /// </summary>
    private int QuestStatusPoint(ExploreQuestData data)
    {
        int point = 0;

        switch (data.status)
        {
            case 0:
                point = 100;
                break;
            case 1:
                // Uses the same server-time test as `ExploreQuestCell.Setup`, so quests the cell
                // shows as finished-but-unclaimed rank above those still counting down.
                if (GameTime.Instance.ServerUnixForCountDown >= data.end_time) point = 300;
                else point = 200;
                break;
            case 2:
                point = 400;
                break;
            default:
                break;
        }

        return point;
    }

    /// <summary>
    /// Fill callback for each pooled row. `boostCallBack` is reassigned on every fill, so a boost
    /// in any row rebuilds the whole list.
    /// </summary>
    private void UpdateQuestCellFunction(GameObject go, object data)
    {
        ExploreQuestCell cell = go.GetComponent<ExploreQuestCell>();
        cell.Setup((ExploreQuestData)data, this.gameObject, showReward);
        cell.boostCallBack = (questData) => SetupQuestData();
    }

    /// <summary>
    /// Updates the refresh tip first, then rebuilds and re-sorts the list from the shared
    /// dictionary.
    /// </summary>
    public void SetupQuestData()
    {
        UpdateRefreshTipsLabel();
        scrollModule.SetDataList(getQuestData(), false);
    }

    private List<object> getQuestData()
    {
        // A new list is created rather than cleared, so the list object given to the scroll module
        // on the previous call is not changed.
        m_ExploreQuestList = new List<object>();
        var qg = MainGameController.RunningGame.dict_PlayerExploreQuest.Values;
        var qgList = qg.ToList<ExploreQuestData>();
        int finishCount = 0;

        foreach (ExploreQuestData i in qgList)
        {
            // Quests without a `questSetting` are dropped completely: they are neither shown nor
            // counted.
            if (i.questSetting != null)
            {
                m_ExploreQuestList.Add(i);

                // Counts every quest that is not in status 0. This count is shown against the team
                // limit.
                if(i.status != 0) finishCount++;
            }
        }

        // After sorting, the count label shows used teams over the `exploreTeam` limit for the
        // player's progression level. For example, 2 quests out of status 0 with a limit of 3
        // gives "2/3".
        m_ExploreQuestList.Sort(SortQuestData);

        //进行中数量/上限
        countLabel.text = finishCount + "/" + ServerSettingManager.Instance.dict_ProgressionSetting[MainGameController.RunningGame.playerInfo.progressionLevel].exploreTeam;//上限使用任務客製表

        return m_ExploreQuestList;
    }

    /// <summary>
    /// Registers the static instance and takes the scroll module from this GameObject, replacing
    /// any value assigned in the inspector. It then starts the pool-building coroutine with
    /// `UpdateQuestCellFunction` as the row filler. The refresh cost label is set only once, here.
    /// </summary>
    void Awake()
    {
        base.Awake();
        ExploreMainPage.instance = this;
        scrollModule = GetComponent<UIScrollModule>();
        // With `OnUpdate`, the scroll panel's anchors are recalculated every frame.
        scrollModule.scrollViewPanel.updateAnchors = UIRect.AnchorUpdate.OnUpdate;
        StartCoroutine(scrollModule.initPool(4, this.UpdateQuestCellFunction, 1, 2));
        refreshLabel.text = ServerSettingManager.Instance.exploreRefreshCost.ToString();
    }

    // Use this for initialization
    void Start()
    {
        base.Start();
        startupTitleUIMode = NavBar.TtileBarUIMode._0HiddenAllFunButton;
        var tbar = NavBar.Instance.navTitleBar;
        title = Localization.Get("explore");

        // Counts quests that are not in status 0 and the total number of quests, and reports both
        // to `UserActivityStream.ExploreView`.
        int exploringCount = 0;
        foreach (ExploreQuestData i in MainGameController.RunningGame.dict_PlayerExploreQuest.Values.ToList<ExploreQuestData>())
        {
            if (i.status != 0) exploringCount++;
        }


        int mapSize = 0;
        if (MainGameController.RunningGame.dict_PlayerExploreQuest != null)
            mapSize = MainGameController.RunningGame.dict_PlayerExploreQuest.Count;

        UserActivityStream.Instance.ExploreView(mapSize, exploringCount, 0);

    }

    /// <summary>
    /// Refreshes the remaining-explores label and then the quest list.
    /// </summary>
    public void SetData()
    {
        UpdateRemainCount();
        SetupQuestData();
    }

    // Update is called once per frame
    void Update()
    {
        base.Update();
    }

    /// <summary>
    /// Runs a pending restore action for this page by looking for the first quest that has a
    /// non-zero `bigSuccessBattleStatus` and claiming its reward. The `break` means only one such
    /// quest is handled per restore. When no quest qualifies, the restore action is ended here, but
    /// only if it belongs to the Explore page.
    /// </summary>
    public override void restorePageActionImplementation()
    {
        base.restorePageActionImplementation();

        var qgList = MainGameController.RunningGame.dict_PlayerExploreQuest.Values.ToList<ExploreQuestData>();
        bool handled = false;

        for (int i = 0; i < qgList.Count; i++)
        {
            ExploreQuestData data = qgList[i];
            if (data.bigSuccessBattleStatus != 0)
            {
                handled = true;
                // On success, `ClamReward` ends the restore action itself and gives
                // `SetupQuestData` to the reward popup. The second lambda ends the restore action
                // only when the request fails.
                ClamReward(data, () => SetupQuestData(), () =>
                {
                    if (MainGameController.RunningGame.RestorePageAction.PageId == RestorePageId.Explore)
                        MainGameController.RunningGame.RestorePageActionEnd();
                });
                break;
            }
        }
        if (!handled)
        {
            if (MainGameController.RunningGame.RestorePageAction.PageId == RestorePageId.Explore)
                MainGameController.RunningGame.RestorePageActionEnd();
        }
    }

    /// <summary>
    /// Runs only during the `ExploreIntro` tutorial step and only when at least one row exists.
    /// After the guide text is acknowledged, it points at the first row and marks it as a tutorial
    /// row. It raises that row's reward panel by 10501 so the panel draws above the list.
    /// `ExploreQuestCell.ShowExploreRewardPopup` and `WillBeBack` subtract the same 10501.
    /// </summary>
    public void CheckTutorial()
    {
        if (TutorialManager.CurrentTutorial.CurrentTutorialStep() == TutorialStepID.ExploreIntro 
            && scrollModule.elementPool.Count > 0)
        {
            PagesManager pManager = MainGameController.RunningGame.pageManager;
            GuideDialog.ShowGuideText(Localization.Get("guide_msg_907.3"), GuideDialogPosition.Bottom, () =>
            {
                pManager.TutorialControl.ShowFingerOnTarget(scrollModule.elementPool[0].GetComponent<UIWidget>());
                scrollModule.elementPool[0].GetComponent<ExploreQuestCell>().isTutorial = true;
                scrollModule.elementPool[0].GetComponent<ExploreQuestCell>().rewardScrollView.GetComponent<UIPanel>().sortingOrder += 10501; //因為時間是畫在任務滑面，因此要強制跳到滑面之上
                GuideDialog.DismissGuideText();
            });
        }
    }

    /// <summary>
    /// Fixes the bottom button panel's sorting order before the tutorial check can change any other
    /// sorting orders.
    /// </summary>
    public override void didAppear()
    {
        base.didAppear();
        bottonButtonPanel.sortingOrder = 15;
        CheckTutorial();
    }

    void OnDisable()
    {
        if (UpdateNotification != null)
        {
            UpdateNotification();
        }
    }

    /// <summary>
    /// Refuses a refresh when the number of quests out of status 0 equals the team limit, and shows
    /// an alert instead. Otherwise it asks the player to confirm the gem cost and posts a reset. A
    /// successful reply replaces the shared quest dictionary with a new one built from
    /// `user_explore_quest_list`, then redraws the list.
    /// </summary>
    public void RefreshExploreQuest()
    {
        int finishCount = 0;
        foreach (ExploreQuestData i in MainGameController.RunningGame.dict_PlayerExploreQuest.Values.ToList<ExploreQuestData>())
        {
            if (i.status != 0)
            {
                finishCount++;
            }
        }

        if (finishCount == ServerSettingManager.Instance.dict_ProgressionSetting[MainGameController.RunningGame.playerInfo.progressionLevel].exploreTeam)
        {
            PopupAlert.ShowAlertMessage(Localization.Get("explore_noTeam"), 2);
            return;
        }

        int cost = ServerSettingManager.Instance.exploreRefreshCost;
        Utility.ShowConfirmPurchaseDialog(Localization.Get("refreshQuest"), Localization.Get("refreshQuestMsg"), RewardType.Gem, cost, string.Empty, () => {
            Hashtable hash = new Hashtable();
            hash.Add("gem_cost", cost);
            APIRequest request = new APIRequest(APIPath.ResetExploreQuests, NetworkHandler.HTTP_METHOD_POST, hash);

            Utility.showLoadingIndicator(false, 0.5f);
            APIRequester.Instance.SendAPIRequestWithResponse(request, (responseJSONNode) =>
            {
                var qgData = responseJSONNode["user_explore_quest_list"];
                // A new dictionary object is assigned instead of clearing the old one, so any
                // reference to the old dictionary still sees the previous quests.
                MainGameController.RunningGame.dict_PlayerExploreQuest = new Dictionary<string, ExploreQuestData>();
                foreach (KeyValuePair<string, SimpleJSON.JSONNode> i in qgData.JSONDict)
                {
                    MainGameController.RunningGame.dict_PlayerExploreQuest.Add(i.Key, new ExploreQuestData(i.Value));
                }

                // `guaranteed_count` is optional in the reply. When it is present, it feeds the
                // number shown by `UpdateRefreshTipsLabel`.
                if (responseJSONNode["guaranteed_count"] != null)
                    MainGameController.RunningGame.exploreGuaranteedCount = responseJSONNode["guaranteed_count"].AsInt;

                SetupQuestData();
                Utility.hideHalfLoadingIndicator();
            }, (www, apiError) =>
            {
                Utility.hideHalfLoadingIndicator();
            }, (ModifiedDataNode) =>
            {
                Utility.hideHalfLoadingIndicator();
            }, 10, false);
        }, null);
    }

    public void RulePopUp()
    {
        Utility.ShowScrollAlertMessageBox(Localization.Get("exploreSystem"), Localization.Get("exploreInstruction"));
    }

    /// <summary>
    /// Flips the display mode and applies it to every pooled row at once.
    /// </summary>
    public void SwitchDisplay()
    {
        showReward = !showReward;
        foreach (GameObject i in scrollModule.elementPool)
        {
            ExploreQuestCell cell = i.GetComponent<ExploreQuestCell>();
            cell.SwitichDisplay(showReward);
        }
    }

    /// <summary>
    /// Runs when returning to this page. It refreshes the remaining count and, if the first row's
    /// reward panel is still raised by the tutorial (above 10000), lowers it by the same 10501. It
    /// then rebuilds the list.
    /// </summary>
    public override void WillBeBack()
    {
        base.WillBeBack();
        UpdateRemainCount();
        if (scrollModule.elementPool[0].GetComponent<ExploreQuestCell>().rewardScrollView.GetComponent<UIPanel>().sortingOrder > 10000)
        {
            scrollModule.elementPool[0].GetComponent<ExploreQuestCell>().rewardScrollView.GetComponent<UIPanel>().sortingOrder -= 10501; //因為時間是畫在任務滑面，因為回來的時候要把滑面降回來去
        }
        SetupQuestData();
    }

    /// <summary>
    /// `RemoveAllListeners` comes before `AddListener`, so returning to the page several times does
    /// not stack duplicate `RulePopUp` handlers on the shared title-bar button.
    /// </summary>
    public override void TitleBarAfterIn()
    {
        base.TitleBarAfterIn();
        var tbar = NavBar.Instance.navTitleBar;
        NavBar.Instance.setupTitleBarMode(NavBar.TtileBarUIMode._0HiddenAllFunButton, null, Localization.Get("ruleDescription"), true);
        
        tbar.instructionBtn.SetActive(true);
        tbar.instructionBtn.onClick.RemoveAllListeners();
        tbar.instructionBtn.onClick.AddListener(RulePopUp);
    }

    public override void TitleBarAfterOut()
    {
        base.TitleBarAfterOut();
    }

    /// <summary>
    /// Posts a reward claim for one quest and, when the reply carries `quest_data`, does the
    /// following in order. It shows the reward popup, handing it `callBack`. It frees the quest's
    /// pets and gods from battle team 7, logs the claim, and swaps the old dictionary entry for the
    /// new quest. `failCallBack` runs only on an API error. A reply without `quest_data` only ends
    /// the restore action and hides the indicator.
    /// </summary>
    public static void ClamReward(ExploreQuestData questData, System.Action callBack, System.Action failCallBack = null)
    {
        Hashtable hash = new Hashtable();
        hash.Add("quest_id", questData.quest_id);
        APIRequest request = new APIRequest(APIPath.ClaimExploreQuestReward, NetworkHandler.HTTP_METHOD_POST, hash);
        Utility.showLoadingIndicator(false, 0.5f);
        APIRequester.Instance.SendAPIRequestWithResponse(request, (responseJSONNode) =>
        {
            if (MainGameController.RunningGame.RestorePageAction.PageId == RestorePageId.Explore)
                MainGameController.RunningGame.RestorePageActionEnd();

            if (responseJSONNode["quest_data"] != null)
            {
                GameObject go = CommonMethod.ShowPopUpPage(Resources.Load("Prefabs/Pages UI/Explore/ExploreRewardPopup") as GameObject);
                go.transform.parent = MainSceneController.Instance._controllerContainer.transform;
                go.transform.localPosition = new UnityEngine.Vector3(0, 0, -100);
                go.transform.localScale = Vector3.one;
                go.GetComponent<ExploreRewardPopup>().SetData(questData, callBack);

                PlayerData pData = MainGameController.RunningGame.playerInfo;
                int percent = 0;
                List<string> petIdList = new List<string>();
                // The count check guarantees that index 7 exists before the team is read.
                if (MainGameController.RunningGame.playerInfo.battleTeams.Count > 7)
                {
                    PlayerBattleTeam team = MainGameController.RunningGame.playerInfo.battleTeams[7];
                    if (team != null && questData.questSetting != null)
                    {
                        // The success percent is calculated before the pets are removed below, so
                        // it reflects the team as it went out.
                        percent = CalculateExploreSuccessPercent(questData, team);
                    }
                    // Only pets still present in the player's pet list are reported or removed.
                    // The id sent to the activity log is the pet object's own `pet_id`.
                    foreach (string i in questData.pet_id_list)
                    {
                        if (pData.PetList.ContainsKey(i))
                        {
                            if (team != null && team.PetList.Contains(pData.PetList[i]))
                            {
                                team.PetList.Remove(pData.PetList[i]);
                            }
                            petIdList.Add(pData.PetList[i].pet_id);
                        }
                    }

                    foreach (string i in questData.pet_god_id_list)
                    {
                        if (team != null && pData.GodPetList.ContainsKey(i) && team.GodList.Contains(pData.GodPetList[i]))
                        {
                            team.GodList.Remove(pData.GodPetList[i]);
                        }
                    }
                }

                UserActivityStream.Instance.ExploreCliamReward(petIdList, percent, questData.bigSuccess ? "BigSuccess" : "Success", questData.rewardList);


                // The old key is removed and the new quest's own id is added. This works when the
                // server returns a different id, but `Add` throws if that id is already another
                // entry's key.
                ExploreQuestData newData = new ExploreQuestData(responseJSONNode["quest_data"]);
                MainGameController.RunningGame.dict_PlayerExploreQuest.Remove(questData.quest_id);
                MainGameController.RunningGame.dict_PlayerExploreQuest.Add(newData.quest_id, newData);
            }
            Utility.hideHalfLoadingIndicator();
        }, (www, apiError) =>
        {
            if (failCallBack != null) failCallBack();
            Utility.hideHalfLoadingIndicator();
        }, null, 10, false);
    }

    /// <summary>
    /// Produces "left/limit" for the `remainCount` format. For example, 2 explores left with a
    /// limit of 5 gives "2/5".
    /// </summary>
    public void UpdateRemainCount()
    {
        exploreRemainLabel.text = Localization.Format( "remainCount", MainGameController.RunningGame.playerInfo.exploreLeft + "/" + MainGameController.RunningGame.playerInfo.GetCurrentProgressionSetting().exploreLimit);
    }

    /// <summary>
    /// Shows the guaranteed count plus one, wrapped in NGUI color markup. A stored count of 3
    /// displays as 4.
    /// </summary>
    public void UpdateRefreshTipsLabel()
    {
        refreshTipsLabel.text = Localization.Format("exploreRefreshTips", "[AEFF00FF]" + (MainGameController.RunningGame.exploreGuaranteedCount + 1) + "[-]");
    }


    /// <summary>
    /// Adds up points per pet in the team according to the quest's criteria type, then clamps the
    /// total to the range 20 to 100. An empty team, or an unlisted criteria type, scores 0 and
    /// therefore returns 20.
    /// </summary>
    public static int CalculateExploreSuccessPercent(ExploreQuestData questData, PlayerBattleTeam exploreTeam)
    {
        ExploreQuestSetting setting = questData.questSetting;
        int point = 0;

        switch (setting.criteriaType)
        {
            // Compares only the first clan of each pet. A match adds `ratePerCorrect`; anything
            // else adds `ratePerMiss`.
            case ExploreQuestSetting.CriteriaType.Clan:
                foreach (var i in exploreTeam.PetList)
                {
                    if (i.ClanList[0].ID == setting.requirement)
                    {
                        point = point + setting.ratePerCorrect;
                    }
                    else
                    {
                        point = point + setting.ratePerMiss;
                    }
                }
                break;

            // Compares only the first property of each pet, using the same correct/miss rates as
            // the clan case.
            case ExploreQuestSetting.CriteriaType.Property:
                foreach (var i in exploreTeam.PetList)
                {
                    if (i.PropertyList[0].ID == setting.requirement)
                    {
                        point = point + setting.ratePerCorrect;
                    }
                    else
                    {
                        point = point + setting.ratePerMiss;
                    }
                }
                break;

            // Scales `ratePerCorrect` by each pet's quality id, so higher quality ids earn more.
            case ExploreQuestSetting.CriteriaType.Quality:
                foreach (var i in exploreTeam.PetList)
                {
                    point = point + setting.ratePerCorrect * i.QualityData.Id;
                }
                break;

            // Rarity above 4 is capped to 4. An exact match earns `ratePerCorrect`. Otherwise
            // `ratePerMiss` is weighted by distance, on a 4-step scale when the requirement is 1
            // or 4 and a 3-step scale otherwise. For example, requirement 4 with rarity 2 has
            // offset 2 and earns `ratePerMiss` × 2. Requirement 2 with rarity 4 also has offset 2
            // but earns `ratePerMiss` × 1.
            case ExploreQuestSetting.CriteriaType.MatchRarity:
                foreach (var i in exploreTeam.PetList)
                {
                    int rare = (int)i.rarity;
                    if (rare > 4) rare = 4;

                    int offset = Mathf.Abs(setting.requirement - rare);

                    if (offset == 0)
                    {
                        point = point + setting.ratePerCorrect;
                    }
                    else
                    {
                        if (setting.requirement == 4 || setting.requirement == 1) point = point + (setting.ratePerMiss * (4 - offset));
                        else point = point + (setting.ratePerMiss * (3 - offset));
                    }
                }
                break;

            // Adds `ratePerCorrect` times the capped rarity. Two pets of rarity 3 and 6 with a
            // rate of 10 give 30 + 40 = 70.
            case ExploreQuestSetting.CriteriaType.TotalRarity:
                foreach (var i in exploreTeam.PetList)
                {
                    int rare = (int)i.rarity;
                    if (rare > 4) rare = 4;

                    point = point + setting.ratePerCorrect * rare;
                }
                break;
        }

        // For example, three matching pets at 40 give 120, which is clamped to 100. A total of 12
        // is raised to 20.
        if (point > 100)
        {
            point = 100;
        }
        else if (point < 20)
        {
            point = 20;
        }

        return point;
    }
}
