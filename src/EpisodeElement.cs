/*
 * Drives one episode button in a companion's episode list: it shows the episode label, switches
 * between locked, unlockable and playable looks, and handles clicks. The owning page calls
 * SetupEpisode with the companion, the episode's animation setting and a status. SetStatus maps
 * that status onto which of the play button, unlock button and lock overlay are active, and
 * GetStatus reads it back from those same active flags. OnPlayButtonClick hands the stored
 * settings to the boss detail page, then either plays the episode video or pushes that page.
 * OnUnlockButtonClick opens an alert listing each unlock criterion with its progress.
 */
using SimpleJSON;
using UnityEngine;
using Selvotro;

using BossOption = CompanionAnimationSetting;
using BossOptionStatus = CompanionAnimationSetting.AnimationStatus;

public class EpisodeElement:MonoBehaviour
{
	[SerializeField] protected UILabel          	m_episodeLv;
	[SerializeField] protected UILabel          	m_description;
	[SerializeField] protected UISprite         	m_lock;
	[SerializeField] protected UIButtonModule		m_playBtnModule;
	[SerializeField] protected UIButtonModule       m_unlockBtnModule;
    [SerializeField] private UITexture m_Image;

    /// <summary>
    /// Set only by SetupEpisode; both click handlers return early while companionSetting.id is
    /// empty.
    /// </summary>
    CompanionSetting companionSetting;
	CompanionAnimationSetting episodeSetting;

    bool m_IsNewQuest = false;
    bool m_Completed = false;
    /// <summary>
    /// When true, SetStatus also tints m_Image, and a play click may open the video instead of the
    /// detail page.
    /// </summary>
    bool m_IsNewPage = false;

    public UIButtonModule UnlockBtn => m_unlockBtnModule;
    public UIButtonModule PlayBtn => m_playBtnModule;

    protected EventQuestSetting m_EventQuestSetting;


    /// <summary>
    /// A currentStatus of 1 wins over the criteria flag; any other value gives Unlocked when
    /// criteria are met and Locked otherwise, e.g. (1, false) gives Collected, (0, true) Unlocked,
    /// (0, false) Locked.
    /// </summary>
    public CompanionAnimationSetting.AnimationStatus DetermineStatus(int currentStatus, bool bMeetCriteria)
    {
        CompanionAnimationSetting.AnimationStatus result = CompanionAnimationSetting.AnimationStatus.Locked;
        if (currentStatus == 1)//Collected
        {
            result = CompanionAnimationSetting.AnimationStatus.Collected;
        }
        else 
        {
            if (bMeetCriteria)
            {
                result = CompanionAnimationSetting.AnimationStatus.Unlocked;
            }
            else
            {
                result =  CompanionAnimationSetting.AnimationStatus.Locked;
            }
        }
        return result;
    }

    /// <summary>
    /// Status is read from which buttons are active, so it matches the last SetStatus only while
    /// nothing else toggles them; the IsComplete setter also toggles the play button.
    /// </summary>
    public BossOption.AnimationStatus GetStatus()
    {
        if (m_playBtnModule.gameObject.activeSelf)
        {
            return CompanionAnimationSetting.AnimationStatus.Collected;
        }
        else if (m_unlockBtnModule.gameObject.activeSelf)
        {
            return CompanionAnimationSetting.AnimationStatus.Unlocked;
        }
        else
        {
            return CompanionAnimationSetting.AnimationStatus.Locked;
        }
    }

    public void SetStatus(BossOptionStatus status)
    {
        if (status == CompanionAnimationSetting.AnimationStatus.Collected)
        {
            m_playBtnModule.gameObject.SetActive(true);
            m_unlockBtnModule.gameObject.SetActive(false);
            // The lock sprite's parent object is what gets shown or hidden, not the sprite itself.
            m_lock.gameObject.transform.parent.gameObject.SetActive(false);
            if(m_IsNewPage)
            {
                // White leaves the image untinted; the other two states gray it.
                m_Image.color = new Color(1f, 1f, 1f, 1f);
            }
        }
        else if (status == CompanionAnimationSetting.AnimationStatus.Unlocked)
        {
            m_playBtnModule.gameObject.SetActive(false);
            m_unlockBtnModule.gameObject.SetActive(true);
            // Re-enabled here because the Locked branch disables this button.
            m_unlockBtnModule.Btn.isEnabled = true;
            m_lock.gameObject.transform.parent.gameObject.SetActive(false);
            if (m_IsNewPage)
            {
                m_Image.color = Color.gray;
            }
        }
        else
        {
            m_playBtnModule.gameObject.SetActive(false);
            m_unlockBtnModule.gameObject.SetActive(false);
            m_unlockBtnModule.Btn.isEnabled = false;
            m_lock.gameObject.transform.parent.gameObject.SetActive(true);
            if (m_IsNewPage)
            {
                m_Image.color = Color.gray;
            }
        }
    }

