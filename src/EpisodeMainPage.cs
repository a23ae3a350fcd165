/*
 * Runs the episode page for one companion. Init stores the companion id and the layout flag and
 * sets the tab labels; Start, which relies on them, loads the background art, fills
 * episodeElementList from the companion's animation settings, sets the title and starts tutorial
 * guidance when due. While elements are filled, the first locked episode reached is shown as
 * Unlocked, so one unlock button shows at a time. The static PopPlayAnimationDialog asks whether
 * to play a newly met episode and unlocks it on either answer, with the static lastAlert blocking
 * a second dialog. OnDestroy frees the loaded textures and clears callbacks on ManagerQuest.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UniRx;
using UnityEngine;
using Selvotro;

public class EpisodeMainPage : PageControllerBase
{
    #region Define

    public enum EpisodeType
    {
        Episode1_1 = 0,
        Episode1_2,
        Episode1_3,
        Episode2_1,
        Episode2_2,
        Episode2_3,
        EpisodeCnt
    }

    public enum Episode
    {
        Episode1 = 0,
        Episode2,
        EpisodeCnt
    }

    public enum SubEpisode
    {
        SubEpisode1 = 0,
        SubEpisode2,
        SubEpisode3,
        SubEpisodeCnt
    }

	public delegate void OnQuestDataUpdateDelegate();
    public OnQuestDataUpdateDelegate OnQuestDataUpdate;
    /// <summary>
    /// Assigned in Start, so it refers to the most recently started page.
    /// </summary>
    public static EpisodeMainPage instance = null;
    #endregion

    /// <summary>
    /// Reset to false each time the page appears.
    /// </summary>
    public static bool isClaimProcess = false;
    public ImageFromFile bgLoader = null;
    public List<EpisodeElement> episodeElementList = new List<EpisodeElement>();
    /// <summary>
    /// MAX stands for no tab chosen, so the first OnTabClicked(0) is not skipped as a repeat.
    /// </summary>
    QuestSetting.QuestType _currentTabIdx = QuestSetting.QuestType.MAX;
    public ImageFromFile episodeOneBg;
    public ImageFromFile episodeTwoBg;
    public ImageFromFile episodeThreeBg;

    public UILabel episodeOneLabel;
    public UILabel episodeTwoLabel;
    public UILabel episodeThreeLabel;

    LoadFromABAbstract assetbundleLoader = new LoadCompanionAB(true);

    /// <summary>
    /// Chooses between the three-episode art set and the two-episode art set in Start, and is
    /// passed to each element.
    /// </summary>
    bool isNewPage = false;
    public string currentCompanionId;

	bool isEventQuestPage = false;

    UILabel lb_noquest;

    public override void pageSignature()
    {
        signature = PageSignature.EpisodeMainPage;
    }


    private void SetupAnimationData()
    {
        if (!string.IsNullOrEmpty(currentCompanionId))
        {
            var animations_1 = getEpisodeData(true, currentCompanionId, 0);
            var animations_2 = getEpisodeData(true, currentCompanionId, 1);

            if (animations_1 == null)
                animations_1 = new List<object>();

            if (animations_2 == null)
                animations_2 = new List<object>();            
        }
    }

    private List<object> getEpisodeData(bool bCollected, string companionId, int episode)
    {
        // Copies one episode's settings into a new list of object; an unknown companion or episode
        // key gives an empty list, not null.
        List<object> result = new List<object>();
        if (CompanionManager.Instance.CompanionAnimationSetting.ContainsKey(companionId))
        {
            var companionAnimationSetting = CompanionManager.Instance.CompanionAnimationSetting[companionId];

            if(companionAnimationSetting.ContainsKey(episode))
            {
                var currentSetting = companionAnimationSetting[episode];
                foreach(var setting in currentSetting )
                {
                    result.Add(setting);
                }
            }

        }
        return result;
    }

    /// <summary>
    /// Must run before Start, which reads currentCompanionId and isNewPage; the EP3 label is
    /// written only for the new-page layout.
    /// </summary>
    public void Init(CompanionSetting companionSetting, bool newPage = false)
    {
        this.currentCompanionId = companionSetting.id;

        isNewPage = newPage;
        episodeOneLabel.text = companionSetting.name + " EP1";
        episodeTwoLabel.text = companionSetting.name + " EP2";

        if (newPage)
        {
            episodeThreeLabel.text = companionSetting.name + " EP3";
        }
    }
    Coroutine coChangeTitle;
    Texture2D ep1BGTexture;
    Texture2D ep2BGTexture;
    Texture2D ep3BGTexture;

    public override void Start()
    {
        base.Start();
        instance = this;

        _currentTabIdx = QuestSetting.QuestType.MAX;

        if (isNewPage)
        {
            // Both the file path and the asset bundle point at the same art; a texture found in
            // the bundle is put straight onto ui1.mainTexture.
            episodeOneBg.filePath = string.Format("/companion/C{0}/Btn_HStory_01.png", currentCompanionId);
            episodeTwoBg.filePath = string.Format("/companion/C{0}/Btn_HStory_02.png", currentCompanionId);
            episodeThreeBg.filePath = string.Format("/companion/C{0}/Btn_HStory_03.png", currentCompanionId);

            ep1BGTexture = assetbundleLoader.Load<Texture2D>(currentCompanionId, "Btn_HStory_01");
            ep2BGTexture = assetbundleLoader.Load<Texture2D>(currentCompanionId, "Btn_HStory_02");
            ep3BGTexture = assetbundleLoader.Load<Texture2D>(currentCompanionId, "Btn_HStory_03");

            if(ep1BGTexture != null)
            {
                episodeOneBg.ui1.mainTexture = ep1BGTexture;
            }
            if (ep2BGTexture != null)
            {
                episodeTwoBg.ui1.mainTexture = ep2BGTexture;
            }
            if (ep3BGTexture != null)
            {
                episodeThreeBg.ui1.mainTexture = ep3BGTexture;
            }
        }
        else
        {
            episodeOneBg.filePath = string.Format("/companion/C{0}/ep1BG.png", currentCompanionId);
            episodeTwoBg.filePath = string.Format("/companion/C{0}/ep2BG.png", currentCompanionId);


            ep1BGTexture = assetbundleLoader.Load<Texture2D>(currentCompanionId, "ep1BG");
            ep2BGTexture = assetbundleLoader.Load<Texture2D>(currentCompanionId, "ep2BG");
            if (ep1BGTexture != null)
            {
                episodeOneBg.ui1.mainTexture = ep1BGTexture;
            }
            if (ep2BGTexture != null)
            {
                episodeTwoBg.ui1.mainTexture = ep2BGTexture;
            }
            // In the two-episode layout, the EP2 button shows only when IsShowEpisode allows
            // episode 2.
            episodeTwoBg.gameObject.SetActive(CompanionSettingHelper.IsShowEpisode(currentCompanionId, 2));

        }
        // Elements are filled before OnTabClicked(0); tab 0 is accepted because _currentTabIdx was
        // just reset to MAX.
        SetupAnimationElement(currentCompanionId);
        OnTabClicked(0);

        CheckTutorial();
    }
    public override IEnumerator willAppear()
	{
		return base.willAppear();
    }

    public override void didAppear()
    {
        base.didAppear();
        isClaimProcess = false;
    }

    public override void didDisappear()
    {
        base.didDisappear();
    }
    public override void WillBeBack()
    {
        base.WillBeBack();
    }
    public static UIAlert lastAlert = null;


    /// <summary>
    /// Shows a confirm dialog for an episode whose criteria are met; both answers unlock it, but
    /// only confirming goes on to the video or the detail page.
    /// </summary>
    public static void PopPlayAnimationDialog(string companionId, CompanionAnimationSetting episodeSetting)
    {
        // Any held lastAlert blocks a new dialog; each button's callback sets it back to null.
        if (lastAlert != null || (lastAlert != null && lastAlert.gameObject.activeInHierarchy))
        {
            return;
        }

        lastAlert = Utility.ShowConfirmDialog(Localization.Get("Episode criterial met"), Localization.Get("episodePlayVideo"), 
            ()=>
        {
            lastAlert = null;
            Utility.showLoadingIndicator(false, 0.5f);
            // The unlock result is delayed half a second; on error the loading indicator is hidden
            // and CatchIgnore ends the stream, so the Subscribe body does not run.
            CompanionManager.Instance.UnlockEpisodeAnimation(companionId, episodeSetting.episodeId, episodeSetting.episodeSubId)
                .Delay(TimeSpan.FromSeconds(0.5f))
                .DoOnError(ex => Utility.hideHalfLoadingIndicator())
                .CatchIgnore()
                .Subscribe(x =>
                {
                    var bossDetail = MainSceneController.Instance.GetBossDetail().GetComponent<BossDetailPage>();
                    if (bossDetail != null && CompanionManager.Instance.CompanionSettings.ContainsKey(companionId))
                    {
                        bossDetail.importData(CompanionManager.Instance.CompanionSettings[companionId], episodeSetting);

                        // When the video manager reports ForceClose, the detail page opens
                        // directly instead of the video.
                        if (RENVIBEXUtageManager.Instance.ForceClose)
                        {
                            MainGameController.RunningGame.pageManager.PushNewNavPageLayer(bossDetail, null);
                        }
                        else
                        {
                            var companionSetting = CompanionManager.Instance.CompanionSettings[companionId];
                            // Same key format as in EpisodeElement: companion id followed by
                            // episode id with no separator.
                            string score = $"{companionSetting.id}{episodeSetting.episodeId}";
                            if (Utility.CheckNewEpisodeOpen(companionSetting.id))
                            {
                                RENVIBEXUtageManager.Instance.OnClickVideo(score, sethidden: true, "Chapter", true);
                                RENVIBEXUtageManager.Instance.AddPlayBGMOnClear(SoundManger.PlayRoomMusic);
                            }
                            else
                            {
                                MainGameController.RunningGame.pageManager.PushNewNavPageLayer(bossDetail, null);

                            }
                        }
                    }

                    UnityEngine.Debug.LogFormat("unlock companion {0}: episode{1}.{2} ", companionId, episodeSetting.episodeId, episodeSetting.episodeSubId);
                    Utility.hideHalfLoadingIndicator();
                });

        }, () =>
        {
            // Cancel
            lastAlert = null;

            // Declining still unlocks the episode, but with no delay, loading indicator or
            // navigation.
            CompanionManager.Instance.UnlockEpisodeAnimation(companionId, episodeSetting.episodeId, episodeSetting.episodeSubId).CatchIgnore().Subscribe(_ =>
            {

            });

        });

        

        // During the CompanionSkillUp step, a forced finger points at the confirm button; tapping
        // it shows a touch block dismissed after a delay of 3, shows the half loading indicator
        // and moves the tutorial to CompanionAnimationUnlocked.
        if (TutorialManager.CurrentTutorial.CurrentTutorialStep() == TutorialStepID.CompanionSkillUp)
        {
            BlockPageController control = MainGameController.RunningGame.pageManager.TutorialControl;

            if (lastAlert != null)
            {
                control.ShowFingerOnTarget(lastAlert.buttonConfirm.GetComponent<UIWidget>(), TutorialManager.TutorialMode.Forcibly,
                    () => {
                        Utility.ShowTouchBlockAndDismissAfterDelay(3);
                        Utility.showHalfLoadingIndicatorNow(true);
                        TutorialManager.CurrentTutorial.UpdateTutorialStep(TutorialStepID.CompanionAnimationUnlocked);
                    },false,null);
            }
        }
    }

    /// <summary>
    /// Elements are filled only when the companion has both animation settings and a user-companion
    /// entry; CompanionSettings is indexed directly, so the id must be present there.
    /// </summary>
    void SetupAnimationElement(string companionId)
    {
        CompanionSetting companionSetting = CompanionManager.Instance.CompanionSettings[companionId];


        bool flagNeedUnlock = false;

        if (CompanionManager.Instance.CompanionAnimationSetting.ContainsKey(companionId) &&
            CompanionManager.Instance.UserCompanions.ContainsKey(companionId))
        {
            Dictionary<int, List<CompanionAnimationSetting>> _animationSetting = CompanionManager.Instance.CompanionAnimationSetting[companionId];
            var _animationStatus = CompanionManager.Instance.UserCompanions[companionId];


            foreach (var items in _animationSetting)
            {
                int episode = items.Key;
                foreach (var item in items.Value)
                {
                    CompanionAnimationSetting.AnimationStatus companionAnimationStatus =
                        CompanionSettingHelper.GetEpisodeAnimationStatus(companionId, item.episodeId, item.episodeSubId);

                    if (companionAnimationStatus == CompanionAnimationSetting.AnimationStatus.Unlocked)
                    {
                        // An Unlocked episode is shown as Collected when this check returns true.
                        bool hasUnlockedAnimation = CompanionManager.CheckAnyAnimationUnlockAndShowPopup(companionId);
                        if (hasUnlockedAnimation)
                        {
                            // After unlock clear status "Check Unlock"
                            companionAnimationStatus = CompanionAnimationSetting.AnimationStatus.Collected;

                        }
                    }
                    else if (!flagNeedUnlock && companionAnimationStatus == CompanionAnimationSetting.AnimationStatus.Locked)
                    {
                        // Only active one button for new episode
                        companionAnimationStatus = CompanionAnimationSetting.AnimationStatus.Unlocked;
                        // Settings are walked in dictionary order; the first Locked one becomes
                        // Unlocked and sets this flag, so later ones stay locked, e.g. Collected,
                        // Locked, Locked show as Collected, Unlocked, Locked.
                        flagNeedUnlock = true;
                    }
                    // Each setting goes to the element slot given by item.ToBtnIndex().
                    episodeElementList[item.ToBtnIndex()].SetupEpisode(companionSetting, item, companionAnimationStatus, isNewPage);
                }

            }
        }
    }

    /// <summary>
    /// A click on the current tab does nothing; tab 1 marks the event quest page. The running title
    /// coroutine is stopped before a new one starts, so two title animations do not overlap.
    /// </summary>
    public void OnTabClicked(int tabIdx)
    {
        if (_currentTabIdx == (QuestSetting.QuestType)tabIdx)
            return;

        isEventQuestPage = tabIdx == 1;

        _currentTabIdx = (QuestSetting.QuestType)tabIdx;

        if (coChangeTitle != null)
        {
            StopCoroutine(coChangeTitle);
        }
        coChangeTitle = StartCoroutine(ChangeTitle(Localization.Get("EpisodeVideo_Title")));
    }

	/// <summary>
	/// Slides the nav title out, sets both this.title and the bar text, then slides it back in;
	/// TitleBarBeforeIn reapplies this.title later.
	/// </summary>
	public  IEnumerator ChangeTitle(string title)
    {
        var titlebar = NavBar.Instance.navTitleBar;
        yield return StartCoroutine(titlebar.MoveOut());
        this.title = titlebar.title.text = title;
        yield return StartCoroutine(titlebar.MoveIn());
    }

    public override void TitleBarBeforeIn()
    {
        base.TitleBarBeforeIn();
        NavBar.Instance.navTitleBar.title.text = this.title;
    }
    /// <summary>
    /// Skipped while DoingTutorial is set. On the CompanionUnlocked step it chains guide text, a
    /// forced finger on the first element's unlock button, a step change to
    /// CompanionAnimationCriteriaView, more guide text and a finger on the back button.
    /// </summary>
    void CheckTutorial()
    {
        if (TutorialManager.DoingTutorial) { return; }

        TutorialStepID step = TutorialManager.CurrentTutorial.CurrentTutorialStep();
   
        if (step == TutorialStepID.CompanionUnlocked)
        {
            EpisodeElement episodeInfo = episodeElementList.First();
            // This check covers only a null entry in the list.
            if (episodeInfo != null)
            {
                GuideDialog.ShowGuideText(Localization.Get("guide_msg_companion_1.04"), GuideDialogPosition.Bottom, () =>
                {
                    MainGameController.RunningGame.pageManager.TutorialControl.ShowFingerOnTarget(
                        episodeInfo.UnlockBtn.Btn.GetComponent<UIWidget>(), TutorialManager.TutorialMode.Forcibly,
                        () =>
                        {
                            GuideDialog.DismissGuideText();
                            TutorialManager.CurrentTutorial.UpdateTutorialStep(TutorialStepID.CompanionAnimationCriteriaView);

                            GuideDialog.ShowGuideText(Localization.Get("guide_msg_companion_1.05"), GuideDialogPosition.Bottom, () =>
                            {
                                GuideDialog.DismissGuideText();
                                MainGameController.RunningGame.pageManager.TutorialControl
                                                  .ShowFingerOnTarget(NavBar.Instance.navBackButton.box.GetComponent<UIWidget>(), TutorialManager.TutorialMode.Forcibly);
                            });
                        });
                });
            }
        }
    }


    private void OnDestroy()
    {
        // Setting these callbacks to null drops every handler attached to them, not only this
        // page's.
        ManagerQuest.Instance.OnClaimRewardSuccss = null;
        ManagerQuest.Instance.UpdateActivity = null;

        bgLoader.Unload();
        if (ep1BGTexture != null)
        {
            // The true argument lets DestroyImmediate destroy asset objects as well.
            DestroyImmediate(ep1BGTexture, true);
        }
        if (ep2BGTexture != null)
        {
            DestroyImmediate(ep2BGTexture, true);
        }
        if (ep3BGTexture != null)
        {
            DestroyImmediate(ep3BGTexture, true);
        }
    }

}
