/*
 * Drives the death-match lobby screen. It shows one of three phase containers (trial, classic or
 * finals), the player's points, a background, and a countdown to the next phase boundary. Init is
 * a coroutine that reads the manager's Phase and PhaseStatus, switches the containers and
 * re-enables this component. Update then refreshes the countdown about once per second. When the
 * boundary passes, Update disables the component and runs Init again, so the screen rebuilds for
 * the new phase. The finals container gets a back reference to this page so it can turn the
 * countdown on again after it reloads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using TMPro;
using GameEngine_Battle;

public class DeathMatchBattlePage : MonoBehaviour 
{
    [SerializeField]
    protected UIButtonModule m_BtnReward;

    [SerializeField]
    protected UIButtonModule m_BtnBattleRecord;

    [SerializeField]
    protected UILabel m_PointLabel;

    [SerializeField]
    protected UnityEngine.GameObject m_RecordPopUpPref;

    [SerializeField]
    protected UnityEngine.GameObject m_RewardPopUpPref;

    [SerializeField]
    protected UILabel m_SeasonCDTitle;

    public ImageFromFile bgLoader;

    public UILabel m_LabeRemainTime;

    [Header("Trial")]
    public DeathMatchTrialMatchPage trialContainer;

    [Header("Classic")]
    public DeathMatchClassicMatchPage classicContainer;

    [Header("Final")] 
    public DeathMatchFinalMatchPage finalsContainer;

    private int coolDownReduceCost = 20;

	DeathMatchPhase phase;
    DeathMatchManager manager;

	/// <summary>
	/// Time.time of the last countdown refresh. Starting at 2 means the first refresh waits until
	/// Time.time passes 3 seconds, because Update needs a gap of more than 1.
	/// </summary>
	float _time = 2f;

    bool pvpLimitRefilling;
    bool pvpCDRefilling;

    #region properity
    /// <summary>
    /// Shows 0 while the manager allows a free opponent refresh, and the manager's refreshCost
    /// otherwise.
    /// </summary>
    private int refreshCost
    {
        get { return (manager.CanFreeRefreshOpponent) ? 0 : manager.refreshCost; }
    }
    #endregion

    /// <summary>
    /// Caches the manager singleton here so that Update and Init can read it; the two button
    /// captions are localized once.
    /// </summary>
    void Awake()
    {
        manager = DeathMatchManager.instance;

        m_BtnReward.LabelString = Localization.Get("pvpRewardPreview");
        m_BtnBattleRecord.LabelString = Localization.Get("pvpRecord");
    }

    public void Update()
    {
        // Throttles the work to about once per second, measured from the last refresh that did not
        // restart Init.
        if (manager != null && Time.time - _time > 1f)
        {
            DateTime serverTime = GameTime.Instance.ServerTime;
            DateTime targetTime = DateTime.MinValue;

            switch (manager.PhaseStatus)
            {
                // Outside a running season it counts down to the trial start. If that start has
                // already passed, it moves forward one week, so a start 3 hours ago gives a target
                // 6 days 21 hours ahead.
                case DeathMatchType.NONE:
                case DeathMatchType.SEASON_END:
                case DeathMatchType.REWARD:
                    targetTime = manager.trialStartTime;
                    if (serverTime > targetTime)
                    {
                        targetTime = targetTime.AddDays(7);
                    }
                    m_SeasonCDTitle.text = Localization.Get("DeathMatchBeforeStartCountdownTitle");
                    break;
                case DeathMatchType.QUALIFIER:
                    targetTime = manager.classicPrepareTime;
                    m_SeasonCDTitle.text = Localization.Get("DeathMatchTrialEndCountdownTitle");
                    break;
                case DeathMatchType.FIXURE_PREP:
                    targetTime = manager.classicStartTime;
                    m_SeasonCDTitle.text = Localization.Get("DeathMatchEndClassicStartCountdownTitle");
                    break;
                case DeathMatchType.FIXURE_START:
                    targetTime = manager.classicEndTime;
                    m_SeasonCDTitle.text = Localization.Get("DeathMatchClassicEndCountdownTitle");
                    break;
                case DeathMatchType.FIXURE_END:
                case DeathMatchType.GEN_FINAL_32:
                    targetTime = manager.final32PrepareTime;
                    m_SeasonCDTitle.text = Localization.Get("DeathMatchEndFinalStartCountdownTitle");
                    break;
                // Every status not listed above, such as the finals rounds, counts down to
                // final32EndTime.
                default:
                    targetTime = manager.final32EndTime;
                    m_SeasonCDTitle.text = Localization.Get("DeathMatchFinalEndCountdownTitle");
                    break;
            }

            // When the boundary passes, the component disables itself so Update stops, and Init
            // restarts on MainThreadExecutor. Init normally turns the component back on at its
            // end, but its locked branch returns before that, so there the countdown stays
            // stopped.
            if (serverTime > targetTime)
            {
                enabled = false;
                MainThreadExecutor.instance.StartCoroutine(Init());
                return;
            }
            else
            {
                // The remaining span is cut to whole seconds before it is formatted.
                m_LabeRemainTime.text = Utility.TimeLeftString((long)(targetTime - serverTime).TotalSeconds);
            }

            _time = Time.time;
        }
    }

    public IEnumerator Init()
    {
        // Phase picks the container. A Phase matching none of the three cases leaves every
        // container hidden.
        phase = manager.Phase;

        trialContainer.gameObject.SetActive(phase == DeathMatchPhase.Trial);
        classicContainer.gameObject.SetActive(phase == DeathMatchPhase.Classic);
        finalsContainer.gameObject.SetActive(phase == DeathMatchPhase.Finals);
		// Lets the finals page re-enable this component once its battle data reloads.
		finalsContainer.battlePage = this;

        // A locked player before FINAL_32_PREP gets a zero score, the grey trial background and
        // the container's own notice. This branch leaves without re-enabling the countdown and
        // without waiting for API requests.
        if (!manager.IsUnLock && manager.PhaseStatus < DeathMatchType.FINAL_32_PREP)
        {
            m_PointLabel.text = 0.ToString();
            bgLoader.LoadTex("/menu/PVP_BG.png");
            bgLoader.ui1.color = Color.gray;

            switch (phase)
            {
                case DeathMatchPhase.Trial:
                    trialContainer.Setup();
                    break;
                case DeathMatchPhase.Classic:
                    classicContainer.Setup();
                    break;
                case DeathMatchPhase.Finals:
                    finalsContainer.Setup();
                    break;
            }
            yield break;
        }
        else if (manager.PhaseStatus > DeathMatchType.FIXURE_START && manager.PhaseStatus < DeathMatchType.SEASON_END)
        {
            m_BtnBattleRecord.gameObject.SetActive(false);
        }
        else
        {
            m_BtnBattleRecord.gameObject.SetActive(true);
        }

        // Only trial and classic refresh the point label. The finals phase keeps whatever text the
        // label already holds.
        switch (phase)
        {
            case DeathMatchPhase.Trial:
                AdjustPointBar();
                bgLoader.LoadTex("/menu/PVP_BG.png");
                bgLoader.ui1.color = Color.gray;
                trialContainer.Setup();
                break;
            case DeathMatchPhase.Classic:
                AdjustPointBar();
                bgLoader.LoadTex("/menu/DeathMatch_BG.png");
                bgLoader.ui1.color = Color.white;
                classicContainer.Setup();
                break;
            case DeathMatchPhase.Finals:
                bgLoader.LoadTex("/menu/DeathMatch_BG.png");
                bgLoader.ui1.color = Color.white;
                finalsContainer.Setup();
                break;
        }
        // Turns the countdown in Update back on, then holds the coroutine until APIRequester
        // reports that pending requests are done.
        this.enabled = true;
        yield return StartCoroutine(APIRequester.WaitAPIFinish());
    }

    public void AdjustPointBar()
    {
        m_PointLabel.text = manager.ownPlayer.point.ToString();
    }

    public void OnBtnRewardClick()
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
        CommonMethod.ShowPopUpPage(m_RewardPopUpPref);
    }

    /// <summary>
    /// The record list is fetched first, and the popup is created in the callback. If the prefab
    /// has no DeathMatchRecordPopup, the popup opens without a list.
    /// </summary>
    public void OnBtnBattleRecordClick()
    {
        DeathMatchManager.instance.GetBattleRecordList((recordList) =>
        {
            GameObject recordPopUp = CommonMethod.ShowPopUpPage(m_RecordPopUpPref);
            if (recordPopUp.GetComponent<DeathMatchRecordPopup>() != null)
            {
                DeathMatchRecordPopup popup = recordPopUp.GetComponent<DeathMatchRecordPopup>();
                popup.initPage();
                popup.SetupRecordList(recordList);
            }
        });
    }

    /// <summary>
    /// Loads the PVP reward popup prefab from Resources and parents it under the object named
    /// "Camera" with unit scale at the origin. If no such object exists, only the click sound
    /// plays.
    /// </summary>
    public void OnClaimBtnClicked()
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);

        GameObject camera = GameObject.Find("Camera");

        if (camera != null)
        {
            GameObject go = GameObject.Instantiate(Resources.Load("Prefabs/Pages UI/PVP/PVPRewardPopupPage") as GameObject);
            go.transform.parent = camera.transform;
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;
        }
    }
}
