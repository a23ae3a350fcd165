/*
 * Drives the chapter map page. It fetches a chapter's stage data for each difficulty from the
 * server into the shared MainGameController.RunningGame.dict_MapGroup cache, builds or reuses
 * stage icons, and gives each icon its cleared, current or locked state, mission stars and drop
 * tips. ShowDifficluty and updateMapContent both fall back to the AskGroupData coroutine when the
 * cache lacks the chapter and difficulty, and that coroutine calls updateMapContent again once the
 * response is stored. The page lifecycle hooks load and unload the map texture, hide or show the
 * crown progress and stage cursors, and refresh the expedition icon. On appear they also run a
 * chain of post-battle story, fragment-summon tip and tutorial guidance, while the arrow buttons
 * page to the neighbouring chapter through ChangeMap, which caches that chapter's data before
 * loading it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameEngine_Battle;
using UnityEngine;
using UnityEngine.Events;

public class ChapterMap : PageControllerBase
{
    /// <summary>
    /// Set to true by didAppear; nothing in this class sets it back to false.
    /// </summary>
    public bool appear;
    public static bool gameplayBackToMenu;
    /// <summary>
    /// Static, so it is shared by every map instance; updateMapContent adds each chapterId the
    /// first time it reports a chapter view, which limits that report to once per chapter id for as
    /// long as the list lives.
    /// </summary>
    public static List<string> recordedIdList = new List<string>();
    /// <summary>
    /// The icon list currently in use. updateMapContent points it at the Normal or Hard list to
    /// match the difficulty, and ShowCursor, HideCursor, tutorialCheck and OnStageIconSelected all
    /// read it by index or iteration.
    /// </summary>
    public List<StageSelectionIcon> _stageIcons = new List<StageSelectionIcon>();
    /// <summary>
    /// Filled by assigning _stageIcons to it the first time updateMapContent finds it empty, so
    /// both fields then refer to the same list object rather than to a copy.
    /// </summary>
    public List<StageSelectionIcon> _stageIconsNormal = new List<StageSelectionIcon>();
    /// <summary>
    /// Built from iconPositionHard under iconParentHard, and swapped into _stageIcons when the Hard
    /// difficulty is shown.
    /// </summary>
    public List<StageSelectionIcon> _stageIconsHard = new List<StageSelectionIcon>();
    /// <summary>
    /// Positions waiting to become icons. updateMapContent creates one icon per entry and then
    /// clears the list, so later calls keep the existing icons instead of rebuilding them.
    /// </summary>
    public List<Vector3> iconPosition = new List<Vector3>();
    public List<Vector3> iconPositionHard = new List<Vector3>();
    /// <summary>
    /// Selects the cached ChapterData, the icon list and panel, the map image and the arrow page
    /// count, and is also the difficulty used for requests made by ChangeMap.
    /// </summary>
    public ChapterDifficulty currentDifficulty;
    public Dictionary<string, SimpleJSON.JSONNode> cacheStage = new Dictionary<string, SimpleJSON.JSONNode>();

    /// <summary>
    /// Parsed with int.Parse in several places, so it must hold a decimal integer string. It is
    /// also the dict_MapGroup key and the prefix of icon labels, e.g. "3 - 1".
    /// </summary>
    public string ChapterId;

    public UISprite nowSelectStageSprite;

    public UIPanel _stageSelectionPanel;

    public UIPanel _stageSelectionPanelHard;

    public UIScrollView _scrollView;

    public GameObject tower;

    public GameObject _tapFinger;

    public Transform iconParent;

    public Transform iconParentHard;

    public UIPanel blackMask;

    public GameObject prefabArrow;

    public GameObject prefabStageSelect;

    public GameObject stageSelect;

    public GameObject prefabClockTower;
    private SimpleJSON.JSONNode mapDataNode;

    public GameObject prefabFriendSelect;

    public GameObject friendSelect;
    /// <summary>
    /// Created and destroyed only by ExpeditionIconCheck; null means no expedition icon is present.
    /// </summary>
    public GameObject expeditionButton;

    /// <summary>
    /// Loaded in loading and whenever updateMapContent changes its path; unloaded in didDisappear
    /// and OnDestroy.
    /// </summary>
    public ImageFromFile mapLoader;

    /// <summary>
    /// Taken from dict_MapGroup by updateMapContent; showStageSelectionLayer copies its groupId and
    /// difficulty onto the chosen battle.
    /// </summary>
    public ChapterData chapterData; //Chapter data

    private bool _showUnlockClockTowerPopup;

    public bool shouldShowClockTower;

    /// <summary>
    /// Awake binds its click to ChangeMap, and a failed map group request deactivates its
    /// GameObject.
    /// </summary>
    public ArrowController m_ArrowController;

    /// <summary>
    /// didAppear falls back to the scene controller's story player when this is not assigned.
    /// </summary>
    public StoryPlayer storyPlayer;

    /// <summary>
    /// Created on demand by updateMapContent, hidden while another page covers this one, and shown
    /// again in WillBeBack.
    /// </summary>
    public ChapterCrownProgress chapterCrownProgress;
    /// <summary>
    /// Loaded in Awake. updateMapContent calls Setup on it, so it must be set before the first
    /// content update.
    /// </summary>
    private DifficultButtonBar difficultyBar;

    /// <summary>
    /// Shown only for the Normcal difficulty.
    /// </summary>
    public GameObject stageLine;

    public override void pageSignature()
    {
        signature = PageSignature.ChapterMap;
    }

    public override void Awake()
    {
        // Runs the base page setup before this page sets its root flag and nav bar mode.
        base.Awake();
        var playerInfo = MainGameController.RunningGame.playerInfo;
        isRootPage = true;
        startupUIMode = NavBar.NavBarMode._0Normal;
        _scrollView.enabled = false;
        // Pins the panel's top and bottom anchors to the UI root with zero offset, so the page
        // spans the root's full height.
        if (MainSceneController.Instance != null)
        {
            var root = MainSceneController.Instance.uiRoot.GetComponent<UIPanel>();
            var anchor = gameObject.GetComponent<UIPanel>();
            anchor.topAnchor.target = root.transform;
            anchor.topAnchor.absolute = 0;
            anchor.bottomAnchor.target = root.transform;
            anchor.bottomAnchor.absolute = 0;
        }

        // The expedition icon is checked here, and again in willAppear and WillBeBack, so it
        // matches the player's expedition state each time the page comes forward.
        ExpeditionIconCheck();

        // The stage select instance is parented to this page and its local transform is reset.
        stageSelect = Instantiate(prefabStageSelect);
        stageSelect.transform.parent = transform;
        stageSelect.transform.Reset();


        if (m_ArrowController != null)
        {
            // Arrow clicks go to ChangeMap, with the delegate's bool choosing left or right.
            m_ArrowController.OnArrowClickedDelegate = new ArrowController.ArrowClickDelegate(ChangeMap);
        }

        // The difficulty bar is loaded from Resources, parented to this page and given a reference
        // back to it.
        GameObject temp = Instantiate(Resources.Load("Prefabs/Pages UI/StageSelection/DifficultButtonBar") as GameObject);
        if (temp != null)
        {
            temp.transform.parent = gameObject.transform;
            difficultyBar = temp.GetComponent<DifficultButtonBar>();
            difficultyBar.map = this;
        }
    }

    public override void restorePageActionImplementation()
    {
        RestorePageAction restorePageAction = MainGameController.RunningGame.RestorePageAction;
        // The saved restore action is resumed only when it targets the Story page, carries a
        // "stage" entry and no post-battle story is waiting.
        if (restorePageAction.PageId == RestorePageId.Story && restorePageAction.Info.Contains("stage") && MainGameController.postBattleStory == null)
        {
            // With a saved battle, the stage and the battle's completion flag are packed into a
            // hashtable, AP is checked, and then the battle is prepared and friend selection is
            // pushed.
            if (restorePageAction.Info.Contains("battle"))
            {
                if (MainSceneController.Instance != null)
                {
                    var temp = new Hashtable();
                    temp.Add("stage", MainGameController.RunningGame.RestorePageAction.Info["stage"]);
                    BattleObject battle = (BattleObject)MainGameController.RunningGame.RestorePageAction.Info["battle"];
                    temp.Add("complete", false);
                    temp["complete"] = MainGameController.RunningGame.playerInfo.IsCompleteBattle(
                        battle.BattleId);
                    int needAP = battle.Meta.ApCost;
                    // The callback checks AP again, so nothing starts while the player still has
                    // less than needAP, e.g. 8 AP against a cost of 10.
                    MainSceneController.Instance.gameObject.AddMissingComponent<CheckAPBeforeBattle>().CheckAP(needAP, () =>
                    {
                        if (MainGameController.RunningGame.playerInfo.APAmount>= needAP)
                        {
                            BattleManager.PrepareBattle(battle, temp);
                            FriendSelectionPage selectionPage = FriendSelectionPage.PushPage(battle);
                            selectionPage.SetBotList(battle.BotList);
                        }
                    });
                    
                }
            }
            else
            {
                // Without a battle, the stage detail popup is reopened and only then is the
                // restore action ended.
                showStageSelectionLayer(
                   (StageObject)MainGameController.RunningGame.RestorePageAction.Info["stage"]);
                MainGameController.RunningGame.RestorePageActionEnd();
            }
        }
        else if (MainGameController.postBattleStory != null)
        {
            // A pending post-battle story is played instead of resuming the restore action.
            MainSceneController.Instance.storyPlayer.Show(MainGameController.postBattleStory);
        }

       
        // Time-limited packages are queued and shown on every call, whichever branch ran above.
        foreach (var package in TimeLimitPackageUtility.GetTriggerTimeLimitPackage())
        {
            Config.PopUpPackageID.Enqueue(package.id.ToString());
        }
        PackageDetailPopup.ShowPackages();
    }

    /// <summary>
    /// Shows the loading indicator, requests the chapter's map group for one difficulty, and polls
    /// a flag at each end of frame until either callback clears it.
    /// </summary>
    public IEnumerator AskGroupData(ChapterDifficulty difficulty)
    {
        Utility.showLoadingIndicator();
        var eof = new WaitForEndOfFrame();
        bool wait = true;
        // The placeholders take ChapterId and the enum's integer value, e.g. chapter "3" with the
        // difficulty cast to int.
        APIRequest req = new APIRequest(APIPath.MapGroup.Replace("%GROUP_ID%", ChapterId).Replace("%DIFFICULTY%", ((int)difficulty).ToString()),
                                            NetworkHandler.HTTP_METHOD_GET);
        req.dontShowError = true;
        APIRequester.Instance.SendAPIRequestWithResponse(req, responseJSONNode =>
        {
            // Creates the chapter's inner dictionary when it is missing, or else replaces or adds
            // this difficulty's entry, so a refetch overwrites older data.
            if (!MainGameController.RunningGame.dict_MapGroup.ContainsKey(ChapterId))
            {
                var temp = new Dictionary<ChapterDifficulty, ChapterData>();
                temp.Add(difficulty, new ChapterData(responseJSONNode, int.Parse(ChapterId), difficulty));
                var chapterData = new ChapterData(responseJSONNode, int.Parse(ChapterId), difficulty);
                MainGameController.RunningGame.dict_MapGroup.Add(ChapterId, temp);
            }
            else
            {
                if (MainGameController.RunningGame.dict_MapGroup[ChapterId].ContainsKey(difficulty))
                {
                    MainGameController.RunningGame.dict_MapGroup[ChapterId][difficulty] = new ChapterData(responseJSONNode, int.Parse(ChapterId), difficulty);
                }
                else {
                    MainGameController.RunningGame.dict_MapGroup[ChapterId].Add(difficulty, new ChapterData(responseJSONNode, int.Parse(ChapterId), difficulty));
                }
            }

            // After the entry is stored, updateMapContent passes its cache check and draws the map
            // instead of starting another request.
            updateMapContent();
            wait = false;
        }, ((www, apiError) =>
        {
            // On error the wait ends and the arrows are hidden; updateMapContent is not called, so
            // the map keeps its previous content.
            wait = false;
           m_ArrowController.gameObject.SetActive(false);
        }));

        while (wait)
            yield return eof;

        Utility.hideHalfLoadingIndicator();
    }

    private void OnDestroy()
    {
        // The texture is also released in didDisappear, so it is freed whichever way the page goes
        // away.
        mapLoader.Unload();
    }

    protected override IEnumerator loading()
    {
        // Starts the map texture load before the base loading routine runs.
        mapLoader.LoadTex();
        var sceneControl = MainSceneController.Instance;
        return base.loading();
    }

    public override void didAppear()
    {
        base.didAppear();
        // Refreshes the arrow page counts each time the page appears.
        SetArrowController();

        if (chapterCrownProgress != null)
            chapterCrownProgress.DidAppear();
        appear = true;

        // During the DrawPet or PetLevelUp tutorial steps, closing the fragment tip leads to the
        // bottom bar finger check instead of the map tutorial.
        bool requiresMainSceneCheck = false;
        TutorialStepID step = TutorialManager.CurrentTutorial.CurrentTutorialStep();
        if (step == TutorialStepID.DrawPet || step == TutorialStepID.PetLevelUp)
        {
            requiresMainSceneCheck = true;
        }

        if (storyPlayer == null) storyPlayer = MainSceneController.Instance.storyPlayer;


        // Schedules ShowCursor half a second later, then either records the Kizuna unlock step or
        // runs the fragment tip check, never both.
        Action showPopup = () =>
        {
            Invoke("ShowCursor", 0.5f);

            bool notSpecial = true;
            if (KizunaManager.Opened && !TutorialManager.CurrentTutorial.GetTutorialStep(TutorialStepID.UnlockKizuna).AsBool())                    //第一次newbie特殊流程
            {
                TutorialManager.CurrentTutorial.UpdateTutorialStep(TutorialStepID.UnlockKizuna);
                notSpecial = false;
            }

            if (notSpecial)
            {
                ShowCanFragmentSummonTipsPopUp(requiresMainSceneCheck);
            }
        };

        // With a pending post-battle story, the popup chain waits until the story ends, clears
        // postBattleStory and then waits a further 0.5 seconds.
        if (MainSceneController.Instance.storyPlayer != null && MainGameController.postBattleStory != null)
        {
            MainSceneController.Instance.storyPlayer.SetAfter(() =>
            {
                MainGameController.postBattleStory = null;
                DelayAction(0.5f, () => showPopup());
            });
        }
        else
        {
            showPopup();
        }
    }

    /// <summary>
    /// 能召唤碎片宠物弹出框
    /// </summary>
    public void ShowCanFragmentSummonTipsPopUp(bool requiresMainSceneCheck)
    {
        // Continues the chain once the tip is done. Every path below either calls it directly or
        // hands it to the popup's OnPageClose.
        FragmentSummonTipsPopup.OnPageCloseDelegate onClose = () =>
        {
            if (requiresMainSceneCheck)
            {
                MainSceneController.CheckTutorialFingerBottomBar();
            }
            else
            {
                tutorialCheck();
            }
        };

        // Runs only just after returning from gameplay; the flag is cleared at the end, so the
        // check happens once per return.
        if (MainGameController.RunningGame.gameplayBackToMenu)
        {
            string _petId = "1055";
            GameEngine_Pet.CharacterBaseInfo_v2 val = ServerSettingManager.Instance.dict_AllPetBaseInfo[_petId];
            // The PlayerPrefs key limits this tip to one showing on the device.
            if (!PlayerPrefs.HasKey("HadShowFgTips"))
            {
                // The pet's starSoul must reach PetSpiritNeeded for its rarity, looked up by its
                // star ID, or by -1 when it has no star data or no such key. Its star ID must also
                // be -1. Example: starSoul 30 against a need of 20 with star ID -1 shows the
                // popup.
                if (val.starSoul >= ServerSettingManager.Instance.dict_AllPetRaritySettings[val.rarity][
                            val.SerialPetData != null && ServerSettingManager.Instance.dict_AllPetRaritySettings[val.rarity].ContainsKey(val.SerialPetData.starData.ID) ?
                            val.SerialPetData.starData.ID : -1
                        ].PetSpiritNeeded
                     && val.SerialPetData != null && val.SerialPetData.starData.ID == -1)
                {
                    // The key is saved before the popup opens, so the tip is not offered again
                    // however the popup is closed.
                    PlayerPrefs.SetInt("HadShowFgTips", 1);
                    PlayerPrefs.Save();
                    //弹出宠物提示
                    GameObject popup = Instantiate(Resources.Load("Prefabs/Other/FragmentSummonTipsPopup") as GameObject);
                    popup.transform.parent = gameObject.transform;
                    popup.transform.localPosition = new Vector3(0, 0, -100);
                    popup.transform.localScale = Vector3.one;
                    popup.GetComponent<FragmentSummonTipsPopup>().Setup();
                    // Subscribing onClose lets the chain resume when the player closes the popup.
                    popup.GetComponent<FragmentSummonTipsPopup>().OnPageClose += onClose;
                    SoundManger.PlaySound(SoundManger.SoundEffectType.battle_acc_rank_up);
                }
                else
                {
                    onClose();
                }
            }
            else
            {
                onClose();
            }
            MainGameController.RunningGame.gameplayBackToMenu = false;
        }
        else
        {
            onClose();
        }
    }

    public override void didDisappear()
    {
        mapLoader.Unload();
        base.didDisappear();
    }
    /// <summary>
    /// A null action is ignored. The delay runs as a coroutine on this component, so it stops if
    /// the GameObject is deactivated or destroyed.
    /// </summary>
    public void DelayAction(float time, Action action)
    {
        if (action != null)
        {
            StartCoroutine(DelayActionProcess(time, action));
        }
    }

    public IEnumerator DelayActionProcess(float time, Action action)
    {
        yield return new WaitForSeconds(time);
        action();
    }

    public override IEnumerator willAppear()
    {
        // The expedition icon is refreshed before the base appear routine is returned.
        ExpeditionIconCheck();
        return base.willAppear();
    }

    public override void willDisappear(bool isPageIn = false, PageControllerBase nextPage = null)
    {
        base.willDisappear(isPageIn, nextPage);
        // Hiding the cursors and cancelling invokes drops any ShowCursor still pending from
        // didAppear, so the cursors do not reappear over the next page.
        HideCursor();
        CancelInvoke();

        if (chapterCrownProgress != null)
        {
            chapterCrownProgress.gameObject.SetActive(false);
        }
    }

    public override void WillBeBack()
    {
        base.WillBeBack();

        if (chapterCrownProgress != null)
        {
            chapterCrownProgress.gameObject.SetActive(true);
        }
        ExpeditionIconCheck();
    }
    /// <summary>
    /// Creates the expedition icon once while an expedition is active and otherwise updates its
    /// finish time; the icon is destroyed when no expedition is running. The icon receives this
    /// method as its ExpeditonIconControl callback.
    /// </summary>
    public void ExpeditionIconCheck()
    {
        if (MainGameController.RunningGame.playerInfo.IsExpedition)
        {
            if (expeditionButton == null)
            {
                GameObject temp = Instantiate(Resources.Load("Prefabs/Pages UI/Expedition/ExpeditionMapIcon") as GameObject);
                temp.transform.parent = transform;
                temp.transform.localScale = Vector3.one;
                temp.GetComponent<ExpeditionMapIcon>().ExpeditonIconControl = ExpeditionIconCheck;
                expeditionButton = temp;
            }
            else
            {
                expeditionButton.GetComponent<ExpeditionMapIcon>().UpdateFinishTime();
            }
        }
        else
        {
            if (expeditionButton != null) Destroy(expeditionButton);
        }
    }

    [Beebyte.Obfuscator.SkipRenameAttribute]
    void ShowCursor()
    {
        foreach (StageSelectionIcon icon in _stageIcons) {
            if (icon._currentStageCursorObj != null) {
                icon._currentStageCursorObj.SetActive(true);
                Utility.ResetRenderOrder(icon._currentStageCursorObj, 5);
            }
            if (icon.mapLeader != null) {
                icon.mapLeader.SetActive(true);
                Utility.ResetRenderOrder(icon.mapLeader.gameObject, 5);
            }
        }
    }

    void HideCursor()
    {
        foreach (StageSelectionIcon icon in _stageIcons)
        {
            if (icon._currentStageCursorObj != null)
            {
                icon._currentStageCursorObj.SetActive(false);
            }
            if (icon.mapLeader != null)
            {
                icon.mapLeader.SetActive(false);
            }
        }
    }

    IEnumerator showPetPopUp()
    {
        yield break;
    }

    /// <summary>
    /// Marks the ReceiveGodPet step as "True" while the loading indicator is shown, then hides the
    /// indicator and rechecks the bottom bar finger.
    /// </summary>
    void OnCollectPetGodConfirm()
    {
        Utility.showLoadingIndicator();
        TutorialManager.CurrentTutorial.SetTutorialStep(TutorialStepID.ReceiveGodPet, "True", audio =>
        {
            Utility.hideHalfLoadingIndicator();
            MainSceneController.CheckTutorialFingerBottomBar();
        });
    }

    /// <summary>
    /// Chooses the guidance for the current tutorial step; steps without a case do nothing. It
    /// expects _stageIcons to hold index 0, and index 1 for CompanionAnimationUnlocked.
    /// </summary>
    void tutorialCheck()
    {
        TutorialStepID step = TutorialManager.CurrentTutorial.CurrentTutorialStep();
        PagesManager pagesManager = MainGameController.RunningGame.pageManager;
        switch (step)
        {
            case TutorialStepID.Stage1Battle1:
                GuideDialog.ShowGuideText(Localization.Get("guide_msg_12.01.1"), GuideDialogPosition.Bottom, () =>
                    {
                        SoundManger.Instance.StopVoice();
                        GuideDialog.DismissGuideText();
                        // The first stage icon's sprite is changed before the forced finger points
                        // at it, and the freeze layer is set once the finger callback runs.
                        _stageIcons[0].ChangeIconSprite("Button_MapPoint");
                        pagesManager.TutorialControl.ShowFingerOnTarget(_stageIcons[0].GetComponent<UIWidget>(), TutorialManager.TutorialMode.Forcibly, () =>
                        {
                            pagesManager.SetFreezeLayer(true);
                        });
                        SceneLoading.Close();
                    });
                break;
            case TutorialStepID.PreStageBattle1: //「罪恶的开始，教习场」
                GuideDialog.ShowGuideText(Localization.Get("tutorial_10"), GuideDialogPosition.Center, () =>
                    {
                        GuideDialog.DismissGuideText();
                        pagesManager.TutorialControl.ShowFingerOnTarget(_stageIcons[0].GetComponent<UIWidget>(), TutorialManager.TutorialMode.Forcibly, () =>
                        {
                        });
                    });
                break;
            case TutorialStepID.ProStageBattle1: //「罪恶的开始，苦难游戏」
                GuideDialog.ShowGuideText(Localization.Get("tutorial_17"), GuideDialogPosition.Bottom, () =>
                    {
                        GuideDialog.DismissGuideText();
                        // A clone of the main button serves as the finger target and is
                        // deactivated and destroyed when the finger callback runs.
                        var prefab = MainSceneController.Instance.CloneForClone(MainSceneController.Instance.MainBtn.gameObject, NavBar.Instance.navBottomBar.iconMain.gameObject);
						pagesManager.TutorialControl.ShowFingerOnTarget(prefab.GetComponent<UIWidget>(), TutorialManager.TutorialMode.Forcibly, () =>
							{
								prefab.SetActive(false);
								Destroy(prefab);
							});
                    });
                break;
            case TutorialStepID.ReceiveGodPet:
                GuideDialog.ShowGuideText(Localization.Get("guide_msg_7.03.1"), GuideDialogPosition.Bottom, () =>
                    {
                        // The two guide texts are shown one after the other, and the second one's
                        // callback starts the pet popup coroutine.
                        GuideDialog.ShowGuideText(Localization.Get("guide_msg_7.03.2"), GuideDialogPosition.Bottom, () =>
                            {
                                GuideDialog.DismissGuideText();
                                StartCoroutine(showPetPopUp());
                            });
                    });
                break;

            case TutorialStepID.CompanionAnimationUnlocked:
                pagesManager.TutorialControl.ShowFingerOnTarget(_stageIcons[1].GetComponent<UIWidget>(), TutorialManager.TutorialMode.Forcibly, () =>
                    {
                    });
                break;
            case TutorialStepID.PetStarUp:
                GuideDialog.ShowGuideText(Localization.Get("guide_msg_20.01.1"), GuideDialogPosition.Bottom, () =>
                    {
                        GuideDialog.DismissGuideText();
                        var prefab = MainSceneController.Instance.CloneForClone(MainSceneController.Instance.CharacterBtn.gameObject, NavBar.Instance.navBottomBar.iconTeam.gameObject);
						pagesManager.TutorialControl.ShowFingerOnTarget(prefab.GetComponent<UIWidget>(), TutorialManager.TutorialMode.Forcibly, () => { Destroy(prefab); });
                    });
                break;
        }
    }

    public void BackFromPagesBackButton()
    {
        // Redraws the map for the current difficulty after returning through the back button.
        updateMapContent();
    }
    public void ShowDifficluty(ChapterDifficulty difficulty)
    {
        // The difficulty is stored first, so both the direct redraw and a fetched result use it.
        this.currentDifficulty = difficulty;
        if (MainGameController.RunningGame.dict_MapGroup.ContainsKey(ChapterId) &&
            MainGameController.RunningGame.dict_MapGroup[ChapterId].ContainsKey(difficulty))
        {
            updateMapContent();
        }
        else
        {
            StartCoroutine(AskGroupData(difficulty));
        }
    }
    public void updateMapContent()
    {
        // The bar is set up with the chapter's hard and expert unlock flags before any cache
        // check.
        difficultyBar.Setup(MainGameController.RunningGame.playerInfo.IsUnlockedHard(int.Parse(ChapterId)), MainGameController.RunningGame.playerInfo.IsUnlockedExpert(int.Parse(ChapterId)));
        
        // Without cached data this starts a fetch and returns; AskGroupData calls back into this
        // method once the data is stored.
        if (!MainGameController.RunningGame.dict_MapGroup.ContainsKey(ChapterId) ||
            !MainGameController.RunningGame.dict_MapGroup[ChapterId].ContainsKey(currentDifficulty))
        {
            StartCoroutine(AskGroupData(currentDifficulty));
            return;
        }
        SetArrowController();

        if(stageLine!=null)
        {
            if(currentDifficulty==ChapterDifficulty.Normcal)
            {
                stageLine.SetActive(true);
            }
            else
            {
                stageLine.SetActive(false);
            }
        }

        // The enum name fills the file name, e.g. Hard gives "/map/map1_Hard.jpg". The texture is
        // reloaded only when this path differs from the current one.
        string mapPath = string.Format("/map/map{0}_{1}.jpg", "1", currentDifficulty);
        if (mapLoader.filePath != mapPath)
        {
            mapLoader.filePath = mapPath;
            mapLoader.Unload();
            mapLoader.LoadTex();
        }

        if (!MainGameController.RunningGame.dict_MapGroup.ContainsKey(ChapterId)) return;

        chapterData = MainGameController.RunningGame.dict_MapGroup[ChapterId][currentDifficulty];

        var playerInfo = MainGameController.RunningGame.playerInfo;
        Newtonsoft.Json.Linq.JToken mission_list = null;
        // Scans the player's battle_mission object for the entry keyed by this chapterId;
        // mission_list stays null when there is none.
        if (playerInfo.MetaNode["battle_mission"] != null)
        {
            foreach (KeyValuePair<string, Newtonsoft.Json.Linq.JToken> pair in (Newtonsoft.Json.Linq.JObject)playerInfo.MetaNode["battle_mission"])
            {
                if (pair.Key == chapterData.chapterId)
                {
                    mission_list = pair.Value;
                    break;
                }
            }
        }

        // Icons are built only while positions are pending. Each one is numbered from 1, so the
        // third position in chapter "2" is labelled "2 - 3".
        if (iconPosition.Count != 0)
        {
            _stageIcons.ForEach(go => Destroy(go));
            _stageIcons.Clear();

            int numToDisplay = 1;
            foreach (Vector3 stage in iconPosition)
            {
                GameObject icon = Instantiate(Resources.Load("Prefabs/PageControllers/MainPage/NewStageSelectionIcon") as GameObject);
                icon.GetComponent<StageSelectionIcon>().SetDifficulty(currentDifficulty);
                icon.transform.parent = iconParent;
                icon.transform.position = stage;

                // Every icon's click is routed to OnStageIconSelected.
                UIEventListener.Get(icon).onClick = OnStageIconSelected;

                icon.GetComponentInChildren<UILabel>().text = ChapterId + " - " + numToDisplay;
                _stageIcons.Add(icon.GetComponent<StageSelectionIcon>());

                numToDisplay++;
            }

            iconPosition.Clear();
        }

        if (iconPositionHard.Count != 0)
        {
            _stageIconsHard.ForEach(go => Destroy(go));
            _stageIconsHard.Clear();

            int numToDisplay = 1;
            foreach (Vector3 stage in iconPositionHard)
            {
                GameObject icon = Instantiate(Resources.Load("Prefabs/PageControllers/MainPage/NewStageSelectionIcon") as GameObject);
                icon.GetComponent<StageSelectionIcon>().SetDifficulty(currentDifficulty);
                icon.transform.parent = iconParentHard;
                icon.transform.position = stage;
                UIEventListener.Get(icon).onClick = OnStageIconSelected;

                icon.GetComponentInChildren<UILabel>().text = ChapterId + " - " + numToDisplay;
                _stageIconsHard.Add(icon.GetComponent<StageSelectionIcon>());
                numToDisplay++;
            }

            iconPositionHard.Clear();
        }

        int cleared_stage_num = 0;
        int total_mission_num = 0;
        int cleared_mission_num = 0;
     
        var player = MainGameController.RunningGame.playerInfo;
        if (_stageIconsNormal.Count == 0)
        {
            _stageIconsNormal = _stageIcons;
        }

        // Any other difficulty leaves the icon list and both panels as they were.
        if (currentDifficulty == ChapterDifficulty.Normcal)
        {
            _stageIcons = _stageIconsNormal;
            _stageSelectionPanel.gameObject.SetActive(true);
            _stageSelectionPanelHard.gameObject.SetActive(false);
        }
        else if (currentDifficulty == ChapterDifficulty.Hard)
        {
            _stageIcons = _stageIconsHard;
            _stageSelectionPanel.gameObject.SetActive(false);
            _stageSelectionPanelHard.gameObject.SetActive(true);
        }
        if (chapterData != null)
        {
            // Each stage whose icon has a mission tab adds this value to cleared_mission_num, e.g.
            // four such stages give 12.
            int battlenumber = 3;
            Title = chapterData.title;
            // Assign stage by groupNode. Only assign data that already have.
            for (int i = 0; i < _stageIcons.Count; i++)
            {
                // Icons past the end of the stage list are locked, made untappable and hidden.
                if (i >= chapterData.StageList.Count)
                {
                    _stageIcons[i].SetDifficulty(currentDifficulty);
                    _stageIcons[i].Status = StageSelectionStatus.StatusLocked;
                    _stageIcons[i].GetComponent<BoxCollider>().enabled = false;
                    _stageIcons[i].gameObject.SetActive(false);
                    continue;
                }
                StageObject stage = chapterData.StageList[i];

                if (stage != null)
                {
                    if (i < _stageIcons.Count)
                    {
                        _stageIcons[i].gameObject.SetActive(true);
                        _stageIcons[i].StageObj = stage;
                        if (!string.IsNullOrEmpty(stage.UnlockCompanionID))
                        {
                            _stageIcons[i].SetCompanionTips(stage.UnlockCompanionID);
                        }

                        //Mission 小任务显示代码
                        List<string> battleList = new List<string>();
                        // Stars are the summed mission counts of the stage's battles, e.g. battles
                        // with 3 and 2 missions give 5, and total_mission_num grows by the same
                        // amount.
                        if (_stageIcons[i].missionTab != null)
                        {
                            int CurrentBattleMissionNum = 0;

                            cleared_mission_num += battlenumber;
                            foreach (var battleId in stage.battleId)
                            {
                                battleList.Add(battleId);
                                if (mission_list != null)
                                {
                                    foreach (KeyValuePair<string, Newtonsoft.Json.Linq.JToken> pair in mission_list.ToObject<Newtonsoft.Json.Linq.JObject>())
                                    {
                                        if (pair.Key == battleId)
                                        {
                                            Newtonsoft.Json.Linq.JArray missionArray = pair.Value.ToObject<Newtonsoft.Json.Linq.JArray>();
                                            CurrentBattleMissionNum += missionArray.Count;
                                            total_mission_num += missionArray.Count;
                                        }
                                    }
                                }
                            }
                            // The previous progress widget is found by its clone name and
                            // destroyed, so redraws do not stack widgets.
                            var oldProgress = _stageIcons[i].transform.Find("MissionProgress(Clone)");
                            if (oldProgress != null) Destroy(oldProgress.gameObject);
                            _stageIcons[i].missionProgressController = Resources.Load("Prefabs/PageControllers/MainPage/MissionProgress") as GameObject;
                            var icon = Instantiate(_stageIcons[i].missionProgressController);
                            icon.transform.parent = _stageIcons[i].transform;
                            icon.transform.localPosition = new Vector3(0,-25,0);
                            icon.GetComponent<MissionProgressController>().setStar(CurrentBattleMissionNum);
                        }


                        // A completed stage is Cleared, and the first stage is Current. A later
                        // stage is Current only if the one before it is Cleared, else Locked. For
                        // example, cleared, cleared, open, open gives Current for the third and
                        // Locked for the fourth.
                        if (stage.Completed)
                        {
                            _stageIcons[i].SetDifficulty(currentDifficulty);
                            _stageIcons[i].Status = StageSelectionStatus.StatusCleared;
                            cleared_stage_num += 1;

                            if (_stageIcons[i].unlockTips != null)
                                _stageIcons[i].unlockTips.SetActive(false);
                        }
                        else
                        {
                            if (i == 0)
                            {
                                _stageIcons[i].SetDifficulty(currentDifficulty);
                                _stageIcons[i].Status = StageSelectionStatus.StatusCurrent;
                                _stageIcons[i].StageObj.Enabled = true;
                            }
                            else
                            {
                                _stageIcons[i].SetDifficulty(currentDifficulty);
                                _stageIcons[i].Status = StageSelectionStatus.StatusLocked;

                                //保证若隔得关卡没开，不影响中间状态
                                if (_stageIcons[i - 1].Status == StageSelectionStatus.StatusCleared)
                                {
                                    _stageIcons[i].Status = StageSelectionStatus.StatusCurrent;
                                    _stageIcons[i].StageObj.Enabled = true;
                                }
                            }

                            if (_stageIcons[i].unlockTips != null)
                            {
                                if (stage.StageId != "8")
                                    _stageIcons[i].unlockTips.SetActive(true);
                            }
                        }
                        UISprite iconSprite = _stageIcons[i].GetComponent<UISprite>();
                        // Drop tips are filled from the stage's battle ids unless the icon shows
                        // "lock_icon", and they are hidden when no reward is returned.
                        if (iconSprite.spriteName != "lock_icon" && _stageIcons[i].dropTips != null)
                        {
                            List<BattleReward> rewardList = new List<BattleReward>(RedirectSetting.Instance.GetBattleReward(battleList.ToArray()));
                            bool showDrop = rewardList.Count > 0;

                            StageDropTips dropTips = _stageIcons[i].dropTips;
                            dropTips.gameObject.SetActive(showDrop);
                            if (showDrop)
                            {
                                dropTips.Set(rewardList);
                            }
                        }
                    }

                    // Each pass over a stage disables the collider of every icon still Locked, so
                    // those icons cannot be tapped.
                    foreach (StageSelectionIcon icon in _stageIcons)
                    {
                        if (icon.Status == StageSelectionStatus.StatusLocked)
                        {
                            icon.GetComponent<BoxCollider>().enabled = false;
                        }
                    }
                }
            }
        }

        // The crown progress container is created once and then receives the total and cleared
        // mission counts. chapterData must be non-null at this point.
        if (chapterCrownProgress == null)
        {
            chapterCrownProgress = (Instantiate(
                Resources.Load("Prefabs/Pages UI/StageSelection/CrownProgressContainer")) as GameObject).GetComponent<ChapterCrownProgress>();
            chapterCrownProgress.transform.parent = transform;
        }
        if (chapterCrownProgress != null)
        {
            chapterCrownProgress.SetRewardBoxData(chapterData, chapterData.chapterId, total_mission_num, cleared_mission_num);
        }

        // The view is reported with the mission total and the cleared stage count only the first
        // time this chapterId appears in the static list.
        if (!recordedIdList.Contains(chapterData.chapterId))
        {
            recordedIdList.Add(chapterData.chapterId);                                                  //埋点
            UserActivityStream.Instance.ViewChapterMap(int.Parse(ChapterId), chapterData.difficulty.ToString(), total_mission_num, cleared_stage_num);
        }


    }

    /// <summary>
    /// Returns the leader pet's object, or an arrow instance when no pet object is available.
    /// </summary>
    protected GameObject InsTeamLeader()
    {
        GameObject po = null;

        PlayerData playerData = MainGameController.RunningGame.playerInfo;
        GameEngine_Pet.PetSerializedData_v2 petData = null;

        // The user-guide subclass shows pet "1006" when the player owns it, and otherwise uses the
        // leader pet.
        if (this is ChapterMap_UserGuide && playerData.PetList.ContainsKey("1006"))
            petData = playerData.PetList["1006"];

        if (petData == null)
            petData = playerData.LeaderPetData;

        if (petData != null)
        {
			AssetsManager.CreatePetPanelObject(petData,gameObject, panel =>
			{
				panel.setIsPlayer (true);//因为地图pVP里的宠物都要变灰，这个标记可以作为判断依据
                // po is read right after CreatePetPanelObject, so it holds the pet only if this
                // callback has already run; otherwise the arrow prefab is instantiated.
                po = panel._petObject;
                var pet = panel.PetObj;
					pet.IdlePlay();
			});
        }

        if (po == null)
        {
            po = Instantiate(prefabArrow);
        }

        return po;
    }

    private bool isWorldMapEnabled()
    {
        return true;
    }

    public void OnStageIconSelected(GameObject _g)
    {
        HideCursor();
        PagesManager.RecycleFinger();
        // un-tutorial: Tutorial 1
        if (MainGameController.RunningGame.playerInfo.localSetting.CurrentTutorialID == 1 && _g == _stageIcons[0].gameObject)
        {
            MainGameController.RunningGame.playerInfo.localSetting.CurrentTutorialID = 2;
            MainGameController.RunningGame.pageManager.TutorialControl.Hide();
        }

        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
        // The stage comes from the tapped object's StageSelectionIconBase component.
        showStageSelectionLayer(_g.GetComponent<StageSelectionIconBase>().StageObj);
    }

    /// <summary>
    /// Fetches the stage's battles, takes the first one, stamps it with chapterData's group and
    /// difficulty, and opens StageDetailPopup with the difficulty name as its mode, e.g. "Hard".
    /// </summary>
    public void showStageSelectionLayer(StageObject stageObj)
    {
        if (MainSceneController.Instance && stageObj != null)
        {
            MainGameController.RunningGame.GetStageBattleList(stageObj, battleList =>
                {
					BattleObject battle = battleList.First();
					battle.groupId = chapterData.groupId;
					battle.difficulty = chapterData.difficulty;
                    var stageDetailPopup = CommonMethod.ShowPopUpPage(Resources.Load("Prefabs/Pages UI/StageSelection/StageDetailPopup") as GameObject).
                                               GetComponent<StageDetailPopup>();
                    stageDetailPopup.StageObj = stageObj;
                    stageDetailPopup.nowmode = currentDifficulty.ToString();
                    stageDetailPopup.Setup(battle);
                }, gameObject);
        }
        else
            Utility.Log("MainSceneController not found.");
    }

    public void FadeInMask()
    {
        StartCoroutine(FadeMask(0, 1));
    }

    public void FadeOutMask()
    {
        StartCoroutine(FadeMask(1, 0));
    }

    /// <summary>
    /// Moves the mask alpha from a to b over dur seconds of Time.time. Clamping makes the last
    /// frame land exactly on b; for example, 0.1 seconds into a 0.2 second fade-in the alpha is
    /// 0.5.
    /// </summary>
    public IEnumerator FadeMask(float a, float b, float dur = 0.2f)
    {
        WaitForEndOfFrame eof = new WaitForEndOfFrame();
        float start = Time.time;
        float t = 0;
        while (t < 1)
        {
            t = Mathf.Clamp01((Time.time - start) / dur);
            blackMask.alpha = Mathf.Lerp(a, b, t);
            yield return eof;
        }
    }

    /// <summary>
    /// The page runs willDisappear first, and the target id is the current chapter plus or minus
    /// one, e.g. "3" going left gives "2".
    /// </summary>
    public void ChangeMap(bool left = true)
    {
        if (isWorldMapEnabled())
        {
            willDisappear();

            int currentChapter = int.Parse(ChapterId);
            string goChapter = left ? (currentChapter - 1).ToString() : (currentChapter + 1).ToString();
            
            // An uncached target chapter is fetched and stored before LoadGroupMap is called; if
            // the request fails, the arrows are hidden and no map is loaded.
            if (!MainGameController.RunningGame.dict_MapGroup.ContainsKey(goChapter) ||
                !MainGameController.RunningGame.dict_MapGroup[goChapter].ContainsKey(currentDifficulty))
            {
                APIRequest req = new APIRequest(APIPath.MapGroup.Replace("%GROUP_ID%", goChapter).Replace("%DIFFICULTY%", ((int)currentDifficulty).ToString()),
                                            NetworkHandler.HTTP_METHOD_GET);
                req.dontShowError = true;
                APIRequester.Instance.SendAPIRequestWithResponse(req, responseJSONNode =>
                {
                    if (!MainGameController.RunningGame.dict_MapGroup.ContainsKey(goChapter))
                    {
                        var temp = new Dictionary<ChapterDifficulty, ChapterData>();
                        temp.Add(currentDifficulty, new ChapterData(responseJSONNode, int.Parse(goChapter), currentDifficulty));
                        var chapterData = new ChapterData(responseJSONNode, int.Parse(goChapter), currentDifficulty);
                        MainGameController.RunningGame.dict_MapGroup.Add(goChapter, temp);
                    }
                    else
                    {
                        if (MainGameController.RunningGame.dict_MapGroup[goChapter].ContainsKey(currentDifficulty))
                        {
                            MainGameController.RunningGame.dict_MapGroup[goChapter][currentDifficulty] = new ChapterData(responseJSONNode, int.Parse(goChapter), currentDifficulty);
                        }
                        else
                        {
                            MainGameController.RunningGame.dict_MapGroup[goChapter].Add(currentDifficulty, new ChapterData(responseJSONNode, int.Parse(goChapter), currentDifficulty));
                        }
                    }
                    MainSceneController.LoadGroupMap(left ? (currentChapter - 1).ToString() : (currentChapter + 1).ToString(), currentDifficulty, PagesManagerLayerMaskColor.Black);
                }, ((www, apiError) =>
                {
                    m_ArrowController.gameObject.SetActive(false);
                }));
            }
            else
            {
                MainSceneController.LoadGroupMap(left ? (currentChapter - 1).ToString() : (currentChapter + 1).ToString(), currentDifficulty, PagesManagerLayerMaskColor.Black);
            }
        }
    }

    /// <summary>
    /// Runs only while the arrow controller is active in the hierarchy; any difficulty other than
    /// Normcal or Hard leaves the total at 0.
    /// </summary>
    public void SetArrowController()
    {
        if (m_ArrowController != null && m_ArrowController.gameObject.activeInHierarchy)
        {
            int total = 0;

            if (currentDifficulty == ChapterDifficulty.Normcal)
            {
                // Normal allows one chapter past the completed count, capped by a positive
                // finalGroupId. For example, 4 completed gives 5, or 4 when finalGroupId is 4.
                total = MainGameController.RunningGame.playerInfo.MetaNode["completed_chapter"].ToObject<int>() + 1;
                if (ServerSettingManager.Instance.finalGroupId > 0 && total > ServerSettingManager.Instance.finalGroupId)
                {
                    total = ServerSettingManager.Instance.finalGroupId;
                }
            }
            else if (currentDifficulty == ChapterDifficulty.Hard)
            {
                // Hard counts the groups from 1 to finalGroupId whose hard mode is unlocked.
                for (int i = 1; i <= ServerSettingManager.Instance.finalGroupId; i++)
                {
                    if (MainGameController.RunningGame.playerInfo.IsUnlockedHard(i))
                    {
                        total++;
                    }
                }
            }

            m_ArrowController.TotalPages = total;
            // The current page is the chapter number itself, so chapter "3" is page 3.
            m_ArrowController.CurrentPage = int.Parse(ChapterId);
            m_ArrowController.SetButtonForMap(int.Parse(ChapterId));
        }
    }
}
