/*
 * Drives a full-screen page that plays a companion's Spine animation episodes and lets the player
 * speed them up by tapping a charge area. loading() loads the companion's Spine prefabs through
 * CreateBossPanel, maps each animation name to its GameObject, and wires the reactive charge
 * pipeline: clicks raise chargeClick, chargeClick sets the slider and chargeLevel, and chargeLevel
 * sets playback speed. When the slider fills on a third-subtype episode, ShowFinishing runs a
 * timed finishing sequence and ends in a close button that onClick_FinishClose handles. Episode
 * buttons map to episodes by index, three subtypes per episode, and SetCurrentButton marks the
 * selected one. Card-view state (isFullView, isAnimation) gates the show and close transitions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using Spine;
using UnityEngine;
using Event = Spine.Event;
public class BossDetailPage : PageControllerBase
{
    public delegate void CloseCompanionDetailPageDelegate(CompanionSetting companionData, bool hadUpdate);
    /// <summary>
    /// Number of charge-area clicks that are skipped before one counts; with 1, every second click
    /// adds charge.
    /// </summary>
    public int clickThrottle = 1;
    public GameObject heartEffect;
    /// <summary>
    /// Key used to unload this companion's assets in OnDestroy and to detect a companion change in
    /// loading().
    /// </summary>
    public string godId = string.Empty;
    protected CompanionSetting myCompanion;

    private bool moveBackButton = true;
    /// <summary>
    /// Reset to -1 in CreateBossPanel so it matches no button index; PlayEpisode only switches the
    /// animation when this differs from the requested index.
    /// </summary>
    private int prevAnimIndex = -1;
    /// <summary>
    /// Holds the charge subscriptions and the decay timer; cleared in OnClick_Close so they stop
    /// emitting after the page is left.
    /// </summary>
    private CompositeDisposable disposables = new CompositeDisposable();
    /// <summary>
    /// Click charge from 0 to 120; 120 fills the slider and can trigger the finishing sequence.
    /// </summary>
    private ReactiveProperty<int> chargeClick = new ReactiveProperty<int>(0);
    /// <summary>
    /// Derived as chargeClick / 30, so it ranges over 0 to 4, with 4 only at the full 120.
    /// </summary>
    private ReactiveProperty<int> chargeLevel = new ReactiveProperty<int>(0);
    private Color defaultMaxColor = new Color(168/255f, 168/255f, 168/255f);
    /// <summary>
    /// Lifetime in seconds of the flash-light instance; half of it is the delay before the
    /// finishing scene switches to its end state.
    /// </summary>
    public float flashDuration = 6f;

    public string playingSoundName = "";
    
    /// <summary>
    /// Time of the last counted charge click; charge decays only after 5 seconds without one.
    /// </summary>
    private DateTime lastClicked = DateTime.Now;

    public BossDetailPage.CloseCompanionDetailPageDelegate onCompanionDetailClose;
    public CompanionSetting MyCompanionSetting
    {
        set { myCompanion = value; }
        get { return myCompanion; }
    }
    
    public CompanionEpisodeButton currentEpisodeBtn;
    public Texture episodeActiveBtnTexture;
    public Texture episodeInActiveBtnTexture;
    public UISlider chargeAmount;
    public TweenScale Climax;
    public UISprite ClimaxImage;
    public UILabel maxLabel;
    public TweenColor maxLabelEffect;
    public UISpriteAnimation finger;
    public GameObject flashLight;
    public GodDetailBottomUI bottomUI;
    public GodDetailMiddleUI middleUI;
    public UIWidget cover;
    public UIButton btn_cardView;
    public UIGrid right_btn_group;
    public GameObject bocker;
    public GameObject cardViewBack;
    public TweenPosition btn_finishClose_tween;
    public List<CompanionEpisodeButton> btnEpisodes;
    [SerializeField]
    protected UIWidget _animationContainer;
    /// <summary>
    /// Maps keys built by GetAniName (a 1-based clip number, an underscore, and the animation name)
    /// to the instantiated prefab that owns that animation.
    /// </summary>
    private Dictionary<string, GameObject> animationToGO = new Dictionary<string, GameObject>();
    /// <summary>
    /// Next 1-based clip number used when building animationToGO keys; advanced once per clip whose
    /// animation list was read.
    /// </summary>
    private int index = 1;

    public PetPanel bossShowing;
    public bool godEntry = false;
    public UIPanel uiPanel;

    private CompanionAnimationSetting currentEpisode;
    protected bool _isAnimationEnded;
    public override void pageSignature()
    {
        signature = PageSignature.BossDetailPage;
    }

    void OnDestroy()
    {
        AssetsManager.UnloadBoss (godId);
    }

    /// <summary>
    /// Runs only for episodes whose button setting has episodeSubId 3. Over the first second the
    /// Spine speed drops from 2 to 0.1, because Lerp clamps its factor: at 0.5 s the factor is 0.5,
    /// giving about 1.05. It then stays at 0.1 until the timer at flashDuration / 2 disposes the
    /// slowdown. At that point the card view opens, the finishing dialog plays, the episode buttons
    /// hide, the charge resets, and animation04 loops at speed 1. Three seconds later the
    /// finish-close button tweens up from y -600 to -500.
    /// </summary>
    private void ShowFinishing()
    {
        //最終話のみ発動
        if (btnEpisodes[currentEpisode.ToBtnIndex()].episodeSetting.episodeSubId != 3) return;
        isFinishPlaying = true;
        isFinishing = true;
        finger.gameObject.SetActive(false);
        GameObject go =  Instantiate(flashLight);
        go.gameObject.SetActive(true);
        SoundManger.Instance._sfxAudioSource.Stop ();
        // The sound name is built from the companion id, the letter h, and the episodeId of the
        // current button's setting.
        SoundManger.PlaySound("cumming_" + myCompanion.id + "h" + btnEpisodes[currentEpisode.ToBtnIndex()].episodeSetting.episodeId + ".mp3");
        Destroy(go, flashDuration);
        isFinishing = true;

        float timePass = 0f;
        // Kept in a field so the later timer can dispose it; without that the per-frame update
        // would keep overriding timeScale.
        slowDown = Observable.EveryUpdate().Subscribe(frame =>
        {
            timePass += Time.deltaTime;
            spine.timeScale = Mathf.Lerp(0.1f,2f, 1 - timePass); 
            
        });
        
        Observable.Timer(TimeSpan.FromSeconds(flashDuration / 2)).Subscribe(t =>
        {
            // handle text
            
            showCardView(systemCall:true);
            EpisodeDialogPlayer dialogPlayer = this.GetComponent<EpisodeDialogPlayer>();
            if (dialogPlayer != null)
            {
                dialogPlayer.PlayFinishing();
            }

            isFinishPlaying = false;
            SetEpisodeButttonsVisibility(false);
                        
            if (slowDown != null) slowDown.Dispose();
            // Resetting drops chargeLevel to 0, so its subscriber also resets speed, Climax
            // duration and finger fps to their level-0 values.
            ResetChargeBar();
            spine.state.SetAnimation(0, CompanionAnimationName.animation04.ToString(), true);
            spine.timeScale = 1f;

            // show highlight btn
            Observable.Timer(TimeSpan.FromSeconds(3)).Subscribe(t2 =>
            {
                if (btn_finishClose_tween != null)
                {
                    btn_finishClose_tween.tweenFactor = 0f;
                    btn_finishClose_tween.from = new Vector3(0f, -600f, 0f);
                    btn_finishClose_tween.to = new Vector3(0f, -500f, 0f);
                    btn_finishClose_tween.enabled = true;
                }
            });
            });

    }

    /// <summary>
    /// Reverses the tween from ShowFinishing (y -500 back to -600) and clears isFinishing.
    /// closeCardView without systemCall then replays the current episode and shows the episode
    /// buttons. The trailing OnChargeAreaClicked runs after isFinishing is false, so it counts
    /// toward the click throttle.
    /// </summary>
    public void onClick_FinishClose()
    {
        btn_finishClose_tween.tweenFactor = 0f;
        btn_finishClose_tween.from = new Vector3(0f, -500f, 0f);
        btn_finishClose_tween.to = new Vector3(0f, -600f, 0f);
        btn_finishClose_tween.enabled = true;

        isFinishing = false;
        ClimaxImage.spriteName = "UI_RoomWord_01";
        
        // close
        closeCardView();
        OnChargeAreaClicked();
    }

    /// <summary>
    /// Button i belongs to episode i / 3 + 1, so buttons 0 to 2 are episode 1 and buttons 3 to 5
    /// are episode 2; a button is shown only when bVisible is true and that episode may be shown.
    /// </summary>
    private void SetEpisodeButttonsVisibility(bool bVisible)
    {
        for (int i = 0; i < btnEpisodes.Count; i++)
        {
            int episodeId = (i / 3) + 1;
            btnEpisodes [i].gameObject.SetActive(bVisible && CompanionSettingHelper.IsShowEpisode(myCompanion.id,episodeId));
        }
    }

    /// <summary>
    /// Setting godId before the swap check lets the page drop a Spine panel left over from a
    /// different companion and build a new one; the same companion keeps its panel. Buttons receive
    /// episode settings in the nested iteration order of the companion's animation settings, one
    /// button per setting.
    /// </summary>
    protected override IEnumerator loading()
    {
        this.GetComponent<UIPanel> ().sortingOrder = 7;
        this.godId = myCompanion.id;
        UpdateButtonStatus();
        hadUpdate = false;
        middleUI.HideUI ();
        bottomUI.HideUI ();

        // When the companion changed, the old assets are unloaded and its panel destroyed so the
        // null check below rebuilds it.
        if (this.bossShowing != null && this.bossShowing.petId != this.godId) {
            AssetsManager.UnloadBoss (this.bossShowing.petId);
            Destroy(this.bossShowing.gameObject);
            this.bossShowing = null;
        }
       
        if(this.bossShowing == null){
            this.bottomUI.godId = string.Empty;
            this.godEntry = false;
            this.CreateBossPanel (godId);
        }
     

        var dict = CompanionManager.Instance.CompanionAnimationSetting[myCompanion.id];
        int count = 0;
        foreach (var subType in dict)
        {
            foreach (var episode in subType.Value)
            {
                btnEpisodes[count].episodeSetting = episode;                  
                count++;
            }
        }
        if (TutorialManager.CurrentTutorial.CurrentTutorialStep () != TutorialStepID.Ended) {
            finger.gameObject.SetActive (false);
        }
        // Covers the view fully on first entry; DetailEnter later fades the cover to 0.
        if (!godEntry)
            cover.alpha = 1;
        this.GetComponent<UIPanel> ().alpha = 1;

        if (right_btn_group != null) right_btn_group.Reposition ();
        
        // handle click charge bar
        HandleClickChargeBar();


        yield return null;
    }
    
    /// <summary>
    /// ReactiveProperty emits its current value on subscribe, so the chargeClick subscriber runs at
    /// once with 0. Each value v gives slider v / 120 and level v / 30; for example, v = 95 gives
    /// slider 0.79, level 3, and the climax word sprite on a third-subtype episode. At v = 120 the
    /// max effect starts, a first-time reach is stored in PlayerPrefs and hides the finger, and
    /// ShowFinishing is called.
    /// </summary>
    private void HandleClickChargeBar()
    {
        chargeClick.Value = 0;

        chargeClick
            .Subscribe(v =>
            {
                chargeAmount.value = Mathf.Clamp01(v / 120f);
                chargeLevel.Value = v / 30;
                if (btnEpisodes[currentEpisode.ToBtnIndex()].episodeSetting.episodeSubId == 3 && !isFinishing)
                {
                    ClimaxImage.spriteName = chargeLevel.Value >= 3 ? "UI_RoomWord_02" : "UI_RoomWord_01";
                }
                if (chargeAmount.value >= 1)
                {
                    maxLabelEffect.enabled = true;

                    //リーチになった時。
                    if (!PlayerPrefs.HasKey("VideoMaxReach")) {
                        PlayerPrefs.SetInt ("VideoMaxReach", 1);
                        finger.gameObject.SetActive (false);
                    }
                    ShowFinishing();
                }
                else
                {
                    maxLabelEffect.enabled = false;
                    this.maxLabel.color = defaultMaxColor;
                }

            }).AddTo(disposables);

        // This also fires on subscribe, so the playback speed is applied at once.
        chargeLevel .Subscribe( lv => {
            UpdatePlaybackSpeedByChargeLevel ();
        }).AddTo (disposables);

        // After a 5-second delay the timer ticks every 0.125 s and removes 1 charge per tick once
        // no click has counted for 5 seconds, which drains about 8 charge per second.
        Observable.Timer(TimeSpan.FromSeconds(5), TimeSpan.FromSeconds(0.125))
            .Subscribe(t =>
            {
                if ((DateTime.Now - lastClicked).TotalSeconds >= 5
                    && chargeClick.Value > 0)
                {
                    chargeClick.Value -= 1;
                }
                
            }).AddTo(disposables);
    }

    private void ResetChargeBar()
    {
        chargeClick.Value = 0;
        chargeLevel.Value = 0;
    }

    /// <summary>
    /// On a return visit (godEntry set) with a panel present, renderers get sort order 5, the
    /// current button is reselected, the episode replays, and the UI appears without sliding. On
    /// first entry DetailEnter slides the UI in and the episode starts 0.3 s later. The Climax
    /// indicator shows only for subtype-3 episodes, and the max label is hidden in both cases.
    /// </summary>
    public override void didAppear()
    {
        base.didAppear();

        MainSceneController.Instance.blockBackButton = true;
        this.GetComponent<UIPanel> ().sortingOrder = 7;

        if (godEntry)
        {
            if (bossShowing != null)
            {
                // screen order
                foreach (var go in animationToGO.Values)
                {
                    foreach (var mesh in go.GetComponentsInChildren<MeshRenderer>())
                        mesh.gameObject.GetComponent<MeshRenderer>().sortingOrder = 5;
                }

                var btn = btnEpisodes[currentEpisode.ToBtnIndex()];                    
                SetCurrentButton(btn);
                
                PlayEpisode(currentEpisode);
            }
            
            uiPanel.sortingOrder = 6;
            SkipUI();
        }
        else
        {            
            StartCoroutine (DetailEnter ());
            Observable.Timer(System.TimeSpan.FromSeconds(0.3f)).Subscribe(x =>
            {
                PlayEpisode(currentEpisode);
            });
        }

        if (currentEpisode.episodeSubId == 3)
        {
            Climax.gameObject.SetActive(true);
            maxLabel.gameObject.SetActive(false);
        }
        else
        {
            Climax.gameObject.SetActive(false);
            maxLabel.gameObject.SetActive(false);
        }
    }
    
    /// <summary>
    /// Button i is read as episode i / 3 + 1, subtype i % 3 + 1; for example, i = 4 gives episode
    /// 2, subtype 2. The button is locked unless that animation is Collected, and its visibility
    /// follows whether the episode may be shown.
    /// </summary>
    public void UpdateButtonStatus()
    {
        for (int i = 0; i < btnEpisodes.Count; i++)
        {
            int episodeId = i / 3 + 1;
            int subtypeId = i % 3 + 1;

            var state = CompanionSettingHelper.GetEpisodeAnimationStatus(myCompanion.id, episodeId, subtypeId);
          
            if (state == CompanionAnimationSetting.AnimationStatus.Collected)
            {
                SetButtonLock (btnEpisodes [i], false);
            }
            else
            {
                SetButtonLock (btnEpisodes [i], true);
            }
            
            btnEpisodes[i].gameObject.SetActive(CompanionSettingHelper.IsShowEpisode(myCompanion.id,episodeId));
        }
    }


    /// <summary>
    /// Setting isAnimation first makes showCardView, reached through PlayUI, return without changes
    /// while the entry runs; PlayUI clears the flag after 0.3 s.
    /// </summary>
    public IEnumerator DetailEnter()
    {
        isAnimation = true;
        
        var endOfFrame = new WaitForEndOfFrame();


        godEntry = true;
        TweenAlpha.Begin(cover.gameObject, 0.15f, 0f);

        yield return StartCoroutine(PlayUI ());
    }

    /// <summary>
    /// For example, episode 2 with animation name animation04 gives the key 2_animation04.
    /// </summary>
    private string GetAniName(int episode, string animationName)
    {
       return episode + "_" + animationName;
    }
    
    /// <summary>
    /// Each prefab becomes a child of the animation container. It gets a mosaic component when the
    /// material loads and is scaled 100x. The container is placed from the character position data:
    /// x and y set position, z and w set scale. The renderer stays hidden for 0.3 s. Every
    /// animation of the clip's skeleton is registered under the clip's number, so a lookup with
    /// episodeId n finds the n-th clip read successfully. If no clips load, only the panel's sort
    /// order is set.
    /// </summary>
    void CreateBossPanel(string petID)
    {
        this.prevAnimIndex = -1;
        this.index = 1;
        GameObject[] clip = AssetsManager.LoadCompanionSpineEx(petID);
        // Without clips the method returns before touching animationToGO, so any earlier objects
        // in it stay.
        if (clip == null) { uiPanel.sortingOrder = 6; return; }
        
        // clear old animation assets
        if (this.animationToGO != null)
        {
            foreach (var go in this.animationToGO)
            {
                UnityEngine.Object.DestroyImmediate(go.Value);
            }

            this.animationToGO.Clear();
        }
        else
        {
            this.animationToGO = new Dictionary<string, GameObject>();
        }

        for (int i = 0; i < clip.Length; i++)
        {
                
            GameObject go = UnityEngine.Object.Instantiate(clip[i], this.transform) as GameObject;
            go.transform.parent = this._animationContainer.gameObject.transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = new Vector3(100f, 100f, 1);
            var mosaicEffect = go.AddComponent<SyneNia.SpineAniMosaicWithSlotNameKeyWord>();
            var mater = Resources.Load("MosaicMaterial") as Material;
            if (mater != null)
            {
                mosaicEffect.MosaicMaterial = mater;
                mosaicEffect.OpenMosaic = QTGamePlatformFlowSingleton.Instance.OpenMosaic();
            }
            var pos = Utility.GetCharacterPos(petID, Utility.EImageMode.Spine);
            _animationContainer.transform.localPosition = new Vector3(pos.x,pos.y,0);
            _animationContainer.transform.localScale = new Vector3 (pos.z,pos.w, 1);


            Spine.Unity.SkeletonAnimation skeleton = go.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
            if (skeleton != null)
            {
                skeleton.timeScale = 1f;
                var render =  skeleton.gameObject.GetComponent<MeshRenderer>();

                render.sortingLayerName = "UI";
                    render.sortingOrder = 5;
                render.enabled = false;

                

                Observable.Timer(System.TimeSpan.FromSeconds(0.3f)).Subscribe(x =>
                {
                   render.enabled = true;
                });

                skeleton.state.ClearTracks ();

                skeleton.state.SetAnimation (0,currentEpisode.AnimationName.ToString(), true);
                // The last clip with a skeleton becomes the shared spine that playback, speed and
                // finishing code drive.
                spine = skeleton;

            }

            var ps = UIRoot.list;
            // With more than two UI roots, the newest one is destroyed and the Default layer is
            // added to the parent camera's culling mask so the Spine meshes render.
            if (ps.Count > 2)
            {
                Destroy(ps[ps.Count - 1].gameObject);
                NGUITools.FindInParents<Camera>(this.transform.parent).cullingMask |=
                    1 << LayerMask.NameToLayer("Default");
            }


            // If reading the animation list throws, the exception is ignored and index is not
            // advanced, so the next clip reuses the same number.
            try
            {
                this.spine.state.Data.skeletonData.Animations.ForEach(p =>
                {
                    this.animationToGO[GetAniName(index,p.name)] = go;
                });
                this.index++;
            }
            catch
            {

            }

        }
        

        //for first load 
        
        var btn = btnEpisodes[currentEpisode.ToBtnIndex()];
        SetCurrentButton(btn);
        
        GameObject currentGo;
        this.animationToGO.TryGetValue(GetAniName(currentEpisode.episodeId,currentEpisode.AnimationName.ToString()), out currentGo);
        foreach (var go in this.animationToGO.Values)
        {
            go.SetActive(true);
        }

        uiPanel.sortingOrder = 6;
    }

    /// <summary>
    /// Switching activates only the GameObject registered for episodeId plus animation name and
    /// deactivates the others; if no key matches, activation is left as it was. It then resets the
    /// charge and applies the level-0 speed. The dialog player is told the button index even when
    /// no switch happened.
    /// </summary>
    public void PlayEpisode(CompanionAnimationSetting episode)
    {
        int index = episode.ToBtnIndex();
        
        if (prevAnimIndex != index)
        {   
            ResetChargeBar();

            string animationName = GetAniName(episode.episodeId, episode.AnimationName.ToString());
            GameObject currentGo;
            if (this.animationToGO.TryGetValue(animationName, out currentGo))
            {
                foreach (var go in this.animationToGO.Values)
                {
                    if (go.GetInstanceID() != currentGo.GetInstanceID())
                    {
                        go.SetActive(false);
                    }
                    else
                    {
                        go.SetActive(true);
                    }
                }
            }
            
            if (spine != null)
            {
                spine.state.SetAnimation(0, episode.AnimationName.ToString(), true);
			}

            // update aniamtion speed by click count
            UpdatePlaybackSpeedByChargeLevel();

        }

        EpisodeDialogPlayer dialogPlayer = this.GetComponent<EpisodeDialogPlayer>();
        if (dialogPlayer != null)
        {
            dialogPlayer.PlayEpisode(episode.ToBtnIndex());
        }
    }

    //UI component
    public IEnumerator PlayUI () {
        isAnimation = true;
        bottomUI.SlideIn ();
        middleUI.SlideIn ();
        showCardView(skipAnimation:true);

        yield return new WaitForSeconds (0.3f);
        isAnimation = false;
    }

    public void SkipUI () {
        cover.alpha = 0;
        bottomUI.ShowUI ();
        middleUI.ShowUI ();
        isAnimation = false;
    }

    /// <summary>
    /// Passing true keeps closeCardView from replaying the episode or showing the episode buttons.
    /// </summary>
    protected void onAnimationEnd () {
        closeCardView (true);
    }

    public static BossDetailPage createGodDetail()
    {
        // Instantiates the page prefab from Resources and returns its BossDetailPage component.
        return ((GameObject) UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Pages UI/GodDetail/GodDetailControlPanel"))).GetComponent<BossDetailPage>();
    }

    /// <summary>
    /// Must run before loading(), since loading reads myCompanion and currentEpisode. The cover's
    /// color becomes black while its current alpha is kept. A finger hint already reached in an
    /// earlier session stays hidden.
    /// </summary>
    public void importData(CompanionSetting bossData, CompanionAnimationSetting episodeSetting)
    {
        EpisodeDialogPlayer dialogPlayer = this.GetComponent<EpisodeDialogPlayer>();
        if (dialogPlayer != null)
        {
            dialogPlayer.currentCompanion = bossData.id;
        }
        currentEpisode = episodeSetting;
        MyCompanionSetting = bossData;
        cover.color = new Color(0f,0f,0f,cover.alpha);

        if (PlayerPrefs.HasKey ("VideoMaxReach")) {
            finger.gameObject.SetActive (false);
        }

    }

    public bool isFullView = false;
    public bool isAnimation = false;
    public bool hadUpdate;
    private bool canEdit;
    private FingerTrail mouseTrailObj;
    private const float maxSpeed = 2f;
    private const float minSpeed = 1f;
    /// <summary>
    /// Does nothing while a transition runs or the view is already full. The background stays off
    /// during finishing. The back button is redirected to closeCardView until the view closes. The
    /// coroutine gets no skipAnimation argument, so it always slides the panels out and waits 0.3
    /// s.
    /// </summary>
    public void showCardView(bool skipAnimation = false, bool systemCall = false)
    {
        if (isAnimation)
            return;
        if (isFullView)
            return;
        
        isFullView = true;
        
        if (!this.isFinishing)
            cardViewBack.SetActive(true);

        NavBar.Instance.SetUIMode(NavBar.NavBarMode._6FullScreen,!skipAnimation);
        StartCoroutine(this.cardViewLayoutAnimations(systemCall:systemCall));
        backButtonHandler = delegate
        {
            this.closeCardView();
        };
    }


    /// <summary>
    /// The full-view teardown runs only when the view is open. The episode replay and showing the
    /// buttons run on every call without systemCall, open or not.
    /// </summary>
    public void closeCardView(bool systemCall = false)
    {
        if (isAnimation)
            return;
        
        if(isFullView)
        {
            isFullView = false;
            
            cardViewBack.SetActive(false);

            NavBar.Instance.UIMode = NavBar.NavBarMode._6FullScreen;
            
            StartCoroutine (DetailEnter ());

            backButtonHandler = null;
        }
        
     
        //not cardView
        if (!systemCall)
        {
            PlayEpisode(currentEpisode);
            SetEpisodeButttonsVisibility(true);
        }
        
    }

    /// <summary>
    /// The top, title and back bars hide in every case. The bottom panel stays in place for system
    /// calls, such as the finishing sequence, while the middle panel always slides out when
    /// animating.
    /// </summary>
    protected IEnumerator cardViewLayoutAnimations(bool skipAnimation = false, bool systemCall = false)
    {
        isAnimation = true;
        

        var navBar = NavBar.Instance;

        {
            navBar.navTopBar.Visible(false,!skipAnimation);
            navBar.navTitleBar.Visible(false,!skipAnimation);

            navBar.navBackButton.Visible(false, !skipAnimation);
        }
        

        if (!skipAnimation) {
            if (!systemCall)
                bottomUI.SlideOut ();
            middleUI.SlideOut ();

            yield return new WaitForSeconds (0.3f);
        }
        
        closeCardView(systemCall:true);
        
        isAnimation = false;
    }
    /// <summary>
    /// The EntryEnd Spine event marks the entry animation as done, which makes didAppear take the
    /// return-visit path.
    /// </summary>
    protected void onPetAnimationFinish (Pet sender, Spine.Event spineEvent) {
        if (spineEvent.Data.Name == "EntryEnd") {
            godEntry = true;
        }
    }

    /// <summary>
    /// The close callback is skipped only when the next page is a GodLevelUpPage; otherwise it
    /// receives the companion and hadUpdate.
    /// </summary>
    public override void willDisappear (bool isPageIn = false, PageControllerBase nextPage = null) {
        base.willDisappear (isPageIn, nextPage);
        
        this.moveBackButton = true;
        isFullView = false;

        if(this.onCompanionDetailClose != null && nextPage.GetType() != typeof(GodLevelUpPage))
            this.onCompanionDetailClose (myCompanion, hadUpdate);

        EpisodeDialogPlayer dialogPlayer = this.GetComponent<EpisodeDialogPlayer>();
        if (dialogPlayer != null)
        {
            dialogPlayer.Stop();
        }
    }

    public override void didDisappear()
    {
        base.didDisappear();
        // Releases the back-button block set in didAppear and resets the charge so a later visit
        // starts empty.
        MainSceneController.Instance.blockBackButton = false;
        ResetChargeBar();
        SoundManger.Instance.StopVoice ();
    }



    /// <summary>
    /// Reuses the current episode and replaces the black cover with white.
    /// </summary>
    public void ImportSummonGodData(CompanionSetting bossData, int godFragments = 0)
    {
        importData(bossData, currentEpisode);
        cover.color = Color.white;
    }
    public override void WillBeBack()
    {
        base.WillBeBack ();
        if (moveBackButton) {
            StartCoroutine(NavBar.Instance.navBackButton.MoveVertical ());
        }
    }

    /// <summary>
    /// A lock disables the UIButton and shows the child named epLock; unlocking reverses both.
    /// </summary>
    private void SetButtonLock(CompanionEpisodeButton btn,bool isLocked)
    {
        UIButton buttonComponent = btn.GetComponent<UIButton> ();
        if (buttonComponent != null) {
            buttonComponent.isEnabled = !isLocked;
        }
        Transform lockT = btn.gameObject.transform.Find ("epLock");
        if (lockT != null) {
            lockT.gameObject.SetActive (isLocked);
        }
    }

    /// <summary>
    /// The previous button gets its normal look back (white sprite and default color, a blue-grey
    /// label, enabled) only if its animation is Collected, so locked buttons stay disabled. The new
    /// button is then disabled with a white label, which marks it as selected and stops it being
    /// clicked again.
    /// </summary>
    private void SetCurrentButton(CompanionEpisodeButton btn)
    {
        CompanionAnimationSetting.AnimationStatus status = CompanionAnimationSetting.AnimationStatus.Locked;
        if (currentEpisodeBtn != null)  {
            status = CompanionSettingHelper.GetEpisodeAnimationStatus (myCompanion.id,
                currentEpisodeBtn.episodeSetting.episodeId,
                currentEpisodeBtn.episodeSetting.episodeSubId);
        }
        if ((currentEpisodeBtn != null) && status == CompanionAnimationSetting.AnimationStatus.Collected) {
            UISprite sprite = currentEpisodeBtn.GetComponent<UISprite> ();
            if (sprite != null) {
                sprite.color = new Color (1, 1, 1);
            }
            UIButton buttonComponent = currentEpisodeBtn.GetComponent<UIButton> ();
            buttonComponent.defaultColor = new Color (1, 1, 1);
            Transform shadowLabelT = currentEpisodeBtn.gameObject.transform.Find ("Label");
            if (shadowLabelT != null) {
                shadowLabelT.gameObject.GetComponent<UILabel> ().color = new Color (106f / 255f, 116f / 255f, 143f / 255f);
            }

            buttonComponent.isEnabled = true;
        }
        

        currentEpisodeBtn = btn;
     
        if (currentEpisodeBtn != null)  {
            UIButton buttonComponent = currentEpisodeBtn.GetComponent<UIButton> ();
            buttonComponent.isEnabled = false;

            Transform shadowLabelT = btn.gameObject.transform.Find ("Label");
            if (shadowLabelT != null) {
                shadowLabelT.gameObject.GetComponent<UILabel> ().color = new Color (1, 1, 1);
            }

        }
  
    }

    /// <summary>
    /// Returns without changes unless the status of the episode now playing is Collected. Otherwise
    /// the clicked button's setting becomes current, the button is selected, the episode plays, and
    /// Climax is shown only for subtype 3.
    /// </summary>
    public void OnClickEpisodeButton(object episodeBtn)
    {
        CompanionEpisodeButton btn = episodeBtn as CompanionEpisodeButton;
        if (CompanionSettingHelper.GetEpisodeAnimationStatus(myCompanion.id,
                currentEpisode.episodeId,
                currentEpisode.episodeSubId)
            != CompanionAnimationSetting.AnimationStatus.Collected)
        {
            return;
        }

        if (btn != null)
        {
          

            currentEpisode = btn.episodeSetting;

            SetCurrentButton(btn);

            PlayEpisode(currentEpisode);
            if (currentEpisode.episodeSubId == 3)
            {
                Climax.gameObject.SetActive(true);
                maxLabel.gameObject.SetActive(false);
            }
            else
            {
                Climax.gameObject.SetActive(false);
                maxLabel.gameObject.SetActive(false);
            }
        }
    }

    

    /// <summary>
    /// During finishing the close button acts as the finish close. Otherwise it stops the sound
    /// effects and disposes the charge subscriptions before the page manager goes back.
    /// </summary>
    public void OnClick_Close () {
        
        if (isFinishing)
        {
            onClick_FinishClose();
            return;
        }
        if(SoundManger.Instance != null && SoundManger.Instance._sfxAudioSource != null) SoundManger.Instance._sfxAudioSource.Stop ();
        this.disposables.Clear();
        MainGameController.RunningGame.pageManager.OnBackButtonTapped ();
    }

    public void OnClick_Zoom () {
        OnClick_CardView ();
    }

    public void OnClick_CardView()
    {
        showCardView(skipAnimation:true);
    }
    
    /// <summary>
    /// Ignored during finishing. Each counted click adds 10 / (level + 1) with integer division, so
    /// +10 at level 0, +5 at 1, +3 at 2, and +2 at 3 or 4, capped at 120. From 0 that needs 3
    /// counted clicks to reach level 1.
    /// </summary>
    public void OnChargeAreaClicked()
    {
        if (isFinishing)
        {
            return;
        }

        var current = UICamera.lastHit.point;
        mouseClicked++;

        if (mouseClicked > this.clickThrottle)
        {
            mouseClicked = 0;
            
            lastClicked = DateTime.Now;

            chargeClick.Value = Mathf.Min(chargeClick.Value + 10 / (chargeLevel.Value+1), 120);
            {
                this.ShowClickEffect();
            }
        }
    }

    void ShowClickEffect()
    {
    }

    /// <summary>
    /// Lerp clamps lvl / 3 to 1, so levels 3 and 4 behave alike. Speed goes 1, 1.33, 1.67, 2.
    /// Climax duration goes 1, 0.67, 0.33, 0. Finger fps goes 1, 7, 13, 20, after truncation.
    /// </summary>
    void UpdatePlaybackSpeedByChargeLevel()
    {
        int lvl = chargeLevel.Value;

        float minSpeed = 1;
        if (spine != null) spine.timeScale = Mathf.Lerp(minSpeed,2.0f, lvl / 3f);
        Climax.duration = 1.0f - Mathf.Lerp(0.0f, 1.0f, lvl/3f) ;
        finger.framesPerSecond = (int)Mathf.Lerp(1, 20, lvl/3f);

    }
    
    /// <summary>
    /// Handles the Spine event named PlaySound by stopping the current effect and playing the clip
    /// named by the event string with CR and LF trimmed. It is ignored while the finishing voice
    /// plays.
    /// </summary>
    private void Event (TrackEntry entry, Event e) {

        if (e.Data.name == "PlaySound" && !isFinishPlaying)
        {
            SoundManger.Instance._sfxAudioSource.Stop();
            this.playingSoundName = e.String.Trim(new char[]{'\r', '\n'});
            SoundManger.PlaySound(e.String.Trim(new char[]{'\r', '\n'}));
        }

    }
    
    private Spine.Unity.SkeletonAnimation spine;
    private IDisposable slowDown;
    /// <summary>
    /// True from the start of ShowFinishing until its midpoint timer; blocks PlaySound events so
    /// they don't cut off the finishing voice.
    /// </summary>
    private bool isFinishPlaying = false;

    /// <summary>
    /// Counts raw charge-area clicks since the last counted one; reset to 0 each time a click
    /// counts.
    /// </summary>
    private int mouseClicked;
    /// <summary>
    /// True from ShowFinishing until onClick_FinishClose; while set, charge clicks are ignored, the
    /// climax sprite keeps its state, and close acts as the finish close.
    /// </summary>
    private bool isFinishing;
}
