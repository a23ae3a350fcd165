/*
 * Drives one team-slot pet card. setupIcon either redraws now or stores the data until OnEnable.
 * updateIcon loads the portrait and skill icon, sets the property, level, star, clan and quality
 * sprites, then computes HP, ATK and recovery for display. Those stats start from OwnStats, which
 * adds guild, skin, bond, event, skin-account and companion bonuses to the pet's base values.
 * updateIcon then applies restrictions, the god's share, PvP or tower multipliers and the subspace
 * bonus before writing the labels and the final* fields. petData is shared state: Update reloads
 * the portrait while it is set and the texture is empty, and Reset and OnDestroy unload it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GameEngine_Pet;
using GameEngine_Battle;
using SimpleJSON;
using static Kizuna;
using UniRx;

/// <summary>
/// Fields such as pet2DTexture, skillIconTexture, starList, the three stat labels, propertyLabel
/// and _bound are dereferenced without null checks, so they must be assigned on the prefab.
/// propertyIcon1, disallowIcon, petRequired and the restriction grid are optional.
/// </summary>
public class TeamPetIconController : MonoBehaviour
{

	/// <summary>
	/// iconClicked invokes this with the current petData, which is null for an empty slot.
	/// </summary>
	public IconClickedDelegate onIconClicked;

	public bool hasData;

	/// <summary>
	/// Its SerialId decides whether updateIcon reloads the portrait and skill icon, and its pet_id
	/// keys the team-icon unload in Reset and OnDestroy.
	/// </summary>
	protected PetSerializedData_v2 petData;
	public PetSerializedData_v2 PetData { get { return this.petData; } }
	/// <summary>
	/// Kept from the previous setupIcon call, because setupIcon assigns it only after updateIcon
	/// runs. updateIcon uses a non-null value here together with a null god argument to animate the
	/// stat drop when a god is removed.
	/// </summary>
	public GodSerializedData godData;
	public UIWidget widget;
	public UIWidget iconClipper;
	public List<UISprite> starList;
	public UILabel lb_level;
    public UI2DSprite pet2DSprite;
    public UI2DSprite skillIcon;
    public UISprite propertySprite;
    [SerializeField] private UILabel propertyLabel;
    public UILabel lb_ATK;
	public UILabel lb_HP;
	public UILabel lb_RHP;
	public UIGrid starGrid;
    public UISprite typeicon;
    public UISprite _bound;
    public UISprite boundPot;
    public UISprite iconAdd;

	public TeamPropertyIcon propertyIcon1;

	public UITexture pet2DTexture;
	public UISprite petMask;
	public UITexture skillIconTexture;

    public UIGrid  petRestrictionGroup;
    public PetRestrictionLabel petRestrictionLabel;
    public UISprite disallowIcon;
    
    public UITexture petRequired;

    /// <summary>
    /// Mirrors the assigned god's pet_id and is empty when no god is set.
    /// </summary>
    public string godID = string.Empty;


    public PVPTowerActionBar pvpTowerActionBar;
    public GameObject friendobj;

    public bool disableEffect = false;
    public bool isTutorial = false;
	public bool isFriend;

	/// <summary>
	/// InPvPMode selects the PvP stat multipliers and PvP skills, and is passed to the detail page.
	/// If both flags are set, PvP takes precedence over tower.
	/// </summary>
	public bool InPvPMode = false;
	public bool InTowerMode = false;
	/// <summary>
	/// Set through setupMode. It decides whether the tower action bar shows and where the god popup
	/// label sits, and IsPVPMode reads it.
	/// </summary>
	public TeamArrangementPage.TeamPageMode pageMode;

    /// <summary>
    /// When false, OnDestroy does nothing and Reset skips unloading the team icon asset.
    /// </summary>
    public bool unloadIfRemove = true;

    public GameObject prefabAddByGod;


    /// <summary>
    /// Last values written by updateIcon after all modifiers, kept as unfloored floats. finalSpeed
    /// is only ever reset to zero here.
    /// </summary>
    public float finalATK, finalMHP, finalRHP, finalSpeed;

    public bool blockShowDetail = false;

    public UILabel subSpaceBonus;
    public AssetIconModule subSpacebossKey;

    /// <summary>
    /// Deferred-update pair: setupIcon fills it when the component is disabled, OnEnable replays
    /// it, and updateIcon clears both.
    /// </summary>
    private bool _updatePetBanner;
    private PetSerializedData_v2 _updateIconData;

    private SkinServicesAbstract skinServices = SkinServicesSingleton.Instance;

    /// <summary>
    /// Depends only on pageMode, not on the InPvPMode flag, and counts PVP_Tower and DeathMatch as
    /// PvP.
    /// </summary>
    public bool IsPVPMode()
	{
		return this.pageMode == TeamArrangementPage.TeamPageMode.PVP_attack || this.pageMode == TeamArrangementPage.TeamPageMode.PVP_deff || this.pageMode == TeamArrangementPage.TeamPageMode.PVP_Tower || this.pageMode == TeamArrangementPage.TeamPageMode.DeathMatch;
	}


	/// <summary>
	/// The texture is read from the sprite, so it is destroyed first, then the sprite itself.
	/// pet2DTexture only loses its reference, and the team icon is released through AssetsManager
	/// by pet_id.
	/// </summary>
	private void OnDestroy()
	{
        if (!unloadIfRemove) return;

        if (pet2DSprite != null && pet2DSprite.sprite2D != null)
		{
			if (pet2DSprite.sprite2D.texture != null)
			{
				Destroy(pet2DSprite.sprite2D.texture);
			}

			Destroy(pet2DSprite.sprite2D);
			pet2DSprite.sprite2D = null;
		}

		if (pet2DTexture != null && pet2DTexture.mainTexture != null)
		{
			pet2DTexture.mainTexture = null;
		}

		if (petData != null)
		{
			AssetsManager.UnloadTeamIcon(petData.pet_id);

			petData = null;
		}
	}

	/// <summary>
	/// Returns the slot to a blank state; setupIcon calls this before showing a different pet. Only
	/// the first pet_star_limit + 1 stars stay active, all unlit. For example, a limit of 5 leaves
	/// indices 0 to 5, six stars.
	/// </summary>
	public void Reset()
    {
		this.pet2DTexture.gameObject.SetActive(false);
		this.skillIconTexture.mainTexture = null;
		this.propertySprite.enabled = false;
        int clamp = ServerSettingManager.Instance.pet_star_limit + 1;
		for (int i = 0; i < this.starList.Count; i++)
		{
			UISprite ustar = this.starList[i];
            ustar.gameObject.SetActive((i < clamp));
			ustar.spriteName = "Star_Off";
		}
	    if (propertyIcon1 != null) propertyIcon1.gameObject.SetActive(false);
		// The asset is unloaded only when this slot owns it. petData is cleared either way, so the
		// next updateIcon sees a new SerialId and reloads.
		if (unloadIfRemove && this.petData != null)
		{
			this.pet2DTexture.mainTexture = null;
			AssetsManager.UnloadTeamIcon(this.petData.pet_id);
		}
		this.petData = null;

        this.clearRestrictions();
        this.removeForceUsePet();
    }

	/// <summary>
	/// Restores the default label colour and destroys the restriction labels at once rather than at
	/// frame end. This way the grid reposition queued by AddRestrictionLabel sees only the labels
	/// added after this call.
	/// </summary>
	private void clearRestrictions()
	{
        if (disallowIcon != null) disallowIcon.enabled = false;

        this.lb_ATK.color = this.lb_HP.color = this.lb_RHP.color = oriLableColor;

        // Uses Unity's object-to-bool check, which is also false for a destroyed grid.
        if (petRestrictionGroup)
        {
            foreach (Transform t in petRestrictionGroup.GetChildList())
            {
                DestroyImmediate(t.gameObject);
            }
        }
    }

    /// <summary>
    /// Undoes showForceUsePet: the portrait tint goes back to white, and the required-pet icon is
    /// cleared and hidden.
    /// </summary>
    public void removeForceUsePet()
    {
        this.pet2DTexture.color = Color.white;
        if (petRequired != null)
        {
            petRequired.mainTexture = null;
            petRequired.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Grays the portrait and shows petId's icon in petRequired. The gray tint applies even when
    /// petRequired is not assigned.
    /// </summary>
    public void showForceUsePet(string petId)
    {

		if (petRequired != null)
		{
		    petRequired.gameObject.SetActive(true);
		    Texture2D iconTexture = AssetsManager.CreatePetIconSpriteWithPetId(petId, 1, true);
		    petRequired.mainTexture = iconTexture;
		}
        this.pet2DTexture.color = Color.gray;
    }

    // Use this for initialization
    private void Start()
	{

	}

	// Update is called once per frame
	private void Update()
	{
		// Runs every frame. While a pet is assigned and the portrait texture is null, loadIcon is
		// called again on each frame until it yields a texture.
		if (petData != null && pet2DTexture.mainTexture == null)
		{
		    loadIcon();
		}
    }

    private void OnEnable()
    {
        // Replays with the stored data and godData only. guild, buddy, restrictions and subspace
        // are not stored, so the replay uses their defaults and withEffect true.
        if (_updatePetBanner && _updateIconData != null)
        {
            updateIcon(_updateIconData, this.godData);
        }
    }

    public void setupIcon(PetSerializedData_v2 data, GodSerializedData god = null, JSONNode guild = null, JSONNode buddy = null, bool withEffect = true, List<PetRestriction> petRestrictions = null, BattleObject subSpace = null)
	{
        // These toggles run before the early returns, so the empty or filled look updates even in
        // tutorial or while inactive. On those returns, petData and godData stay unchanged.
        iconClipper.gameObject.SetActive(data != null);
	    if (iconAdd != null) iconAdd.gameObject.SetActive(data == null);

		if (isTutorial)
		{
			return;
		}
		if (!base.gameObject.activeInHierarchy)
		{
			return;
		}
		if (data != null)
		{
			// A different pet triggers Reset and a full update; Reset nulls petData, so updateIcon
			// reloads the portrait and skill. For the same pet, only stats and sprites refresh. If
			// the object is active but this component is disabled, the update is stored for
			// OnEnable.
			if (this.petData == null || this.petData.SerialId != data.SerialId)
			{
				this.Reset();
			    updateIcon(data, god, guild, buddy, withEffect, petRestrictions, subSpace);
			}
			else if (base.isActiveAndEnabled)
			{
			    updateIcon(data, god, guild, buddy, withEffect, petRestrictions, subSpace);
			}
			else
			{
			    _updatePetBanner = true;
			    _updateIconData = data;
			}
		}
        else
		{
            // An empty slot gets the iron border and no quality badge. The stat labels keep
            // whatever they last showed.
            _bound.spriteName = "UI_Team_CharacterBorder_Iron";
		    this.boundPot.gameObject.SetActive(false);

        }
		// Assigned after updateIcon so that updateIcon still saw the previous god in godData.
		this.petData = data;
        this.godData = god;
        this.godID = god == null ? string.Empty : god.pet_id;
	}


	/// <summary>
	/// Hides any existing bar first, then returns unless the page is in tower mode with a pet. The
	/// bar is loaded from Resources on first use, 400 units below the icon at 0.8 scale. It is then
	/// filled with this pet's action points from PVPTowerManager.
	/// </summary>
	public void PVPTowerActionBar()
	{
		if(pvpTowerActionBar != null)
		{
			pvpTowerActionBar.gameObject.SetActive(false);
		}
		if(pageMode != TeamArrangementPage.TeamPageMode.PVP_Tower || petData == null)   return;
		if(pvpTowerActionBar == null)
		{
			GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/PVPTower/PVPTowerActionBar"), transform);
			pvpTowerActionBar = obj.GetComponent<PVPTowerActionBar>();
			pvpTowerActionBar.transform.localPosition = new Vector3(0, -400, 0);
			pvpTowerActionBar.transform.localScale = new Vector3(0.8f, 0.8f, 1);
		}
		else
		{
			pvpTowerActionBar.gameObject.SetActive(true);
		}

		pvpTowerActionBar.Setup(PVPTowerManager.instance.GetTargetPetActionPoint(petData.SerialId), PVPTowerManager.instance.petMaxActionPoint);
	}

    /// <summary>
    /// A pet's own stats as its card shows them, before restrictions, god and mode: its base, the
    /// guild's and skin's shares, bonds, the pet events' intimacy, the skin collection and the
    /// companions' skills. A battle gives the player's pets these (CoreGameSystem.createPlayerPets).
    /// </summary>
    public static BattleAbility OwnStats(PetSerializedData_v2 data, JSONNode guild = null, JSONNode buddy = null)
    {
        var skinServices = SkinServicesSingleton.Instance;
        // Base values are truncated to whole numbers before any bonus is added.
        float lhp = (int)data.CurrentHP;
        float latk = (int)data.Attack;
        float lrhp = (int)data.RecoveryHP;

        // 公會 buff 處理
        if (guild != null)
        {
            // Guild keys "3", "4" and "5" add a percentage of the running HP, recovery and ATK;
            // any other key is ignored. Example: lhp 1000 with "3" = 10 becomes 1100.
            foreach (var key in guild.Keys)
            {
                switch (key)
                {
                    case "3":
                        lhp += lhp * guild[key].AsFloat / 100f;
                        break;
                    case "4":
                        lrhp += lrhp * guild[key].AsFloat / 100f;
                        break;
                    case "5":
                        latk += latk * guild[key].AsFloat / 100f;
                        break;
                }
            }
        }

        // skin 活動
        string event_skinID = skinServices.GetEquipedSkin(data.pet_id);
        if (string.IsNullOrEmpty(event_skinID) == false)
        {
            var event_skinLevel = skinServices.GetUserSkinLevel(data.pet_id, event_skinID);
            var extra_atk = skinServices.GetAddATK(event_skinLevel, event_skinID);
            var extra_hp = skinServices.GetAddHP(event_skinLevel, event_skinID);
            var extra_def = skinServices.GetAddDEF(event_skinLevel, event_skinID);
            lhp += extra_hp;
            latk += extra_atk;
            lrhp += extra_def;
            Debug.LogFormat("skin 定值。 atk: {0}, hp: {1}, def: {2}", extra_atk, extra_hp, extra_def);
        }



        // buddy
        var lbatk = 0f;
        var lbhp = 0f;
        var lbrhp = 0f;
        var buddys = new List<Kizuna.Battle>();
        if (buddy != null)
        {
            buddys.AddRange(KizunaManager.GetActive(buddy.AsArray));
        }
        // Each active bond is computed from the truncated current stat and truncated again.
        // Affect3Wei adds to all three stats, and other affect types add nothing.
        foreach (var b in buddys)
        {
            if (b.affect is KizunaAffect.AffectATK)
            {
                lbatk += (int)KizunaAffect.AffectATK.GetAffect((int)latk, b.value, true);
            }
            else if (b.affect is KizunaAffect.AffectHP)
            {
                lbhp += (int)KizunaAffect.AffectHP.GetAffect((int)lhp, b.value, true);
            }
            else if (b.affect is KizunaAffect.AffectRHP)
            {
                lbrhp += (int)KizunaAffect.AffectRHP.GetAffect((int)lrhp, b.value, true);
            }
            else if (b.affect is KizunaAffect.Affect3Wei)
            {
                lbhp += (int)KizunaAffect.Affect3Wei.GetAffect((int)lhp, b.value, true);
                lbatk += (int)KizunaAffect.Affect3Wei.GetAffect((int)latk, b.value, true);
                lbrhp += (int)KizunaAffect.Affect3Wei.GetAffect((int)lrhp, b.value, true);
            }
        }
        Debug.LogFormat("羈絆。 atk: {0}, hp: {1}, def: {2}", lbatk, lbhp, lbrhp);

        // These snapshots exist only so the log lines can print each step's own increase.
        var befor_lbatk = lbatk;
        var befor_lbhp = lbhp;
        var befor_lbrhp = lbrhp;
        // 計算妖慾錄
        foreach (var pair in EventManager.Instance.EventSettings)
        {
            // For each event the user has data for, the first finishConversation entry of the
            // intimacy setting at boosterLevel - 1 is read as a percentage. Example: latk 2000
            // with "5" adds 100. A missing or non-numeric entry adds nothing.
            if (EventManager.Instance.UserEventData.ContainsKey(pair.Value.id))
            {
                var userEvent = EventManager.Instance.UserEventData[pair.Value.id];
                var finishConvLevel = Extensions.First<string>(pair.Value.intimacyLevelSetting[userEvent.boosterLevel - 1].finishConversation, null);
                var eventPercent = 0f;
                if (float.TryParse(finishConvLevel, out eventPercent))
                {
                    lbatk += (int)(latk * eventPercent / 100);
                    lbrhp += (int)(lrhp * eventPercent / 100);
                    lbhp += (int)(lhp * eventPercent / 100);
                }

            }
        }
        Debug.LogFormat("妖慾錄。 atk: {0}, hp: {1}, def: {2}", lbatk - befor_lbatk, lbhp - befor_lbhp, lbrhp - befor_lbrhp);

        befor_lbatk = lbatk;
        befor_lbhp = lbhp;
        befor_lbrhp = lbrhp;

        // 計算 skin (造型) 本身帳號加成
        var current_ATK_skinBonus = skinServices.GetATKAccBonuses();
        var current_HP_skinBonus = skinServices.GetHPAccBonuses();
        var current_DEF_skinBonus = skinServices.GetDEFAccBonuses();
        lbatk += (latk * (current_ATK_skinBonus.Rate / 100.0f)) + current_ATK_skinBonus.Value;
        lbhp += (lhp * (current_HP_skinBonus.Rate / 100.0f)) + current_HP_skinBonus.Value;
        lbrhp += (lrhp * (current_DEF_skinBonus.Rate / 100.0f)) + current_DEF_skinBonus.Value;

        Debug.LogFormat("造型帳號加成。 atk: {0}, hp: {1}, def: {2}", lbatk - befor_lbatk, lbhp - befor_lbhp, lbrhp - befor_lbrhp);

        // 疊加 總值
        latk += lbatk;
        lhp += lbhp;
        lrhp += lbrhp;
        Debug.LogFormat("不計算后宮總值。 atk: {0}, hp: {1}, def: {2}", latk, lhp, lrhp);

        // 計算後宮技能
        var _companions = CompanionManager.Instance.GetAllSkillEffect(CompanionManager.Instance.UserCompanions.ToDictionary(x => x.Key, x => x.Value.skillLevels.Value));
        var companionBonuses = CompanionManager.Instance.GetCompanionBonus(data, _companions);
        latk += companionBonuses.atk;
        lhp += companionBonuses.hpMax;
        lrhp += companionBonuses.rhp;
        Debug.LogFormat("總值。 atk: {0}, hp: {1}, def: {2}", latk, lhp, lrhp);
        // Returned unfloored; updateIcon floors the values only when writing labels.
        return new BattleAbility { hpMax = lhp, atk = latk, rhp = lrhp };
    }

    /// <summary>
    /// data must be non-null. The portrait and skill icon reload only for a new SerialId, while
    /// sprites, restrictions and stats are recomputed on every call.
    /// </summary>
    public void updateIcon(PetSerializedData_v2 data, GodSerializedData god = null, JSONNode guild = null, JSONNode buddy = null, bool withEffect = true, List<PetRestriction> petRestrictions = null, BattleObject subSpace = null)
    {
	    if (petData == null || data.SerialId != petData.SerialId)
	    {
		    petData = data;
		    loadIcon();
		    updateSkill();
	    }

	    this.PVPTowerActionBar();

		// Uses property ID 1 when the pet has no property.
		propertySprite.spriteName = this.selectPetPropertySpriteName(data.PropertyList.Count > 0 ? data.PropertyList[0].ID : 1);
		propertySprite.enabled = true;
        propertyLabel.text = this.selectPetPropertyName(data.PropertyList.Count > 0 ? data.PropertyList[0].ID : 1);
        this.lb_level.text = "Lv." + data.currentLv.ToString();

        // Star i is lit when i <= starData.ID, so ID 2 lights three stars. Stars past the clamp
        // are not touched and keep their Reset state.
        int clamp = ServerSettingManager.Instance.pet_star_limit + 1;
        var starIndex = data.starData.ID;
        for (var i = 0; i < this.starList.Count && i < clamp; i++)
		{
            this.starList[i].spriteName = (i <= starIndex) ? "Star" : "Star_Off";
		}
		starGrid.Reposition();

       boundPot.gameObject.SetActive(true);

        // Reads this.petData rather than data. They share a SerialId here, because the block above
        // assigns petData whenever they differ.
        var tempPetClan = this.petData.ClanList.At(0, GameEngine_Pet.PetClan.Get(0));
        typeicon.spriteName = Utility.getClanSpriteName(tempPetClan.ID);

        // Quality 0 hides the badge; 1 to 13 pick a sprite, with 10 to 13 reusing the Gold0 to
        // Gold3 sprites of 6 to 9. Any other id leaves the badge shown (activated above) with its
        // previous sprite.
        var qualityId = data.QualityData.Id;
        switch (qualityId)
        {
            case 0:
                boundPot.gameObject.SetActive(false);
                break;
            case 1:
                boundPot.spriteName = "UI_Team_Cooper0";
                break;
            case 2:
                boundPot.spriteName = "UI_Team_Cooper1";
                break;
            case 3:
                boundPot.spriteName = "UI_Team_Silver0";
                break;
            case 4:
                boundPot.spriteName = "UI_Team_Silver1";
                break;
            case 5:
                boundPot.spriteName = "UI_Team_Silver2";
                break;
            case 6:
                boundPot.spriteName = "UI_Team_Gold0";
                break;
            case 7:
                boundPot.spriteName = "UI_Team_Gold1";
                break;
            case 8:
                boundPot.spriteName = "UI_Team_Gold2";
                break;
            case 9:
                boundPot.spriteName = "UI_Team_Gold3";
                break;
            case 10:
                boundPot.spriteName = "UI_Team_Gold0";
                break;
            case 11:
                boundPot.spriteName = "UI_Team_Gold1";
                break;
            case 12:
                boundPot.spriteName = "UI_Team_Gold2";
                break;
            case 13:
                boundPot.spriteName = "UI_Team_Gold3";
                break;
        }

        // A rarity other than R, SR or SSR keeps the previous border sprite.
        switch (data.rarity)
        {
            case Rarity.R:
                _bound.spriteName = "UI_Box_LVLine_01";
                break;
            case Rarity.SR:
                _bound.spriteName = "UI_Box_LVLine_02";
                break;
            case Rarity.SSR:
                _bound.spriteName = "UI_Box_LVLine_03";
                break;
        }
        BattleAbility own = OwnStats(data, guild, buddy);
        float lhp = own.hpMax;
        float latk = own.atk;
        float lrhp = own.rhp;

        finalSpeed = 0f;

        // The old labels are removed before the loop re-adds them, so repeated updates do not
        // stack restriction labels.
        this.clearRestrictions();

        if (petRestrictions != null && this.petData != null)
        {
            // Stat restrictions multiply cumulatively: two with param 20 take 1000 to 800, then
            // 640. CD restrictions only add a label, and disable restrictions only show the icon;
            // neither changes the stats.
            foreach (var rst in petRestrictions)
            {
                if (PetRestrictionHelper.isAffectPet(rst, this.petData))
                {
                    var restrictionType = PetRestrictionHelper.getRestrictionType(rst);
                    switch (restrictionType)
                    {
                        case PetRestrictionType.ColorCDMOdify:
                        case PetRestrictionType.ClanCDModify:
                            AddRestrictionLabel(rst);
                            break;

                        case PetRestrictionType.ColorStatModify:
                        case PetRestrictionType.ClanStatModify:
                            AddRestrictionLabel(rst);
                            lhp *= (1f - (rst.param / 100f));
                            latk *= (1f - (rst.param / 100f));
                            lrhp *= (1f - (rst.param / 100f));
                            this.lb_HP.color = this.lb_ATK.color = this.lb_RHP.color = this.debuffTextColor;
                            break;

                        case PetRestrictionType.ColorDisable:
                        case PetRestrictionType.ClanDisable:
                            if (this.disallowIcon != null) this.disallowIcon.enabled = true;
                            break;
                    }
                }
            }
        }
			// Only the god stats enabled in Config are counted, scaled by godInTeamPercent of the
			// god's level. They are added after restrictions, so restrictions never reduce the
			// god's share.
			if (god != null)
			{


            var god_lhp = 0f;
            var god_latk = 0f;
            var god_lrhp = 0f;
            if (Config.godHPInTeam) god_lhp += (int)god.CurrentHP;
            if (Config.godATKInTeam) god_latk += (int)god.Attack;
            if (Config.godRecoverInTeam) god_lrhp += (int)god.RecoveryHP;

            float eventAccMod = Config.godInTeamPercent((int)god.currentLv);

            god_lhp *= eventAccMod;
            god_latk *= eventAccMod;
            god_lrhp *= eventAccMod;

            lhp += god_lhp;
            latk += god_latk;
            lrhp += god_lrhp;
			}

            // PvP scales all three stats, while tower mode scales HP only.
            if (this.InPvPMode)
            {
                lhp *= Config.pvpHpMultiple;
                latk *= Config.pvpAtkMultiple;
                lrhp *= Config.pvpRhpMultiple;
            }
            else if (this.InTowerMode)
            {
				lhp *= Config.towerHpMultiple;
			}

            if (withEffect)
            {
                // The numbers currently shown are the animation's start values; a label that does
                // not parse counts as 0.
                var temp_hp = 0;
                var temp_atk = 0;
                var temp_rhp = 0;
                if (!int.TryParse(this.lb_HP.text, out temp_hp)) temp_hp = 0;
                if (!int.TryParse(this.lb_ATK.text, out temp_atk)) temp_atk = 0;
                if (!int.TryParse(this.lb_RHP.text, out temp_rhp)) temp_rhp = 0;


                // A popup shows the floored change only when the old value was above 0 and
                // differs. The first fill of an empty label therefore never pops. The second
                // branch handles a god just removed, while godData still holds the previous god.
                if (god != null)
                {
                    if (this.prefabAddByGod == null)
                    {
                        this.prefabAddByGod = Resources.Load<GameObject>("Prefabs/Pages UI/TeamArrangement/TeamIconAddByGod");
                    }


                    if (this.prefabAddByGod != null)
                    {
                        if (temp_hp > 0 && temp_hp != Mathf.FloorToInt(lhp))
                            this.ShowAddByGod(this.lb_HP.transform, Mathf.FloorToInt(lhp) - temp_hp);

                        if (temp_atk > 0 && temp_atk != Mathf.FloorToInt(latk))
                            this.ShowAddByGod(this.lb_ATK.transform, Mathf.FloorToInt(latk) - temp_atk);

                        if (temp_rhp > 0 && temp_rhp != Mathf.FloorToInt(lrhp))
                            this.ShowAddByGod(this.lb_RHP.transform, Mathf.FloorToInt(lrhp) - temp_rhp);
                    }
                }
                else if (godData != null && god == null)
                {
                    if (this.prefabAddByGod == null)
                    {
                        this.prefabAddByGod = Resources.Load<GameObject>("Prefabs/Pages UI/TeamArrangement/TeamIconAddByGod");
                    }


                    if (this.prefabAddByGod != null)
                    {
                        if (temp_hp > 0 && temp_hp != Mathf.FloorToInt(lhp))
                            this.ShowAddByGod(this.lb_HP.transform, Mathf.FloorToInt(lhp) - temp_hp);

                        if (temp_atk > 0 && temp_atk != Mathf.FloorToInt(latk))
                            this.ShowAddByGod(this.lb_ATK.transform, Mathf.FloorToInt(latk) - temp_atk);

                        if (temp_rhp > 0 && temp_rhp != Mathf.FloorToInt(lrhp))
                            this.ShowAddByGod(this.lb_RHP.transform, Mathf.FloorToInt(lrhp) - temp_rhp);
                    }
                }

                godID = god == null ? string.Empty : god.pet_id;
                // Subspace adds a percentage of the raw base stat, not the modified one, after the
                // PvP and god steps. Example: base HP 1000 with bonus 10 adds 100. It is missing
                // from the popup deltas above and is skipped when withEffect is false.
                if (subSpace != null && subSpaceBonus != null)
                {
                    var bonusValue = SubspaceManager.GetPetBonusValue(data.pet_id, 0, data.starId + 1);
                    if (bonusValue != 0)
                    {
                        lhp += (int)data.CurrentHP * bonusValue / 100;
                        latk += (int)data.Attack * bonusValue / 100;
                        lrhp += (int)data.RecoveryHP * bonusValue / 100;
                        lb_HP.color = Color.green;
                        lb_ATK.color = Color.green;
                        lb_RHP.color = Color.green;
                    }

                    // The badge depends on the query with index 1, but its text shows the index-0
                    // bonus value.
                    if (SubspaceManager.GetPetBonusValue(data.pet_id, 1, data.starId + 1) != 0)
                    {
                        subSpaceBonus.text = "+" + bonusValue + "%";
                        // The key icon shows the first entry of the gacha's single-draw cost.
                        this.subSpacebossKey.SetAsset(Extensions.First<RewardData>(SubspaceManager.Instance.gachaSetting.drawOnceCost, null).RewardType, Extensions.First<RewardData>(SubspaceManager.Instance.gachaSetting.drawOnceCost, null).AssetId);
                        this.subSpacebossKey.gameObject.SetActive(true);
                        subSpaceBonus.gameObject.SetActive(true);
                    }
                    else
                    {
                        this.subSpacebossKey.gameObject.SetActive(false);
                        subSpaceBonus.gameObject.SetActive(false);
                    }
                }
                // NumberTo animates each label from the previous number to the floored new value.
                this.lb_HP.NumberTo(temp_hp, Mathf.FloorToInt(lhp));
                this.lb_ATK.NumberTo(temp_atk, Mathf.FloorToInt(latk));
                this.lb_RHP.NumberTo(temp_rhp, Mathf.FloorToInt(lrhp));
            }
            else
            {
                // Without effects, labels are written directly with no popup and no subspace
                // bonus.
                this.lb_HP.text = Mathf.FloorToInt(lhp).ToString();
                this.lb_ATK.text = Mathf.FloorToInt(latk).ToString();
                this.lb_RHP.text = Mathf.FloorToInt(lrhp).ToString();

            }

            finalMHP = lhp;
            finalATK = latk;
            finalRHP = lrhp;

		    // The deferred update, if any, is done once this point is reached.
		    _updatePetBanner = false;
		    this._updateIconData = null;
    }
	/// <summary>
	/// Does nothing without a label template and grid. The clone starts hidden, and the coroutine
	/// shows it after the grid has laid it out.
	/// </summary>
	private void AddRestrictionLabel(PetRestriction restriction)
	{
	    if (petRestrictionLabel == null || petRestrictionGroup == null)	    return;
	    var newLabel = Instantiate(petRestrictionLabel, petRestrictionGroup.transform);
	    switch (PetRestrictionHelper.getRestrictionType(restriction))
	    {
	        case PetRestrictionType.ColorCDMOdify:
	        case PetRestrictionType.ClanCDModify:
	            newLabel.setCDModify(restriction.param);
	            break;
	        case PetRestrictionType.ColorStatModify:
	        case PetRestrictionType.ClanStatModify:
	            newLabel.setStatModify(restriction.param);
                break;
	    }

	    // Hack: reposition grid takes effect on next frame
	    newLabel.gameObject.SetActive(false);
	    StartCoroutine(PetRestrictionWorkaround(newLabel.gameObject));
	}


	/// <summary>
	/// Waits for the end of the frame, repositions the grid, then shows the label. The check skips
	/// a label destroyed in the meantime, for example by clearRestrictions.
	/// </summary>
	private IEnumerator PetRestrictionWorkaround(GameObject ob)
	{
	    yield return new WaitForEndOfFrame();
	    petRestrictionGroup.Reposition();
        if (ob) ob.SetActive(true);
	}

	public void ShowAddByGod(Transform trans, int v)
	{
		// Destroys every child of the label transform first, so an earlier popup on the same label
		// is replaced, not stacked.
		Utility.DestroyChildren(trans);
		GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.prefabAddByGod);
		gameObject.transform.parent = trans;
		gameObject.transform.Reset();
		TeamIconAddByGod component = gameObject.GetComponent<TeamIconAddByGod>();
		component.Play(v);
		// The smaller x offset goes with the narrower 148-wide layout that setupMode uses for
		// BattleWithTeamate.
		if (this.pageMode == TeamArrangementPage.TeamPageMode.BattleWithTeamate)
		{
			component.label.transform.localPosition = new Vector3(26f, 1f, 0f);
		}
		else
		{
			component.label.transform.localPosition = new Vector3(46f, 1f, 0f);
		}
	}

	/// <summary>
	/// Requires petData. Friends always get the plain texture chosen by star level, because the
	/// equipped skin is looked up for pet_id in the local skin service.
	/// </summary>
	public void loadIcon()
	{
	    Debug.Log("is Friend: " + this.isFriend);
		string skinName = SkinServicesSingleton.Instance.GetEquipedSkin(petData.pet_id);
		if (this.isFriend)
		{
		    skinName = "";
		}
		if(string.IsNullOrEmpty(skinName))
		{
			pet2DTexture.mainTexture = AssetsManager.CreatePetTeamTextureWithPetId(petData.pet_id, petData.SerialPetData.starData.ID, true);
		}
		else
		{
			pet2DTexture.mainTexture = AssetsManager.CreateSkinPetTeamTexureWithPetId(skinName, true);
		}
		pet2DTexture.gameObject.SetActive(true);
	}


	/// <summary>
	/// Pulses each active lit star in turn, waiting teamEditorStarIntv between starts. Each pulse
	/// runs on the star's own coroutine, so pulses can overlap.
	/// </summary>
	public IEnumerator EffectStar()
	{
		AnimationCurve curve = new AnimationCurve(new Keyframe[] { new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0) });
		foreach (UISprite star in this.starList)
		{
			if (star.gameObject.activeInHierarchy && star.spriteName.Equals("Star"))
			{
				star.StartCoroutine(this.EffectStar(star, curve));
				yield return new WaitForSeconds(Config.teamEditorStarIntv);
			}
		}
		yield break;
	}

	/// <summary>
	/// Scale follows the 0 to 1 to 0 curve over teamEditorStarDura. With teamEditorStarScale 1.5,
	/// it peaks at 1.5 halfway and ends reset to 1.
	/// </summary>
	public IEnumerator EffectStar(UISprite star, AnimationCurve curve)
	{
		WaitForEndOfFrame eof = new WaitForEndOfFrame();
		Vector3 min = Vector3.one;
		Vector3 max = Vector3.one * Config.teamEditorStarScale;
		float start = Time.time;
		float end = start + Config.teamEditorStarDura;
		while (Time.time.CompareTo(end) < 0)
		{
			float t = Mathf.Clamp01(Mathf.InverseLerp(start, end, Time.time));
			t = curve.Evaluate(t);
			star.transform.localScale = Vector3.Lerp(min, max, t);
			yield return eof;
		}
		star.transform.localScale = min;
		yield break;
	}

    /// <summary>
    /// PvP mode uses only the first PvP skill and other modes the first active skill, with no
    /// fallback between them. Without a pet or skill, the icon is cleared.
    /// </summary>
    public void updateSkill()
    {
        bool success = false;
        if (this.petData != null)
        {
            GameEngine_Pet.Skill.SkillInfo_v2 info = null;
            if (this.InPvPMode)
            {
                if ((this.petData.PvpSkills != null) && this.petData.PvpSkills.Count > 0)
                {
                    info = this.petData.PvpSkills[0];
                }
            }
            else if ((this.petData.ActiveSkills != null) && (this.petData.ActiveSkills.Count > 0))
            {
                info = this.petData.ActiveSkills[0];
            }
            if (info != null)
            {
                this.skillIconTexture.mainTexture = AssetsManager.CreateSkillIconTextureWithIconId(info.IconId);
                success = true;
            }
        }
        if (!success)
        {
            this.skillIconTexture.mainTexture = null;
        }
    }

    /// <summary>
    /// Maps property IDs 1 to 4 to sprite names; any other ID returns an empty string.
    /// </summary>
    public string selectPetPropertySpriteName(int propertyID)
    {
        string petPropertyName = "";
        switch (propertyID)
        {
            case 1:
                petPropertyName = "UI_Sort_Fire";
                break;

            case 2:
                petPropertyName = "UI_Sort_Water";
                break;

            case 3:
                petPropertyName = "UI_Sort_Earth";
                break;

            case 4:
                petPropertyName = "UI_Sort_Wind";
                break;
        }

        return petPropertyName;
    }

    /// <summary>
    /// Same ID mapping as above, returning localized names; unknown IDs return an empty string.
    /// </summary>
    public string selectPetPropertyName(int propertyID)
    {
        string petPropertyName = "";
        switch (propertyID)
        {
            case 1:
                petPropertyName = Localization.Get("Fire");
                break;

            case 2:
                petPropertyName = Localization.Get("Water");
                break;

            case 3:
                petPropertyName = Localization.Get("Earth");
                break;

            case 4:
                petPropertyName = Localization.Get("Wind");
                break;
        }

        return petPropertyName;
    }

	/// <summary>
	/// ResizeCollider runs after each width change so the click area matches the 148 or 174 width.
	/// The tower bar is refreshed because its visibility depends on the mode.
	/// </summary>
	public void setupMode(TeamArrangementPage.TeamPageMode mode)
    {
    	pageMode = mode;
		if(mode == TeamArrangementPage.TeamPageMode.BattleWithTeamate)
		{
			widget.width = 148;
			widget.ResizeCollider();
			boundPot.transform.localPosition = new Vector3(50f, -84f, 0f);
		}
		else
		{
			widget.width = 174;
			widget.ResizeCollider();
			boundPot.transform.localPosition = new Vector3(65f, -84f, 0f);
		}
		this.PVPTowerActionBar();
    }

	public void iconClicked()
	{
        // Clicks are ignored while a parent swap controller is dragging or a parent selection
        // controller is moving or tweening.
        var swapController = GetComponentInParent<TeamSwapIconController>();
        if (swapController != null)
        {
            var teamSwapIconController = swapController;
            if (teamSwapIconController != null && teamSwapIconController.onDragingItem != null)
            {
                return;
            }
        }

        var selectionController = GetComponentInParent<TeamSelectionController>();
        if (selectionController != null)
        {
            var teamSelectionController = selectionController;
            if (teamSelectionController != null && (teamSelectionController.isMove || teamSelectionController.isSwapTween))
            {
                return;
            }
        }

        // Exceptions thrown by the click handler are caught and logged here.
        try
		{
            if (this.onIconClicked != null)
            {
                this.onIconClicked(petData);
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
	}

	/// <summary>
	/// When blocked, only the blocked sound plays. Nothing opens if the icon already sits inside a
	/// detail page.
	/// </summary>
	public void onDetailClicked()
	{
		if(blockShowDetail)
		{
		    SoundManger.PlaySound(SoundManger.SoundEffectType.btn_blocked);
		    return;
		}

		var petDetailPage = GetComponentInParent<PetDetailPage_v2>();
	    if (petDetailPage == null)
        {
            var petDetail = MainSceneController.Instance.GetPetDetail(true).GetComponent<PetDetailPage_v2>();
			petDetail.changeMode(PetDetailPage_v2.DisplayMode.SummonedPet, this.InPvPMode);
			petDetail.importData(this.PetData);
			// On close with changes, setupIcon is called with only the pet data. That clears the
			// god assignment and resets guild, bond, restriction and subspace inputs to their
			// defaults.
			petDetail.onPetDetailClose = delegate(CharacterBaseInfo_v2 petDetailData, bool hadUpdate)
			{
				if (hadUpdate)
				{
					this.setupIcon(petDetailData.SerialPetData);
				}
			};
			MainGameController.RunningGame.pageManager.PushNewNavPageLayer(petDetail, null, true);
		}
	}

	public void setStartDrag(bool isDrag)
	{
	}

	public void setDragTarget(bool isTarget)
	{
	}

    /// <summary>
    /// ResizeBound picks one of these heights for the border widget.
    /// </summary>
    public static readonly int BOUND_HEIGHT_ORI = 370, BOUND_HEIGHT_FOR_TUTORIAL = 352;

	public void ResizeBound(bool forTutor = false)
	{
	    var boundWidget = _bound.GetComponent<UIWidget>();
		boundWidget.height = forTutor ? BOUND_HEIGHT_FOR_TUTORIAL : BOUND_HEIGHT_ORI;
	}

    /// <summary>
    /// clearRestrictions restores oriLableColor, and stat restrictions switch the labels to
    /// debuffTextColor.
    /// </summary>
    private Color oriLableColor = new Color(1f, 0.999f, 0.860f);
    private Color debuffTextColor = new Color(1f, 0.30196078f, 0.35686275f);
    private Color buffTextColor = new Color(0.09f, 0.85f, 0.09f);

    public delegate void IconClickedDelegate(PetSerializedData_v2 petData);
}
