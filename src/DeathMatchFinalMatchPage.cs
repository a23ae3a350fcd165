/*
 * Runs the finals screen, which has three tabs: match, betting and schedule. Setup creates the two
 * player cells once, calls StatusUpdate and picks a tab. During GEN_FINAL_32, StatusUpdate shows a
 * notice with a countdown. Otherwise it disables the component and calls GetBattleContent. That
 * method re-checks the season, sets up the widgets for the status, computes _phaseEndTime and
 * loads the two players of the current match into targetFinalPlayers. Update, about once per
 * second, refreshes the countdown and shows the auto-start label in the last ten seconds of a lock
 * phase. It starts Replay at zero and calls StatusUpdate once the phase end passes. lastPhaseType
 * records the last status loaded so that repeat loads can be detected.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using GameEngine_Battle;
using SimpleJSON;

public class DeathMatchFinalMatchPage : MonoBehaviour 
{
	public DeathMatchManager manager;
	public TabBar tabBar;
    public UILabel m_LabeRemainTime;

    [Header("Match")]
    public UIWidget matchWidget;

    public UILabel titleLabel;
    public UILabel timeLabel;
    public UILabel autoStartLabel;
    public GameObject versusGo;
    public UIButton replayCurrectButton;
    public GameObject battleProcessIcon;
    public UIButton teamEditButton;
    public UILabel finalsNoticeLabel;
    public GameObject finalsNotice;

	public GameObject playerPrefab;
	/// <summary>
	/// Index 0 is the upper cell and index 1 the lower. Indices match the order of the players and
	/// infos returned for the current match.
	/// </summary>
	public DeathMatchPlayerCell[] playerCells = new DeathMatchPlayerCell[2];


    /// <summary>
    /// Localization key used as the format text for the countdown. GetBattleContent sets it for
    /// each status.
    /// </summary>
    string _timeRemainText = string.Empty;

    /// <summary>
    /// Starts at MaxValue so the countdown never counts as passed before an end time has been
    /// computed.
    /// </summary>
    DateTime _phaseEndTime = DateTime.MaxValue;
    /// <summary>
    /// Update does nothing while this equals NONE. GetBattleContent also skips its season re-check
    /// in that case. The battle-data callback sets it, and so does the GEN_FINAL_32 branch of
    /// StatusUpdate.
    /// </summary>
    DeathMatchType lastPhaseType;

	/// <summary>
	/// Zero lets the first Update after enabling refresh at once; OnClick_Match resets it for the
	/// same reason.
	/// </summary>
	float _time = 0;
	/// <summary>
	/// The two entries of the current match, filled in the battle-data callback and read by Replay,
	/// OnClick_EditTeam and WillBeBack.
	/// </summary>
	DeathMatchFinalPlayerInfo[] targetFinalPlayers = new DeathMatchFinalPlayerInfo[2];

    [Header("Betting")]
    public UIWidget betWidget;

    public GameObject betNotStartNotice;

    [Header("Schedule")]
    public UIWidget scheduleWidget;

    public DeathMatchFinalsSchedulePage schedulePage;

	public DeathMatchBattlePage battlePage;

    public void Update()
	{
        if (manager != null && lastPhaseType != DeathMatchType.NONE && Time.time - _time > 1f)
		{
			DateTime serverTime = GameTime.Instance.ServerTime;

            // Once the phase end passes, the status is re-evaluated, except while the schedule tab
            // is shown. StatusUpdate usually disables this component and reloads the battle
            // content.
            if (serverTime > _phaseEndTime && 
				!scheduleWidget.isActiveAndEnabled)
			{
                StatusUpdate();
			}
			
			TimeSpan offset = _phaseEndTime - serverTime;
            // The cast truncates toward zero, so 0.7 seconds left and 0.7 seconds past both give
            // 0.
            int secondOffset = (int)offset.TotalSeconds;
            // Shows the remaining time as hours, minutes and seconds, e.g. 01:02:03, with whole
            // days counted into the hours and a passed end shown as 00:00:00.
            TimeSpan shownOffset = offset < TimeSpan.Zero ? TimeSpan.Zero : offset;
            m_LabeRemainTime.text = Localization.Format(_timeRemainText, string.Format("{0:00}:{1:00}:{2:00}", (int)shownOffset.TotalHours, shownOffset.Minutes, shownOffset.Seconds));

            // Below 10 seconds, a negative value hides the auto-start label. From 0 to 9 in a lock
            // status, the label counts down and the versus marker hides. At exactly 0 the match
            // replay starts.
            if (secondOffset < 10)
            {
                if (secondOffset < 0)
                {
                    autoStartLabel.gameObject.SetActive(false);
                }
                else
                {
                    switch (manager.PhaseStatus)
                    {
                        case DeathMatchType.FINAL_32_LOCK:
                        case DeathMatchType.FINAL_16_LOCK:
                        case DeathMatchType.FINAL_8_LOCK:
                        case DeathMatchType.FINAL_4_LOCK:
                        case DeathMatchType.FINAL_LOCK:
                            if (!autoStartLabel.gameObject.activeSelf)
                            {
                                autoStartLabel.gameObject.SetActive(true);
                            }
                            if(versusGo.activeSelf)
                            {
							    versusGo.gameObject.SetActive(false);
                            }
                            if(secondOffset == 0)
                            {
                                Replay();
                            }

                            autoStartLabel.text = Localization.Format("autoMatchWaitting", secondOffset);
                            break;
                    }
                }
            }
            else
            {
                if (autoStartLabel.gameObject.activeSelf)
                {
                    autoStartLabel.gameObject.SetActive(false);
                }
            }

			_time = Time.time;
		}
	}

	public void Setup()
	{
		manager = DeathMatchManager.instance;

		// Cells are instantiated only into empty slots, under matchWidget, at local heights 58 and
		// -158. Calling Setup again reuses them.
		for (int i = 0; i < 2; ++i)
		{
			if (playerCells[i] == null)
			{
				playerCells[i] = GameObject.Instantiate<GameObject>(playerPrefab, this.matchWidget.transform).GetComponent<DeathMatchPlayerCell>();
                if (i == 0)
                {
                    playerCells[i].transform.localPosition = new Vector3(0, 58, 0);
                }
                else
                {
                    playerCells[i].transform.localPosition = new Vector3(0, -158, 0);
                }
			}
		}

		// Runs before a tab is chosen, so the widget visibility and the end time reflect the
		// current status.
		StatusUpdate();

        // After FINAL_RESULT, in enum order, the schedule tab opens by default, the schedule page
        // defaults to its second tab, and the match tab button is greyed.
        if (manager.PhaseStatus > DeathMatchType.FINAL_RESULT)
        {
            OnClick_Schedule();
			schedulePage.tabBar.defaultClickIndex = 1;
            tabBar.defaultClickIndex = 2;
            tabBar.TabBtns[0].Button.defaultColor = Color.gray;
        }
        else
        {
            OnClick_Match();
        }
		// Handlers are attached after the first tab has been opened by a direct call, so that
		// first opening skips OnTabBarSelectedChecking.
		tabBar.OnTabBarSelected = OnTabBarClicked;
		tabBar.OnTabBarSelectedChecking = OnTabBarSelectedChecking;
	}

    public void StatusUpdate(bool forceUpdate = false)
    {
        // Each toggle runs only when the current state differs. The match widget shows unless the
        // status is GEN_FINAL_32, the notice shows only during GEN_FINAL_32, and the
        // remaining-time label shows only before FINAL_RESULT.
        if (matchWidget.gameObject.activeSelf != (manager.PhaseStatus != DeathMatchType.GEN_FINAL_32))
        {
            matchWidget.gameObject.SetActive(!matchWidget.gameObject.activeSelf);
        }

        if (finalsNotice.gameObject.activeSelf != (manager.PhaseStatus == DeathMatchType.GEN_FINAL_32))
        {
            finalsNotice.SetActive(manager.PhaseStatus == DeathMatchType.GEN_FINAL_32);
        }

        if (m_LabeRemainTime.gameObject.activeSelf != (manager.PhaseStatus < DeathMatchType.FINAL_RESULT))
        {
            m_LabeRemainTime.gameObject.SetActive((manager.PhaseStatus < DeathMatchType.FINAL_RESULT));
        }

		// After GEN_FINAL_32, or once its end has passed, Update is stopped and the battle content
		// is loaded. GetBattleContent turns Update back on when the data arrives.
		if (manager.PhaseStatus != DeathMatchType.GEN_FINAL_32 || GameTime.Instance.ServerTime > _phaseEndTime)
        {
            enabled = false;
			GetBattleContent(forceUpdate);
		}
		else
		{
            // The notice text goes through locked, joined and not joined, the last two showing the
            // player's last qualifier rank.
            if (!manager.IsUnLock)
            {
                finalsNoticeLabel.text = "[362E2BFF]" + Localization.Format("unlock_require_18", manager.unlockRank) + "[-]";
            }
            else if (manager.IsJoinFinals())
			{
				finalsNoticeLabel.text = Localization.Format("JoinFinalsMessage", manager.ownPlayer.lastQualifieRank.ToString());
			}
			else
			{
                finalsNoticeLabel.text = Localization.Format("NotJoinFinalsMessage", manager.ownPlayer.lastQualifieRank.ToString());
			}

            lastPhaseType = DeathMatchType.GEN_FINAL_32;
            // The end time is final32PrepareTime plus one final32UpdateSecond interval for each
            // enum step from FINAL_32_PREP, plus one. With 600-second intervals and a status two
            // steps past FINAL_32_PREP, that is 3 × 600 = 1800 seconds after the prepare time.
            _phaseEndTime = manager.final32PrepareTime.AddSeconds(manager.final32UpdateSecond * ((int)manager.PhaseStatus - (int)DeathMatchType.FINAL_32_PREP + 1));
			enabled = true;
		}
    }

    public void GetBattleContent(bool forceUpdate)
    {
        // Kept as a local action so it can run directly or after the season info refresh below.
        Action GetBattleData = () =>
        {
            bool canEditTeam = false;

			if (battlePage != null)
			{
				// Turns the lobby countdown back on, since that page disables itself when its
				// target time passes.
				battlePage.enabled = true;
			}
            switch (manager.PhaseStatus)
            {
                case DeathMatchType.FINAL_32_PREP:
                case DeathMatchType.FINAL_16_PREP:
                case DeathMatchType.FINAL_8_PREP:
                case DeathMatchType.FINAL_4_PREP:
                case DeathMatchType.FINAL_PREP:      
                    if (!matchWidget.gameObject.activeSelf)
                    {
                        matchWidget.gameObject.SetActive(true);
                    }
                    if (finalsNotice.gameObject.activeSelf)
                    {
                        finalsNotice.SetActive(false);
                    }

                    _timeRemainText = "BeforeEditTeamEnd";
                    versusGo.SetActive(true);
                    replayCurrectButton.gameObject.SetActive(false);
                    battleProcessIcon.gameObject.SetActive(false);

                    canEditTeam = true;
                    break;
                case DeathMatchType.FINAL_32_LOCK:
                case DeathMatchType.FINAL_16_LOCK:
                case DeathMatchType.FINAL_8_LOCK:
                case DeathMatchType.FINAL_4_LOCK:
                case DeathMatchType.FINAL_LOCK:
                    _timeRemainText = "BeforeBattleStart";
                    versusGo.SetActive(true);
                    replayCurrectButton.gameObject.SetActive(false);
                    battleProcessIcon.gameObject.SetActive(false);
                    break;
                case DeathMatchType.FINAL_32_START:
                case DeathMatchType.FINAL_16_START:
                case DeathMatchType.FINAL_8_START:
                case DeathMatchType.FINAL_4_START:
                case DeathMatchType.FINAL_START:
                    _timeRemainText = "InBattleProcess";
                    versusGo.SetActive(false);
                    replayCurrectButton.gameObject.SetActive(false);
                    battleProcessIcon.gameObject.SetActive(true);
                    Utility.ResetRenderOrder(battleProcessIcon.gameObject, 5, true);
                    break;
                case DeathMatchType.FINAL_32_RESULT:
                case DeathMatchType.FINAL_16_RESULT:
                case DeathMatchType.FINAL_8_RESULT:
                case DeathMatchType.FINAL_4_RESULT:
                    _timeRemainText = "WaitNextBattle";
                    versusGo.SetActive(false);
                    replayCurrectButton.gameObject.SetActive(true);
                    battleProcessIcon.gameObject.SetActive(false);
                    break;
                case DeathMatchType.FINAL_RESULT:
                    autoStartLabel.gameObject.SetActive(false);
                    m_LabeRemainTime.gameObject.SetActive(false);
                    battleProcessIcon.gameObject.SetActive(false);
                    replayCurrectButton.gameObject.SetActive(true);
                    break;
                default:
                    m_LabeRemainTime.text = Localization.Get("ended");
                    autoStartLabel.gameObject.SetActive(false);
                    break;
            }

            // The team edit button gets its look and its clickability from the same flag, so it
            // only works in prep statuses.
            teamEditButton.normalSprite = canEditTeam ? "Common Button_Circle2" : "Common Button_Circle3";
            teamEditButton.isEnabled = canEditTeam;

            _phaseEndTime = manager.final32PrepareTime.AddSeconds(manager.final32UpdateSecond * ((int)manager.PhaseStatus - (int)DeathMatchType.FINAL_32_PREP + 1));
            List<DeathMatchFinalPlayerInfo> infos = manager.TargetFinalsPlayerInfos();

            // With fewer than two entries, nothing more loads. Update stays off and
            // targetFinalPlayers keeps its earlier entries.
            if (infos.Count > 1)
            {
                titleLabel.text = manager.GetCureentFinalsTitle(infos[0], infos[1]);

                int groupID = infos[0].groupId;
                // currentStatus is the higher of the two statuses. In result statuses, the side
                // with the lower status is marked Win. With statuses 3 and 4, index 0 wins and
                // index 1 loses; equal statuses leave both Pending.
                int currentStatus = infos[0].status > infos[1].status ? infos[0].status : infos[1].status;
                // The edit button shows only when the local user is one of the two players.
                bool isOwnBattle = infos[0].userId == MainGameController.RunningGame.playerInfo.UserID || infos[1].userId == MainGameController.RunningGame.playerInfo.UserID; 
                teamEditButton.gameObject.SetActive(isOwnBattle);

                manager.GetFinalBattleData(
                    groupID,
                    infos,
                    (players) =>
                    {
                        // Restarts Update unless the status is REWARD. Recording lastPhaseType
                        // here lets the next GetBattleContent tell whether the phase has moved on.
                        enabled = manager.PhaseStatus != DeathMatchType.REWARD;
                        lastPhaseType = manager.PhaseStatus;

                        for (int i = 0; i < players.Count; ++i)
                        {
                            if (playerCells.Length > i)
                            {
                                DeathMatchPlayerCell playerCell = playerCells[i];
                                DeathMatchPlayer player = players[i];

								// The local player's entry is swapped for the manager's ownPlayer
								// object, so the cell shows local data and the battle status below
								// is set on that object.
								if (player.uid == DeathMatchManager.instance.ownPlayer.uid)
								{
									player = DeathMatchManager.instance.ownPlayer;
								}

                                switch (manager.PhaseStatus)
                                {
                                    case DeathMatchType.FINAL_32_RESULT:
                                    case DeathMatchType.FINAL_16_RESULT:
                                    case DeathMatchType.FINAL_8_RESULT:
                                    case DeathMatchType.FINAL_4_RESULT:
                                    case DeathMatchType.FINAL_RESULT:
                                    case DeathMatchType.SEASON_END:
                                    case DeathMatchType.REWARD:
                                        if (infos[i].status < currentStatus)
                                        {
                                            player.battleStauts = BattleResultStatus.Win;
                                        }
                                        else if (infos[0].status != infos[1].status)
                                        {
                                            player.battleStauts = BattleResultStatus.Lose;
                                        }
                                        else
                                        {
                                            player.battleStauts = BattleResultStatus.Pending;
                                        }
                                        break;
                                    default:
                                        player.battleStauts = BattleResultStatus.Pending;
                                        break;
                                }

                                playerCell.SetupPlayerData(player, true);
                                // player is declared inside the loop, so each cell's handler
                                // captures its own player.
                                playerCell.onClickCell = (cellObj) =>
                                    {
                                        manager.GetFinal32playerDetail(groupID, player, (opponentDetail) =>
                                            {
												if (player.uid == DeathMatchManager.instance.ownPlayer.uid)
												{
													player = DeathMatchManager.instance.ownPlayer;
												}
                                                manager.ShowPlayerTeamDetail(player, false);
                                            });
                                    };

                                // Only slots reached by both players.Count and the cell count are
                                // filled.
                                targetFinalPlayers[i] = infos[i];
                            }
                        }
                    },
                    () =>
                    {
                        // A failed load shows an alert and returns to the main page once it is
                        // dismissed.
                        Utility.ShowAlertMessageBox(Localization.Get("notice"), Localization.Get("download_error_unknown"), "",
                            () =>
                            {
                                MainSceneController.Instance.OnClick_PageMain();
                            }, NGUIText.Alignment.Center);
                    });
            }
        };

        // Once a phase has been loaded, the season info is refreshed first. An unchanged status
        // without forceUpdate is treated as an error and sends the player back to the main page.
        if (lastPhaseType != DeathMatchType.NONE)
        {
            manager.GetSeasonInfo(respone =>
            {
                bool isSameType = lastPhaseType == manager.PhaseStatus;

                if (!isSameType || forceUpdate)
                {
                    GetBattleData();
                }
                else
                {
                    Utility.ShowAlertMessageBox(
                        Localization.Get("notice"),
                        Localization.Get("DeathMatchPhaseError"), 
                        "",
                        () => MainSceneController.Instance.OnClick_PageMain(),
                        NGUIText.Alignment.Center);
                }

            });
        }
        else
        {
            GetBattleData();
        }
    }

    /// <summary>
    /// Reads targetFinalPlayers, so it needs a completed battle load. The opponent is the entry
    /// whose user differs from the local player; if both differ, the last one wins. The opponent's
    /// detail loads before the team setting screen opens.
    /// </summary>
    public void OnClick_EditTeam()
	{
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);

        DeathMatchFinalPlayerInfo battleInfo = null;
        DeathMatchPlayerCell oppenentcell = null;
        for (int i = 0; i < targetFinalPlayers.Length; ++i)
        {
            if (targetFinalPlayers[i].userId != MainGameController.RunningGame.playerInfo.UserID)
            {
                battleInfo = targetFinalPlayers[i];
                oppenentcell = playerCells[i];
            }
        }
        manager.GetFinal32playerDetail(battleInfo.groupId, oppenentcell.playerData, (opponentDetail) =>
        {
            manager.SwtichToSetTeam(oppenentcell.playerData);
        });
	}

    public void Replay()
	{
        // Runs only while the betting tab is hidden and the two entries are different objects; two
        // null entries count as equal and are skipped. Update is paused during playback, and the
        // callback forces a fresh status load.
        if (!betWidget.gameObject.activeSelf && targetFinalPlayers[0] != targetFinalPlayers[1])
        {
            enabled = false;
            manager.CurrentFinalBattleStart(targetFinalPlayers[0], targetFinalPlayers[1],
                () =>
                {
                    enabled = true;
                    StatusUpdate(true);
                });
        }
	}

	public void WillBeBack()
	{
        // While the schedule tab is hidden, forces a reload if the local player is in the current
        // match. The reload runs once for each matching entry.
        if(scheduleWidget.isActiveAndEnabled == false)
        {
			for (int i = 0; i < targetFinalPlayers.Length; ++i)
			{
				if (targetFinalPlayers[i] != null && targetFinalPlayers[i].userId == MainGameController.RunningGame.playerInfo.UserID)
				{
					StatusUpdate(true);
				}
			}
        }
	}

    public bool OnTabBarSelectedChecking(int index)
    {
        
        // The match tab is refused after FINAL_RESULT, and the betting tab is always refused with
        // a locked message. The schedule tab is allowed; any other index is refused.
        switch (index)
        {
            case 0:
                if (manager.PhaseStatus > DeathMatchType.FINAL_RESULT)
                {
                    PopupAlert.ShowAlertMessage(Localization.Get("DeathMatchSeasonEnd_2"));
                    return false;
                }
                else
                {
                    return true;
                }
            case 1:
                PopupAlert.ShowAlertMessage(Localization.Get("locked"));
                return false;
            case 2:
                return true;
            default:
                return false;
        }
    }
    public void OnTabBarClicked(int index)
    {
        switch (index)
        {
            case 0:
                OnClick_Match();
                break;
            case 1:
                OnClick_Bet();
                break;
            case 2:
                OnClick_Schedule();
                break;
        }
    }

    public void OnClick_Match()
    {
		_time = 0f;
        // Update runs on this tab only before REWARD in enum order.
        enabled = manager.PhaseStatus < DeathMatchType.REWARD;
        matchWidget.gameObject.SetActive(manager.PhaseStatus != DeathMatchType.GEN_FINAL_32);
        scheduleWidget.gameObject.SetActive(false);
        betWidget.gameObject.SetActive(false);
        finalsNotice.SetActive(manager.PhaseStatus == DeathMatchType.GEN_FINAL_32);
    }

    /// <summary>
    /// The betting and schedule tabs stop Update, so neither the countdown nor the auto replay runs
    /// while they are open.
    /// </summary>
    public void OnClick_Bet()
    {
        betWidget.gameObject.SetActive(true);
        matchWidget.gameObject.SetActive(false);
        scheduleWidget.gameObject.SetActive(false);
        finalsNotice.SetActive(false);
        enabled = false;
    }

    public void OnClick_Schedule()
    {
        matchWidget.gameObject.SetActive(false);
        betWidget.gameObject.SetActive(false);
        scheduleWidget.gameObject.SetActive(true);
        schedulePage.Setup();
        finalsNotice.SetActive(false);
        enabled = false;
    }
}
