/*
 * Runs the character menu, whose five buttons lead to the team editor, the god list, the summoned
 * and non-summoned pet lists and the spirit recycle shop. Each of these is opened by pushing a
 * page onto the page manager's navigation stack under this page's transform. Every time the page
 * appears it refreshes the god and pet prompts, the shop badge and the banner texture, and on
 * return from a child page it rechecks the tutorial finger and the badge. CheckTutorialFinger
 * points the tutorial hand at a button picked by the current tutorial step.
 * restorePageActionImplementation reopens a child page from the saved restore action, and Update
 * keeps the background texture drifting.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

public class CharacterMenuControllerPage : PageControllerBase 
{
    /// <summary>
    /// Which sub-page was last opened; in this class only OnClick_Team changes current, setting it
    /// to Team.
    /// </summary>
    public enum WhichShowing
    {
        Main,
        Team,
        God,
        Summon,
        NonSummon,
    }

    public WhichShowing current = WhichShowing.Main;
    public ImageFromFile banner;

    [SerializeField] private CharacterMenuButton _teamBtn;
    [SerializeField] private CharacterMenuButton _godButton;
    [SerializeField] private CharacterMenuButton _summonedPet;
    [SerializeField] private CharacterMenuButton _nonSummonedPet;
    [SerializeField] private CharacterMenuButton _spiritShop;
    [SerializeField] private GameObject _tapFinger;
    public UI2DSprite characterPageBackground;
    public UI2DSprite characterFriendBackground;
	#region Attributes
    [Header("Prompts")]
    [SerializeField] protected PromptRoot godPromptRoot;
    [SerializeField] protected PromptRoot petPromptRoot;
    [SerializeField] protected Prompt shopPrompt;

    /// <summary>
    /// While non-null, btn_clicked refuses the team button and shows this blocker's Tips instead;
    /// willAppear resets it to null on every appearance.
    /// </summary>
    protected GameSystemBlocker teamEditBlocker = null;

    /// <summary>
    /// Set by CheckShopExchange; hasExchangePet is also passed on to the spirit recycle page when
    /// it is opened.
    /// </summary>
    private bool hasExchangePet = false;
    private bool hasExchangeGod = false;
	#endregion

    #region global

    UITexture bg;
    PagesManager tempNavPageController;
    /// <summary>
    /// Frees assets no longer referenced once this page is destroyed; Unity calls OnDestroy below,
    /// which forwards here.
    /// </summary>
    void OnDestory()
    {
        Resources.UnloadUnusedAssets();
    }
    void OnDestroy()
    {
        OnDestory();
    }
	// Use this for initialization
	void Start ()
    {
        // Requires a child at exactly this path carrying a UITexture, because Update reads bg on
        // every frame.
        bg = transform.Find("CommonBG (1)/Bg").GetComponent<UITexture>();
	}

    void Update()
    {
        // Shifts the UV origin by 0.01 per second, right and down, at a rate independent of frame
        // rate; after 10 seconds the offset is (0.1, -0.1), while width and height stay 1.
        bg.uvRect = new Rect(bg.uvRect.x + Time.deltaTime * 0.01f, bg.uvRect.y - Time.deltaTime * 0.01f, 1, 1);
    }

    public override void pageSignature()
    {
        signature = PageSignature.PetMenuControllerPage;
    }
    #endregion

    #region overrides

    public override void TitleBarBeforeIn()
    {
        this.Title = Localization.Get("character");
        base.TitleBarBeforeIn();
        // The left and sort buttons of the title bar are hidden after the base setup has run.
        var navTitle = NavBar.Instance.navTitleBar;
        navTitle.leftBtn.button.gameObject.SetActive(false);
        navTitle.sortBtn.button.gameObject.SetActive(false);
    }

    public override void WillBeBack()
    {
        // Returning from a child page rechecks both prompt roots with true, whereas willAppear
        // passes false.
        godPromptRoot.checkPrompt(true);
        petPromptRoot.checkPrompt(true);
    }

    public override System.Collections.IEnumerator willAppear()
    {
        // Resets per-appearance state: the team button's colour, the blocker and the prompts, then
        // the shop badge, and finally loads the banner that didDisappear unloads.
        _teamBtn.GetComponent<UIButton>().defaultColor = Color.white;
        teamEditBlocker = null;
        godPromptRoot.checkPrompt(false);
        petPromptRoot.checkPrompt(false);
        CheckShopExchange();
        banner.LoadTex();
        var allLabels = new UISprite[] {
            _teamBtn.transform.FindHiddenComponent<UISprite>("title", "CHI"),
            _godButton.transform.FindHiddenComponent<UISprite>("title", "CHI"),
            _summonedPet.transform.FindHiddenComponent<UISprite>("title", "CHI"),
            _nonSummonedPet.transform.FindHiddenComponent<UISprite>("title", "CHI"),
            _spiritShop.transform.FindHiddenComponent<UISprite>("title", "CHI"),
        };
        int BASE_HEIGHT = 36;
        int MAX_WIDTH = 300;
        bool needResize = false;
        // Upgrades the atlas of the first four title sprites and checks the width each would take
        // at a height of 36; for example, a 72x400 sprite gives 36/72*400 = 200, which is under
        // the 300 limit.
        for (int i = 0; i < 4; i++)
        {
            if (allLabels[i] != null)
            {
                allLabels[i].UpgradeBundleAtlas();
                var aData = allLabels[i].GetAtlasSprite();
                if (aData != null)
                {
                    needResize |= (Mathf.RoundToInt((float)BASE_HEIGHT / (float)aData.height * aData.width) >= MAX_WIDTH);
                }
            }
        }
        return base.willAppear();
    }

    /// <summary>
    /// Sets the sprite to the given height and scales its width to keep the atlas sprite's aspect
    /// ratio; for example, a 50x200 sprite at height 36 becomes 144 wide. The aspect ratio source
    /// is set to Free so that height and width can be assigned separately.
    /// </summary>
    public void LabelFixSize(UISprite ui, int height)

    {
        if (ui != null)
        {
            ui.keepAspectRatio = UIWidget.AspectRatioSource.Free;
            var aData = ui.GetAtlasSprite();
            ui.height = height;
            ui.width = Mathf.RoundToInt((float)ui.height / aData.height * aData.width);
            ui.SetDirty();
        }
    }

    public override void didAppear()
    {
        base.didAppear();
        CheckTutorialFinger();
        // This page hides the navigation back button once it is shown.
        NavBar.Instance.navBackButton.Visible(false);
    }

    public override void didDisappear()
    {
        // Releases the texture loaded by banner.LoadTex in willAppear.
        banner.Unload();
        base.didDisappear();
    }

    /// <summary>
    /// Called on return through the pages back button; it reruns the finger and shop checks,
    /// because the tutorial step or the pets may have changed on the child page.
    /// </summary>
    public void BackFromPagesBackButton()
    {
        CheckTutorialFinger();
        
        CheckShopExchange();
    }

    /// <summary>
    /// Shows a forced tutorial finger on the button that matches the current step; steps that are
    /// not listed show nothing. For TeamUp and TeamEdit, tapping moves the tutorial to TeamEdit.
    /// </summary>
    private void CheckTutorialFinger()
    {
        PagesManager pageManager = MainGameController.RunningGame.pageManager;
        switch (TutorialManager.CurrentTutorial.CurrentTutorialStep())
        {
            case TutorialStepID.TeamUp:
            case TutorialStepID.TeamEdit:
                {
                    pageManager.TutorialControl.ShowFingerOnTarget(_teamBtn.GetComponent<UIWidget>(), TutorialManager.TutorialMode.Forcibly, () =>
                        {
                            TutorialManager.CurrentTutorial.UpdateTutorialStep(TutorialStepID.TeamEdit);
                        });
                    break;
                }
            case TutorialStepID.GodPetAddTeam:
                {
                    pageManager.TutorialControl.ShowFingerOnTarget(_teamBtn.GetComponent<UIWidget>(), TutorialManager.TutorialMode.Forcibly, null);
                    break;
                }
            case TutorialStepID.PetLevelUp:
                {
                    pageManager.TutorialControl.ShowFingerOnTarget(_summonedPet.GetComponent<UIWidget>(), TutorialManager.TutorialMode.Forcibly, null);
                    break;
                }
            case TutorialStepID.GodPetSummon:
                {
                    pageManager.TutorialControl.ShowFingerOnTarget(this._godButton.GetComponent<UIWidget>(), TutorialManager.TutorialMode.Forcibly, null);
                    break;
                }
            case TutorialStepID.PetStarUp:
                {
                    // Targets the summoned-pet button of the page held by
                    // MainSceneController.Instance.pageTeam rather than this instance's field.
                    pageManager.TutorialControl.ShowFingerOnTarget(MainSceneController.Instance.pageTeam.GetComponent<CharacterMenuControllerPage>()._summonedPet.GetComponent<UIWidget>(), TutorialManager.TutorialMode.Forcibly,
                        () =>
                        {
                        });
                    break;
                }
        }
    }

    protected override void resizeContentPanel(UnityEngine.RectOffset offsetZone, contentFitType fitType)
    {
        base.resizeContentPanel(offsetZone, fitType);
    }

    /// <summary>
    /// Picks a child page from the saved restore action, in this order: the summoned or
    /// non-summoned PageId first, then a god_id key, then a pet_id key. The action is ended here
    /// only when no page can be chosen, that is, when pet_id is empty or there is no Info.
    /// </summary>
    public override void restorePageActionImplementation()
    {
        RestorePageAction actionInfo = MainGameController.RunningGame.RestorePageAction;
        bool shouldEndAction = false;
        if (actionInfo.PageId == RestorePageId.PetDetail_Summoned)
        {
            // at "Summon" page
            OnClick_Summon();
        }
        else if (actionInfo.PageId == RestorePageId.PetDetail_nonSummoned)
        {
            OnClick_NonSummon();
        }
        else if (actionInfo.Info != null)
        {
            if (actionInfo.Info.ContainsKey("god_id"))
            {
                OnClick_God();
            }
            else if (actionInfo.Info.ContainsKey("pet_id"))
            {
                // check pet was summoned or not
                string pet_id = actionInfo.Info["pet_id"] as string;
                if (string.IsNullOrEmpty(pet_id))
                {
                    shouldEndAction = true;
                }
                else
                {
                    PlayerData playerData = MainGameController.RunningGame.playerInfo;
                    bool isSelectPetBelongSummonedList = false;
                    // Membership in PetList decides the list: a matching pet_id opens the summoned
                    // list, and an ID not found there opens the non-summoned list.
                    foreach (var item in playerData.PetList)
                    {
                        if (item.Value.pet_id == pet_id)
                        {
                            isSelectPetBelongSummonedList = true;
                            break;
                        }
                    }
                    if (isSelectPetBelongSummonedList)
                    {
                        OnClick_Summon();
                    }
                    else
                    {
                        OnClick_NonSummon();
                    }
                }
            }
        }
        else
        {
            shouldEndAction = true;
        }

        if (shouldEndAction)
        {
            MainGameController.RunningGame.RestorePageActionEnd();
        }
    }
	#endregion

    #region private methods

    /// <summary>
    /// The prefab's root must carry a PageControllerBase, since that component is what gets pushed.
    /// </summary>
    GameObject pushToNextPage(GameObject pagePerfab)
    {
        GameObject newPage = Instantiate(pagePerfab);
        MainGameController.RunningGame.pageManager.PushNewNavPageLayer(newPage.GetComponent<PageControllerBase>(), this.gameObject.transform,true);
        return newPage;
    }

    #endregion
   
    #region events
	
	/// <summary>
	/// Handles the menu buttons from the inspector. The first team tap before the TeamPetEdit
	/// tutorial is finished records that tutorial and hides the tutorial control. The team button
	/// then either shows the blocker's tip or opens the team editor and returns. Every other button
	/// needs a connectPagePrefab before anything happens.
	/// </summary>
	public void btn_clicked(CharacterMenuButton sender)
    {
        PagesManager.RecycleFinger();
        
        // team up /////////
        if (!MainGameController.RunningGame.playerInfo.localSetting.isSystemTutorialFinished(GameSystemBlocker.BlockedSystemType.TeamPetEdit) && sender == this._teamBtn)
        {
            MainGameController.RunningGame.playerInfo.localSetting.setTutorialID(GameSystemBlocker.BlockedSystemType.TeamPetEdit);
            MainGameController.RunningGame.pageManager.TutorialControl.Hide();
        }
        
        if (this.teamEditBlocker != null && sender == this._teamBtn)
        {
            SoundManger.PlaySound(SoundManger.SoundEffectType.btn_blocked);
            PopupAlert.ShowAlertMessage(teamEditBlocker.Tips, 2f, "eb3b1e", 10002, false);
            return;
        }
        else if (sender == this._teamBtn)
        {
            SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
            TeamArrangementPage.PushPage(TeamArrangementPage.TeamPageMode.TeamEditor, false);
            return;
        }

        // The summoned and non-summoned buttons open the same page type and differ only in the
        // flag passed to setupPetListOutMode.
        var connectPage = sender.connectPagePrefab;
        if (connectPage != null)
        {
            SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
            var newPage = pushToNextPage(connectPage);
            if (sender == this._teamBtn)
            {
                // team up /////////
                newPage.GetComponent<TeamArrangementPage>().setupMode(TeamArrangementPage.TeamPageMode.TeamEditor, false);
            }
            else if (sender == this._godButton)
            {
                    //God button is not to use here, use OnClick_God() instead
            }
            else if (sender == this._summonedPet)
            {
                newPage.GetComponent<CharacterBackpackPage>().setupPetListOutMode(true);
            }
            else if (sender == this._nonSummonedPet)
            {
                newPage.GetComponent<CharacterBackpackPage>().setupPetListOutMode(false);
            }
        }
    }

    /// <summary>
    /// Sets the shop badge when a pet, or failing that a god, is at or above its server star limit
    /// and still holds star soul. For example, with pet_star_limit 5, a pet at star 5 with 3 star
    /// soul sets hasExchangePet. Gods are scanned only when no pet qualifies, so hasExchangeGod
    /// stays false whenever a pet does.
    /// </summary>
    private void CheckShopExchange()
    {
        hasExchangePet = false;
        hasExchangeGod = false;
        // check each pet is full cost to star up. if is true than hasExchange = true;
        foreach (var item in MainGameController.RunningGame.playerInfo.PetList)
        {
            if (item.Value.starData.ID >= ServerSettingManager.Instance.pet_star_limit && item.Value.starSoul > 0)
            {
                this.hasExchangePet = true;
                this.shopPrompt.setupPromptType(PromptInspector.PromptType.Pet_CanQualityUp);
                break;
            }
        }
        
        if (!hasExchangePet)
        {
            foreach (var item in MainGameController.RunningGame.playerInfo.GodPetList)
            {
                if (item.Value.starData.Id >= ServerSettingManager.Instance.god_star_limit && item.Value.starSoul > 0)
                {
                    this.hasExchangeGod = true;
                    this.shopPrompt.setupPromptType(PromptInspector.PromptType.Pet_CanQualityUp);
                    break;
                }
            }
        }

        // The badge stays visible while either flag is set and is hidden otherwise.
        this.shopPrompt.gameObject.SetActive(hasExchangePet || hasExchangeGod);
    }

    public void OnClick_Team()
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
        TeamArrangementPage.PushPage(TeamArrangementPage.TeamPageMode.TeamEditor, false);
        this.current = WhichShowing.Team;
    }
    public void OnClick_God()
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
        // Reuses the god list object from MainSceneController, sets its mode to AllGodBackpack and
        // then pushes it.
        var newPage = MainSceneController.Instance.GetGodList(false).GetComponent<GodsPackPage>();
        newPage.Mode = CharacterBackpackPage.CharacterBackpackMode.AllGodBackpack;
        MainGameController.RunningGame.pageManager.PushNewNavPageLayer(newPage, this.transform, true);
    }
    public void OnClick_Summon()
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
        var page = MainSceneController.Instance.GetSummonList(false).GetComponent<CharacterBackpackPage>();
        page.setupOnePetMode(false);
        MainGameController.RunningGame.pageManager.PushNewNavPageLayer(page, this.transform, true);
        // Reports how many summoned pets the player has at the moment the page is opened.
        UserActivityStream.Instance.ViewSummonedPetPage(MainGameController.RunningGame.playerInfo.PetList.Count);
    }
    public void OnClick_NonSummon()
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
        var page = MainSceneController.Instance.GetNonSummonList().GetComponent<CharacterBackpackPage>();
        page.setupPetListOutMode(false);
        MainGameController.RunningGame.pageManager.PushNewNavPageLayer(page, this.transform, true);
    }
    public void OnClick_SpiritShop()
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
        // Loads and instantiates a new copy of the prefab from Resources on each click; the prompt
        // uses the hasExchangePet value from the last CheckShopExchange.
        var page =  (GameObject.Instantiate(Resources.Load("Prefabs/Pages UI/SpiritRecycle/SpiritRecyclePage") as GameObject) as GameObject).GetComponent<SpiritRecyclePage>();
        page.ShowPetListPrompt(hasExchangePet);
        MainGameController.RunningGame.pageManager.PushNewNavPageLayer(page, this.transform, true);
    }
    #endregion
}
