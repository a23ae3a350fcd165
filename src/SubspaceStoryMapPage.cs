/*
 * Drives the event stage map page. Start calls the handler for the current difficulty, which swaps
 * the background pair and tab buttons and calls SetStageIconData to bind stage icons and boss
 * cells; Start then records a map-view event and resumes any pending retry. The title bar's left
 * button becomes a shop button. The shop, guide and booster buttons each show an alert, whose
 * callback is the back action, when the current event id is -1. newStage, one past the index of
 * the furthest unlocked stage, is shared by icon binding, scroll position and the view event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameEngine_Battle;
using UnityEngine;

/// <summary>
/// Event stage map with three difficulty tabs, stage icons, a boss cell per difficulty, and shop, guide and booster buttons.
/// </summary>
public class SubspaceStoryMapPage : PageControllerBase
{
	private int subspaceId;
	private int newStage;

	public SubspaceDifficulty currentDifficulty;
	public UIPanel infoBtnPanel;
	public UIButton difficultyBtn;
	public UISprite difficultyBtnLight;
	
	public ImageFromFile backgroundLoader1;
	public ImageFromFile backgroundLoader2;
	public UIScrollView mapScrollView;
	public UIScrollBar mapScrollBar;
	public SubspaceStoryMapIcon[] stageIcons;
	public UIPanel difficultyBtnPanel;
	public UIButton[] difficultyBtns;
	public SubspaceBossCell[] bossCells;

	public override void pageSignature()
	{
		signature = PageSignature.SubspaceStoryMapPage;
	}

	public override void TitleBarAfterIn()
	{
		base.TitleBarAfterIn();
		infoBtnPanel.gameObject.SetActive(true);
		NavBar.Instance.navTitleBar.leftBtn.btnLabel.text = Localization.Get("shop");
		NavBar.Instance.navTitleBar.leftBtn.shouldShow = true;
		NavBar.Instance.navTitleBar.leftBtn.SetActive(true);
		// Listeners are cleared first because this runs on every title bar entry; otherwise each
		// return to the page would stack another shop handler on the same button.
		NavBar.Instance.navTitleBar.leftBtn.onClick.RemoveAllListeners();
		NavBar.Instance.navTitleBar.leftBtn.onClick.AddListener(() => { OnClickShopBtn(); });
	}

	public override void Start()
	{
		base.Start();
		subspaceId = SubspaceManager.CurrentSubspaceId();
		infoBtnPanel.sortingOrder = 101;
		// One above the map panel, so the difficulty tabs draw over the scrolling map.
		difficultyBtnPanel.sortingOrder = mapScrollView.panel.sortingOrder + 1;
		Title = Localization.Format("SubspaceStageTitle", currentDifficulty.ToString());

		// If Hard or Inferno is locked the handler returns early, the icons stay unbound and
		// newStage is still 0 when the view event below is sent.
		if (currentDifficulty == SubspaceDifficulty.Normal) {
			OnClickNormalBtn();
		}
		else if (currentDifficulty == SubspaceDifficulty.Hard) {
			OnClickHardBtn();
		}
		else if (currentDifficulty == SubspaceDifficulty.Inferno) {
			OnClickInfernoBtn();
		}

		UserActivityStream.Instance.ViewSubspaceMap(subspaceId.ToString(), currentDifficulty.ToString(), newStage);
		CheckRestore();
	}

	public override void WillBeBack()
	{
		base.WillBeBack();
	}

	public override void willDisappear(bool isPageIn = false, PageControllerBase nextPage = null)
	{
		base.willDisappear(isPageIn, nextPage);
		// Counterpart to TitleBarAfterIn, which shows the panel again when the title bar comes
		// back in.
		infoBtnPanel.gameObject.SetActive(false);
	}

	public void CheckRestore() {
		RestorePageAction restore = MainGameController.RunningGame.RestorePageAction;
		// RestorePageActionEnd is called whenever Info is set, whether or not it held a retry.
		if (restore.Info != null) {
			if (restore.Info.ContainsKey("isRetry")) {
					if (restore.Info.Contains("stage") && restore.Info.Contains("battle") && MainSceneController.Instance != null) {
					Hashtable info = new Hashtable();
					info.Add("stage", restore.Info["stage"]);
					BattleObject battle = (BattleObject)restore.Info["battle"];
					info.Add("complete", MainGameController.RunningGame.playerInfo.IsCompleteBattle(battle.BattleId));
					int needAP = battle.Meta.ApCost;
					// The AP check runs first and its callback reads AP again, so the battle is
					// only prepared and the friend selection page pushed when the player has at
					// least the battle's cost.
					MainSceneController.Instance.gameObject.AddMissingComponent<CheckAPBeforeBattle>().CheckAP(needAP, () => {
						if (MainGameController.RunningGame.playerInfo.APAmount >= needAP) {
							BattleManager.PrepareBattle(battle, info);
							FriendSelectionPage.PushPage(battle).SetBotList(battle.BotList);
						}
					});
				}
			}
			MainGameController.RunningGame.RestorePageActionEnd();
		}
	}

	public void SetStageIconData()
	{
		if (SubspaceManager.CurrentSubspaceId() == -1) {
			Utility.ShowAlertMessageBox(Localization.Get("Notice"), Localization.Format("EventIsEnd"), "", pageManager.OnBackButtonTapped);
			return;
		}

		Title = Localization.Format("SubspaceStageTitle", currentDifficulty.ToString());
		var playerInfo = MainGameController.RunningGame.playerInfo;
		StageObject stageObject = SubspaceManager.GetNormalStage(currentDifficulty);
		List<BattleObject> battleObjects = SubspaceManager.GetNormalBattleList(currentDifficulty);
		// Starts at the battle count and is then overwritten by the loops with one past the index
		// of the last unlocked stage.
		newStage = battleObjects.Count;
		
		// More than six battles use the scrolling layout starting from icon 0; six or fewer use
		// icons 6 onward with scrolling off. Battles beyond the available icons are not shown.
		if (battleObjects.Count > 6) {
			for(int i = 0; i < stageIcons.Length; i++) {
				stageIcons[i].gameObject.SetActive(false);

				if (battleObjects.Count > i)
				{
					bool isLock = true;
					if (i == 0) // 解第一關
					{
						isLock = false;
					}
					else
					{   // 是否有通過前一關
						// A stage unlocks when the previous battle is completed; the first is
						// always open. With 9 battles and the first 7 completed, indices 0 to 7
						// are unlocked and newStage becomes 8.
						isLock = !playerInfo.IsCompleteBattle(battleObjects[i-1].BattleId);
					}
					stageIcons[i].SetData(currentDifficulty, stageObject, battleObjects[i], isLock, i);
					if (!isLock) {
						newStage = i + 1;
					}

				}
			}
			mapScrollView.enabled = true;

			// newStage above 6 puts the bar at 0, otherwise at 1; this overrides the 1 set by the
			// difficulty handler.
			if (newStage > 6) {
				mapScrollBar.value = 0;
			}
			else {
				mapScrollBar.value = 1;
			}
		} 
		else {
			for (int i = 0; i < stageIcons.Length; i++) {
				stageIcons[i].gameObject.SetActive(false);
			}
			for (int i = 0; i < battleObjects.Count; i++) {
				// Battle i goes to icon i + 6 but keeps stage number i, so four battles fill icons
				// 6 to 9, labelled 1 to 4.
				if (stageIcons.Length > i + 6) {
					bool isLock = true;
					if (i == 0) // 解第一關
					{
						isLock = false;
					}
					else
					{   // 是否有通過前一關
						isLock = !playerInfo.IsCompleteBattle(battleObjects[i-1].BattleId);
					}
					stageIcons[i + 6].SetData(currentDifficulty, stageObject, battleObjects[i], isLock, i);
					if (!isLock) {
						newStage = i + 1;
					}
				}
			}
			mapScrollBar.value = 0;
			mapScrollView.enabled = false;
		}
		// Each boss cell shows its own difficulty's boss (set in the inspector).
		foreach (SubspaceBossCell bossCell in bossCells) {
			bossCell.SetData(bossCell.difficulty);
		}
	}

	public void OnClickShopBtn() {
		if (SubspaceManager.CurrentSubspaceId() == -1) {
			Utility.ShowAlertMessageBox(Localization.Get("Notice"), Localization.Format("EventIsEnd"), "", pageManager.OnBackButtonTapped);
			return;
		}
		// SubspaceShopPopup reads these fields in its Start and builds packages only when eventId
		// is not -1, so they must be set before that runs.
		var popUp = CommonMethod.ShowPopUpPage(Resources.Load("Prefabs/Pages UI/SubspaceEvent/SubspaceShopPopup") as GameObject, false).GetComponent<SubspaceShopPopup>();
		popUp.eventId = SubspaceManager.CurrentSubspaceId();
		popUp.eventItemType = RewardType.Item;
		popUp.eventItemId = SubspaceManager.CurrentSubspaceSetting().bossTicketId;
		popUp.gemPackages = SubspaceManager.GetGemPackage();
		popUp.goldPackages = SubspaceManager.GetNutakuGoldPackage();
		popUp.onCloseDelegate = () => {
		};
	}

	public void OnClickInfoBtn() {
		if (SubspaceManager.CurrentSubspaceId() == -1) {
			Utility.ShowAlertMessageBox(Localization.Get("Notice"), Localization.Format("EventIsEnd"), "", pageManager.OnBackButtonTapped);
			return;
		}
		CommonMethod.ShowPopUpPage(Resources.Load("Prefabs/Pages UI/SubspaceEvent/SubspaceGuidePopup") as GameObject, false);
    }

	public void OnClickBoosterInfoBtn() {
		if (SubspaceManager.CurrentSubspaceId() == -1) {
			Utility.ShowAlertMessageBox(Localization.Get("Notice"), Localization.Format("EventIsEnd"), "", pageManager.OnBackButtonTapped);
			return;
		}
		CommonMethod.ShowPopUpPage(Resources.Load("Prefabs/Pages UI/SubspaceEvent/SubspaceBoostedPetPopup") as GameObject, false);
	}

	public void OnClickNormalBtn() {
		mapScrollBar.value = 1.0f;
		backgroundLoader1.LoadTex("/subspace/bg/subspace_map_Nor1");
		backgroundLoader2.LoadTex("/subspace/bg/subspace_map_Nor2");
		currentDifficulty = SubspaceDifficulty.Normal;
		// The active difficulty's tab is disabled and shown with its B sprite; the other two stay
		// enabled.
		difficultyBtns[0].isEnabled = false;
		difficultyBtns[0].normalSprite = "Map_stage_difficulties01B";
		difficultyBtns[1].isEnabled = true;
		difficultyBtns[1].normalSprite = "Map_stage_difficulties02";
		difficultyBtns[2].isEnabled = true;
		difficultyBtns[2].normalSprite = "Map_stage_difficulties04";
		SetStageIconData();
	}

	public void OnClickHardBtn() {
		// A locked difficulty only shows an alert; the current difficulty, background and icons
		// stay as they were.
		if(!SubspaceManager.CanNormalStageEnter(SubspaceDifficulty.Hard)) {
			PopupAlert.ShowAlertMessage(Localization.Get("SubspaceHardIsLock"), 2, "ff0000", 10002);
			return;
		}
		mapScrollBar.value = 1.0f;
		backgroundLoader1.LoadTex("/subspace/bg/subspace_map_Hard1");
		backgroundLoader2.LoadTex("/subspace/bg/subspace_map_Hard2");
		currentDifficulty = SubspaceDifficulty.Hard;
		difficultyBtns[0].isEnabled = true;
		difficultyBtns[0].normalSprite = "Map_stage_difficulties01";
		difficultyBtns[1].isEnabled = false;
		difficultyBtns[1].normalSprite = "Map_stage_difficulties02B";
		difficultyBtns[2].isEnabled = true;
		difficultyBtns[2].normalSprite = "Map_stage_difficulties04";
		SetStageIconData();
	}

	public void OnClickInfernoBtn() {
		if(!SubspaceManager.CanNormalStageEnter(SubspaceDifficulty.Inferno)) {
			PopupAlert.ShowAlertMessage(Localization.Get("SubspaceInfernoIsLock"), 2, "ff0000", 10002);
			return;
		}
		mapScrollBar.value = 1.0f;
		backgroundLoader1.LoadTex("/subspace/bg/subspace_map_Inferno1");
		backgroundLoader2.LoadTex("/subspace/bg/subspace_map_Inferno2");
		currentDifficulty = SubspaceDifficulty.Inferno;
		difficultyBtns[0].isEnabled = true;
		difficultyBtns[0].normalSprite = "Map_stage_difficulties01";
		difficultyBtns[1].isEnabled = true;
		difficultyBtns[1].normalSprite = "Map_stage_difficulties02";
		difficultyBtns[2].isEnabled = false;
		difficultyBtns[2].normalSprite = "Map_stage_difficulties04B";
		SetStageIconData();
	}
}