    void Awake()
    {
    }


    void Start()
    {
        // The play label is localized once, on Start.
        m_playBtnModule.LabelString = Localization.Get("Play");
	}
    
    public bool IsComplete
    {
        get
        {
            return m_Completed;
        }

        // Shows or hides only the play button; the unlock button and lock overlay keep whatever
        // SetStatus left.
        set { 
            m_Completed = value;
            m_playBtnModule.gameObject.SetActive (m_Completed);
        }
    }

	public void ShowBossDetails()
	{
	}
    
	/// <summary>
	/// m_IsNewPage is stored before SetStatus so the image tint follows the page style.
	/// </summary>
	public void SetupEpisode(CompanionSetting companionSetting, CompanionAnimationSetting animationSetting, CompanionAnimationSetting.AnimationStatus companionAnimationStatus, bool isNewPage)
	{
		this.companionSetting = companionSetting;
		this.episodeSetting = animationSetting;
        m_IsNewPage = isNewPage;

        int episodeId = animationSetting.episodeId;
        int subEpisodeId = animationSetting.episodeSubId;
        m_episodeLv.text = EpisodeIdToLabeltext(episodeId, subEpisodeId);

		SetStatus (companionAnimationStatus);
    }

    public string EpisodeIdToLabeltext(int episodeId, int subEpisodeId)
	{
        // Builds a localization key, e.g. episode 2, sub-episode 3 gives "Episode_2.3", which is
        // then looked up.
        return Localization.Get(string.Format("Episode_{0}.{1}", episodeId, subEpisodeId));
	}

    /// <summary>
    /// Episode 1 maps sub-episodes 1 to 3 onto 0 to 2; any other episode adds 3, e.g. (2, 1) gives
    /// 3 and (2, 3) gives 5.
    /// </summary>
    public static int EpisodeToId(int episode, int subEpisode)
    {
        // 0 = episode1, 1~3 = episode2
        if (episode == 1)
        {
            return subEpisode - 1;
        }
        else
        {
            return 3 + (subEpisode - 1);
        }
    }
    

	public  void OnPlayButtonClick()
    {
        var bossDetail = MainSceneController.Instance.GetBossDetail().GetComponent<BossDetailPage>();
        // GetComponent returns null when the detail object has no BossDetailPage; the empty-id
        // check skips elements that were never set up.
        if (bossDetail != null && !string.IsNullOrEmpty(companionSetting.id))
        {
            // Data is imported before the branch, so the detail page holds this episode even when
            // the video plays instead.
            bossDetail.importData(companionSetting, episodeSetting);

            bool openVideo = Utility.CheckNewEpisodeOpen(companionSetting.id); 
            if (m_IsNewPage && openVideo)
            {
                // The video key is the companion id directly followed by the episode id, e.g.
                // companion "12" and episode 3 give "123".
                string score = $"{companionSetting.id}{episodeSetting.episodeId}";
                RENVIBEXUtageManager.Instance.OnClickVideo(score, sethidden: true, "Chapter", true);
                RENVIBEXUtageManager.Instance.AddPlayBGMOnClear(SoundManger.PlayRoomMusic);
            }
            else
            {
                MainGameController.RunningGame.pageManager.PushNewNavPageLayer(bossDetail, this.transform);
            }
        }
    }

    public void OnLockIconPressed()
    {
    }

