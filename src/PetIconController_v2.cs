/*
 * Controls one pet icon in an NGUI interface, used by many screens in different display modes. A
 * data-driven or raw-value `setupIcon` fills in the portrait, property, rarity, clan, level,
 * border and stars. It then calls `setupMode`, which shows or hides child widgets for the chosen
 * `Mode`; `setupIcon` must run first, because later calls read the stored mode and the labels it
 * seeded. Taps and long presses are passed to the `selected`, `_iconClicked` and `longPressed`
 * delegates, while `IsSelected`, `IsEnabled` and `canSelect` gate the selected look. In battle
 * modes, `SetAttackChargeValue`, `SetSkillCDValue` and `useSkillAnimation` update the charge
 * label, the cooldown display and a spawned skill-ready effect. `addExp` animates the exp bar, and
 * when a level is crossed it restarts itself with the leftover exp.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using GameEngine.Enum;
using GameEngine_Pet;


public class PetIconController_v2 : MonoBehaviour
{
    /// <summary>
    /// `iconClicked` invokes this with `!isSelected`, the state being asked for, and never passes
    /// the third argument, so it arrives as false from that caller.
    /// </summary>
    public delegate void SelectedDelegate(PetIconController_v2 petIcon, bool isSelected, bool isTeamFirstSetting = false);

    /// <summary>
    /// Listener for taps on an icon that has a texture; the listener decides whether to write
    /// `IsSelected`, since `iconClicked` does not change it.
    /// </summary>
    public SelectedDelegate selected;

    public delegate void LongPressDelegate(PetIconController_v2 petIcon);

    /// <summary>
    /// Fired by `iconStartLongPressed` only when a portrait texture is set and no story is showing.
    /// </summary>
    public LongPressDelegate longPressed;

    public delegate void IconClickedDelegate(PetIconController_v2 petIcon);
    /// <summary>
    /// Fired after `selected` on the same tap when both are assigned, so one tap can reach two
    /// listeners and play the click sound twice.
    /// </summary>
    public IconClickedDelegate _iconClicked;


    public UIWidget PetIconWidget;

    /// <summary>
    /// Chosen in `setupIcon` and stored in `_mode`; later `SetSkillCDValue` and `iconClicked`
    /// branch on the stored value, so it must be set before battle updates arrive.
    /// </summary>
    public enum Mode
    {
        Normal,
        Selection,
        BattleResult,
        PetDetailIcon,
        BattleIcon,
        BattleIconPVP,
        CoopBattleRankingIcon,
        CanSummon,
        PetNonSummon,  //still has exp but not summoned
        PetFragmentReward,
        PetKizunaNonSummon,
        SpiritExchange,
        PvpPowerPetPoolMode,
        DeathMatchMode,
        IconOnly,
    }

    public enum PetIconStatus
    {
        Normal,
        Selected,
    }

    /// <summary>
    /// Overwritten by every `setupIcon` call and again by `setupMode` through `DisplayMode`.
    /// </summary>
    [SerializeField] protected Mode _mode;


    public Mode DisplayMode { 
        get{return _mode;}
        set{_mode = value;}
    }

    public UITexture petIconSprite;

    public UITexture _petSkillReadyMask;
    public UISprite bound;
    public UISprite rarity;

    public UISprite property;
    public List<UISprite> starList;

    public UILabel lb_level;

    public UIWidget selectedLayer;

    public AnimatedProgressBar _expBar;
    public UILabel _addExpLabel;

    public UILabel _attackChargeLabel;
    public UILabel _skillCDLabel;
    public UISprite _btnSummon;
    public UILabel _isInUseLabel;
    public UILabel lb_DeathMatchTeam;
    [SerializeField]
    private UISprite type;
    
    public GameObject blackMask;
    public GameObject skillCdGroup;
    public AnimatedProgressBar SkillCDBar;

    public PromptRoot promptRoot;

    public UILabel notSummonedLabel;

    public GameObject leftArrow;
    public GameObject rightArrow;

    [Header("Pet Fragment Icon")] 
    public UIWidget nonSummonModeContainer;
    [Header("Pet Fragment Icon")]
    public UIWidget PetFragmentRewardContainer;
    public UILabel lb_fragmentAmount;
    public UIProgressBar fragmentBar;

    [Header("Spirit Shop Icon")] 
    public UIWidget spiritShopModeContainer;
    public UILabel shopfragmentAmount;
    public UILabel shopprice;

    [Header("Coop Battle Ranking Icon")] 
    public UIWidget _coopBattleRankingContainer;

    /// <summary>
    /// Starts at 1, but the ranking label and sprite only change when the `CoopBattleRanking`
    /// setter runs.
    /// </summary>
    private int _coopBattleRanking = 1;
    public UISprite _rankingIcon;
    public UILabel _playerNameLabel;
    public UILabel _rankingLabel;
    public UILabel _totalDamageLabel;
    public UISprite _damageHoldingSprite;

    public UISprite DamageHoldingSprite{ get { return _damageHoldingSprite; } }
    public UILabel PlayerNameLabel{ get { return _playerNameLabel; } }
    public UILabel TotalDamageLabel { get { return _totalDamageLabel; } }
    /// <summary>
    /// The setter writes the number to the label and picks a medal sprite for 1, 2 or 3. Any other
    /// value, such as 0 or 4, takes the last branch.
    /// </summary>
    public int CoopBattleRanking { 
        get { return _coopBattleRanking; } 
        set { 
            _coopBattleRanking = value; 
            _rankingLabel.text = value.ToString();

            if(value == 1)
            {
                _rankingIcon.spriteName = "UI_LeaderBoard_1st";
            }
            else if(value == 2)
            {
                _rankingIcon.spriteName = "UI_LeaderBoard_2nd";
            }
            else if(value == 3)
            {
                _rankingIcon.spriteName = "UI_LeaderBoard_3rd";
            }
            else
            {
                _rankingIcon.spriteName = "   ";
            }
        }
    }

    public PVPTowerActionBar pvpTowerActionBar;
    public GameObject pvpTowerBlockObj;


    //Pet icon 被選取
    private bool isSelected = true;
    /// <summary>
    /// Taken from the singleton when the field is initialized; `GetPetIcon` asks it for the locally
    /// equipped skin.
    /// </summary>
    private SkinServicesAbstract skinService = SkinServicesSingleton.Instance;

    //無法選擇--表示灰階、無等級，戰鬥畫面顯示CD特用
    private bool isEnabled = true;

    /// <summary>
    /// When true, `GetPetIcon` takes the skin from the skin service of the pet's owner (looked up
    /// by `UserID`), or none if that owner has no service.
    /// </summary>
    public bool IsPvPEnemyIcon { get; set; }
    /// <summary>
    /// When true, `GetPetIcon` drops any skin and shows the base art.
    /// </summary>
    public bool IsFriendIcon { get; set; }

    public GameObject BattleSkillCDObj
    {
        get { return skillCdGroup; }
    }

    [Header("PVP Alert Icon (Character Backpack)")] 
    [SerializeField] protected UIWidget _PVP_Alert_Container;

    public bool IsUserGuideMode;

    [SerializeField] protected bool pvpAlertMode;

    /// <summary>
    /// Mirrors the `isPVPMode` argument from the last data-based `setupIcon`.
    /// </summary>
    public bool IsPVPAlertrMode { get { return pvpAlertMode; } }

    [Header("Effect Prefabs")]
    [SerializeField] protected GameObject skillReadyEffectPrefab;

    [Header("Battle Icon")]
    public GameObject _skillReadyIcon;

    /// <summary>
    /// Last charge value shown; it is the starting number when `SetAttackChargeValue` counts up or
    /// down with a `TextUpdater`.
    /// </summary>
    private int _currentAttackChargeValue;

    private CharacterBaseInfo_v2 petData;

    public CharacterBaseInfo_v2 PetData
    {
        get { return petData; }
    }

    /// <summary>
    /// Compares the exact runtime type, so any object whose type is not exactly
    /// `PetSerializedData_v2`, including a subclass, yields null.
    /// </summary>
    public PetSerializedData_v2 SerializedPetData
    {
        get 
        { 
            if(petData.GetType() == typeof(PetSerializedData_v2))
                return petData as PetSerializedData_v2; 
            return null;
        }
    }


    public bool CanSelect{get { return canSelect; }}

    /// <summary>
    /// Skin priority: the local equipped skin first, then an enemy owner's skin if `IsPvPEnemyIcon`
    /// is set, then none if `IsFriendIcon` is set. An empty id falls back to the base portrait.
    /// When `petData` is set, its `pet_id` and star id replace the arguments; for example, a pet
    /// without `starData` is drawn with star -1.
    /// </summary>
    private Texture2D GetPetIcon(
        string petID,
        int star = -1)
    {
        Texture2D petIconCopy = null;
        // 若有購買造型則 顯示
        string petSkinId = skinService.GetEquipedSkin(petID);

        if (IsPvPEnemyIcon)
        {
            var service = PvPEnemySkinServicesSingleton.Instance.GetPvPEnemySkinService(petData.SerialPetData.UserID);
            if (service != null)
            {
                petSkinId = service.GetEquipedSkin(petID);
            }
            else
            {
                petSkinId = "";
            }
        }

        if (IsFriendIcon)
        {
            petSkinId = "";
        }

        // An empty or null skin id means no skin applies, so the base portrait for the id and star
        // is built instead.
        if (string.IsNullOrEmpty(petSkinId))
        {
            if (petData == null)
            {
                 petIconCopy = AssetsManager.CreatePetIconSpriteWithPetId(
                    petID,
                    star);
            }
            else
            {
                 // The arguments are ignored on this path; the stored pet data decides both the id
                 // and the star.
                 petIconCopy = AssetsManager.CreatePetIconSpriteWithPetId(
                    petData.pet_id,
                    petData.SerialPetData != null && petData.SerialPetData.starData != null ? petData.SerialPetData.starData.ID : -1);
            }

        }
        else
        {
            petIconCopy = AssetsManager.CreatePetIconWithSkinId(petSkinId);
        }

        return petIconCopy;
    }


    /// <summary>
    /// The setter only acts when the value changes. With `canSelect` false, assigning true leaves
    /// `isSelected` false and hides the layer. The field starts as true, so the first `IsSelected =
    /// false` in `setupIcon` does run and hides the layer.
    /// </summary>
    public bool IsSelected
    {
        get { return isSelected; }
        set 
        {
            if (isSelected != value)
            {
                isSelected = value;

                if(!canSelect)
                {
                    selectedLayer.gameObject.SetActive(false);
                    isSelected = false;
                }
                else if (isSelected)
                {
                    // Deactivating first puts the layer through a disable and enable cycle even if
                    // it was already active, so its components' `OnEnable` runs again.
                    selectedLayer.gameObject.SetActive(false);
                    selectedLayer.gameObject.SetActive(true);
                    if(blackMask != null)
                        blackMask.SetActive(false);
                }
                else
                {
                    selectedLayer.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Changes `canSelect` together with the gray tint. Any later `unlockSelectMode` call, such as
    /// the one in `setupMode`, overwrites `canSelect` without touching the tint.
    /// </summary>
    public bool IsEnabled
    {
        get { return isEnabled; }
        set
        {
            if (isEnabled != value)
            {
                isEnabled = value;

                if (isEnabled)
                {
                    canSelect = true;
                    petIconSprite.color = Color.white;                  
                }
                else
                {
                    canSelect = false;
                    petIconSprite.color = Color.gray;                  


                }
            }
        }
    }

    private int starLimit = 8;
    private int qualityLimit = 9;

    private int currentStar = -1;
    private int currentQuality = -1;

    /// <summary>
    /// The hash depends only on `defaultDepth`, so it changes if `defaultDepth` is edited while the
    /// icon is held as a key.
    /// </summary>
    public override int GetHashCode()
    {
        return defaultDepth.GetHashCode();
    }


    public int Tag;
    public int defaultDepth;

    /// <summary>
    /// The serialized default is 0, and 0 also passes the test, so every icon with a non-negative
    /// `defaultDepth` is re-layered on wake.
    /// </summary>
    private void Awake()
    {
        if (defaultDepth >= 0)
        {
            setDepth(defaultDepth);

        }

    }

    private UIWidget _widget;
    /// <summary>
    /// Lazily caches the `UIWidget` on this GameObject; the star layout and `setDepth` read its
    /// size and depth.
    /// </summary>
    public UIWidget widget
    {
        get
        {
            if(_widget == null)
                _widget = this.GetComponent<UIWidget>();
            
            return _widget;
        }
    }

    /// <summary>
    /// Needs `promptRoot` and `petData` to be set. The prompt is configured and checked first, and
    /// the `UITable` is then repositioned so that changed prompt children are laid out again. The
    /// table lookup is cached after the first find.
    /// </summary>
    public void CheckPrompt()
    {
        promptRoot.setupProperty(petData.pet_id, PromptInspector.PromptType.None);
        promptRoot.checkPrompt(true);
        
        if (promptRootUITable==null)
        {
            promptRootUITable = promptRoot.GetComponent<UITable>();
        }
        
        if (promptRootUITable != null)
        {
            promptRootUITable.Reposition();
        }
    }

    private UITable promptRootUITable;

    /// <summary>
    /// Event rarity gets a 51-wide badge and keeps its height, while every other value gets 30x30.
    /// A value outside the switch is resized but keeps its old sprite name.
    /// </summary>
    public void SetRarity(Rarity rarityType)
    {
        if (rarity != null)
        {
            rarity.keepAspectRatio = UIWidget.AspectRatioSource.Free;
            rarity.width = (rarityType == Rarity.Event ? 51 : 30);
            rarity.height = (rarityType == Rarity.Event ? rarity.height : 30);
            switch (rarityType)
            {
                case Rarity.N:
                    rarity.spriteName = "CharacterIcon_N";
                    break;
                case Rarity.R:
                    rarity.spriteName = "CharacterIcon_R";
                    break;
                case Rarity.SR:
                    rarity.spriteName = "CharacterIcon_SR";
                    break;
                case Rarity.SSR:
                    rarity.spriteName = "CharacterIcon_SSR";
                    break;
                case Rarity.SSR_Plus:
                    rarity.spriteName = "CharacterIcon_SSR+";
                    break;
                case Rarity.Event:
                    rarity.spriteName = "CharacterIcon_Event";
                    break;
            }
        }
    }

    /// <summary>
    /// With non-null data, it sets portrait, property, level, selection, rarity and clan; then
    /// fields only serialized pets have; then per-mode extras; then `setupMode`, prompts, PVP tower
    /// widgets and the `IconOnly` trimming. With null data, it blanks the icon. The summon button
    /// is removed in battle modes either way.
    /// </summary>
    public virtual void setupIcon(CharacterBaseInfo_v2 petData, Mode mode = Mode.Normal, bool isPVPMode = false, bool isCheckPrompt = true , bool isPVPTowerMode = false)
    {
        if (petData != null)
        {
            _mode = mode;
            
            this.petData = petData;

            if (petIconSprite != null)
            {
                petIconSprite.mainTexture = GetPetIcon(
                    petData.pet_id,
                    petData.SerialPetData != null && petData.SerialPetData.starData != null ? petData.SerialPetData.starData.ID : -1);
            }
            
            property.spriteName = GetPropertySpriteName(
                petData.PropertyList.Count > 0 ? petData.PropertyList[0].ID : (int)BlockType.Fire);
            
            lb_level.gameObject.SetActive(false);
            
            // Clears selection before `setupMode`, so a reused icon does not keep the previous
            // pet's highlight.
            IsSelected = false;

            SetRarity(this.petData.rarity);

            if (petData != null && type != null)
            {
                // Takes the first clan, passing `PetClan.Get(0)` as the fallback to `At`.
                PetClan petClan = petData.ClanList.At(0, PetClan.Get(0));
                type.spriteName = Utility.getClanSpriteName(petClan.ID);
            }
            
            if (this.petData.GetType() == typeof(PetSerializedData_v2))
            {
                PetSerializedData_v2 petSerializedData = (PetSerializedData_v2)this.petData;
                // The level label is turned on for every mode except these five; it was hidden a
                // few lines above for non-serialized pets.
                if (mode != Mode.PetDetailIcon && mode != Mode.BattleIcon && mode !=Mode.PetNonSummon && mode != Mode.PetFragmentReward && mode != Mode.BattleIconPVP)
                {
                    lb_level.gameObject.SetActive(true);
                }
                lb_level.text = "Lv." + SerializedPetData.LvDisplayString;

                if(SerializedPetData.starData != null && SerializedPetData.starData.ID != -1)
                {
                    // Star ids are zero-based here: id 2 draws 3 stars, and id -1 draws none
                    // because `createStar` is skipped.
                    createStar(SerializedPetData.starData.ID + 1);
                }

                // The border sprite index is the quality id plus one, for example id 0 gives
                // `CharacterIcon_Border_Lv1`.
                bound.spriteName = "CharacterIcon_Border_Lv" + (SerializedPetData.QualityData.Id + 1);
                // `BattleIcon` seeds `_skillCDLabel` with the first active skill's cd.
                // `SetSkillCDValue` later parses this text as an integer, so this label must hold
                // a number before battle updates arrive.
                if (mode == Mode.BattleIcon)
                {
                    skillCdGroup.SetActive(false);
                    SkillCDBar.gameObject.SetActive(false);
                    if (petSerializedData.ActiveSkills.Count > 0)
                    {
                        GameEngine_Pet.Skill.SkillInfo_v2 skill = petSerializedData.ActiveSkills[0];

                        _skillCDLabel.text = skill.cd.ToString();

                        skillCdGroup.SetActive(true);
                    }

                }
                else if (mode == Mode.BattleIconPVP)
                {
                    skillCdGroup.SetActive(false);
                    SkillCDBar.gameObject.SetActive(false);
                    if (petSerializedData.ActiveSkills.Count > 0)
                    {
                        SkillCDBar.gameObject.SetActive(true);
                    }
                }

            }
            if (mode != Mode.CoopBattleRankingIcon)
            {

                // Unsummoned pets show collected spirit against the amount needed: starSoul 30 and
                // needed 50 gives the label `30/50` in the second colour and a bar value of 0.6.
                // The border uses the top quality index.
                if (mode == Mode.PetNonSummon)
                {
                    float starSoul = this.petData.starSoul;
                    int petSpiritNeeded = ServerSettingManager.Instance.dict_AllPetRaritySettings[petData.rarity][-1].PetSpiritNeeded;
                    // The bracketed hex codes are NGUI colour tags: the first colour is used when
                    // enough spirit is held, the second otherwise, and `[-]` ends the colour.
                    lb_fragmentAmount.text = "[" + (starSoul >= petSpiritNeeded ? "B6FF00FF" : "FF0000FF") + "]" + (int)starSoul + "[-]/" + petSpiritNeeded;
                    fragmentBar.value = starSoul/petSpiritNeeded;
                    bound.spriteName = "CharacterIcon_Border_Lv" + (ServerSettingManager.Instance.pet_quality_limit +1);
                }
                else if (mode == Mode.PetDetailIcon)
                {

                    // Pets with star id -1, or with no serialized data at all, get the top-quality
                    // border in the detail view; others keep the border set above.
                    if (SerializedPetData != null && SerializedPetData.starData != null)
                    {
                        if (SerializedPetData.starData.ID == -1)
                        {
                            bound.spriteName = "CharacterIcon_Border_Lv" + (ServerSettingManager.Instance.pet_quality_limit + 1);
                        }
                    }
                    else
                    {
                        bound.spriteName = "CharacterIcon_Border_Lv" + (ServerSettingManager.Instance.pet_quality_limit + 1);
                    }
                    if (_attackChargeLabel != null)
                    {
                        _attackChargeLabel.gameObject.SetActive(false);
                    }
                }
                else if (mode == Mode.SpiritExchange)
                {
                    shopfragmentAmount.text = petData.starSoul.ToString();
                    if (PetData.collectType == CollectType.Summon)
                    {
                        shopprice.text = ServerSettingManager.Instance.dict_SummonPetSpiritRecycle[petData.rarity].ToString();
                    }
                    else
                    {
                        shopprice.text = ServerSettingManager.Instance.dict_EventPetSpiritRecycle[petData.rarity].ToString();
                    }
                    clearStarList();
                }
                
            }

            // The fragment container is shown only in `PetFragmentReward` mode, which also
            // replaces the border set earlier.
            if (PetFragmentRewardContainer != null)
            {
                if (mode == Mode.PetFragmentReward)
                {
                    PetFragmentRewardContainer.gameObject.SetActive(true);
                    bound.spriteName = "PuzzleBorder_Pet";

                }
                else
                {
                    PetFragmentRewardContainer.gameObject.SetActive(false);
                }
            }

            // Runs after the block above, so its widget toggles take precedence over earlier ones.
            setupMode(mode);
            
            if (promptRoot != null)
            {
                // Prompts are shown only in `CanSummon`, `Normal` and `Selection` modes, and only
                // outside PVP.
                if ((mode == Mode.CanSummon || mode == Mode.Normal || mode == Mode.Selection) && !isPVPMode) 
                {
                
                    promptRoot.gameObject.SetActive(true);
                    if (isCheckPrompt)
                    {
                        CheckPrompt();    
                    }
                }
                else
                {
                    promptRoot.gameObject.SetActive(false);
                }
            }



            // `createStar` only ran when star data exists, so stars left over from a previously
            // shown pet are hidden here.
            if (petData == null || petData.SerialPetData == null || petData.SerialPetData.starData == null || petData.SerialPetData.starData.ID < 0)
            {
                foreach (var uiSprite in starList)
                {
                    uiSprite.gameObject.SetActive(false);
                }
            }

            this.pvpAlertMode = isPVPMode;

            // The action bar and block layer are loaded from `Resources` the first time and reused
            // afterwards. This path needs `PVPTowerManager.instance` and the pet's
            // `SerialPetData`.
            if (isPVPTowerMode){
                if (pvpTowerActionBar == null)
                {
                    GameObject _pvpTowerActionBar = Instantiate(Resources.Load("Prefabs/PVPTower/PVPTowerActionBar"), this.transform) as GameObject;
                    pvpTowerActionBar = _pvpTowerActionBar.GetComponent<PVPTowerActionBar>();
                    pvpTowerActionBar.transform.localPosition = new Vector3(0f, -60f, 0f);
                    pvpTowerActionBar.transform.localScale = new Vector3(0.7f, 0.7f, 1f);

                    
                } 
                else
				{
                    pvpTowerActionBar.gameObject.SetActive(true);
				}

                int apValue = PVPTowerManager.instance.GetTargetPetActionPoint(petData.SerialPetData.SerialId);
                pvpTowerActionBar.Setup(apValue, PVPTowerManager.instance.petMaxActionPoint);

                if (pvpTowerBlockObj == null)
                {
                    pvpTowerBlockObj = Instantiate(Resources.Load("Prefabs/PVPTower/PVPTowerPetBlockLayer"), this.transform) as GameObject;
                }

                // The block layer covers pets that `PetCanJoinTeam` rejects.
                pvpTowerBlockObj.SetActive(!PVPTowerManager.instance.PetCanJoinTeam(petData.SerialPetData.SerialId));
                

            }



            // `IconOnly` keeps just the portrait, hiding every decoration that `setupMode` had
            // turned back on, and destroys the stars.
            if(mode == Mode.IconOnly)
            {
                property.gameObject.SetActive(false);
                bound.gameObject.SetActive(false);
                lb_level.gameObject.SetActive(false);
                selectedLayer.gameObject.SetActive(false);
                _addExpLabel.gameObject.SetActive(false);
                _expBar.gameObject.SetActive(false);
                _attackChargeLabel.gameObject.SetActive(false);
                rarity.gameObject.SetActive(false);
                activateInUseLabel(false);
                if (_btnSummon != null)
                {
                    _btnSummon.gameObject.SetActive(false);
                }
                clearStarList();
            }
        }
        else
        {
            // Null data blanks the icon, which also makes `iconClicked` play the blocked sound and
            // `iconStartLongPressed` do nothing.
            petIconSprite.mainTexture = null;
            property.gameObject.SetActive(false);
            bound.gameObject.SetActive(false);
            lb_level.gameObject.SetActive(false);
            selectedLayer.gameObject.SetActive(false);
            _addExpLabel.gameObject.SetActive(false);
            _expBar.gameObject.SetActive(false);
            _attackChargeLabel.gameObject.SetActive(false);
            rarity.gameObject.SetActive(false);
            activateInUseLabel(false);
            type.gameObject.SetActive(false);
            if (_btnSummon != null)
            {
                _btnSummon.gameObject.SetActive(false);
            }
            clearStarList();
        }

        // `DestroyImmediate` removes the summon button within this frame, so the `_btnSummon !=
        // null` checks elsewhere see it as gone. This also runs for null data.
        if (mode == Mode.BattleIcon || mode == Mode.BattleIconPVP || 
		    mode == Mode.CoopBattleRankingIcon)
        {
            if(_btnSummon != null)
                DestroyImmediate(_btnSummon.gameObject);
        }
    }

    /// <summary>
    /// Builds the icon from raw values without needing `petData`. The clan is only updated if
    /// `petData` remains from an earlier data-based call. `createStar(star + 1)` with star -1 asks
    /// for 0 stars, which hides every existing star sprite.
    /// </summary>
    public virtual void setupIcon(string petId, int level, int star, int quality, int propertyId, int rarity, Mode mode = Mode.Normal, bool isPVPMode = false)
    {
        _mode = mode;
        if (petIconSprite != null)
        {
            petIconSprite.mainTexture = GetPetIcon(
                petId,
                star);

        }
        property.spriteName = GetPropertySpriteName(
                propertyId);

        lb_level.text = level.ToString();
        
        IsSelected = false;

        SetRarity((Rarity)rarity);
        createStar(star + 1);

        bound.spriteName = "CharacterIcon_Border_Lv" + (quality + 1);
        if (petData != null && type != null)
        {
            PetClan petClan = petData.ClanList.At(0, PetClan.Get(0));
            type.spriteName = Utility.getClanSpriteName(petClan.ID);
        }

        setupMode(mode);

        lb_level.gameObject.SetActive(true);
    }

    /// <summary>
    /// Common part first: the property and border come back and `blackMask` is hidden. Modes
    /// without a case here, such as `IconOnly`, get only this common part.
    /// </summary>
    protected void setupMode(Mode mode)
    {
        DisplayMode = mode;
        property.gameObject.SetActive(true);
        bound.gameObject.SetActive(true);
        if(blackMask != null)
        {
            blackMask.gameObject.SetActive(false);
        }
        switch (mode)
        {
            case Mode.Normal:
            case Mode.PvpPowerPetPoolMode:  //這兩個mode沒指定 就會用到else 所以也沒有差
            case Mode.DeathMatchMode:
                {
                    unlockSelectMode(false);

                    // The assignment chains right to left: `isDeathMatchTeamPet` becomes false,
                    // then `IsSelected` is set from that false.
                    IsSelected = isDeathMatchTeamPet = false;

                    selectedLayer.gameObject.SetActive(false);
                    _addExpLabel.gameObject.SetActive(false);
                    _expBar.gameObject.SetActive(false);
                    if (_btnSummon != null)
                    {
                        _btnSummon.gameObject.SetActive(false);
                    }
                    bool activeInUseLabel = false;
                    if (PetData != null && PetData.SerialPetData != null)
                    {
                        activeInUseLabel = PetData.SerialPetData.IsTeamPet;

                        if (mode == Mode.DeathMatchMode)
                        {
                            int matchTeam = 0;
                            // `IsPetInTeam` reports the team index through `matchTeam`, which
                            // picks the localization key, for example `DeathMatch_Team2`.
                            isDeathMatchTeamPet = DeathMatchManager.instance.IsPetInTeam(PetData.SerialPetData, ref matchTeam);
                            if (lb_DeathMatchTeam != null)
                            {
                                lb_DeathMatchTeam.gameObject.SetActive(isDeathMatchTeamPet);
                                if (isDeathMatchTeamPet)
                                {
                                    lb_DeathMatchTeam.text = Localization.Get("DeathMatch_Team" + matchTeam);
                                }
                            }
                        }
                    }
                    // Must follow the death-match check, because `activateInUseLabel` reads
                    // `isDeathMatchTeamPet` to set `blackMask`.
                    activateInUseLabel(activeInUseLabel);
                    break;
                }
            case Mode.Selection:
                {
                    // `Selection` is one of only two modes here that allow selection; the other is
                    // `BattleIcon`.
                    unlockSelectMode(true);
                    IsSelected = false;

                    selectedLayer.gameObject.SetActive(false);
                    _addExpLabel.gameObject.SetActive(false);
                    _expBar.gameObject.SetActive(false);
                    if (_btnSummon != null)
                    {
                        _btnSummon.gameObject.SetActive(false);
                    }
                    bool activeInUseLabel = false;
                    if (PetData != null && PetData.SerialPetData != null)
                    {
                        activeInUseLabel = PetData.SerialPetData.IsTeamPet;
                    }
                    activateInUseLabel(activeInUseLabel);
                    break;
                }
            case Mode.BattleResult:
                {
                    unlockSelectMode(false);
                    IsSelected = false;

                    selectedLayer.gameObject.SetActive(false);
                    _addExpLabel.gameObject.SetActive(true);
                    _expBar.gameObject.SetActive(true);
                    // Requires serialized data. Progress is `levelEXP / nextLevelEXPLimit`, for
                    // example 250/1000 gives 0.25, set with a zero duration.
                    _expBar.setProgress(SerializedPetData.levelEXP / (float)SerializedPetData.nextLevelEXPLimit, 0.0f);
                    if (_btnSummon != null)
                    {
                        _btnSummon.gameObject.SetActive(false);
                    }
                    activateInUseLabel(false);
                    break;
                }
            case Mode.PetDetailIcon:
                {
                    unlockSelectMode(false);

                    IsSelected = false;

                    selectedLayer.gameObject.SetActive(false);
                    _addExpLabel.gameObject.SetActive(false);
                    _expBar.gameObject.SetActive(false);
                    if (_btnSummon != null)
                    {
                        _btnSummon.gameObject.SetActive(false);
                    }
                    activateInUseLabel(false);
                    break;
                }
            case Mode.BattleIcon:
                {
                    // Selection is allowed, and the charge label is coloured by the first
                    // property. The pet must have at least one property, because `PropertyList[0]`
                    // is read directly.
                    unlockSelectMode(true);
                    IsSelected = false;

                    selectedLayer.gameObject.SetActive(false);
                    _addExpLabel.gameObject.SetActive(false);
                    _expBar.gameObject.SetActive(false);

                    lb_level.gameObject.SetActive(false);
                    _attackChargeLabel.gameObject.SetActive(true);
                    activateInUseLabel(false);

                    if (_btnSummon != null)
                    {
                        _btnSummon.gameObject.SetActive(false);
                    }
                    int propertyId = petData.PropertyList[0].ID;
                    SetColor(propertyId);

                    break;
                }
            case Mode.CoopBattleRankingIcon:
                {
                    lb_level.gameObject.SetActive(false);
                    _coopBattleRankingContainer.gameObject.SetActive(true);
                    activateInUseLabel(false);
                    break;
                }
            // Unlike the other cases, `_btnSummon` is used here without a null check, so
            // `CanSummon` needs the button assigned and not yet destroyed by a battle-mode setup.
            case Mode.CanSummon:
                unlockSelectMode(false);
                IsSelected = false;

                selectedLayer.gameObject.SetActive(false);
                _addExpLabel.gameObject.SetActive(false);
                _expBar.gameObject.SetActive(false);

                _btnSummon.gameObject.SetActive(true);
                lb_level.gameObject.SetActive(false);

                activateInUseLabel(false);
                break;
            case Mode.PetNonSummon:
                {
                    unlockSelectMode(false);
                    IsSelected = false;

                    selectedLayer.gameObject.SetActive(false);
                    _addExpLabel.gameObject.SetActive(false);
                    _expBar.gameObject.SetActive(false);
                    nonSummonModeContainer.gameObject.SetActive(true);

                    if (_btnSummon != null)
                    {
                        _btnSummon.gameObject.SetActive(false);
                    }
                    activateInUseLabel(false);
                    break;
                };
            // Hides more than the other modes, including the level, rarity, property and clan
            // type, leaving mainly the portrait and border.
            case Mode.PetKizunaNonSummon:
            {
                unlockSelectMode(false);
                IsSelected = false;

                lb_level.gameObject.SetActive(false);
                rarity.gameObject.SetActive(false);
                property.gameObject.SetActive(false);
                selectedLayer.gameObject.SetActive(false);
                _addExpLabel.gameObject.SetActive(false);
                _expBar.gameObject.SetActive(false);
                nonSummonModeContainer.gameObject.SetActive(false);

                if (_btnSummon != null)
                {
                    _btnSummon.gameObject.SetActive(false);
                }
                activateInUseLabel(false);
                type.gameObject.SetActive(false);
                break;
            };
            case Mode.BattleIconPVP:
                {
                    activateInUseLabel(false);
                    break;
                };
            case Mode.PetFragmentReward:
                {
                    activateInUseLabel(false);

                    // Disables the star renderers instead of deactivating their objects, so a
                    // later `createStar` that reactivates them still leaves them invisible until
                    // re-enabled.
                    foreach (var uiSprite in starList)
                    {
                        uiSprite.enabled = false;
                    }
                    break;
                };
            case Mode.SpiritExchange:
                {
                    unlockSelectMode(false);
                    IsSelected = false;

                    lb_level.gameObject.SetActive(false);
                    selectedLayer.gameObject.SetActive(false);
                    _addExpLabel.gameObject.SetActive(false);
                    _expBar.gameObject.SetActive(false);
                    spiritShopModeContainer.gameObject.SetActive(true);
                    if (_btnSummon != null)
                    {
                        _btnSummon.gameObject.SetActive(false);
                    }
                    activateInUseLabel(false);
                    break;
                }
        }
    }

    /// <summary>
    /// Sets both the charge-label colour and the property sprite from one rune type.
    /// </summary>
    public void SetProperty(BlockType rune){
        SetColor((int)rune);
        property.spriteName = Pet.GetPropertySpriteName(
                            rune);
    }

    /// <summary>
    /// Keeps the label's current alpha by scaling it to a byte: alpha 0.5 gives 127.5, which
    /// `Convert.ToByte` rounds to 128. A rune id outside these cases leaves the colour as it was.
    /// </summary>
    public void SetColor(int rune)
    {
        switch (rune)
        {
            case (int)BlockType.Fire:   //Red Color
				_attackChargeLabel.color = new Color32(255, 75, 0, Convert.ToByte(_attackChargeLabel.color.a*255f));

                break;
			case (int)BlockType.Water:   //blue Color
				_attackChargeLabel.color = new Color32(0, 196, 255, Convert.ToByte(_attackChargeLabel.color.a*255f));

                break;
			case (int)BlockType.Wood:    //green color
				_attackChargeLabel.color = new Color32(174, 255, 0, Convert.ToByte(_attackChargeLabel.color.a*255f));

                break;
			case (int)BlockType.Light:  //yellow color
				_attackChargeLabel.color = new Color32(255, 204, 0, Convert.ToByte(_attackChargeLabel.color.a*255f));

                break;
			case (int)BlockType.Dark:  //purple color
				_attackChargeLabel.color = new Color32(255, 114, 240, Convert.ToByte(_attackChargeLabel.color.a*255f));

                break;
            
        }
    }

    /// <summary>
    /// With animation, each call adds a new `TextUpdater` that counts from the previous value over
    /// 0.3s. Otherwise the text is set at once with a space on each side.
    /// </summary>
    public void SetAttackChargeValue(int value, bool animation)
    {
        
        if (animation)
        {
            var updater = this.gameObject.AddComponent<TextUpdater>();
            updater.Set(this._attackChargeLabel, this._currentAttackChargeValue, value, 0.3f, "N0");
        }
        else
        {
            _attackChargeLabel.text = string.Format(" {0} ",value.ToString());
        }
        


        this._currentAttackChargeValue = value;


        // When the value reaches 0 while the label is visible, it fades out after a 0.3s delay,
        // matching the count-down. A positive value restores full opacity, and a negative value
        // changes nothing here.
        if (this._currentAttackChargeValue == 0 && _attackChargeLabel.color.a != 0f)
        {
            var tween = TweenAlpha.Begin(this._attackChargeLabel.gameObject, 0.1f, 0f);
            tween.delay = 0.3f;
        }
        else if (this._currentAttackChargeValue > 0)
        {
            _attackChargeLabel.alpha = 1;
        }

    }
    /// <summary>
    /// Does nothing in guide mode. In `BattleIcon` mode the label must already hold an integer from
    /// `setupIcon`, or `int.Parse` throws. In `BattleIconPVP` mode only the bar is updated, and
    /// only while `setupIcon` has activated it.
    /// </summary>
    public void SetSkillCDValue(int cd, int max)
    {
        if (IsUserGuideMode)
            return;

        if (_mode == Mode.BattleIcon)
        {
            int originalCd = int.Parse(_skillCDLabel.text);

            _skillCDLabel.text = cd.ToString();
            

            // At cd 0 or less the skill is ready: the effect and its sound are created once, and
            // the effect is hidden 4s later. The bounce only starts if the ready mask was not
            // already showing, so repeated ready updates do not bounce again.
            if (cd <= 0)
            {
                
                if (_skillReadyIcon == null)
                {
                    _skillReadyIcon = Instantiate(skillReadyEffectPrefab);
                    _skillReadyIcon.transform.parent = gameObject.transform;
                    _skillReadyIcon.transform.localScale = new Vector3(0.88f, -0.83f, 1f);
                    _skillReadyIcon.transform.localPosition = new Vector3(12.4f, -5.4f, 0);
                    
                    Utility.ResetRenderOrder(_skillReadyIcon, 10);
                    SoundManger.PlaySound(SoundManger.SoundEffectType.battle_skill_ready);
                }

                AudioSource audio = _skillReadyIcon.GetComponentInChildren<AudioSource>();
                if (audio != null)
                {
                    audio.volume = (Config.CurrentSetting[ConfigKey.kLocalSettingSFX].AsFloat);
                }

                Invoke("hideEffect",4f);

                if (!_petSkillReadyMask.gameObject.activeSelf)
                {
                    var bounce = NGUITools.AddMissingComponent<PetIconBounce>(gameObject);
                    bounce.hasSkill = true;
                    bounce.Bounce();
                }
                 

                _petSkillReadyMask.gameObject.SetActive(true);
                skillCdGroup.SetActive(false);
            }
            else
            {
                // A positive cd removes the ready effect and mask; the cd group reappears only
                // when the bounce's `whenGround` callback runs.
                if (_skillReadyIcon != null)
                {
                    Destroy(_skillReadyIcon);
                }
                
                _petSkillReadyMask.gameObject.SetActive(false);

                PetIconBounce bounce2 = NGUITools.AddMissingComponent<PetIconBounce>(gameObject);
                bounce2.hasSkill = false;
                bounce2.whenGround = () =>
                {
                    skillCdGroup.SetActive(true);
                };
            }
        }
        else if (_mode == Mode.BattleIconPVP)
        {
            var originalCd = SkillCDBar.getProgress();

            if (SkillCDBar.gameObject.activeSelf)
            {
                // Charge fraction is `(max - cd) / max`, clamped to 0..1: max 4 and cd 1 gives
                // 0.75, animated over 0.25s, while cd 4 gives 0 and is set instantly.
                float changToValue = Mathf.Clamp01((max - cd)/(float)max);

                // At full charge the ready sound plays on every such call, unlike `BattleIcon`
                // mode, where it plays only when the effect is first created.
                if (changToValue == 1f)
                {
                    SkillCDBar.setProgress(changToValue, 0.25f);
                    if (this._skillReadyIcon == null)
                    {
                        _skillReadyIcon = Instantiate(skillReadyEffectPrefab);
                        _skillReadyIcon.transform.parent = gameObject.transform;
                        _skillReadyIcon.transform.localScale = new Vector3(0.1f, 0.1f, 1f);
                        _skillReadyIcon.transform.localPosition = new Vector3(0f, 0f, 0f);

                        Utility.ResetRenderOrder(_skillReadyIcon, 10);
                    }

                    AudioSource audio = _skillReadyIcon.GetComponentInChildren<AudioSource>();
                    if (audio != null)
                    {
                        audio.volume = (Config.CurrentSetting[ConfigKey.kLocalSettingSFX].AsFloat);
                    }

                    SoundManger.PlaySound(SoundManger.SoundEffectType.battle_skill_ready);
                    _petSkillReadyMask.gameObject.SetActive(true);

                    if (this._petSkillReadyMask.gameObject.GetComponent<TweenAlpha>() != null)
                    {
                        this._petSkillReadyMask.gameObject.GetComponent<TweenAlpha>().enabled = true;
                    }

                }
                else
                {
                    if (_skillReadyIcon != null)
                    {
                        Destroy(_skillReadyIcon);
                    }
                    _petSkillReadyMask.gameObject.SetActive(false);

                    if (changToValue == 0f)
                    {
                        SkillCDBar.setProgress(changToValue, 0f);
                    }
                    else
                    {
                        SkillCDBar.setProgress(changToValue, 0.25f);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Called by its string name through `Invoke` in `SetSkillCDValue`, so the name is referenced
    /// as text.
    /// </summary>
    [Beebyte.Obfuscator.SkipRename]
    private void hideEffect()
    {
        if (this._skillReadyIcon != null)
        {
            this._skillReadyIcon.SetActive(false);
        }
    }

    /// <summary>
    /// Coroutine that shows the ready mask, with a bounce if the mask was not already showing, plus
    /// an effect loaded from `Resources` if none exists. After 2s it destroys the effect, hides the
    /// mask and sets the bounce component's `hasSkill` to false.
    /// </summary>
    public System.Collections.IEnumerator useSkillAnimation()
    {
        if (_skillReadyIcon == null)
        {
            _skillReadyIcon = GameObject.Instantiate(Resources.Load("Prefabs/Other/SkillReadyIcon") as GameObject) as GameObject;
            _skillReadyIcon.transform.parent = gameObject.transform;
            _skillReadyIcon.transform.localScale = new Vector3(0.88f, -0.83f, 1f);
            _skillReadyIcon.transform.localPosition = new Vector3(12.4f, -5.4f, 0);
            Utility.ResetRenderOrder(_skillReadyIcon, 1);
        }

        AudioSource audio = _skillReadyIcon.GetComponentInChildren<AudioSource>();
        if (audio != null)
        {
            audio.volume = (Config.CurrentSetting[ConfigKey.kLocalSettingSFX].AsFloat);
        }

        if (!_petSkillReadyMask.gameObject.activeSelf)
        {
            var bounce = NGUITools.AddMissingComponent<PetIconBounce>(gameObject);
            bounce.hasSkill = true;
            bounce.Bounce();
        }
        
        _petSkillReadyMask.gameObject.SetActive(true);


        yield return new WaitForSeconds(2.0f);
        if (_skillReadyIcon != null)
        {
            Destroy(_skillReadyIcon);
        }
        _petSkillReadyMask.gameObject.SetActive(false);


        var bounce2 = NGUITools.AddMissingComponent<PetIconBounce>(gameObject);
        bounce2.hasSkill = false;

        yield return null;
    }

    /// <summary>
    /// With no texture, the tap only gives blocked feedback and stops. Otherwise `selected` and
    /// then `_iconClicked` are each called if assigned, each with its own sound and, in `Normal`,
    /// `PetNonSummon` and `BattleIcon` modes, a press animation.
    /// </summary>
    public void iconClicked()
    {
        if (petIconSprite.mainTexture == null)
        {
            SoundManger.PlaySound(SoundManger.SoundEffectType.btn_blocked);
            if (_mode == Mode.Normal || _mode == Mode.PetNonSummon || _mode == Mode.BattleIcon)
            {
                StartCoroutine(clickAnimation());
            }

            return;
        }


        if (selected != null)
        {
            SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
            if (_mode == Mode.Normal || _mode == Mode.PetNonSummon || _mode == Mode.BattleIcon)
            {
                StartCoroutine(clickAnimation());
            }
            selected(this, !isSelected);
        }

        if (_iconClicked != null)
        {
            SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
            if (_mode == Mode.Normal || _mode == Mode.PetNonSummon || _mode == Mode.BattleIcon)
            {
                StartCoroutine(clickAnimation());
            }
            _iconClicked(this); // for Pvp Team Member icon recycling (Slot pop up)
        }
    }

    /// <summary>
    /// Shrinks to 0.8 over 0.08s, and the tween's callback `resetIcon` scales back to 1 over 0.05s.
    /// The coroutine itself ends immediately.
    /// </summary>
    private IEnumerator clickAnimation()
    {
        CommonMethod.scaleTo(gameObject, new Vector3(0.8f, 0.8f, 1.0f), 0.08f, 0.0f, UITweener.Style.Once, UITweener.Method.Linear, new EventDelegate.Callback(this.resetIcon));
        yield break;
    }

    private void resetIcon()
    {
        CommonMethod.scaleTo(base.gameObject, Vector3.one, 0.05f, 0.0f, UITweener.Style.Once, UITweener.Method.Linear, null);
    }

    public void iconStartLongPressed()
    {
        if(petIconSprite.mainTexture == null)
        {
            return;
        }
        if (StoryPlayer.isShow)
            return;

        if (longPressed != null)
        {
            
            longPressed(this);
        }
        
    }

    /// <summary>
    /// The label shows the total gained, while the bar animation may run through several levels.
    /// </summary>
    public void addExp(int exp)
    {
        _addExpLabel.text = "EXP+" + exp;
        StartCoroutine(addExpAnimation(exp)); 
    }

    /// <summary>
    /// At max level it only refreshes the icon. If exp passes the level limit, the bar fills, the
    /// level rises and the leftover runs again; for example levelEXP 800, limit 1000 and exp 500
    /// adds 200 and restarts with 300. Exp that exactly reaches the limit takes the else branch.
    /// The pet data is changed in place.
    /// </summary>
    private IEnumerator addExpAnimation(int exp)
    {
        if (SerializedPetData != null)
        {
            if (SerializedPetData.currentLv == SerializedPetData.maxLv)
            {
                setupIcon(PetData);
                yield break;
            }

            _addExpLabel.gameObject.SetActive(true);
            
            float animDuration = 0.5f;
            long remEXP = SerializedPetData.levelEXP + exp;

            
            if (remEXP > SerializedPetData.nextLevelEXPLimit)
            {
                int newExp = (int)(remEXP - SerializedPetData.nextLevelEXPLimit);
                
                //直接填滿
                float duration = (1.0f - _expBar.getProgress())*animDuration;

                _expBar.setProgress(1.0f, duration);
                SerializedPetData.EXP += (SerializedPetData.nextLevelEXPLimit-SerializedPetData.levelEXP);

                SerializedPetData.currentLv++;
                
                yield return new WaitForSeconds(animDuration);
                
                // Reloads the icon in `Normal` mode so the level label shows the new level before
                // it pops.
                setupIcon(PetData); //reload data

                TweenScale.Begin(lb_level.gameObject, 0.1f, new Vector3(1.5f, 1.5f, 1.5f));
                yield return new WaitForSeconds(0.1f);
                TweenScale.Begin(lb_level.gameObject, 0.1f, Vector3.one);

                StartCoroutine(addExpAnimation(newExp));
            }
            else
            {
                SerializedPetData.EXP += exp;
                
                // Bar duration scales with the target fraction, for example 0.5 takes 0.25s; the
                // label then fades and moves up 60 units.
                float percentage = SerializedPetData.levelEXP / (float)SerializedPetData.nextLevelEXPLimit;
                _expBar.setProgress(percentage, animDuration * percentage);
                
                yield return new WaitForSeconds(animDuration * 2);
                TweenAlpha.Begin(_addExpLabel.gameObject, 0.4f, 0.0f);

                TweenPosition.Begin(_addExpLabel.gameObject, 0.4f, new Vector3(0f, 60f, 0f)); 
            }
        }


    }

    /// <summary>
    /// False by default; written by `unlockSelectMode` (from `setupMode`) and by `IsEnabled`, and
    /// read by `IsSelected`.
    /// </summary>
    bool canSelect = false;



    public bool isSelectMode = false;
    /// <summary>
    /// Read by `activateInUseLabel`: an exploring pet gets `blackMask` only when this is true.
    /// </summary>
    public bool isSelectExploreTeam = false;
    /// <summary>
    /// Set in `setupMode` for `DeathMatchMode`; in that mode it alone decides `blackMask` in
    /// `activateInUseLabel`.
    /// </summary>
    public bool isDeathMatchTeamPet = false;

    public void unlockSelectMode(bool _canSelect)
    {
        canSelect = _canSelect;
    }

    /// <summary>
    /// Shifts every child's depth by the gap between the target and this widget's depth, for
    /// example depth 10 and target 20 adds 10. Nothing happens when the portrait is already at the
    /// target.
    /// </summary>
    public void setDepth(int targetDepth)
    {
        if (petIconSprite != null && targetDepth != petIconSprite.depth)
        {
            CommonMethod.resetDepthOfAllChild(targetDepth - widget.depth, this.transform);
        }
    }

    public static string GetPropertySpriteName(int propertyID)
    {
        return Pet.GetPropertySpriteName((BlockType)propertyID);
    }

    /// <summary>
    /// `Destroy` removes the star objects at the end of the frame; the list is emptied now, so the
    /// next `createStar` builds new sprites.
    /// </summary>
    protected void clearStarList()
    {
        if (starList != null)
        {
            foreach (UISprite uiWidget in starList)
            {
                Destroy(uiWidget.gameObject);
            }

            starList.Clear();
        }    
    }
  
    /// <summary>
    /// Reuses existing star sprites, showing the first `numOfStar` and hiding the rest, then adds
    /// missing ones from the border's atlas at y 42 and depth `widget.depth + 4`. For example, 2
    /// existing and 4 requested moves 2 and adds 2. With no atlas, no stars are added.
    /// </summary>
    public void createStar(int numOfStar)
    {
        if (starList == null)
        {
            starList = new List<UISprite>();
        }

        float[] posXList = calculateStarsPosX(numOfStar);

        float posY = 42;

        if (starList != null)
        {
            for (int i = 0; i < starList.Count; i++)
            {
                starList[i].gameObject.SetActive(i < numOfStar);
                if (i < numOfStar)
                {
                    starList[i].transform.localPosition = new Vector3(posXList[i], posY, starList[i].transform.localPosition.z);
                }
            }
        }

        UIAtlas atlas = bound.atlas;
        if (atlas != null && numOfStar > starList.Count)
        {
            int starWidth = 26;
            int starHeight = 26;

            int starDepth = widget.depth + 4;

            for (int i = starList.Count; i < numOfStar; i++)
            {
                UISprite star = NGUITools.AddSprite(gameObject, atlas, "UI_HeadStar_01");
                star.transform.localScale = Vector3.one;
                star.width = starWidth;
                star.height = starHeight;
                star.transform.localPosition = new Vector3(posXList[i], posY, star.transform.localPosition.z);
                star.depth = starDepth;
                starList.Add(star);
            }
        }
    }

    /// <summary>
    /// Each star is 18% of the icon width and overlaps its neighbour by 4%, so centres are 14%
    /// apart. For a 100-wide icon and 3 stars, `firstPos` is -23 and the centres are -14, 0 and 14,
    /// centred on the icon.
    /// </summary>
    protected float[] calculateStarsPosX(int num)
    {
        float widget_width = widget.width/100f*18;
        float overlap_width = widget.width/100f*4;

        float[] posList = new float[num];

        float firstPos = (0 - num/2f*(widget_width - overlap_width) - overlap_width/2);

        for (int i = 0; i < num; i++)
        {
            float pos = firstPos + i*(widget_width - overlap_width) + widget_width/2;
            posList[i] = pos;
        }

        return posList;
    }

    /// <summary>
    /// When activating, `petData.SerialPetData` must exist. Exploring pets get the explore text and
    /// a mask controlled by `isSelectExploreTeam`; other pets get the in-use text and no mask. In
    /// `DeathMatchMode`, the mask follows `isDeathMatchTeamPet` instead. A ping-pong scale tween to
    /// 0.7 is created once and runs only while the label is active.
    /// </summary>
    public void activateInUseLabel(bool activate)
    {
        if (_isInUseLabel != null)
        {
            if (activate)
            {
                if (petData.SerialPetData.IsExplorePet)
                {
                    _isInUseLabel.text = "[FF7200FF]" + Localization.Get("exploring") + "[-]";
                    if (blackMask != null)
                    {
                        blackMask.gameObject.SetActive(isSelectExploreTeam);
                    }
                }
                else
                {
                    _isInUseLabel.text = "[AEFF00FF]" + Localization.Get("inUse") + "[-]";
                    if (blackMask != null)
                    {
                        blackMask.gameObject.SetActive(false);
                    }
                }

            }
            _isInUseLabel.gameObject.SetActive(activate);
            if (DisplayMode == Mode.DeathMatchMode && blackMask != null)
            {
                blackMask.gameObject.SetActive(isDeathMatchTeamPet);
            }
            if (tween == null)
            {
                tween = CommonMethod.scaleTo(_isInUseLabel.gameObject, Vector3.one * 0.7f, EAnimation.PET_IN_USE_LABEL_TWEEN_DURATION, 0.0f, UITweener.Style.PingPong);
            }

            tween.enabled = activate;
        }
    }

    /// <summary>
    /// Created lazily by the first `activateInUseLabel` call and kept for the icon's lifetime.
    /// </summary>
    private TweenScale tween;

    /// <summary>
    /// Both arrow objects must be assigned.
    /// </summary>
    public void SetArrowOn(bool left, bool right)
    {
        leftArrow.SetActive(left);
        rightArrow.SetActive(right);
    }
}
