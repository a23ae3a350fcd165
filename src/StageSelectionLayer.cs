/*
 * Page controller that lists one stage's battles in a pooled scroll view and routes a tapped
 * battle to co-op mode, a detail popup or battle entry. StageObj must be set before Loading or
 * Visible. loading() requests the battle list only when the stage differs from the cached stageId
 * or switchToCoop is set. The reply goes to SetUpBattleObject, which filters battles by timeslot,
 * rebuilds the restriction icons and feeds scrollModule. scrollModule then calls OnCellUpdate for
 * each pooled cell, and that method wires the cell's callbacks back to this page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameEngine_Battle;
using GameEngine_Battle.DataStructure;
using SimpleJSON;
using UnityEngine;

public class StageSelectionLayer : PageControllerBase
{
	public List<BattleObject> battleList = new List<BattleObject>();

	/// <summary>
	/// Id of the stage whose battles were last requested; loading() compares it with StageObj to
	/// skip a repeat request.
	/// </summary>
	public string stageId = string.Empty;

	public ChapterMap map;

	public StageObject StageObj;

	public UITable BattlesTable;

	public UIGrid BattlesGrid;

	public UI2DSprite BannerSprite;

	public UITexture BannerTex;

	public UITexture eventBannerTex;

	public UILabel raidTicketLabel;

	[SerializeField]
	private GameObject _loadingCoverPrefab;

	[SerializeField]
	private GameObject _battleCellPrefab;

	[SerializeField]
	private GameObject _fdSelectionPrefab;

	[SerializeField]
	private UIScrollView _scrollView;

	[SerializeField]
	private UIScrollModule scrollModule;

	[SerializeField]
	private UILabel _stageNameLabel;

	[SerializeField]
	private GameObject _fingerObj;

	[SerializeField]
	private UIButton _switchDisplayModeBtn;

	public GameObject dailyRemain;

	public GameObject coopBattleCellPrefab;

	public GameObject eventBattleCellPrefab;

	public UI2DSprite eventPointIcon;

	public UILabel eventPointLabel;

	public StageBattleMode battleMode;

	public UI2DSprite ticketSprite;

	public UIWidget key1;

	public UIWidget key2;

	public UILabel key1Owned;

	public UILabel key2Owned;

	public UIWidget viewMargin;

	public GameObject restrictionObj;

	public PetRestrictionIcon restrictionIcon;

	public UIGrid restricitionGrid;

	/// <summary>
	/// Created on the first OnClick_Info and reused after that.
	/// </summary>
	private RestrictionPopup detailPage;

	public GameObject prefabDetail;

	public UIWidget Container;

	public override void pageSignature()
	{
		signature = PageSignature.StageSelectionLayer;
	}

	public void Visible(bool show = true)
	{
		// The page can only show while a stage is set; with no StageObj it stays hidden even when
		// asked to show.
		show &= (StageObj != null);
		Container.gameObject.SetActive(show);
		if (show)
		{
			Title = StageObj.Name;
			startupUIMode = NavBar.NavBarMode._0Normal;
		}
	}

	/// <summary>
	/// Forces the next loading() to request the list again even for the same stage;
	/// SetUpBattleObject clears it.
	/// </summary>
	public bool switchToCoop;

	/// <summary>
	/// False until the first SwitchDisplayMode press in the tutorial branch; that press sets it,
	/// and later presses take the detail-mode branch instead.
	/// </summary>
	private bool endSwitchButtonTutor;

	private void OnCellUpdate(GameObject go, object data)
	{
		// The name carries the item's index in the data list, which is -1 if data is not in that
		// list.
		go.name = "battle" + scrollModule.dataList.IndexOf(data);
		go.GetComponent<UIDragScrollView>().scrollView = _scrollView;
		BattleSelectionCell component = go.GetComponent<BattleSelectionCell>();
		// The mode is read before rebinding, so after Start the cell is put back into the mode it
		// had.
		BattleSelectionCell.DisplayMode mode = component._mode;
		component.updateRaidTicketDisplay = UpdateRaidTicketAmount;
		component.OnSelected = BattleDidSelect;
		component.updateKeyDisplay = UpdateKeyLabel;
		BattleObject bo = (BattleObject)data;
		// This writes the stage's map position into the shared BattleObject itself, not into a
		// copy held by the cell.
		bo.mapPoint = StageObj.PositionInMap;
		component.BattleObj = bo;
		component.Start();
		switch (mode)
		{
		case BattleSelectionCell.DisplayMode.Detail:
			component.switchToDetail();
			break;
		case BattleSelectionCell.DisplayMode.Mission:
			component.switchToMission();
			break;
		case BattleSelectionCell.DisplayMode.Restriction:
			component.switchToRestriction();
			break;
		}
	}

	public void SetEventPoint()
	{
		UserEventShopData userEventShopData = MainGameController.RunningGame.userEventShopData;
		// A stage with no entry in eventPoints shows "0".
		if (StageObj != null && userEventShopData.eventPoints.ContainsKey(StageObj.StageId))
		{
			eventPointLabel.text = userEventShopData.eventPoints[StageObj.StageId].ToString();
		}
		else
		{
			eventPointLabel.text = "0";
		}
		eventPointIcon.gameObject.SetActive(value: true);
		if (eventPointIcon != null)
		{
			eventPointIcon.gameObject.SetActive(value: true);
			if (eventPointIcon.sprite2D == null && StageObj != null)
			{
				eventPointIcon.sprite2D = Converter.GetEventPointIcon(StageObj.StageId);
			}
		}
	}

	public override void Awake()
	{
		base.Awake();
		// The pool is built as a coroutine, with OnCellUpdate as the binder for each recycled
		// cell.
		StartCoroutine(scrollModule.initPool(5, OnCellUpdate, 1, 2));
		// The ticket sprite is set only when the item table has an entry for "9004004".
		if (ticketSprite != null && ServerSettingManager.Instance.dict_AllItemBaseInfo.ContainsKey("9004004"))
		{
			ticketSprite.sprite2D = AssetsManager.CreateSpriteFromDocumentPath(ServerSettingManager.Instance.dict_AllItemBaseInfo["9004004"].ItemIconPath, isColored: true);
		}
	}

	public override void Start()
	{
		base.Start();
		if (Utility.isIpadOrTablet())
		{
			// RectOffset takes left, right, top, bottom: tablets get no inset and fit by height,
			// while other devices reserve 115 at the top and 100 at the bottom.
			resizeContentPanel(new RectOffset(0, 0, 0, 0), contentFitType.fitHeight);
		}
		else
		{
			resizeContentPanel(new RectOffset(0, 0, 115, 100), contentFitType.full);
		}
		// The banner's panel and the content panel each move up one sorting order from where they
		// started.
		BannerTex.parent.GetComponent<UIPanel>().sortingOrder++;
		ContentPanel.sortingOrder++;
	}

	public override void TitleBarBeforeIn()
	{
		base.TitleBarBeforeIn();
		if (StageObj != null && StageObj.Description != string.Empty)
		{
			NavBar.Instance.navTitleBar.rightBtn.btnLabel.text = Localization.Get("ruleDescription");
			// Listeners are cleared first so that showing the title bar again does not stack
			// ShowRule calls.
			NavBar.Instance.navTitleBar.rightBtn.onClick.RemoveAllListeners();
			NavBar.Instance.navTitleBar.rightBtn.onClick.AddListener(ShowRule);
			NavBar.Instance.navTitleBar.rightBtn.button.gameObject.SetActive(value: true);
		}
		NavTitleBar navTitleBar = NavBar.Instance.navTitleBar;
		navTitleBar.leftBtn.button.gameObject.SetActive(value: false);
		navTitleBar.sortBtn.button.gameObject.SetActive(value: false);
	}

	public override void TitleBarAfterIn()
	{
		base.TitleBarAfterIn();
		if (StageObj.Description != string.Empty)
		{
			NavBar.Instance.navTitleBar.rightBtn.button.gameObject.SetActive(value: true);
		}
	}

	public override void WillBeBack()
	{
		base.WillBeBack();
		Visible();
	}

	public override void didDisappear()
	{
		base.didDisappear();
		Visible(show: false);
		// The co-op room popup is destroyed with the page, and destroyWhenPop marks the page for
		// destruction when it is popped.
		if (battleMode.createRoomPopup != null)
		{
			UnityEngine.Object.Destroy(battleMode.createRoomPopup.gameObject);
		}
		destroyWhenPop = true;
	}

	private void saveTutorialStep(TutorialStepID step)
	{
		Utility.showLoadingIndicator(false);
		TutorialManager.CurrentTutorial.SetTutorialStep(step, true.ToString(), delegate
		{
			Utility.hideHalfLoadingIndicator();
		});
	}

	public override void didAppear()
	{
		base.didAppear();
	}

	public void Loading()
	{
		StartCoroutine(loading());
	}

	protected override IEnumerator loading()
	{
		if (key1 != null)
		{
			// The key counters are shown only for stage "998".
			key1.transform.parent.gameObject.SetActive(StageObj != null && StageObj.StageId == "998");
		}
		if (dailyRemain != null)
		{
			if (StageObj.StageId == "34" || StageObj.StageId == "1069")
			{
				dailyRemain.SetActive(value: true);
			}
			else
			{
				dailyRemain.SetActive(value: false);
			}
		}
		// A request is made only for a stage other than the cached one, or after a co-op switch;
		// otherwise the loading indicator is simply dismissed in the else branch.
		if ((StageObj != null && !stageId.Equals(StageObj.StageId)) || switchToCoop)
		{
			stageId = StageObj.StageId;
			_stageNameLabel.text = StageObj.Name;
			battleMode.Reset();
			ImageFromFile imageFromFile = NGUITools.AddMissingComponent<ImageFromFile>(BannerTex.gameObject);
			// Chapters "997" and "998" use a fixed background dimmed to 25% grey, and their stage
			// banner is shown on eventBannerTex above it.
			bool isNormalChapter = StageObj.ChapterId != "997" && StageObj.ChapterId != "998";
			imageFromFile.ui1 = BannerTex;
			imageFromFile.LoadTex(isNormalChapter ? StageObj.BannerFilePath : "/menu/UI_ClockTowerTopBG.png");
			BannerTex.aspectRatio = imageFromFile.GetAspectRatio();
			BannerTex.color = (isNormalChapter ? Color.white : new Color(0.25f, 0.25f, 0.25f, 1f));
			eventBannerTex.gameObject.SetActive(!isNormalChapter);
			if (!isNormalChapter)
			{
				imageFromFile = NGUITools.AddMissingComponent<ImageFromFile>(eventBannerTex.gameObject);
				imageFromFile.ui1 = eventBannerTex;
				imageFromFile.LoadTex(StageObj.BannerFilePath);
			}
			if (StageObj.Description != string.Empty)
			{
				NavBar.Instance.navTitleBar.rightBtn.btnLabel.text = Localization.Get("ruleDescription");
				NavBar.Instance.navTitleBar.rightBtn.onClick.RemoveAllListeners();
				NavBar.Instance.navTitleBar.rightBtn.onClick.AddListener(ShowRule);
				NavBar.Instance.navTitleBar.rightBtn.button.gameObject.SetActive(value: true);
			}
			// The list arrives through SetUpBattleObject, and the coroutine then waits on the main
			// scene's runner until the API request completes.
			MainGameController.RunningGame.GetStageBattleList(StageObj, SetUpBattleObject, base.gameObject);
			yield return MainSceneController.Instance.StartCoroutine(APIRequester.WaitAPIFinish());
		}
		else
		{
			Utility.hideHalfLoadingIndicator();
		}
	}

	public void SetUpBattleObject(List<BattleObject> battleList)
	{
		// Nothing in this method sets this to true, so the raid ticket row below is hidden.
		bool showRaidTicket = false;
		List<object> list = new List<object>();
		// A null list keeps the previous battles and cells, but the loading and co-op state below
		// is still reset.
		if (battleList != null)
		{
			this.battleList = battleList;
			// Restrictions come only from the first battle; an empty battle list counts as having
			// no restrictions.
			List<PetRestriction> petRestrictions = (this.battleList.Count != 0) ? this.battleList[0].getPetRestrictions() : new List<PetRestriction>();
			if (petRestrictions.Count != 0)
			{
				// Going backwards over the indices leaves the remaining indices valid while each
				// old icon is destroyed.
				for (int i = restricitionGrid.transform.childCount - 1; i >= 0; i--)
				{
					UnityEngine.Object.Destroy(restricitionGrid.transform.GetChild(i).gameObject);
				}
				foreach (PetRestriction item in petRestrictions)
				{
					PetRestrictionIcon petRestrictionIcon = UnityEngine.Object.Instantiate(restrictionIcon, restricitionGrid.transform);
					petRestrictionIcon.transform.localScale = Vector3.one;
					petRestrictionIcon.setRestriction(item);
				}
				restricitionGrid.enabled = true;
				restrictionObj.SetActive(value: true);
			}
			else
			{
				restrictionObj.SetActive(value: false);
			}
			PlayerData playerInfo = MainGameController.RunningGame.playerInfo;
			foreach (BattleObject battle in battleList)
			{
				// A battle with no timeslot entry is always listed; one with an entry is listed
				// only while inTime() is true. AddUnqiue skips a battle that is already in the
				// list.
				if (!playerInfo.battleTimeslots.ContainsKey(battle.BattleId) || playerInfo.battleTimeslots[battle.BattleId].inTime())
				{
					list.AddUnqiue((object)battle);
				}
			}
			scrollModule.SetDataList(list, reverse_order: false, 0);
			raidTicketLabel.transform.parent.gameObject.SetActive(showRaidTicket);
			UpdateRaidTicketAmount();
		}
		switchToCoop = false;
		Utility.hideHalfLoadingIndicator();
		endSwitchButtonTutor = false;
		PagesManager pageManager = MainGameController.RunningGame.pageManager;
		if (TutorialManager.CurrentTutorial.CurrentTutorialStep() == TutorialStepID.TUTORIAL_COMPLETE)
		{
			pageManager.TutorialControl.ShowFingerOnTarget(_switchDisplayModeBtn.GetComponent<UIWidget>(), TutorialManager.TutorialMode.Forcibly);
		}
	}

	public void RefreshScrollView()
	{
		_scrollView.ResetPosition();
	}

	public void UpdateRaidTicketAmount()
	{
		raidTicketLabel.text = (MainGameController.RunningGame.playerInfo.itemDict.ContainsKey("9004004") ? MainGameController.RunningGame.playerInfo.itemDict["9004004"].ItemQTY.ToString() : "0");
	}

	[Beebyte.Obfuscator.SkipRename]
	private void showGuideTextAfterDelay()
	{
		PagesManager pm = MainGameController.RunningGame.pageManager;
		GuideDialog.ShowGuideText(Localization.Get("guide_msg_5.00.0"), GuideDialogPosition.Bottom, delegate
		{
			GuideDialog.DismissGuideText();
			pm.TutorialControl.ShowFingerOnTarget(_switchDisplayModeBtn.GetComponent<UIWidget>(), TutorialManager.TutorialMode.Forcibly);
		});
	}

	private void OnDestroy()
	{
		// When the page goes away with a battle prepared but not started, the pending restore
		// action is ended.
		if (BattleManager.GetCurrentBattle() != null && !BattleManager.GetCurrentBattle().isStarted)
		{
			MainGameController.RunningGame.RestorePageActionEnd();
		}
	}

	public override void restorePageActionImplementation()
	{
		// Only a Story restore that carries a "battle" entry is handled, and the battle is
		// re-entered only when "isRetry" is true. The restore action is ended in both cases.
		if (MainGameController.RunningGame.RestorePageAction.PageId == RestorePageId.Story && MainGameController.RunningGame.RestorePageAction.Info.Contains("battle"))
		{
			bool isRetry = false;
			if (MainGameController.RunningGame.RestorePageAction.Info.Contains("isRetry"))
			{
				isRetry = (bool)MainGameController.RunningGame.RestorePageAction.Info["isRetry"];
			}
			if (isRetry)
			{
				enterBattle((BattleObject)MainGameController.RunningGame.RestorePageAction.Info["battle"]);
			}
			MainGameController.RunningGame.RestorePageActionEnd();
		}
	}

	public void BattleDidSelect(GameObject _g)
	{
		BattleSelectionCell component = _g.GetComponent<BattleSelectionCell>();
		BattleObject battleObject = component.BattleObj;
		if (battleObject == null)
		{
			return;
		}
		Utility.GetNumOfCrownFromBattle(battleObject);
		// Co-op battles never open the detail popup. With co-op disabled they start as single
		// battles; otherwise the co-op bar is toggled, the next loading() is forced to reload, and
		// the back button closes that bar.
		if (battleObject.ssType.StartsWith("coop"))
		{
			if (!Config.coopEnable)
			{
				battleMode.SelectBar = component.gameObject;
				battleMode.SelectBattle = component.BattleObj.JsonData;
				battleMode.OnClick_Single();
			}
			else
			{
				switchToCoop = true;
				battleMode.Toggle(_g, component.BattleObj.JsonData);
				backButtonHandler = BackToDefaultSelectStage;
			}
			return;
		}
		if (!battleObject.ssType.StartsWith("coop"))
		{
			StageDetailPopup detailPopup = CommonMethod.ShowPopUpPage(Resources.Load("Prefabs/Pages UI/StageSelection/StageDetailPopup") as GameObject).GetComponent<StageDetailPopup>();
			detailPopup.nowmode = battleObject.BattleNumber;
			detailPopup.Setup(battleObject);
			// Chapter "997" gets DailySetup, chapter "998" gets EventSetup with the stage, and any
			// other chapter keeps the basic Setup.
			if (battleObject.ChapterId == "997")
			{
				detailPopup.DailySetup();
			}
			else if (battleObject.ChapterId == "998")
			{
				detailPopup.EventSetup(StageObj);
			}
		}
	}

	public void BackToDefaultSelectStage()
	{
		battleMode.MoveOut();
		backButtonHandler = null;
	}

	public void enterBattle(BattleObject battleObject)
	{
		PlayerData playerInfo = MainGameController.RunningGame.playerInfo;
		// A battle whose timeslot is closed shows an alert and never reaches the AP check.
		if (playerInfo.battleTimeslots.ContainsKey(battleObject.BattleId) && !playerInfo.battleTimeslots[battleObject.BattleId].inTime())
		{
			Utility.ShowAlertMessageBox(Localization.Get("notice"), Localization.Get("battleClosed"));
			return;
		}
		int needAP = battleObject.Meta.ApCost;
		// AddMissingComponent reuses a CheckAPBeforeBattle already on the page instead of adding
		// another.
		CheckAPBeforeBattle checkAPBeforeBattle = NGUITools.AddMissingComponent<CheckAPBeforeBattle>(base.gameObject);
		checkAPBeforeBattle.CheckAP(needAP, delegate
		{
			PlayerData playerInfo2 = MainGameController.RunningGame.playerInfo;
			// AP is read again from the current player data, and the battle is prepared and friend
			// selection pushed only if it now covers the cost.
			if (playerInfo2.APAmount >= needAP)
			{
				Hashtable hashtable = new Hashtable();
				hashtable.Add("complete", playerInfo2.IsCompleteBattle(battleObject.BattleId));
				hashtable.Add("stage", StageObj);
				ToolTip.hiddenToolTip();
				BattleManager.PrepareBattle(battleObject, hashtable);
				FriendSelectionPage.PushPage(battleObject);
			}
		});
	}

	public void SwitchDisplayMode()
	{
		if (TutorialManager.CurrentTutorial.CurrentTutorialStep() == TutorialStepID.TUTORIAL_COMPLETE)
		{
			// The first tutorial press hides the finger, shows the guide text 0.1s later and
			// toggles every cell. Later presses point the finger at the first pooled cell's battle
			// button and force every cell into detail mode.
			if (!endSwitchButtonTutor)
			{
				MainGameController.RunningGame.pageManager.TutorialControl.Hide();
				Invoke("showGuideTextAfterDelay", 0.1f);
				endSwitchButtonTutor = true;
				foreach (GameObject element in scrollModule.elementPool)
				{
					element.GetComponent<BattleSelectionCell>().SwitchDisplayMode();
				}
			}
			else
			{
				MainGameController.RunningGame.pageManager.TutorialControl.ShowFingerOnTarget(scrollModule.elementPool.First().GetComponent<BattleSelectionCell>().battleButton.GetComponent<UIWidget>(), TutorialManager.TutorialMode.Forcibly);
				foreach (GameObject element in scrollModule.elementPool)
				{
					element.GetComponent<BattleSelectionCell>().switchToDetail();
				}
			}
		}
		else
		{
			foreach (GameObject element in scrollModule.elementPool)
			{
				element.GetComponent<BattleSelectionCell>().SwitchDisplayMode();
			}
		}
	}

	public void UpdateKeyLabel()
	{
		// Only stage "998" updates the counters; each count is the quantity of "9021004" or
		// "9022004", or 0 when the item is absent.
		if (!(StageObj.StageId != "998"))
		{
			PlayerData playerInfo = MainGameController.RunningGame.playerInfo;
			int blueKeys = 0;
			int goldKeys = 0;
			if (playerInfo.itemDict.ContainsKey("9021004"))
			{
				blueKeys = playerInfo.itemDict["9021004"].ItemQTY;
			}
			if (playerInfo.itemDict.ContainsKey("9022004"))
			{
				goldKeys = playerInfo.itemDict["9022004"].ItemQTY;
			}
			if (key1Owned != null)
			{
				key1Owned.text = $"{blueKeys}";
			}
			if (key2Owned != null)
			{
				key2Owned.text = $"{goldKeys}";
			}
		}
	}

	private void loadSpriteTest()
	{
	}

	public void ShowRule()
	{
		// Description is used as a localization key, not as display text.
		Utility.ShowScrollAlertMessageBox(Localization.Get("ruleDescription"), Localization.Get(StageObj.Description), "");
	}

	public void OnClick_Info()
	{
		if (detailPage == null)
		{
			GameObject gameObject = CommonMethod.ShowPopUpPage(prefabDetail);
			detailPage = gameObject.GetComponent<RestrictionPopup>();
		}
		detailPage.SetDetail(battleList);
		detailPage.gameObject.SetActive(value: true);
		// The popup's render order is reset to 200 each time it opens.
		Utility.ResetRenderOrder(detailPage.gameObject, 200);
		detailPage.onCloseDelegate = delegate
		{
			backButtonHandler = null;
		};
		// While the popup is open, back closes it, and closing clears this handler again.
		backButtonHandler = delegate
		{
			detailPage.OnClose();
		};
	}
}