    public void OnUnlockButtonClick()
    {
        if (string.IsNullOrEmpty(companionSetting.id))
        {
            return;
        }
       // The alert is built at a fixed 550 by 400 with one confirm button added below.
       var alert = EpisodeAlert.create(Localization.Get("EpisodeUnlockConditions"), "testing", EpisodeAlert.Layout.HORIZONTAL, 550, 400);
        var normalBtn = alert.Add<UIButton>(UIAlert.ConfirmButtonTemplate);

        var episodeAlert = alert.GetComponent<EpisodeAlert>();
        // Everything below, including Show, runs only when the created alert carries an
        // EpisodeAlert component.
        if (episodeAlert != null)
        {
            episodeAlert.headingLabel.text = string.Format("{0} - {1}", companionSetting.name, Localization.Get(string.Format("Episode_{0}.{1}", episodeSetting.episodeId, episodeSetting.episodeSubId)));
    
            var criteria = CompanionSettingHelper.GetCriteria(episodeSetting);
            // With no criteria, row 0 shows a completed message with mask and tick, and every
            // other row is hidden.
            if (criteria.Count == 0)
            {
                int i = 0;
                episodeAlert.conditionLabels[i].text = "No unlock condition.What are you waiting for!";
                episodeAlert.consitionMasks[i].gameObject.SetActive(true);
                episodeAlert.conditionTicks[i].gameObject.SetActive(true);
                episodeAlert.conditionProgressLabels[i].gameObject.SetActive(false);


                // ++i starts the hiding at row 1, since row 0 was just filled.
                for (++i; i < episodeAlert.conditionLabels.Count; ++i)
                {
                    episodeAlert.conditionLabels[i].gameObject.SetActive(false);
                    episodeAlert.consitionMasks[i].gameObject.SetActive(false);
                    episodeAlert.conditionTicks[i].gameObject.SetActive(false);
                    episodeAlert.conditionProgressLabels[i].gameObject.SetActive(false);
                }
            }
            else
            {
                int i = 0;


                // Rows are filled up to the smaller of the criteria count and the row count;
                // criteria beyond the last row are not shown.
                for (i = 0; i < criteria.Count && i < episodeAlert.conditionLabels.Count; ++i)
                {
                    episodeAlert.conditionLabels[i].text = criteria[i].GetDescription();
                    var progress = criteria[i].GetProgress();
                    // Progress is (current, target); current at or above target counts as met,
                    // e.g. 5 of 5 shows mask and tick, while 3 of 5 shows the text "3/5".
                    if (progress.Key >= progress.Value)
                    {
                        // Complete everything
                        episodeAlert.consitionMasks[i].gameObject.SetActive(true);
                        episodeAlert.conditionTicks[i].gameObject.SetActive(true);
                        episodeAlert.conditionLabels[i].gameObject.SetActive(true);
                        episodeAlert.conditionProgressLabels[i].gameObject.SetActive(false);
                    }
                    else
                    {
                        episodeAlert.consitionMasks[i].gameObject.SetActive(false);
                        episodeAlert.conditionTicks[i].gameObject.SetActive(false);
                        episodeAlert.conditionLabels[i].gameObject.SetActive(true);
                        episodeAlert.conditionProgressLabels[i].gameObject.SetActive(true);
                        episodeAlert.conditionProgressLabels[i].text = string.Format("{0}/{1}", progress.Key, progress.Value);
                    }
                }


                // i carries on from where the fill loop stopped and hides the leftover rows.
                for (; i < episodeAlert.conditionLabels.Count; ++i)
                {
                    episodeAlert.conditionLabels[i].gameObject.SetActive(false);
                    episodeAlert.consitionMasks[i].gameObject.SetActive(false);
                    episodeAlert.conditionTicks[i].gameObject.SetActive(false);
                    episodeAlert.conditionProgressLabels[i].gameObject.SetActive(false);
                }
            }


            // The confirm button only plays a sound and closes the alert; it unlocks nothing.
            EventDelegate.Set(normalBtn.onClick, () =>
            {
                SoundManger.PlaySound(SoundManger.SoundEffectType.btn_confirm);
			alert.Close(true);
            });

            alert.buttonConfirm = normalBtn;
            alert.Show();

            var normalBtnLabel = "CLOSE";


            if (!string.IsNullOrEmpty(normalBtnLabel))
            {
                // Only the first child that has a UILabel gets the text.
                for (int i = 0; i < normalBtn.transform.childCount; ++i)
                {
                    var label = normalBtn.transform.GetChild(i).GetComponent<UILabel>();
                    if (label != null)
                    {
                        label.text = normalBtnLabel;
                        break;
                    }
                }
            }
        }
    }
}
