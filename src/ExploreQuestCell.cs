/*
 * Runs one row of the explore quest list. It shows the quest's title, description, difficulty
 * stars, duration and first reward, and the buttons that fit the quest's state. `Setup` maps the
 * data's numeric status onto the cell's `Status`. `SetStatus` toggles the widgets and enables this
 * component only while exploring, so `Update` counts down only then. Clicks are routed through
 * `OnClick2`, which fetches a finished result, opens the battle or reward popup, or opens team
 * arrangement. `Boost` and `GetResult` post to the server, write the returned quest into the
 * shared quest dictionary, and set the cell up again with it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ExploreQuestCell : MonoBehaviour
{
    /// <summary>
    /// Assigned by `ExploreMainPage` for every row so that a successful boost rebuilds the whole
    /// list.
    /// </summary>
    public Action<ExploreQuestData> boostCallBack;
    /// <summary>
    /// Defaults in `Awake` to `OnClick2`, so after a result is fetched the cell immediately acts on
    /// the quest's new status.
    /// </summary>
    public Action<ExploreQuestData> getResultCallBack;
    /// <summary>
    /// Invoked once, from `Update`, at the moment a running quest's end time is reached.
    /// </summary>
    public Action<ExploreQuestData> exploreTimeUpCallBack;
    /// <summary>
    /// These values do not match the data's `status` numbers. Data status 1 becomes `Exploring` or
    /// `ExploreEnd` depending on the server time, and data status 2 becomes `Finsih`.
    /// </summary>
    public enum Status
    {
        NoExplore = 0,  //還未出發
        Exploring = 1,  //探索中
        ExploreEnd = 2, //探索中-結束
        Finsih = 3,     //已結束-(已讀)
    }
    public Status status;
    
    public UISprite typeIcon;
    public UILabel questLabel;
    public UILabel advantageLabel;
    public GameObject defaultBoard;
    public GameObject finishBoard;
    public GameObject finishSprite;
    public GameObject exploringSprite;
    public GameObject time;
    public GameObject progressBar;
    public UISlider progressGuage;
    public UIButton boostBtn;
    public UIButton fightBtn;
    public UIButton finishBtn;
    public UILabel exploreTimeLabel;
    public UILabel timeLabel;
    public UIGrid starGrid;
    public GameObject[] stars;
    public UIScrollView rewardScrollView;
    public UIGrid rewardGrid;
    public GameObject rewardViewBoard;
    public GameObject exploreBattlePopupPrefab; //挑戰摸奇Prefab
    public GameObject exploreRewardPopupPrefab; //獲得獎勵Prefab

    public RewardIconController rewardIcon;
    private List<RewardIconController> rewardIcons = new List<RewardIconController>();

    /// <summary>
    /// Set by `ExploreMainPage.CheckTutorial` while this row's reward panel is raised by 10501. It
    /// is cleared when that boost is undone.
    /// </summary>
    public bool isTutorial;

    /// <summary>
    /// `Setup` compares against this reference to skip redundant work.
    /// </summary>
    private ExploreQuestData _questData;
    private GameObject _pageObject;
    /// <summary>
    /// Builds the star array from every Transform under the star grid, skipping the grid itself, so
    /// nested children would also count as stars.
    /// </summary>
    void Awake()
    {
        Transform[] starImages = starGrid.GetComponentsInChildren<Transform>();
        stars = new GameObject[starImages.Length - 1];
        for (int i = 1; i < starImages.Length; i++) //Index = 0是Grid包含到自己
        {
            stars[i - 1] = starImages[i].gameObject;
        }

        getResultCallBack = (questData) => {
            OnClick2();
        };
    }

    /// <summary>
    /// Returns early when given the same data object. In that case `showReward` is not applied
    /// either. `Boost` and `GetResult` always pass a newly built object, so they never hit the
    /// early return.
    /// </summary>
    public void Setup(ExploreQuestData questData, GameObject pageObject, bool showReward = false)
    {
        if (_questData == questData) return;
        _pageObject = pageObject;
        _questData = questData;
        ExploreQuestSetting setting = _questData.questSetting;
        questLabel.text = setting.title;
        advantageLabel.text = setting.description;

        // A data status outside 0–2 leaves the cell's previous `Status` and widgets unchanged.
        switch(_questData.status)
        {
            case 0:
                SetStatus(Status.NoExplore);
                break;
            case 1:

                if (GameTime.Instance.ServerUnixForCountDown >= _questData.end_time) //TimeUp
                {
                    SetStatus(Status.ExploreEnd);
                }
                else
                {
                    SetStatus(Status.Exploring);
                }
                break;
            case 2:
                SetStatus(Status.Finsih);
                break;
        }

        // Shows the first `difficulties` stars. For example, a difficulty of 3 with five stars
        // leaves stars 0–2 visible.
        for (int i = 0; i < stars.Length; i++)
        {
            stars[i].SetActive(i < setting.difficulties);
        }
        starGrid.repositionNow = true;

        // Duration is in minutes. 90 gives "1" + hour + "30" + minuteLong, 120 gives only the hour
        // part, 45 gives only minutes, and 0 gives an empty label.
        string hour = setting.duration < 60 ? "" : setting.duration / 60 + Localization.Get("hour");
        string minute = setting.duration % 60 == 0 ? "" : setting.duration % 60 + Localization.Get("minuteLong");
        exploreTimeLabel.text = hour + minute;

        // Pooled cells create the reward icon only once, at the type icon's position with its
        // render order raised by 15. Later setups reuse it.
        if(rewardIcon == null)
        {
            rewardIcon = ((GameObject)Instantiate(Resources.Load("Prefabs/Common/RewardIconPrefab"), this.transform)).GetComponent<RewardIconController>();
            rewardIcon.transform.localPosition = typeIcon.GetComponent<Transform>().localPosition;
            rewardIcon.transform.localScale = Vector3.one;
            Utility.AddRenderOrder(rewardIcon.gameObject, 15);
        }
        // Only the first entry of the quest's normal reward pool is shown.
        rewardIcon.SetupRewardData(setting.normalPool.FirstKey());

        SwitichDisplay(showReward);
    }

    /// <summary>
    /// Enabling the component only while `Exploring` keeps `Update` idle in every other state.
    /// </summary>
    private void SetStatus(Status status)
    {
        this.status = status;
        finishSprite.SetActive(status == Status.Finsih || status == Status.ExploreEnd);
        time.SetActive(status == Status.NoExplore);
        progressBar.SetActive(status == Status.Exploring);
        exploreTimeLabel.gameObject.SetActive(status == Status.NoExplore);
        fightBtn.gameObject.SetActive(status == Status.NoExplore);
        boostBtn.gameObject.SetActive(status == Status.Exploring);
        finishBtn.gameObject.SetActive(status == Status.Finsih || status == Status.ExploreEnd);
        this.enabled = status == Status.Exploring;
    }

    /// <summary>
    /// While exploring, it switches to `ExploreEnd` once server time reaches `end_time`, which also
    /// disables `Update`. Otherwise it fills the gauge by elapsed fraction: with start 1000, end
    /// 1600 and now 1150, the remaining fraction is 450/600 = 0.75, so the gauge shows 0.25.
    /// </summary>
    void Update()
    {
        if (status == Status.Exploring)
        {
            long curTime = GameTime.Instance.ServerUnixForCountDown;
            if (curTime >= _questData.end_time)
            {
                SetStatus(Status.ExploreEnd);
                if (exploreTimeUpCallBack != null)
                    exploreTimeUpCallBack(_questData);

                return;
            }

            float tmp = (float)(_questData.end_time - curTime) / (float)(_questData.end_time - _questData.start_time);
            progressGuage.value = 1 - tmp;
            timeLabel.text = Utility.TimeString(_questData.end_time, curTime);
        }
    }

    /// <summary>
    /// Ignores taps while a big-success battle is pending. It also ignores taps when this cell is
    /// the one shown inside the team arrangement page, so that page is not opened again from
    /// itself.
    /// </summary>
    public void OnClickCell()
    {
        if (_questData.bigSuccessBattleStatus != 0)
        {
            return;
        }

        if (ExploreTeamArrangementPage.instance != null && ExploreTeamArrangementPage.instance.exploreQuestCell == this)
        {
            //如果是重探進來的畫面，需要阻止重探畫面再次打開
            return;
        }

        OnClick2();
    }

    /// <summary>
    /// Routes by status. `ExploreEnd` fetches the result, and `Finsih` opens the boss battle for a
    /// big success or claims the reward. `NoExplore` and `Exploring` open team arrangement. The
    /// exception is a `NoExplore` quest when no explores are left, which shows a max-level notice
    /// or a VIP offer instead.
    /// </summary>
    public void OnClick2()
    {
        if (status == Status.ExploreEnd)
        {
            GetResult();
            return;
        }
        else if (status == Status.Finsih)
        {
            if (_questData.bigSuccess)
            {
                ShowExploreBattlePopup();
                return;
            }
            ShowExploreRewardPopup();
            return;
        }
        else
        {
            if (status == Status.NoExplore && MainGameController.RunningGame.playerInfo.exploreLeft == 0)
            {
                // A progression level at or beyond the number of progression settings gets the
                // max-level notice instead of the VIP upsell.
                if (MainGameController.RunningGame.playerInfo.progressionLevel >= ServerSettingManager.Instance.dict_ProgressionSetting.Count)
                {
                    Utility.ShowConfirmDialog(Localization.Get("notice"), Localization.Get("outOfExploreChances_VIPMax"), null, null, true, true);
                    return;
                }
                Utility.ShowConfirmVIPDialog(Localization.Get("notice"), Localization.Get("outOfExploreChances"), () =>
                {
                    NavBar.Instance.navTopBar.OnVIPButtonClick();
                }, null, true);
                return;
            }
            ExploreTeamArrangementPage.PushPage(_questData);
        }
    }

    /// <summary>
    /// The first time a quest id is seen, a `PlayerPrefs` key is stored for it and the row is set
    /// to `Finsih` before the battle popup opens.
    /// </summary>
    public void ShowExploreBattlePopup()
    {
        if(!PlayerPrefs.HasKey("Explore_Boss_" + _questData.quest_id))
        {
            PlayerPrefs.SetInt("Explore_Boss_" + _questData.quest_id, 0);
            PlayerPrefs.Save();
            SetStatus(Status.Finsih);
        }

        GameObject go = CommonMethod.ShowPopUpPage(exploreBattlePopupPrefab);
        go.transform.parent = MainSceneController.Instance._controllerContainer.transform;
        go.transform.localPosition = new UnityEngine.Vector3(0, 0, -100);
        go.transform.localScale = Vector3.one;
        go.GetComponent<ExploreBattlePopup>().SetData(_questData, _pageObject);
    }

    /// <summary>
    /// Works out which page hosts the cell from the components on `_pageObject`. On the main page,
    /// the claim rebuilds the list; on the arrangement page, it navigates back. It first undoes any
    /// tutorial sorting boost so the order does not stay raised. If neither page component is
    /// present, nothing is claimed.
    /// </summary>
    public void ShowExploreRewardPopup()
    {
        ExploreMainPage page1 = _pageObject.GetComponent<ExploreMainPage>();
        ExploreTeamArrangementPage page2 = _pageObject.GetComponent<ExploreTeamArrangementPage>();
        if (isTutorial)
        {
            rewardScrollView.GetComponent<UIPanel>().sortingOrder -= 10501; //因為剛剛被引導過把時間提升上去, 因此這邊要做還原
            isTutorial = false;
        }
        if (page1 != null)
        {
            ExploreMainPage.ClamReward(_questData, ExploreMainPage.instance.SetupQuestData);
        }
        else if(page2 != null)
        {
            ExploreMainPage.ClamReward(_questData, PagesManager.TapBackButton);
        }
    }

    /// <summary>
    /// Cost is the number of started blocks of `exploreBoostTimeFactor` minutes remaining, times
    /// `exploreBoostCost`. For example, 1500 s left with a factor of 10 is 1500/600 = 2.5, rounded
    /// up to 3 blocks, and at a cost of 5 gives 15 gems. The cost is fixed when the dialog opens,
    /// while `remain_time` is recalculated on confirmation.
    /// </summary>
    public void Boost()
    {
        int cost = Mathf.CeilToInt((_questData.end_time - GameTime.Instance.ServerUnixForCountDown) / (ServerSettingManager.Instance.exploreBoostTimeFactor * 60f)) * ServerSettingManager.Instance.exploreBoostCost;
        Utility.ShowConfirmPurchaseDialog(Localization.Get("finishNow"), Localization.Get("finishExploreNowMsg"), RewardType.Gem, cost, string.Empty, () => {
            Hashtable hash = new Hashtable();
            hash.Add("quest_id", _questData.quest_id);
            hash.Add("gem_cost", cost);
            hash.Add("remain_time", (_questData.end_time - GameTime.Instance.ServerUnixForCountDown));
            APIRequest request = new APIRequest(APIPath.ExploreQuestBoost, NetworkHandler.HTTP_METHOD_POST, hash);
            Utility.showLoadingIndicator(false, 0.5f);
            APIRequester.Instance.SendAPIRequestWithResponse(request, (responseJSONNode) =>
            {
                // The dictionary is updated only when the quest id already exists. Calling `Setup`
                // with the new object then refreshes the state and restarts or stops `Update`.
                if (responseJSONNode["quest_data"] != null)
                {
                    ExploreQuestData newQuestData = new ExploreQuestData(responseJSONNode["quest_data"]);
                    if (MainGameController.RunningGame.dict_PlayerExploreQuest.ContainsKey(newQuestData.quest_id))
                    {
                        MainGameController.RunningGame.dict_PlayerExploreQuest[newQuestData.quest_id] = newQuestData;
                    }

                    NM.ScheduleExplore();

                    Setup(newQuestData, _pageObject);

                    if (boostCallBack != null)
                    {
                        boostCallBack(newQuestData);
                    }
                }
                Utility.hideHalfLoadingIndicator();
            }, (www, apiError) => {
                Utility.hideHalfLoadingIndicator();
            }, (modifiedDataNode) =>
            {
                Utility.hideHalfLoadingIndicator();

                ExploreQuestData newQuestData = new ExploreQuestData(modifiedDataNode["quest_data"]);
                if (MainGameController.RunningGame.dict_PlayerExploreQuest.ContainsKey(newQuestData.quest_id))
                {
                    MainGameController.RunningGame.dict_PlayerExploreQuest[newQuestData.quest_id] = newQuestData;
                }
                Setup(newQuestData, _pageObject);
            }, 10, false);
        }, null);
    }

    /// <summary>
    /// Asks the server for a finished quest's outcome. On success it stores and shows the new data,
    /// then calls `getResultCallBack`, which by default runs `OnClick2` again so the reward or
    /// battle popup follows straight away.
    /// </summary>
    public void GetResult()
    {
        Hashtable hash = new Hashtable();
        //request quest data.
        hash.Add("quest_id", _questData.quest_id);
        APIRequest request = new APIRequest(APIPath.GetExploreQuestResult, NetworkHandler.HTTP_METHOD_POST, hash);
        Utility.showLoadingIndicator(false, 0.5f);
        APIRequester.Instance.SendAPIRequestWithResponse(request, (responseJSONNode) =>
        {
            if (responseJSONNode["quest_data"] != null)
            {
                ExploreQuestData newQuestData = new ExploreQuestData(responseJSONNode["quest_data"]);
                if (MainGameController.RunningGame.dict_PlayerExploreQuest.ContainsKey(newQuestData.quest_id))
                {
                    MainGameController.RunningGame.dict_PlayerExploreQuest[newQuestData.quest_id] = newQuestData;
                }

                NM.ScheduleExplore();

                Setup(newQuestData, _pageObject);

                if (getResultCallBack != null)
                {
                    getResultCallBack(newQuestData);
                }
            }
            Utility.hideHalfLoadingIndicator();
        }, (www, apiError) =>
        {
            Utility.hideHalfLoadingIndicator();
        }, null, 10, false);
    }

    /// <summary>
    /// The advantage text and the reward view are mutually exclusive.
    /// </summary>
    public void SwitichDisplay(bool showReward)
    {
        advantageLabel.gameObject.SetActive(!showReward);
        rewardScrollView.gameObject.SetActive(showReward);
        rewardViewBoard.gameObject.SetActive(showReward);
    }

}
