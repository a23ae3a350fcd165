/*
 * Lets the player fill three death-match teams from their pets and gods, then start a battle
 * against a chosen opponent. PushPage fetches the shared editor object from MainSceneController,
 * resets its per-visit state, shows it and pushes it onto the page stack. Because destroyWhenPop
 * is false, the same instance comes back through WillBeBack, which re-shows it and reimports the
 * selected team. The team data lives in DeathMatchManager.instance.ownPlayer.teams and is edited
 * through teamController, which importTeamData loads for the current teamIndex. The confirm button
 * steps through teams 0, 1 and 2; on the last team it saves through TeamEdit and starts the match
 * over ChatSocket before loading the PVP scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameEngine_Battle;
using GameEngine_Pet;
using SimpleJSON;
using UniRx;
using UnityEngine;

public class DeathMatchTeamArrangementPage : PageControllerBase
{
	/// <summary>
	/// Reassigned by every PushPage call, so it points at whichever editor component was pushed
	/// most recently.
	/// </summary>
	public static DeathMatchTeamArrangementPage instance;

	public DeathMatchTeamArrangementPage.ShouldOverrideConfirmActionDelegate ShouldOverrideConfirmAction;

	[SerializeField]
	private TeamSelectionController teamController;

	protected const float textAnimateDuration = 0.25f;

	private Coroutine textAnimate;

	public GameObject teamBlocker;

	public UIPanel deathMatchContentPanel;

	public UIButton battleBtn;

	public UIButton nextTeamBtn;

	public UIButton team01Btn;

	public UIButton team02Btn;

	public UIButton team03Btn;

	public UILabel team01BtnLabel;

	public UILabel team02BtnLabel;

	public UILabel team03BtnLabel;

	/// <summary>
	/// Blocks a second battle start while a save or match request is pending. It is set in
	/// btnBattleClicked and cleared on a failed save, a missing opponent or a socket error.
	/// </summary>
	public bool isGoingBattle;

	public DeathMatchPlayer battleOpponent;

	public DeathMatchBattleCell teamCell;

	public DeathMatchBattleCell teamCellPrefab;

	public UIPanel bgPanel;

	private int defaultTeamID;

	/// <summary>
	/// Selected team, from 0 to 2. The same index reads the player's teams and the opponent's teams
	/// and teamsAbility, and it decides which buttons SetBattleButtonStatus shows.
	/// </summary>
	public int teamIndex;

	public UIWidget Container;

	private bool _petGodTutorialChecked;

	public bool waitPageMoveIn = true;

	/// <summary>
	/// Lets the -10 render-order shift in didDisappear run only once per appearance; didAppear
	/// clears it again.
	/// </summary>
	private bool isDisappear;

	public TeamSelectionController selector;

	private float labelUpdateTime;

	public override void pageSignature()
	{
		this.signature = PageSignature.ExploreTeamArrangementPage;
	}

	/// <summary>
	/// Stores the opponent and shows or hides the container, with dragging turned off. The opponent
	/// cell is created on the first call only, placed at (0, 330, 0) under ContentPanel, and reused
	/// after that. Hiding also moves the page back under the main controller container.
	/// </summary>
	public void Visible(DeathMatchPlayer opponent = null, bool show = true)
	{
		this.battleOpponent = opponent;
		this.Container.gameObject.SetActive(show);
		this.teamController.setCanDrap(false);
		if (this.teamCell == null)
		{
			this.teamCell = (UnityEngine.Object.Instantiate<DeathMatchBattleCell>(this.teamCellPrefab, ContentPanel.transform).GetComponent<DeathMatchBattleCell>());
			this.teamCell.transform.localPosition = new Vector3(0f, 330f, 0f);
		}
		if (show)
		{
			this.setupMode();
			return;
		}
		base.transform.parent = MainSceneController.Instance._controllerContainer.transform;
	}

	/// <summary>
	/// The editor object comes from MainSceneController rather than being instantiated here.
	/// ShouldOverrideConfirmAction and waitPageMoveIn are reset before showing, so nothing from an
	/// earlier push carries over.
	/// </summary>
	internal static DeathMatchTeamArrangementPage PushPage(DeathMatchPlayer opponent = null)
	{
		GameObject deathMatchTeamEditor = MainSceneController.Instance.GetDeathMatchTeamEditor(false);
		DeathMatchTeamArrangementPage component = deathMatchTeamEditor.GetComponent<DeathMatchTeamArrangementPage>();
		DeathMatchTeamArrangementPage.instance = component;
		component.enabled = true;
		component.ShouldOverrideConfirmAction = null;
		component.waitPageMoveIn = true;
		component.Visible(opponent, true);
		component.selector.setCanDrap(false);
		component.selector.onScreen = true;
		MainGameController.RunningGame.pageManager.PushNewNavPageLayer(component, null, true);
		return component;
	}

	private void Start()
	{
		base.Start();
		// Keeps this instance alive after it is popped, which WillBeBack and the lazily created
		// teamCell both depend on.
		this.destroyWhenPop = false;
		this.resizeContentPanel(new RectOffset(), PageControllerBase.contentFitType.full);
		this.teamController.onTeamChanged = new TeamSelectionController.TeamChangedDelegate(this.onChangeTeam);
        this.startupTitleUIMode = NavBar.TtileBarUIMode.RightBtn;
        NavTitleBar navTitleBar = NavBar.Instance.navTitleBar;
	}

	private void Update()
	{
	}

	public override void TitleBarBeforeIn()
	{
		base.TitleBarBeforeIn();
		NavTitleBar component = NavBar.Instance.navTitleBar;
		component.rightBtn.button.gameObject.SetActive(true);
		component.rightBtn.btnLabel.text = Localization.Get("autoSetTeam");
		NavBar.Instance.setupTitleBarMode(NavBar.TtileBarUIMode.RightBtn, null, Localization.Get("autoSetTeam"), true);
		// Clearing the listeners first stops repeated entries from stacking several AutoSetTeam
		// handlers on the same button.
		component.rightBtn.onClick.RemoveAllListeners();
		component.rightBtn.onClick.AddListener(new UnityEngine.Events.UnityAction(this.AutoSetTeam));
	}

	public override void TitleBarAfterOut()
	{
		base.TitleBarAfterOut();
		_ = NavBar.Instance.navTitleBar;
	}

	/// <summary>
	/// Restores what willAppear sets up when the page returns: the stored opponent, a +10 render
	/// order with the background reset to 9, the current team's label and its imported data.
	/// </summary>
	public override void WillBeBack()
	{
		base.WillBeBack();
		this.Visible(this.battleOpponent, true);
		this.waitPageMoveIn = true;
		Utility.AddRenderOrder(base.gameObject, 10, true);
		Utility.ResetRenderOrder(this.bgPanel.gameObject, 9, true);
		Utility.AddRenderOrder(this.deathMatchContentPanel.gameObject, 10, true);
		this.TeamLabelUpdate(this.teamIndex);
		base.StartCoroutine(this.teamController.importTeamData(DeathMatchManager.instance.ownPlayer.teams, this.teamIndex, TeamArrangementPage.TeamPageMode.DeathMatch, null));
		NavBar.Instance.navTitleBar.sortBtn.button.gameObject.SetActive(false);
	}

	public override void didDisappear()
	{
		base.didDisappear();
		if (!this.isDisappear)
		{
			// Reverses the +10 from willAppear and WillBeBack so the page drops back under
			// whatever is shown next.
			Utility.AddRenderOrder(base.gameObject, -10, true);
			Utility.AddRenderOrder(this.deathMatchContentPanel.gameObject, -10, true);
			this.isDisappear = true;
		}
	}

	public override void willDisappear(bool isPageIn = false, PageControllerBase nextPage = null)
	{
		this.teamController.willDisappear();
		this.teamController.tempDisableSwap = true;
		// The base is told whether a next page exists, not the isPageIn value passed in.
		base.willDisappear(nextPage != null, null);
	}

	public override IEnumerator willAppear()
	{
		Utility.AddRenderOrder(base.gameObject, 10, true);
		Utility.ResetRenderOrder(this.bgPanel.gameObject, 9, true);
		Utility.AddRenderOrder(this.deathMatchContentPanel.gameObject, 10, true);
		this.deathMatchContentPanel.depth = 10;

		if (DeathMatchManager.instance.Phase == DeathMatchPhase.Finals)
		{
			// During Finals, the back button first saves the teams. A "NO_SAVE" response rolls the
			// local teams back and shows an alert, and in either case the back tap is then
			// replayed.
			this.backButtonHandler = delegate()
			{
				DeathMatchManager.instance.TeamEdit(delegate(JSONNode response)
				{
					if (response.Value == "NO_SAVE")
					{
						DeathMatchManager.instance.ownPlayer.RollBackTeams();
						PopupAlert.ShowAlertMessage(Localization.Get("DeathMatch_EditTeamPhaseOut"), 2f, "eb3b1e", 10002, false);
					}
					// Cleared before the tap is replayed, so the replayed tap no longer has this
					// handler set.
					this.backButtonHandler = null;
					this.pageManager.OnBackButtonTapped();
				});
			};
		}
		return base.willAppear();
	}

	public override void didAppear()
	{
		base.didAppear();
        this.isDisappear = false;
    }

	protected override IEnumerator loading()
	{
		NavBar.Instance.setupTitleBarMode(NavBar.TtileBarUIMode.RightBtn, null, "", true);
		this.updateCombatPower();
		// Every load starts on team 0, and all three labels are refreshed because each one shows
		// its own team's count.
		this.SwitchTeam01();
		this.TeamLabelUpdate(0);
		this.TeamLabelUpdate(1);
		this.TeamLabelUpdate(2);
		this.SetBattleButtonStatus();
		yield break;
	}

	public void setupMode()
	{
		this.title = Localization.Get("editTeam");
		this.selector.couldSwap = false;
	}

	/// <summary>
	/// Index 0 to 2 picks the matching button label. teams[index] is read before the switch, so any
	/// other index fails there on an out-of-range index. Example: 3 pets and 1 god on team 2 gives
	/// the team-2 title followed by " (4/5)"; the 5 is fixed.
	/// </summary>
	public void TeamLabelUpdate(int index)
	{
		UILabel uilabel = this.team01BtnLabel;
		var battleTeam = DeathMatchManager.instance.ownPlayer.teams[index];
		switch (index)
		{
		case 0:
			uilabel = this.team01BtnLabel;
			break;
		case 1:
			uilabel = this.team02BtnLabel;
			break;
		case 2:
			uilabel = this.team03BtnLabel;
			break;
		}
		var num2 = (battleTeam.PetList != null ? battleTeam.PetList.Count : 0) + (battleTeam.GodList != null ? battleTeam.GodList.Count : 0);
		uilabel.text = Localization.Get("DeathMatch_Team" + (index + 1)) + string.Format(" ({0}/{1})", num2, 5);
	}

	public void updateCombatPower()
	{
	}

	protected void onChangeTeam(TeamCombatPower combat)
	{
	}

	public void SwitchTeam(int index)
	{
		this.teamIndex = index;
		base.StartCoroutine(this.teamController.importTeamData(DeathMatchManager.instance.ownPlayer.teams, index, TeamArrangementPage.TeamPageMode.DeathMatch, null));
		// With no opponent, only the player's side is reloaded and the opponent cell keeps its
		// earlier content.
		if (battleOpponent != null)
		{
			this.teamCell.SetupBattleDetail(index, battleOpponent.teamsAbility[index], battleOpponent.teams[index]);
		}
	}

	public void SwitchTeam01()
	{
		this.SwitchTeam(0);
		this.team01Btn.normalSprite = "Tap_3_Left_On";
		this.team02Btn.normalSprite = "Tap_3_Middle_Off";
		this.team03Btn.normalSprite = "Tap_3_Right_Off";
		this.SetBattleButtonStatus();
	}

	public void SwitchTeam02()
	{
		this.SwitchTeam(1);
		this.team01Btn.normalSprite = "Tap_3_Left_Off";
		this.team02Btn.normalSprite = "Tap_3_Middle_On";
		this.team03Btn.normalSprite = "Tap_3_Right_Off";
		this.SetBattleButtonStatus();
	}

	public void SwitchTeam03()
	{
		this.SwitchTeam(2);
		this.team01Btn.normalSprite = "Tap_3_Left_Off";
		this.team02Btn.normalSprite = "Tap_3_Middle_Off";
		this.team03Btn.normalSprite = "Tap_3_Right_On";
		this.SetBattleButtonStatus();
	}

	public void SetBattleButtonStatus()
	{
		// The next button shows on teams 0 and 1. The battle button shows only on team 2, and
		// never during Finals, where the back handler saves instead.
		this.nextTeamBtn.gameObject.SetActive(this.teamIndex != 2);
		this.battleBtn.gameObject.SetActive(this.teamIndex == 2 && DeathMatchManager.instance.Phase != DeathMatchPhase.Finals);
	}

	/// <summary>
	/// On teams 0 and 1 this only advances to the next team. On team 2 it requires every team to be
	/// non-null and to hold at least one pet before it saves.
	/// </summary>
	public void btnBattleClicked()
	{
		if (this.teamIndex == 0)
		{
			this.SwitchTeam02();
		}
		else if (this.teamIndex == 1)
		{
			this.SwitchTeam03();
		}
		else if (!this.isGoingBattle)
		{
			bool flag = true;
			for (int i = 0; i < DeathMatchManager.instance.ownPlayer.teams.Count; i++)
			{
				// The null check must come first because PetList is read right after it.
				if (DeathMatchManager.instance.ownPlayer.teams[i] == null || DeathMatchManager.instance.ownPlayer.teams[i].PetList.Count == 0)
				{
					flag = false;
					break;
				}
			}
			if (flag)
			{
				DeathMatchManager instance = DeathMatchManager.instance;
				// isGoingBattle is set before the team save is sent, and cleared if it fails.
				this.isGoingBattle = true;
				// GoBattle runs only after the save succeeds; on failure only the flag is cleared.
				instance.TeamEdit(delegate(JSONNode response)
				{
					this.GoBattle();
				}, delegate
				{
					this.isGoingBattle = false;
				});
			}
			else
			{
				PopupAlert.ShowAlertMessage(Localization.Get("popup_at_least_one_pet"), 2f, "eb3b1e", 10002, false);
				this.isGoingBattle = false;
			}
		}
	}

	public void GoBattle()
	{
        // Without an opponent there is nothing to fight, so the request ends here and the flag is
        // released.
        if (battleOpponent == null)
		{
			Utility.ShowAlertMessageBox(Localization.Get("notice"), Localization.Get("popup_cannotEnterBattle"), "", null, NGUIText.Alignment.Center, 0);
			this.isGoingBattle = false;
		}
		else
		{
			Utility.showLoadingIndicator(false, 0f);
			PlayerData.UpdatePVPTeamDefKizuma(delegate
			{
				ChatSocket.Instance.DeathMatch_startBattle(battleOpponent.uid).DoOnError(delegate(Exception ex)
                {
					isGoingBattle = false;
					Utility.hideHalfLoadingIndicator();
					Utility.ShowAlertMessageBox("Start Match Error", ex + "", "ok", null, NGUIText.Alignment.Center, 0);
				}).Subscribe(delegate(DeathMatchGameInfo match)
				{
					Utility.hideHalfLoadingIndicator();
					var battleObject = new BattleObject();
					// PrepareNextBattle fills battleObject through ref before the opponent's
					// point, currency and lose_currency are copied onto the match.
					match.PrepareNextBattle(ref battleObject);
					match.winScore = battleOpponent.point;
					match.winCurrency = battleOpponent.currency;
					match.loseCurrency = battleOpponent.lose_currency;
					DeathMatchGameInfo deathMatchGameInfo = match;
					BattleManager.PrepareBattle(battleObject, null);
					deathMatchGameInfo.playerProfile = MainGameController.RunningGame.playerInfo;
					battleObject.playerData = MainGameController.RunningGame.playerInfo;
					battleObject.Meta.OpponentData = new PlayerData(null)
					{
						PlayerName = battleOpponent.name,
						Level = battleOpponent.rank
					};
					// The loading screen goes up, then pooled assets and all sound are released
					// before the asynchronous switch to the PVP scene.
					SceneLoading.Show();
					AssetsManager.UnloadPets();
					AssetsManager.UnloadGods();
					AssetsManager.UnloadTeamIcon();
					AssetsManager.UnloadBigIcon();
					AssetsManager.UnloadSmallIcon();
					AssetsManager.UnloadMap();
					SoundManger.Instance.StopCurrentBackgroundMusic();
					SoundManger.Instance.StopSource();
					SoundManger.Instance.StopVoice();
					SoundManger.Instance.UnloadSFX();
					MainGameController.RunningGame.SwitchToLevelAsyncly(GameSceneLevel.Game_PVP);
				});
			});
		}
	}

	public void AutoSetTeam()
	{
		// Asks for confirmation only when the current team already has pets that would be
		// replaced.
		if (this.teamController.currentTeamData.PetList.Count > 0)
		{
			Utility.ShowConfirmDialog(Localization.Get("autoSetTeam"), Localization.Get("autoSetTeamPopup"), delegate
			{
				this.StartCoroutine(this._AutoSetTeam());
			}, null, true, false);
		}
		else
		{
			this.StartCoroutine(this._AutoSetTeam());
		}
	}
	
	/// <summary>
	/// Candidates are owned pets, and gods when TeamGodEdit is not blocked, whose star ID is not
	/// -1. Anything IsPetInTeam or IsGodInTeam reports is skipped unless the current team already
	/// holds it, and one count variable is passed to every check. The candidates are sorted by
	/// ability, highest first, and the top 4 pets and top 1 god are kept. Example: pet abilities
	/// 900, 700, 800, 500, 300 give 900, 800, 700, 500.
	/// </summary>
	private IEnumerator _AutoSetTeam()
	{
		Utility.showLoadingIndicator(false, 0.5f);
		var petList = new List<PetSerializedData_v2>();
		var godList = new List<GodSerializedData>();
		var count = 0;
		foreach (PetSerializedData_v2 pet in MainGameController.RunningGame.playerInfo.PetList.Values.ToList())
		{
			if (pet.starData.ID != -1)
			{
				if (!teamController.currentTeamData.HasPet(pet.SerialId) && DeathMatchManager.instance.IsPetInTeam(pet, ref count))
				{
					continue;
				}
				petList.Add(pet);
			}
		}
		if (!MainGameController.RunningGame.dict_blockSysGuide.ContainsKey(GameSystemBlocker.BlockedSystemType.TeamGodEdit))
		{
			foreach (GodSerializedData god in MainGameController.RunningGame.playerInfo.GodPetList.Values.ToList())
			{
				if (god.starData.Id != -1)
				{
					if (!teamController.currentTeamData.HasGod(god.pet_id) && DeathMatchManager.instance.IsGodInTeam(god, ref count))
					{
						continue;
					}
					godList.Add(god);
				}
			}
		}
		petList.Sort((x, y) => y.ability.CompareTo(x.ability));
		// The lists are cleared in place. If no god qualifies, for example because god editing is
		// blocked, the team ends with no god.
		teamController.currentTeamData.PetList.Clear();
		for (int i = 0; i < petList.Count; i++)
		{
			var pet = petList[i];
			teamController.currentTeamData.PetList.Add(pet);
			if (teamController.currentTeamData.PetList.Count == 4)
			{
				break;
			}
		}

		godList.Sort((x, y) => y.ability.CompareTo(x.ability));
		teamController.currentTeamData.GodList.Clear();
		for (int i = 0; i < godList.Count; i++)
		{
			var god = godList[i];
			teamController.currentTeamData.GodList.Add(god);
			if (teamController.currentTeamData.GodList.Count == 1)
			{
				break;
			}
		}
		// Reimports the team at teamIndex so the controller redraws, then refreshes the pet and
		// god count on its tab label.
		SwitchTeam(teamIndex);

		TeamLabelUpdate(teamIndex);
		Utility.hideHalfLoadingIndicator();
		yield break;
	}

	public void SaveTeamPets()
	{
	}

	public void SaveTeamGod()
	{
	}

	public override bool canCloseThisPage()
	{
		return true;
    }

	/// <summary>
	/// Takes the selected team ID and returns a bool.
	/// </summary>
	public delegate bool ShouldOverrideConfirmActionDelegate(int selectedTeamId);
}
