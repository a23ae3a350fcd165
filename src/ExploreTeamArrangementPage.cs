/*
 * Runs the screen where the player picks pets for an explore quest and starts, boosts, abandons or
 * collects it. Visible is the hub: it builds the shared quest cell once, rebuilds exploreTeam from
 * the quest data, switches buttons by the cell's status and refreshes the success-rate label.
 * Update waits until the page manager's touch blocker clears, then starts the team controller and
 * the combat-number animation, which onChangeTeam restarts whenever the team's totals change.
 * Explore and GiveUpConfirm post to the server; on success they edit battle team slot 7 and the
 * shared quest dictionary, then leave the page or redraw it. PushPage must run before WillBeBack,
 * because WillBeBack reads the team through the static instance that PushPage sets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using UnityEngine;
using Newtonsoft.Json;
using GameEngine_Battle;
using GameEngine_Pet;

public class ExploreTeamArrangementPage : PageControllerBase
{
	/// <summary>
	/// Set by PushPage; WillBeBack reads exploreTeam through this reference rather than through
	/// this.
	/// </summary>
	public static ExploreTeamArrangementPage instance;
	[SerializeField]private TeamSelectionController teamController;
	/// <summary>
	/// While true, Update polls for the end of the page transition, and onChangeTeam stores new
	/// totals without animating them.
	/// </summary>
	public bool waitPageMoveIn = true;

	[SerializeField]private UILabel lb_property1;
	[SerializeField]private UILabel lb_property2;
	[SerializeField]private UILabel lb_property3;
	[SerializeField]private UILabel lb_property4;
	[SerializeField]private UILabel lb_property5;
	[SerializeField]private UILabel lb_hp;
	[SerializeField]private UILabel lb_rhp;

	/// <summary>
	/// Values currently printed on the labels; caculateDisplayPower moves them toward
	/// currentCombat.
	/// </summary>
	protected TeamCombatPower displayCombat;
	/// <summary>
	/// Target totals from the last onChangeTeam call.
	/// </summary>
	protected TeamCombatPower currentCombat;
	/// <summary>
	/// Length of the count animation in seconds.
	/// </summary>
	protected const float textAnimateDuration = 0.25f;
	/// <summary>
	/// Handle of the running count animation, kept so onChangeTeam can stop it; reset to null when
	/// the animation finishes.
	/// </summary>
	private UnityEngine.Coroutine textAnimate;

	[SerializeField]protected UILabel lb_battle;
	public UILabel ConfirmBtnLabel	{get{ return lb_battle;}}
	public UILabel exploringLabel;
	public GameObject teamBlocker;
	public UIPanel exploreContentPanel;
	public UILabel succesPercentLabel;

//Button
	public UIButton exploreBtn;
	public UIButton giveUpBtn;
	public UIButton boostBtn;
	public UIButton getResultBtn;

	/// <summary>
	/// Blocks repeated battle taps until RunBattle has waited for GoBattle to finish.
	/// </summary>
	public bool isGoingBattle;
	/// <summary>
	/// Set by UpdateTeam's error callback; GoBattle clears it before the sync and checks it
	/// afterwards.
	/// </summary>
	private bool updateTeamFailed;

	public UIPanel bgPanel;
	public UIWidget Container;

	/// <summary>
	/// Last non-null quest given to Visible. SetSuccessPercentLabelText, SortPetList and Explore
	/// read it, so Visible must have received a quest first.
	/// </summary>
	ExploreQuestData _questData;
	public ExploreQuestCell exploreQuestCell;
	public GameObject exploreQuestCellPrefab;
	public GameObject exploreBattlePopupPrefab;

	private bool _petGodTutorialChecked;
	/// <summary>
	/// Makes didDisappear lower the render order only once per appearance; didAppear clears it.
	/// </summary>
	private bool isDisappear;
	private int defaultTeamID;

	/// <summary>
	/// The pets and gods being arranged. Visible rebuilds it from the quest's nodes, AutoSetTeam
	/// replaces its pet list, and Explore sends its contents.
	/// </summary>
	public PlayerBattleTeam exploreTeam;

	/// <summary>
	/// When set and returning true for the current team id, GoBattle stops before checking the team
	/// or AP. PushPage clears it on every push.
	/// </summary>
	public delegate bool ShouldOverrideConfirmActionDelegate(int selectedTeamId);
	public ShouldOverrideConfirmActionDelegate ShouldOverrideConfirmAction;

	public override void pageSignature()
	{
		signature = PageSignature.ExploreTeamArrangementPage;
	}

	/// <summary>
	/// A null quest keeps the previous quest and team and only refreshes button states and the
	/// percent label. isGiveUp keeps the current exploreTeam instead of rebuilding it. With show
	/// false the page is moved back under the scene's controller container.
	/// </summary>
	public void Visible(ExploreQuestData questData, bool show = true,bool isGiveUp = false)
	{
		this.Container.gameObject.SetActive(show);

		// The quest cell is created once and reused. It is placed 315 units up in the content
		// panel and hidden; when its timer runs out, it calls Visible again with the new quest
		// data.
		if(exploreQuestCell == null)
		{
			exploreQuestCell = ((GameObject)Instantiate(this.exploreQuestCellPrefab)).GetComponent<ExploreQuestCell>();
			exploreQuestCell.transform.parent = this.exploreContentPanel.transform;
			exploreQuestCell.transform.localPosition = new Vector3(0,315,0);
			exploreQuestCell.transform.localScale = Vector3.one;
			exploreQuestCell.gameObject.SetActive(false);

			exploreQuestCell.exploreTimeUpCallBack = delegate(ExploreQuestData newQuestData)
			{
				Visible(newQuestData, true);

			};
		}

		if(questData != null)
		{
			_questData = questData;
			exploreQuestCell.Setup(_questData, gameObject);

			PlayerData playerData = MainGameController.RunningGame.playerInfo;
			
			// GiveUpConfirm passes true here, so the team on screen is not rebuilt from the
			// abandoned quest's nodes.
			if(!isGiveUp)
			{
				exploreTeam = new PlayerBattleTeam(_questData.petsNode, _questData.godsNode, playerData.PetList, playerData.GodPetList);
			}
		}



		// Exploring is allowed only with at least one pet in the team.
		if(exploreTeam != null && exploreTeam.PetList.Count > 0)
		{
			exploreBtn.isEnabled = true;
			exploreBtn.SetState(UIButtonColor.State.Normal,true);
		}
		else
		{
			exploreBtn.isEnabled = false;
			exploreBtn.SetState(UIButtonColor.State.Disabled,true);
		}

		// The buttons map to status as follows. NoExplore shows Explore. Exploring shows Give Up,
		// Boost and the exploring label. ExploreEnd or Finsih shows Get Result. The team blocker
		// covers the team in every status except NoExplore.
		teamController.CurrentTeamInfoContainer.isExploring = exploreQuestCell.status != ExploreQuestCell.Status.NoExplore;
		exploreBtn.gameObject.SetActive(exploreQuestCell.status == ExploreQuestCell.Status.NoExplore);
		giveUpBtn.gameObject.SetActive(exploreQuestCell.status == ExploreQuestCell.Status.Exploring);
		boostBtn.gameObject.SetActive(exploreQuestCell.status == ExploreQuestCell.Status.Exploring);
		getResultBtn.gameObject.SetActive(exploreQuestCell.status == ExploreQuestCell.Status.ExploreEnd
		                                  || exploreQuestCell.status == ExploreQuestCell.Status.Finsih);
		exploringLabel.transform.parent.gameObject.SetActive(exploreQuestCell.status == ExploreQuestCell.Status.Exploring);

		teamBlocker.SetActive(exploreQuestCell.status != ExploreQuestCell.Status.NoExplore);
		// Dragging on teamController is turned off on every call; PushPage turns dragging on for
		// selector after this call returns.
		teamController.setCanDrap(false); 

		SetSuccessPercentLabelText();

		if(show)
		{
			setupMode();

		}
		else
		{
			transform.parent = MainSceneController.Instance._controllerContainer.transform;
		}


	}


	/// <summary>
	/// Reuses the scene's explore editor object rather than creating a page. The static instance is
	/// set before Visible runs, and the page is pushed as a nav layer last.
	/// </summary>
	internal static ExploreTeamArrangementPage PushPage(ExploreQuestData questData)
	{
		ExploreTeamArrangementPage page = MainSceneController.Instance.GetExploreTeamEditor().GetComponent<ExploreTeamArrangementPage>();
		instance = page;
		page.enabled = true;
		page.ShouldOverrideConfirmAction = null;
		page.waitPageMoveIn = true;
		page.Visible(questData);

		page.selector.setCanDrap(true);
		page.selector.onScreen = true;
		
		MainGameController.RunningGame.pageManager.PushNewNavPageLayer(instance);
		return page;
	}

	/// <summary>
	/// destroyWhenPop false keeps this object alive after a pop, so PushPage can find and reuse it.
	/// </summary>
	void Start()
	{
		base.Start();
		destroyWhenPop = false;
		title = Localization.Get("explore_select_team");
		resizeContentPanel (new RectOffset (){ top = 0, right = 0, left = 0, bottom = 0 }, PageControllerBase.contentFitType.full);

		// Each team change in the controller reports its new combat totals to onChangeTeam.
		teamController.onTeamChanged = this.onChangeTeam;

		startupTitleUIMode = NavBar.TtileBarUIMode.RightBtn;


	}


	private string dotStr = "";
	private float labelUpdateTime;
	public TeamSelectionController selector;

	/// <summary>
	/// The label is written before a dot is appended. From an empty dotStr, successive one-second
	/// ticks show zero, one, two and three dots; the fourth append makes four characters, which
	/// resets dotStr to empty.
	/// </summary>
	void Update()
	{
		if(exploreQuestCell != null && exploreQuestCell.status == ExploreQuestCell.Status.Exploring)
		{
			labelUpdateTime += Time.deltaTime;
			if(labelUpdateTime > 1)
			{
				exploringLabel.text = Localization.Get("exploring") + dotStr;
				dotStr += ".";

				if(dotStr.Length > 3)
				{
					dotStr = "";
				}

				labelUpdateTime = 0;
			}
		}

		// Runs once per arming of waitPageMoveIn. The team display and animation start only after
		// the page manager's touch blocker is inactive in the hierarchy.
		if (waitPageMoveIn && Container.gameObject.activeInHierarchy)
		{
			PagesManager pagesManager = MainGameController.RunningGame.pageManager;
			if (pagesManager != null && !pagesManager._touchBlocker.activeInHierarchy)
			{
				teamController.didAppear ();
				textAnimate = StartCoroutine(caculateDisplayPower());
				waitPageMoveIn = false;
			}
		}



	}

	/// <summary>
	/// Removing all listeners first stops repeated title-bar setups from stacking AutoSetTeam
	/// calls. The button is shown only while the quest has not started.
	/// </summary>
	public override void TitleBarBeforeIn ()
	{
		base.TitleBarBeforeIn ();
		var navTitleBar = NavBar.Instance.navTitleBar;

		NavBar.Instance.setupTitleBarMode (NavBar.TtileBarUIMode.RightBtn, null, Localization.Get("autoSetTeam"));

		navTitleBar.rightBtn.onClick.RemoveAllListeners ();
		navTitleBar.rightBtn.onClick.AddListener (AutoSetTeam);

		navTitleBar.rightBtn.shouldShow = exploreQuestCell.status == ExploreQuestCell.Status.NoExplore;


	}

	public override void TitleBarAfterOut ()
	{
		base.TitleBarAfterOut ();
		var navTitleBar = NavBar.Instance.navTitleBar;

	}


	/// <summary>
	/// Runs when a page above this one pops. Visible(null) refreshes the buttons without touching
	/// the team, and re-arming waitPageMoveIn replays the count animation once the transition ends.
	/// </summary>
	public override void WillBeBack ()
	{
		base.WillBeBack ();
		Visible (null);

		waitPageMoveIn = true;

		// The same raise of 10 as willAppear; didDisappear later subtracts 10.
		Utility.AddRenderOrder(gameObject, 10,true);
		Utility.ResetRenderOrder(bgPanel.gameObject, 9,true);
		Utility.AddRenderOrder(exploreContentPanel.gameObject, 10,true);


		// The god icon gets the first god in the team, or null when there is none.
		var god = instance.exploreTeam.GodList.Count > 0 ? instance.exploreTeam.GodList.First(): null ;

		teamController.CurrentTeamInfoContainer.PetIconUpdateGodData(god);



		NavBar.Instance.navTitleBar.sortBtn.button.gameObject.SetActive(false);


		SetSuccessPercentLabelText ();
	}

	/// <summary>
	/// Undoes the render-order raise of willAppear or WillBeBack and resets the reward list to its
	/// start, guarded by isDisappear so it happens once.
	/// </summary>
	public override void didDisappear()
	{
		base.didDisappear ();


		if(!isDisappear)
		{
			exploreQuestCell.rewardScrollView.ResetPosition();
			exploreQuestCell.rewardScrollView.horizontalScrollBar.value = 0;

			Utility.AddRenderOrder(gameObject, -10, true);
			Utility.AddRenderOrder(exploreContentPanel.gameObject, -10, true);

			isDisappear = true;
		}

	}


	public override void willDisappear (bool isPageIn = false, PageControllerBase nextPage = null)
	{
		teamController.willDisappear();
		// Swapping is blocked before the base transition starts, so a tap during the exit cannot
		// swap pets.
		teamController.tempDisableSwap = true; //Anti double click
		base.willDisappear(isPageIn, nextPage);
	}

	/// <summary>
	/// Raises this page, its content panel and its background above the pages under it before the
	/// transition, and hides the quest cell at the start of the appearance.
	/// </summary>
	public override IEnumerator willAppear ()
	{

		Utility.AddRenderOrder(gameObject, 10, true);
		Utility.ResetRenderOrder(bgPanel.gameObject, 9, true);
		Utility.AddRenderOrder(exploreContentPanel.gameObject, 10, true);

		exploreContentPanel.depth = 10;

		if(exploreQuestCell != null)
		{
			exploreQuestCell.gameObject.SetActive(false);
		}




		return base.willAppear ();
	}


	public override void didAppear ()
	{
		base.didAppear ();
		isDisappear = false;

		// Runs the tutorial check only after the page has fully appeared.
		TurorialCheck();
	}

	/// <summary>
	/// Records the displayed values, then at each end of frame shows a blend toward currentCombat
	/// using elapsed/0.25 clamped to 0..1. For example, going from 100 to 200, the label reads 150
	/// at 0.125 s. The final assignments leave the exact target values on screen.
	/// </summary>
	private IEnumerator caculateDisplayPower()
	{
		WaitForEndOfFrame eof = new WaitForEndOfFrame();
		float start = Time.time;
		float pass = 0f;
		var iv= 0f;
		float[] initial = {displayCombat.Property1, displayCombat.Property2, displayCombat.Property3, displayCombat.Property4, displayCombat.Property5, displayCombat.HP, displayCombat.RHP};
		// Same as pass < textAnimateDuration.
		while(pass.CompareTo(textAnimateDuration) < 0)
		{
			pass = Time.time - start;
			iv = Mathf.Clamp01(Mathf.InverseLerp(0f, textAnimateDuration, pass));
			displayCombat.Property1 = Mathf.Lerp(initial[0], currentCombat.Property1, iv);
			displayCombat.Property2 = Mathf.Lerp(initial[1], currentCombat.Property2, iv);
			displayCombat.Property3 = Mathf.Lerp(initial[2], currentCombat.Property3, iv);
			displayCombat.Property4 = Mathf.Lerp(initial[3], currentCombat.Property4, iv);
			displayCombat.Property5 = Mathf.Lerp(initial[4], currentCombat.Property5, iv);
			displayCombat.HP = Mathf.Lerp(initial[5], currentCombat.HP, iv);
			displayCombat.RHP = Mathf.Lerp(initial[6], currentCombat.RHP, iv);
			updateCombatPower();
			yield return eof;
		}
		
		displayCombat.Property1 = currentCombat.Property1;
		displayCombat.Property2 = currentCombat.Property2;
		displayCombat.Property3 = currentCombat.Property3;
		displayCombat.Property4 = currentCombat.Property4;
		displayCombat.Property5 = currentCombat.Property5;
		displayCombat.HP = currentCombat.HP;
		displayCombat.RHP = currentCombat.RHP;
		updateCombatPower();
		textAnimate = null;
	}
	
	/// <summary>
	/// Zeroing the displayed totals makes the first animation count up from 0. The team controller
	/// receives a one-item list holding exploreTeam at index 0, in Explore mode.
	/// </summary>
	protected override IEnumerator loading()
	{
		NavBar.Instance.setupTitleBarMode (NavBar.TtileBarUIMode.RightBtn, null, "");
		displayCombat = TeamCombatPower.Zero;
		updateCombatPower();

		List<PlayerBattleTeam> _teamList = new List<PlayerBattleTeam>();
		_teamList.Add(exploreTeam);


		yield return StartCoroutine (teamController.importTeamData(_teamList, 0,TeamArrangementPage.TeamPageMode.Explore));
	}



	public void setupMode()
	{
		selector.couldSwap = false;
	}


	/// <summary>
	/// Falls back to zero totals when either value is null. The five properties are rounded down
	/// and HP and RHP up, so 12.7 prints as 12 while an HP of 12.2 prints as 13.
	/// </summary>
	public void updateCombatPower()
	{
		if(displayCombat == null)
		{
			displayCombat = TeamCombatPower.Zero;
		}
		if(currentCombat == null)
		{
			currentCombat = TeamCombatPower.Zero;
		}
		lb_property1.text = Mathf.FloorToInt(displayCombat.Property1).ToString();
		lb_property2.text = Mathf.FloorToInt(displayCombat.Property2).ToString();
		lb_property3.text = Mathf.FloorToInt(displayCombat.Property3).ToString();
		lb_property4.text = Mathf.FloorToInt(displayCombat.Property4).ToString();
		lb_property5.text = Mathf.FloorToInt(displayCombat.Property5).ToString();
		lb_hp.text = Mathf.CeilToInt(displayCombat.HP).ToString();
		lb_rhp.text = Mathf.CeilToInt(displayCombat.RHP).ToString();
	}


	/// <summary>
	/// Uses the type's != operator to skip unchanged totals. Before the page has moved in, only the
	/// target is stored and Update starts the animation later. An earlier animation is stopped so
	/// two coroutines never write displayCombat together, and Unity cannot start a coroutine on an
	/// inactive object, hence the activeSelf check.
	/// </summary>
	protected void onChangeTeam(TeamCombatPower combat)
	{
		if(combat != currentCombat)
		{
			currentCombat = combat;
			PlayerData playerInfo = MainGameController.RunningGame.playerInfo;

			if(!waitPageMoveIn)
			{
                if (textAnimate != null)
                {
                    StopCoroutine(textAnimate);
                }
				if(gameObject.activeSelf)
				{
                	textAnimate = StartCoroutine(caculateDisplayPower());
				}
			}
		}
	}

	#region Battle
	public void btnBattleClicked()
	{
		if(isGoingBattle == false)
		{
			isGoingBattle = true;
			StartCoroutine(RunBattle());
			
		}
	}

	private IEnumerator RunBattle()
	{
		yield return StartCoroutine(GoBattle());
		isGoingBattle = false;
	}

	/// <summary>
	/// Runs its checks in this order: override hook, empty team, AP against the current battle's
	/// cost, then server team sync. An empty team sets SelectedTeamIndex to -1. The battle starts
	/// only if every sync request succeeded.
	/// </summary>
	public IEnumerator GoBattle()
	{
		PlayerData playerData = MainGameController.RunningGame.playerInfo;
		
		SoundManger.PlaySound (SoundManger.SoundEffectType.btn_battle);


		if (ShouldOverrideConfirmAction != null && ShouldOverrideConfirmAction(teamController.CurrentTeamID) == true) {
			yield break;
		}
	
		
		if(teamController.currentTeamData.PetList.Count > 0 )
		{

			BattleObject battle = BattleManager.GetCurrentBattle();

			if(playerData.APAmount >= battle.Meta.ApCost)
			{

				
				playerData.SelectedTeamIndex = teamController.CurrentTeamID;
				
				// The chosen team is kept both as the selected index and in the local settings.
				playerData.localSetting.NormalTeamID = teamController.CurrentTeamID;	

				updateTeamFailed = false;
				yield return StartCoroutine(UpdateTeam());
				if(updateTeamFailed)
				{
					yield break;
				}


				MainGameController.StartBattle();	
			}
			else
			{
				PopupAlert.ShowAlertMessage(Localization.Get("popup_no_ap"), 2f, "ff0000");
			}
		}
		else
		{
			MainGameController.RunningGame.playerInfo.SelectedTeamIndex = -1;
			Utility.Trace("Empty team, please form up the team");
		}
	}

	/// <summary>
	/// Does nothing unless teams were swapped. It sends one POST per swapped team, with team_id as
	/// the 0-based local index plus 1 and the team's non-null pet serial ids. The error callback
	/// also decrements pending, so the wait loop ends on failures too; with no swapped teams,
	/// pending stays 0 and the loop is skipped.
	/// </summary>
	private IEnumerator UpdateTeam()
	{
		PlayerData playerData = MainGameController.RunningGame.playerInfo;
		
		if(teamController.IsSwaped)
		{

			Utility.showLoadingIndicator(false,0);	//for battle transition
			
			int pending = 0;
			foreach(int teamLocalID in teamController.swapedTeamList)
			{
				Hashtable param = new Hashtable();
				param.Add("team_id", teamLocalID + 1);
				
				List<string> petSidList = new List<string>();
				foreach(PetSerializedData_v2 data in playerData.battleTeams[teamLocalID].PetList)
				{
					
					if(data != null)
						petSidList.Add(data.SerialId);
					
				}
				
				param.Add("pet_team", petSidList);

				pending++;
				APIRequest request = new APIRequest(APIPath.UpdateTeam, NetworkHandler.HTTP_METHOD_POST, param);
				APIRequester.Instance.SendAPIRequestWithResponse(request,
				                                                 (jsonNode) =>
				                                                 {
					pending--;
				},
				                                                 (www,error) =>
				                                                 {
					Utility.Trace("Update team fail!!!!!");
					updateTeamFailed = true;
					pending--;
				}
				                                                 );
			}
			
			while(pending > 0)
			{
				yield return null;
			}

			Utility.hideHalfLoadingIndicator();
		}
	}
	#endregion

	#region AutoSetTeam

	/// <summary>
	/// Candidates are pets whose star data ID is not -1 and that are not already exploring, ordered
	/// by SortPetList. The list is filled in that order until it reaches the quest's petSize; with
	/// petSize 3 and five candidates, the top three are taken.
	/// </summary>
	public void AutoSetTeam()
	{
		List<PetSerializedData_v2> petList = new List<PetSerializedData_v2>();
		var ldic = (from v in MainGameController.RunningGame.playerInfo.PetList select v.Value).ToList();
		foreach(PetSerializedData_v2 pet in ldic)
		{
			if(pet.starData.ID != -1  && !pet.IsExplorePet)
			{
				petList.Add(pet);
			}
		}
		petList.Sort(SortPetList);
		
		exploreTeam.PetList = new List<PetSerializedData_v2>();

		foreach(PetSerializedData_v2 pet in petList)
		{
			exploreTeam.PetList.Add(pet);

			if(exploreTeam.PetList.Count == _questData.questSetting.petSize)
			{
				break;
			}
		}
		
		// The rebuilt team is loaded into the info container as team slot 7, then Visible(null)
		// updates the Explore button and the percent label.
		StartCoroutine(teamController.CurrentTeamInfoContainer.importTeamInfo(7, exploreTeam,TeamArrangementPage.TeamPageMode.Explore));

		Visible(null);

		// During the ExploreIntro tutorial step, the no-pet notice waits until the guide messages
		// below have been dismissed.
		if(exploreTeam.PetList.Count == 0 && _currentTutorialStep != TutorialStepID.ExploreIntro)
		{
			Utility.ShowAlertMessageBox(Localization.Get("notice"), Localization.Get("explore_noPet"), "", null, NGUIText.Alignment.Center, 0);
		}

		// Three guide messages are chained through their close callbacks; the tutorial step
		// advances only after the last one.
		if(_currentTutorialStep == TutorialStepID.ExploreIntro)
		{
			GuideDialog.ShowGuideText(Localization.Get("guide_msg_907.6"), GuideDialogPosition.Bottom, ()=>{
				GuideDialog.ShowGuideText(Localization.Get("guide_msg_907.7"), GuideDialogPosition.Bottom, ()=>{
					GuideDialog.ShowGuideText(Localization.Get("guide_msg_907.8"), GuideDialogPosition.Bottom, ()=>{
						TutorialManager.CurrentTutorial.UpdateTutorialStep(TutorialStepID.ExploreIntro);
						GuideDialog.DismissGuideText();

						if(exploreTeam.PetList.Count == 0)
						{
							Utility.ShowAlertMessageBox(Localization.Get("notice"), Localization.Get("explore_noPet"), "", null, NGUIText.Alignment.Center, 0);
						}
					});
				});
			});
		}
	}
	
	/// <summary>
	/// The criterion value outweighs ability because it contributes ±10 against ability's ±1;
	/// ability decides only when the values tie, with higher ability first. MatchRarity puts the
	/// smaller rarity distance first, and every other criterion puts the larger value first.
	/// Example for Clan: A matches (1), B does not (0), and A has less ability, so compare is 1 and
	/// the result is -10 + 1 = -9, which puts A before B.
	/// </summary>
	private int SortPetList(object a, object b)
	{
		ExploreQuestSetting reward = _questData.questSetting;
		
		PetSerializedData_v2 dataA = (PetSerializedData_v2)a;
		PetSerializedData_v2 dataB = (PetSerializedData_v2)b;
		
		int valueA = 0;
		int valueB = 0;
		
		switch(reward.criteriaType)
		{
		case ExploreQuestSetting.CriteriaType.Clan:
			valueA = ValueByClam(dataA);
			valueB = ValueByClam(dataB);
			break;
		case ExploreQuestSetting.CriteriaType.Property:
			valueA = ValueByProperty(dataA);
			valueB = ValueByProperty(dataB);
			break;
		case ExploreQuestSetting.CriteriaType.Quality:
			valueA = dataA.QualityData.Id;
			valueB = dataB.QualityData.Id;
			break;
		case ExploreQuestSetting.CriteriaType.MatchRarity:
			valueA = ValueByMatchRarity(dataA);
			valueB = ValueByMatchRarity(dataB);
			break;
		case ExploreQuestSetting.CriteriaType.TotalRarity:
			valueA = (int)dataA.rarity;
			valueB = (int)dataB.rarity;
			break;
		case ExploreQuestSetting.CriteriaType.Star :
			valueA = dataA.starId;
			valueB = dataB.starId;
			break;
		}
		
		int compare = 0;
		if (dataA.ability != dataB.ability) {
			if (dataA.ability > dataB.ability) {
					compare = - 1;
			} else {
					compare = 1;
			}
		}	
		
		if(reward.criteriaType == ExploreQuestSetting.CriteriaType.MatchRarity)
		{
			if (valueA > valueB) {
					return 10 - compare;
			} else if (valueA < valueB) {
					return -10 - compare;
			}
		} else {
			if (valueA > valueB) {
					return - 10 + compare;
			} else if (valueA < valueB) {
					return 10 + compare;
			}
		}
		
		return compare;
	}
	
	/// <summary>
	/// Returns 1 when the pet's first clan ID equals the requirement and 0 otherwise; the pet needs
	/// at least one clan entry.
	/// </summary>
	private int ValueByClam(PetSerializedData_v2 petData)
	{
		ExploreQuestSetting reward = _questData.questSetting;
		int correct = 0;

		if(petData.ClanList[0].ID == reward.requirement)
		{
			correct += 1;
		}
		
		return correct;
	}
	
	/// <summary>
	/// Same as ValueByClam but uses the pet's first property ID.
	/// </summary>
	private int ValueByProperty(PetSerializedData_v2 petData)
	{
		ExploreQuestSetting reward = _questData.questSetting;
		int correct = 0;
		
		if(petData.PropertyList[0].ID == reward.requirement)
		{
			correct += 1;
		}

		return correct;
	}
	
	/// <summary>
	/// Distance between the pet's rarity and the requirement; rarity 5 against requirement 3 gives
	/// 2.
	/// </summary>
	private int ValueByMatchRarity(PetSerializedData_v2 petData)
	{
		ExploreQuestSetting reward = _questData.questSetting;
		int offset = Mathf.Abs((int)petData.rarity - reward.requirement); 

		return offset;
	}
	
	#endregion
	
	
	/// <summary>
	/// Adds a per-pet rate and clamps the total to 0..100. For example, Clan with ratePerCorrect 30
	/// and ratePerMiss 10 and three pets, two of them matching, gives 30+30+10 = 70%. A null team
	/// shows 0%. _questData must already be set.
	/// </summary>
	public void SetSuccessPercentLabelText()
	{
		ExploreQuestSetting reward = _questData.questSetting;
		int percent = 0;

		if(exploreTeam == null)
		{
			succesPercentLabel.text = Localization.Get("successPercent").Replace("@percent", "[FACC2E]0%[-]");
			return;
		}


		switch(reward.criteriaType)
		{
		case ExploreQuestSetting.CriteriaType.Clan:
			foreach(PetSerializedData_v2 petData in exploreTeam.PetList)
			{
				if(petData.ClanList[0].ID == reward.requirement)
				{
					percent += reward.ratePerCorrect;
				}
				else
				{
					percent += reward.ratePerMiss;
				}
			}
			break;
		case ExploreQuestSetting.CriteriaType.Property:
			foreach(PetSerializedData_v2 petData in exploreTeam.PetList)
			{
				if(petData.PropertyList[0].ID == reward.requirement)
				{
					percent += reward.ratePerCorrect;
				}
				else
				{
					percent += reward.ratePerMiss;
				}
			}
			break;
		// Quality counts as a match when the quality id is at least the requirement.
		case ExploreQuestSetting.CriteriaType.Quality:
			foreach(PetSerializedData_v2 petData in exploreTeam.PetList)
			{
				if(petData.QualityData.Id >= reward.requirement)
				{
					percent += reward.ratePerCorrect;
				}
				else
				{
					percent += reward.ratePerMiss;
				}
			}
			break;
		// Here rarity is capped at 4 and compared as "at least the requirement", unlike the
		// distance used for sorting.
		case ExploreQuestSetting.CriteriaType.MatchRarity:
			foreach(PetSerializedData_v2 petData in exploreTeam.PetList)
			{
				int rv = (int)petData.rarity;
				if(rv > 4)
				{
					rv = 4;
				}
				if(rv >= reward.requirement)
				{
					percent += reward.ratePerCorrect;
				}
				else
				{
					percent += reward.ratePerMiss;
				}

			}
			break;
		// ratePerMiss is not used here; each pet adds ratePerCorrect times its rarity capped at 4,
		// so rarity 6 adds 4 × ratePerCorrect.
		case ExploreQuestSetting.CriteriaType.TotalRarity:
			foreach(PetSerializedData_v2 petData in exploreTeam.PetList)
			{
					int rv = (int)petData.rarity;

				if(rv > 4)
				{
					rv = 4;
				}

				percent+= reward.ratePerCorrect * rv;
			}
			break;
		// The pet's starId is compared against the requirement minus one, so a requirement of 3
		// matches starId 2 and above. A requirement below 1 is clamped to 0 and logged.
		case ExploreQuestSetting.CriteriaType.Star:
			
			foreach(PetSerializedData_v2 petData in exploreTeam.PetList)
			{
				int starRequirement = reward.requirement - 1;
				if(starRequirement < 0)
				{
					starRequirement = 0;
					Debug.LogError("explore quest star condition requirement exception");
				}
				if(petData.starId >= starRequirement)
				{
					percent += reward.ratePerCorrect;
				}
				else
				{
					percent += reward.ratePerMiss;
				}
				
			}
			break;
		}

		if(percent > 100)
		{
			percent = 100;
		}

		if(percent < 0)
		{
			percent = 0;
		}
		
		// The NGUI color tags around the number tint the percent inside the localized sentence.
		succesPercentLabel.text = Localization.Get("successPercent").Replace("@percent", "[FACC2E]"+percent+"%[-]");
	}
	
	/// <summary>
	/// Shows the explore battle popup under the controller container at z -100 and gives it the
	/// quest and this page's object.
	/// </summary>
	public void ShowExploreBattlePopup()
	{

		GameObject popupObject = CommonMethod.ShowPopUpPage(exploreBattlePopupPrefab,false);
		popupObject.transform.parent = MainSceneController.Instance._controllerContainer.transform;
		popupObject.transform.localPosition = new Vector3(0f, 0f, -100f);
		popupObject.transform.localScale = Vector3.one;
		
		ExploreBattlePopup battlePopup = popupObject.GetComponent<ExploreBattlePopup>();
		battlePopup.SetData(_questData,gameObject);
		

	}
	
	/// <summary>
	/// Builds the start request from quest_id, the non-null pet serial ids and the god ids. It is
	/// sent only when the number of active quests is below the progression setting's exploreTeam
	/// limit.
	/// </summary>
	public void Explore()
	{
		bool flag = false;
		
		
		
		SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
		
		Hashtable param = new Hashtable();
		param.Add("quest_id", _questData.quest_id);
		
		List<string> petSidList = new List<string>();
		foreach(PetSerializedData_v2 data in exploreTeam.PetList)
		{
			if(data != null){
				petSidList.Add(data.SerialId);
				flag = flag || data.IsTeamPet;
			}
		}
		
		param.Add("pet_serial_ids", petSidList);

		var godPetIdList = new List<string>();
		
		foreach(GodSerializedData godPet in exploreTeam.GodList)
		{
			if(godPet != null){
				godPetIdList.Add(godPet.pet_id);
				
				if(!flag){
					foreach(PlayerBattleTeam playerBattleTeam in MainGameController.RunningGame.playerInfo.battleTeams){
						if(playerBattleTeam.GodList != null){
							foreach(GodSerializedData godPetServer in playerBattleTeam.GodList){
								if( godPet.pet_id == godPetServer.pet_id){
									flag = true;
									break;
								}
							}
						}
					}
				}
			}
		}
		
		param.Add("pet_god_serial_ids", godPetIdList);


		// A quest counts as active when it has a setting and a nonzero status.
		int onExploreCount = 0;
		ProgressionSetting currentVIP = MainGameController.RunningGame.playerInfo.GetCurrentProgressionSetting();
		foreach(ExploreQuestData data in MainGameController.RunningGame.dict_PlayerExploreQuest.Values.ToList() )
		{
			if (data.questSetting != null && data.status != 0)
				onExploreCount += 1;
		}
		
		if( onExploreCount >= currentVIP.exploreTeam )
		{
			// At or past the last progression level a plain notice is shown; below it, the dialog
			// offers the VIP screen.
			if(MainGameController.RunningGame.playerInfo.progressionLevel >= ServerSettingManager.Instance.dict_ProgressionSetting.Count)
			{
				Utility.ShowConfirmDialog( Localization.Get("notice"), Localization.Get("outOfExploreTeam_VIPMax"), null, null);												
			}
			else
			{
				Utility.ShowConfirmVIPDialog( Localization.Get("notice"), Localization.Get("outOfExploreTeam"), ()=>{
					NavBar.Instance.navTopBar.OnVIPButtonClick();
				}, null);
			}
			
		} else {


		// On a reply with quest_data, battleTeams is padded to at least 8 entries so index 7
		// exists. The explore team is merged into slot 7 without duplicates, the dictionary entry
		// is replaced only if its key is present, and the page is left through the back button.
		// The loading indicator is hidden on both success and error.
		Action request = delegate()
		{
				APIRequest request2 = new APIRequest(APIPath.StartExploreQuest, NetworkHandler.HTTP_METHOD_POST, param);
				Utility.showLoadingIndicator(false,0.5f);
				APIRequester.Instance.SendAPIRequestWithResponse(request2, 
				                                                 (responseJSONNode) =>
				                                                 {
					if(responseJSONNode["quest_data"] != null)
					{
						ExploreQuestData questData = new ExploreQuestData(responseJSONNode["quest_data"]);

						while(MainGameController.RunningGame.playerInfo.battleTeams.Count < 8)
						{
							MainGameController.RunningGame.playerInfo.battleTeams.Add(new PlayerBattleTeam());
						}
						
						var eTeam = MainGameController.RunningGame.playerInfo.battleTeams[7];

						foreach(PetSerializedData_v2 pet in exploreTeam.PetList)
						{
							if(!eTeam.PetList.Contains(pet))
							{
								eTeam.PetList.Add(pet);
							}
						}
						
						foreach(GodSerializedData god in this.exploreTeam.GodList)
						{
							if(!eTeam.GodList.Contains(god))
							{
								eTeam.GodList.Add(god);
							}
						}
						
						
						if(MainGameController.RunningGame.dict_PlayerExploreQuest.ContainsKey(questData.quest_id))
							MainGameController.RunningGame.dict_PlayerExploreQuest[questData.quest_id] = questData;

						NM.ScheduleExplore();

						NavBar.Instance.navTitleBar.rightBtn.button.gameObject.SetActive(false);	

						MainGameController.RunningGame.pageManager.OnBackButtonTapped();
					}							
					
					Utility.hideHalfLoadingIndicator();
				}, 
				                                                 (www,apiError) =>
				                                                 {
					Utility.hideHalfLoadingIndicator();
				}
				                                                 );

			
		};		

		request();

		}
		
	}	
	
	/// <summary>
	/// The quest's pet and god id lists are read from the old dictionary entry before that entry is
	/// replaced with the server's data, so this order matters. Those pets and gods are removed from
	/// slot 7 and the pets' TeamData cleared. The icons become non-draggable but open details
	/// again. Visible then redraws the page with isGiveUp true, keeping exploreTeam.
	/// </summary>
	public void GiveUpConfirm()
	{


		Hashtable param = new Hashtable();
		param.Add("quest_id", _questData.quest_id);
		
		APIRequest request = new APIRequest(APIPath.CancelExploreQuest, NetworkHandler.HTTP_METHOD_POST, param);
		Utility.showLoadingIndicator(false,0.5f);
		APIRequester.Instance.SendAPIRequestWithResponse(request, 
		                                                 (responseJSONNode) =>
		                                                 {
			if(responseJSONNode["quest_data"] != null)
			{
				ExploreQuestData questData = new ExploreQuestData(responseJSONNode["quest_data"]);

				var playerInfo = MainGameController.RunningGame.playerInfo;
				var team = MainGameController.RunningGame.playerInfo.battleTeams[ 7 ];

				foreach( var icon in teamController.CurrentTeamInfoContainer.PetIconList )
				{
					icon.GetComponent<TeamDragDropItem>().enabled = false;
					icon.blockShowDetail = false;
				}
				foreach( var godBanner in teamController.CurrentTeamInfoContainer.GodBannerList )
				{
					godBanner.blockShowDetail = false;
				}


				foreach( var self in MainGameController.RunningGame.dict_PlayerExploreQuest[ questData.quest_id ].pet_id_list )
				{
					if( playerInfo.PetList.ContainsKey( self ) )
					{
						if( team.PetList.Contains( playerInfo.PetList[ self ] ) )
						{
							team.PetList.Remove( playerInfo.PetList[ self ] );
						}

						playerInfo.PetList[ self ].TeamData = null;
					}
				}

				foreach( var self in MainGameController.RunningGame.dict_PlayerExploreQuest[ questData.quest_id ].pet_god_id_list )
				{
					if( playerInfo.GodPetList.ContainsKey( self ) && team.GodList.Contains( playerInfo.GodPetList[ self ] ) )
					{
						team.GodList.Remove( playerInfo.GodPetList[ self ] );
					}
				}

				

				if(MainGameController.RunningGame.dict_PlayerExploreQuest.ContainsKey(questData.quest_id))
					MainGameController.RunningGame.dict_PlayerExploreQuest[questData.quest_id] = questData;

				NM.ScheduleExplore();

				NavBar.Instance.navTitleBar.rightBtn.button.gameObject.SetActive(true);
				Visible(questData,true,true);
			}							
			
			Utility.hideHalfLoadingIndicator();
		}, 
		                                                 (www,apiError) =>
		                                                 {
			Utility.hideHalfLoadingIndicator();
		}
		                                                 );
	}
	
	/// <summary>
	/// GiveUpConfirm runs only if the player confirms the dialog.
	/// </summary>
	public void GiveUp()
	{
		SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
		
		Utility.ShowConfirmDialog( Localization.Get("notice"), Localization.Get("giveUpExploreMsg"), GiveUpConfirm, null);

	}
	
	/// <summary>
	/// The boost callback is set on every call so that, after a boost, the quest cell passes its
	/// updated quest back to Visible. The boost runs only while exploring.
	/// </summary>
	public void Boost()
	{
		exploreQuestCell.boostCallBack = delegate(ExploreQuestData QuestData)
		{
			Visible(QuestData);
		};
		
		if(exploreQuestCell.status == ExploreQuestCell.Status.Exploring)
		{
			exploreQuestCell.Boost();
		}

	}
	
	/// <summary>
	/// Collecting is forwarded to the quest cell only once the quest has ended or is finished.
	/// </summary>
	public void GetResult()
	{
		if(exploreQuestCell.status == ExploreQuestCell.Status.ExploreEnd
		   || exploreQuestCell.status == ExploreQuestCell.Status.Finsih)
		{
			exploreQuestCell.OnClick2();
		}
	}

	public override bool canCloseThisPage (){
		return true;
	}


	/// <summary>
	/// Stores the current tutorial step, which AutoSetTeam later checks. During ExploreIntro it
	/// shows two guide messages and then points a finger at the auto-set button.
	/// </summary>
	protected void TurorialCheck ()
	{
		PagesManager pagesManager = MainGameController.RunningGame.pageManager;

		Action tutorial2Action = delegate() {	
			GuideDialog.ShowGuideText(Localization.Get("guide_msg_907.4"), GuideDialogPosition.Bottom,()=>{
				GuideDialog.ShowGuideText(Localization.Get("guide_msg_907.5"), GuideDialogPosition.Bottom, ()=>{
					GuideDialog.DismissGuideText();
					pagesManager.TutorialControl.ShowFingerOnTarget(NavBar.Instance.navTitleBar.rightBtn.button.GetComponent<UIWidget>(), TutorialManager.TutorialMode.Forcibly);
				});
			});
		};

		_currentTutorialStep = TutorialManager.CurrentTutorial.CurrentTutorialStep ();

		if (_currentTutorialStep == TutorialStepID.ExploreIntro) {
			tutorial2Action.Invoke ();
		}



	}

	/// <summary>
	/// Last tutorial step read by TurorialCheck; it is refreshed on each didAppear.
	/// </summary>
	private TutorialStepID _currentTutorialStep;

}
