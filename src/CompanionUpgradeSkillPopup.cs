/*
 * Builds the companion skill upgrade popup. Setup looks up the companion's skill list and
 * per-skill value tables in CompanionManager and creates one skill bar per skill in the grid. It
 * then binds the level, experience and skill-point labels to the companion's record through
 * subscriptions tied to this popup. Setup returns false when the skill list or the user record is
 * missing; in the second case the bars already exist. CheckTutorial then advances the companion
 * tutorial when one of its steps is active.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using ServerConstant;
using ServerModels;

public class CompanionUpgradeSkillPopup : PopupPageContainer
{
	public List<CompanionSkillSetting> companionSkillSettingList;


	/// <summary>
	/// Value tables for this companion keyed by skill id; each inner table is handed whole to that
	/// skill's bar.
	/// </summary>
	public Dictionary<string, Dictionary<int, CompanionSkillValueSetting>> companionSkillValueSettingDictionaryDictionary;

	public CompanionSkillBar companionSkillPrefab;

	public UILabel levelLabel;

	public UILabel expLabel;

	public UISlider expProgression;

    public UILabel maxSkillDesc;

	public UILabel skillPointLabel;

	public UIGrid itemGrid;

    public UIButton closeBtn;

    /// <summary>
    /// The first bar created, used as the target of the tutorial finger.
    /// </summary>
    CompanionSkillBar firstItem;

	public int skillNum;

    CompanionSetting companionSetting;

	public bool Setup(CompanionSetting companionSetting)
	{
        this.companionSetting = companionSetting;
		TitleLabel.text = Localization.Get("UpgradeSkillOf") + companionSetting.name;

		if (!CompanionManager.Instance.CompanionSkillSettings.TryGetValue(companionSetting.id, out companionSkillSettingList))
		{
			return false;
		}

		// Scans the outer table for this companion's id; dictionary keys are unique, so at most
		// one entry matches.
		foreach (KeyValuePair<string, Dictionary<string, Dictionary<int, CompanionSkillValueSetting>>> entry in CompanionManager.Instance.CompanionSkillValueSetting)
		{
			if (entry.Key == companionSetting.id)
			{
				companionSkillValueSettingDictionaryDictionary = entry.Value;
			}
		}

        // Gives each bar its 1-based position in the list.
        int index = 1;
        foreach (CompanionSkillSetting skillSetting in companionSkillSettingList)
		{
			CompanionSkillBar companionSkillBar = Instantiate(companionSkillPrefab, itemGrid.transform);
			companionSkillBar.Setup(companionSetting.id, skillSetting, companionSkillValueSettingDictionaryDictionary[skillSetting.skillId],index);
            if(firstItem == null)
            {
                firstItem = companionSkillBar;
            }
            index++;
		}
        itemGrid.Reposition();

		UserCompanionRecord userRecord;
		if (!CompanionManager.Instance.UserCompanions.TryGetValue(companionSetting.id, out userRecord))
		{
			return false;
		}

		userRecord.level.Subscribe(lv =>
		{
			levelLabel.text = "LV" + lv;
            maxSkillDesc.text = Localization.Get("MaxSkillLevel") + CompanionSettingHelper.MaxSkillLevel(userRecord);
		}).AddTo(this);

        // At max level the label reads "MAX" with a full bar. Otherwise it shows exp over the
        // requirement, with progress clamped to 0..1; e.g. 30 of 120 gives 0.25.
        CompanionSettingHelper.GetCurrentExp(userRecord).Subscribe(exp =>
        {
            if(CompanionSettingHelper.ReachMaxLevel(userRecord))
            {
                expLabel.text = "MAX";
                expProgression.value = 1f;
            }
            else
            {
                expLabel.text = exp + "/" + CompanionSettingHelper.NextLevelExpRequired(userRecord);
                expProgression.value = Mathf.Clamp01((float)exp / CompanionSettingHelper.NextLevelExpRequired(userRecord));
            }
		}).AddTo(this);


		userRecord.skillPoint.Subscribe(v =>
		{
			skillPointLabel.text = v.ToString();
        }).AddTo(this);

        CheckTutorial();

        return true;
    }

    /// <summary>
    /// On the gift-sent step, it shows a guide and then forces a tap on the first bar's level-up
    /// button. That tap moves the tutorial to the skill-up step and reruns this check after 0.2 s.
    /// The rerun then plays the companion's animation setting from its entry keyed 1.
    /// </summary>
    private void CheckTutorial()
    {
        BlockPageController tutorialControl = MainGameController.RunningGame.pageManager.TutorialControl;

        TutorialStepID id = TutorialManager.CurrentTutorial.CurrentTutorialStep();
        switch (id)
        {
            case TutorialStepID.CompanionGiftSent:
                    GuideDialog.ShowGuideText(Localization.Get("guide_msg_companion_1.17"), GuideDialogPosition.Center, () =>
                    {
                        tutorialControl.ShowFingerOnTarget(firstItem.levelUpBtn.GetComponent<UIWidget>(), TutorialManager.TutorialMode.Forcibly, new EventDelegate.Callback(() =>
                        {
                            TutorialManager.CurrentTutorial.UpdateTutorialStep(TutorialStepID.CompanionSkillUp);
                            GuideDialog.DismissGuideText();
                            
                            Observable.Timer(System.TimeSpan.FromSeconds(0.2f)).Subscribe(_ =>
                            {
                                CheckTutorial();
                            });
                        }), false);
                    });
                break;
            case TutorialStepID.CompanionSkillUp:
                    CompanionAnimationSetting animationSetting = CompanionManager.Instance.CompanionAnimationSetting[companionSetting.id][1].First(default(CompanionAnimationSetting));
                    EpisodeMainPage.PopPlayAnimationDialog(companionSetting.id, animationSetting);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Opens a message box with the skill instruction text.
    /// </summary>
    public void OnInstructionButtonClick()
    {
        Utility.ShowAlertMessageBox(Localization.Get("CompanionSkillInstructionTitle"), Localization.Get("CompanionSkillInstructionContent"),
                    "",null,NGUIText.Alignment.Center,0);
    }

}
