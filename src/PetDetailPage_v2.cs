/*
 * Shows one pet, either an owned PetSerializedData_v2 or a plain CharacterBaseInfo_v2, and keeps
 * the display in step with upgrades. importData or ImportSummonPetData store the pet and call
 * setupPetData(false), which redraws every label, loads story and voice and selects the stats tab.
 * changeMode stores the mode and PvP flag, and ApplyMode, run by both paths, shows or hides the
 * actions and glyph tabs from mode, ownership and PvP. Upgrade popups call back
 * setupPetData(true), which rereads the pet from the player's pet list and sets hadUpdate.
 * willDisappear hands the final pet and that flag to onPetDetailClose once.
 */
using System.Collections;
using System.Collections.Generic;
using GameEngine_Pet;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// The pet detail page: a pet's art, name, rarity, level and ATK/HP/RHP. Its tabs show the stats,
/// the skill cards (PetSkillPage), the story (PetDetailStory, when the pet's config is
/// downloaded), the voice lines (PetDetailVoice), the pet's glyph boards (GlyphMainPagePopup) and
/// the skin album. In SummonedPet mode (a pet the player owns) it offers the level-up, potential,
/// quality-up and limit-break (star-up) actions, which write back through setupPetData(true); on
/// leaving, onPetDetailClose learns whether the pet changed. In Summoning
/// mode (a pet just drawn) it shows the pet, with the fragments it turned into when it was owned
/// already, and a tap continues through onSkipToNext (whose owner pops the page), or closes it.
/// </summary>
public class PetDetailPage_v2 : PageControllerBase
{
    /// <summary>
    /// Through ApplyMode, SummonedPet allows the upgrade buttons and Summoning shows the skip
    /// button instead; changeMode turns the bottom bar on only for SummonedPet.
    /// </summary>
    public enum DisplayMode
    {
        SummonedPet,
        Summoning
    }

    public delegate void SkipToNextPetDetail();
    public delegate void PetDetailCloseDelegate(CharacterBaseInfo_v2 petDetailData, bool hadUpdate);

    public SkipToNextPetDetail onSkipToNext;
    public PetDetailCloseDelegate onPetDetailClose;

    public UITexture petTexture;
    public UILabel nameLabel;
    public UILabel rarityLabel;
    public UILabel levelLabel;
    public UILabel atkLabel;
    public UILabel hpLabel;
    public UILabel rhpLabel;
    public UILabel fragmentLabel;
    public UIButton skipBtn;
    public UIButton levelUpBtn;
    public UIButton potentialBtn;
    public DetailBottomUI bottomUI;
    public GameObject levelUpPopupPrefab;
    public GameObject potentialPopupPrefab;

    [Header("Tabs")]
    public PetDetailTabButton statsTab;
    public PetDetailTabButton skillTab;
    public PetDetailTabButton storyTab;
    public PetDetailTabButton voiceTab;
    public PetDetailTabButton glyphTab;
    public PetDetailTabButton pvpGlyphTab;
    public PetDetailTabButton skinTab;
    public UIPanel statsPanel;
    public PetDetailStory story;
    public PetDetailVoice voice;
    public GameObject skillPagePrefab;
    public GameObject glyphPopupPrefab;

    [Header("Quality and limit break")]
    public UILabel starLabel;
    public UILabel qualityLabel;
    public UIButton qualityBtn;
    public UIButton limitBreakBtn;
    public GameObject qualityPopupPrefab;
    public GameObject limitBreakResultPrefab;

    DisplayMode mode = DisplayMode.SummonedPet;
    bool inPvP;
    CharacterBaseInfo_v2 petData;
    /// <summary>
    /// Shown as "x" + fragments only when above zero; importData resets it to 0.
    /// </summary>
    int fragments;
    /// <summary>
    /// Set by changeMode (true only in SummonedPet) and by ImportSummonPetData (false unless
    /// asked); whichever runs last decides what ApplyMode shows.
    /// </summary>
    bool showBottomUI = true;
    /// <summary>
    /// Sticky: setupPetData ORs its argument into it, and only the two import methods clear it.
    /// </summary>
    bool hadUpdate;

    public DisplayMode Mode
    {
        get { return mode; }
    }

    public bool InPvP
    {
        get { return inPvP; }
    }

    public CharacterBaseInfo_v2 PetData
    {
        get { return petData; }
    }

    public override void pageSignature()
    {
        signature = PageSignature.PetDetailPage;
    }

    public override void Awake()
    {
        base.Awake();
        if (skipBtn != null)
        {
            EventDelegate.Add(skipBtn.onClick, OnSkipClicked);
        }
        if (levelUpBtn != null)
        {
            EventDelegate.Add(levelUpBtn.onClick, OnLevelUpClicked);
        }
        if (potentialBtn != null)
        {
            EventDelegate.Add(potentialBtn.onClick, OnPotentialClicked);
        }
        if (qualityBtn != null)
        {
            EventDelegate.Add(qualityBtn.onClick, OnQualityClicked);
        }
        if (limitBreakBtn != null)
        {
            EventDelegate.Add(limitBreakBtn.onClick, OnLimitBreakClicked);
        }
        // Only the stats tab gets a content panel, so SelectTab toggles just that panel; the other
        // tabs act through OnTabClicked.
        if (statsTab != null)
        {
            statsTab.ContentPage = statsPanel;
        }
        foreach (PetDetailTabButton tab in Tabs)
        {
            if (tab != null)
            {
                // current is captured so each click handler calls its own tab's btn_ckicked with
                // that tab's image.
                PetDetailTabButton current = tab;
                tab.btnClickedDelegate = OnTabClicked;
                if (tab.Button != null)
                {
                    EventDelegate.Add(tab.Button.onClick, () => current.btn_ckicked(current.myImage));
                }
            }
        }
    }

    /// <summary>
    /// Builds a new array on each read, in a fixed order; entries are null for unassigned tabs, so
    /// every loop over it checks for null.
    /// </summary>
    PetDetailTabButton[] Tabs
    {
        get { return new[] { statsTab, skillTab, storyTab, voiceTab, glyphTab, pvpGlyphTab, skinTab }; }
    }

    /// <summary>
    /// The stats tab shows its panel; the others open their popup or page over this one, tell
    /// the story or play the next voice line.
    /// </summary>
    public void OnTabClicked(PetDetailTabButton sender)
    {
        // Clicks are ignored until a pet has been imported.
        if (petData == null || sender == null)
        {
            return;
        }
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
        // owned is null for a pet the player doesn't hold; the skill page then gets null, and the
        // glyph tabs do nothing.
        PetSerializedData_v2 owned = petData as PetSerializedData_v2;
        if (sender == statsTab)
        {
            SelectTab(sender);
        }
        else if (sender == skillTab)
        {
            CommonMethod.ShowPopUpPage(skillPagePrefab).GetComponent<PetSkillPage>().SetSkillInfo(petData.pet_id, owned);
        }
        else if (sender == storyTab)
        {
            // The story tab is hidden by setupPetData when the pet has no downloaded config; a
            // click also needs story.hasStory.
            if (story != null && story.hasStory)
            {
                story.OnClick_PetStory();
            }
        }
        else if (sender == voiceTab)
        {
            if (voice != null)
            {
                voice.Play();
            }
        }
        else if ((sender == glyphTab || sender == pvpGlyphTab) && owned != null)
        {
            GlyphMainPagePopup glyphs = CommonMethod.ShowPopUpPage(glyphPopupPrefab).GetComponent<GlyphMainPagePopup>();
            glyphs.Setup(owned, sender == pvpGlyphTab ? GlyphMainPagePopup.GlyphMode.PVP : GlyphMainPagePopup.GlyphMode.PVE);
            glyphs.onCloseDelegate = () => setupPetData(true);
        }
        else if (sender == skinTab)
        {
            SkinUtilitySingleton.Instance.PushSkinAlbumPage(transform);
        }
    }

    /// <summary>
    /// Marks only selectedTab as selected, swaps each tab's sprite between its selected and normal
    /// names, and shows only the selected tab's content page; passing null deselects all.
    /// </summary>
    void SelectTab(PetDetailTabButton selectedTab)
    {
        foreach (PetDetailTabButton tab in Tabs)
        {
            if (tab == null)
            {
                continue;
            }
            tab.IsSelected = tab == selectedTab;
            if (tab.myImage != null)
            {
                tab.myImage.spriteName = tab.IsSelected ? tab.selectedlName : tab.normalName;
            }
            if (tab.ContentPage != null)
            {
                tab.ContentPage.gameObject.SetActive(tab.IsSelected);
            }
        }
    }

    /// <summary>
    /// ApplyMode reads petData, so if this runs before an import the owned checks are false until
    /// setupPetData applies the mode again.
    /// </summary>
    public void changeMode(DisplayMode _mode, bool _inPvP = false)
    {
        mode = _mode;
        inPvP = _inPvP;
        showBottomUI = mode == DisplayMode.SummonedPet;
        ApplyMode();
    }

    /// <summary>An owned pet (or a collection entry) opened from a list or a team.</summary>
    public void importData(CharacterBaseInfo_v2 data)
    {
        petData = data;
        fragments = 0;
        hadUpdate = false;
        setupPetData(false);
    }

    /// <summary>
    /// A pet just drawn; fragments is how many fragments it became because the player had it.
    /// </summary>
    public void ImportSummonPetData(CharacterBaseInfo_v2 data, int _fragments = 0, bool _showBottomUI = false)
    {
        petData = data;
        fragments = _fragments;
        // Overrides any bottom-bar choice made earlier by changeMode.
        showBottomUI = _showBottomUI;
        hadUpdate = false;
        setupPetData(false);
        SoundManger.PlaySound(SoundManger.SoundEffectType.func_summon);
    }

    /// <summary>Redraws the pet; updated marks that it changed (level up, potential).</summary>
    public void setupPetData(bool updated)
    {
        // Accumulated before the null check, so even a call with no pet still marks the page as
        // changed.
        hadUpdate |= updated;
        if (petData == null)
        {
            return;
        }
        PetSerializedData_v2 owned = petData as PetSerializedData_v2;
        // On an update the shown copy is swapped for the pet list entry with the same SerialId, so
        // changes made by the popups appear; without a running game or a matching entry the old
        // object stays.
        if (owned != null && updated && MainGameController.RunningGame != null)
        {
            PetSerializedData_v2 latest;
            if (MainGameController.RunningGame.playerInfo.PetList.TryGetValue(owned.SerialId, out latest) && latest != null)
            {
                petData = owned = latest;
            }
        }

        nameLabel.text = petData.Name;
        if (rarityLabel != null)
        {
            rarityLabel.text = petData.rarity.ToString();
        }
        if (petTexture != null)
        {
            // Owned pets pass their starId to pick the art; other pets pass -1.
            petTexture.mainTexture = AssetsManager.CreatePetBigIconSpriteWithPetId(petData.pet_id, owned != null ? owned.starId : -1, true);
        }
        // Owned pets show their computed level and stats, others Lv.1 and the base values; both
        // are cut to int, so 123.9 shows as 123.
        if (owned != null)
        {
            levelLabel.text = "Lv." + owned.currentLv + "/" + owned.maxLv;
            atkLabel.text = ((int)owned.Attack).ToString();
            hpLabel.text = ((int)owned.FullHP).ToString();
            rhpLabel.text = ((int)owned.RecoveryHP).ToString();
        }
        else
        {
            levelLabel.text = "Lv.1";
            atkLabel.text = ((int)petData.base_atk).ToString();
            hpLabel.text = ((int)petData.base_hp).ToString();
            rhpLabel.text = ((int)petData.base_rhp).ToString();
        }
        if (fragmentLabel != null)
        {
            fragmentLabel.gameObject.SetActive(fragments > 0);
            fragmentLabel.text = "x" + fragments;
        }
        if (starLabel != null)
        {
            // starId is shown one higher, so starId 0 reads as 1; pets the player doesn't own show
            // 0.
            starLabel.text = owned != null ? (owned.starId + 1).ToString() : "0";
        }
        if (qualityLabel != null)
        {
            qualityLabel.text = owned != null ? "+" + owned.qualityId : "";
        }
        // The story loads and its tab shows only when the pet's config was downloaded; the voice
        // loads either way.
        bool hasConfig = PetConfigManager.instance.GetPetConfigData(petData.pet_id) != null;
        if (story != null && hasConfig)
        {
            story.Load(petData.pet_id);
        }
        if (storyTab != null)
        {
            storyTab.gameObject.SetActive(hasConfig);
        }
        if (voice != null)
        {
            voice.Load(petData.pet_id);
        }
        // Only a fresh import returns to the stats tab; a refresh after an upgrade keeps the
        // current tab selection.
        if (!updated)
        {
            SelectTab(statsTab);
        }
        ApplyMode();
    }

    /// <summary>
    /// The four upgrade buttons need SummonedPet mode, an owned pet and no PvP; the glyph tabs need
    /// only ownership and no PvP; skip shows only in Summoning mode.
    /// </summary>
    void ApplyMode()
    {
        bool owned = petData is PetSerializedData_v2;
        bool summoned = mode == DisplayMode.SummonedPet;
        if (skipBtn != null)
        {
            skipBtn.gameObject.SetActive(!summoned);
        }
        if (levelUpBtn != null)
        {
            levelUpBtn.gameObject.SetActive(summoned && owned && !inPvP);
        }
        if (potentialBtn != null)
        {
            potentialBtn.gameObject.SetActive(summoned && owned && !inPvP);
        }
        if (qualityBtn != null)
        {
            qualityBtn.gameObject.SetActive(summoned && owned && !inPvP);
        }
        if (limitBreakBtn != null)
        {
            limitBreakBtn.gameObject.SetActive(summoned && owned && !inPvP);
        }
        foreach (PetDetailTabButton tab in new[] { glyphTab, pvpGlyphTab })
        {
            if (tab != null)
            {
                tab.gameObject.SetActive(owned && !inPvP);
            }
        }
        if (bottomUI != null)
        {
            if (showBottomUI)
            {
                bottomUI.ShowUI();
            }
            else
            {
                bottomUI.HideUI();
            }
        }
    }

    /// <summary>
    /// onSkipToNext is cleared before it runs, so each continuation runs at most once; a later tap
    /// with none left takes the back action.
    /// </summary>
    public void OnSkipClicked()
    {
        if (mode != DisplayMode.Summoning)
        {
            return;
        }
        if (onSkipToNext != null)
        {
            SkipToNextPetDetail next = onSkipToNext;
            onSkipToNext = null;
            next();
        }
        else
        {
            PagesManager.TapBackButton();
        }
    }

    public void OnLevelUpClicked()
    {
        PetSerializedData_v2 owned = petData as PetSerializedData_v2;
        if (owned == null || levelUpPopupPrefab == null)
        {
            return;
        }
        GameObject go = CommonMethod.ShowPopUpPage(levelUpPopupPrefab);
        LevelUpPageController_v2 popup = go.GetComponent<LevelUpPageController_v2>();
        popup.parent = this;
        popup.setUpTargetPetInfo(owned);
    }

    public void OnPotentialClicked()
    {
        PetSerializedData_v2 owned = petData as PetSerializedData_v2;
        if (owned == null || potentialPopupPrefab == null)
        {
            return;
        }
        GameObject go = CommonMethod.ShowPopUpPage(potentialPopupPrefab);
        PetPotentialPopup popup = go.GetComponent<PetPotentialPopup>();
        popup.parent = this;
        popup.setUpTargetPetSkillInfo(owned);
    }

    public void OnQualityClicked()
    {
        PetSerializedData_v2 owned = petData as PetSerializedData_v2;
        if (owned == null)
        {
            return;
        }
        PetQualityPage popup = CommonMethod.ShowPopUpPage(qualityPopupPrefab).GetComponent<PetQualityPage>();
        // The callback ignores the pet it receives and rereads it through setupPetData(true).
        popup.onQualityUpFinished = pet => setupPetData(true);
        popup.setupPetData(owned);
    }

    /// <summary>
    /// The star-up (limit break) cost of the pet's rarity at its star: star spirits and gold; null
    /// when the star limit is reached or the rarity has no cost for that star.
    /// </summary>
    public static PetRaritySetting LimitBreakCost(PetSerializedData_v2 pet)
    {
        // Costs are looked up by rarity, then by the current star ID. Example: with pet_star_limit
        // 5, a pet at star ID 5 or more gets null; at star ID 2 it gets its rarity's entry for key
        // 2, or null if there is none.
        Dictionary<int, PetRaritySetting> stars;
        PetRaritySetting cost;
        if (pet.starData == null || pet.starData.ID >= ServerSettingManager.Instance.pet_star_limit
            || ServerSettingManager.Instance.dict_AllPetRaritySettings == null
            || !ServerSettingManager.Instance.dict_AllPetRaritySettings.TryGetValue(pet.rarity, out stars)
            || !stars.TryGetValue(pet.starData.ID, out cost))
        {
            return null;
        }
        return cost;
    }

    /// <summary>
    /// Raises the pet's star (pet/star_up) when it holds the star spirits and the player the gold
    /// its rarity asks; the answer's pet replaces the shown one, and the result popup compares
    /// the old and new skills. Otherwise an alert tells what is missing.
    /// </summary>
    public void OnLimitBreakClicked()
    {
        PetSerializedData_v2 owned = petData as PetSerializedData_v2;
        if (owned == null)
        {
            return;
        }
        // Checks run in order and only the first failure is reported: star limit, then spirits,
        // then gold; at the limit with no gold the alert says maxStar.
        PetRaritySetting cost = LimitBreakCost(owned);
        string missing = null;
        if (cost == null)
        {
            missing = Localization.Get("maxStar");
        }
        else if (owned.starSoul < cost.PetSpiritNeeded)
        {
            missing = Localization.Get("notEnoughSpirit");
        }
        else if (MainGameController.RunningGame.playerInfo.Gold.Value < cost.PetGoldNeeded)
        {
            missing = Localization.Get("notEnoughGold");
        }
        if (missing != null)
        {
            SoundManger.PlaySound(SoundManger.SoundEffectType.btn_blocked);
            PopupAlert.ShowAlertMessage(missing);
            return;
        }
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_confirm);
        // The server gets the pet's serial ID and its current star ID.
        Hashtable args = new Hashtable();
        args.Add("pet_serial_id", owned.SerialId);
        args.Add("current_star", owned.starData.ID);
        Utility.showLoadingIndicator(false, 0.5f);
        APIRequester.Instance.SendAPIRequestWithResponse(new APIRequest(APIPath.PetStarUp, NetworkHandler.HTTP_METHOD_POST, args), delegate (JSONNode response)
        {
            Utility.hideHalfLoadingIndicator();
            // The user data updates first, then the returned pet replaces the pet list entry with
            // its serial ID, so the setupPetData(true) reread finds the new copy.
            MainGameController.RunningGame.playerInfo.UpdateData(response["user"]);
            PetSerializedData_v2 upgraded = new PetSerializedData_v2(response["target_pet"]);
            MainGameController.RunningGame.playerInfo.PetList[upgraded.SerialId] = upgraded;
            petData = upgraded;
            setupPetData(true);
            SoundManger.PlaySound(SoundManger.SoundEffectType.func_pet_levelUp);
            // owned still holds the pre-upgrade object, so the result popup receives the old and
            // the new pet.
            CommonMethod.ShowPopUpPage(limitBreakResultPrefab).GetComponent<PetLimitBreakResultPopup>().setUpTargetPetInfo(owned, upgraded);
        }, delegate (WWW www, APIError error)
        {
            // On failure only the loading indicator is hidden; the shown pet stays as it was.
            Utility.hideHalfLoadingIndicator();
        });
    }

    public override void willDisappear(bool isPageIn = false, PageControllerBase nextPage = null)
    {
        base.willDisappear(isPageIn, nextPage);
        // Runs only when isPageIn is false; the listener is cleared before the call so it fires
        // once.
        if (!isPageIn && onPetDetailClose != null)
        {
            PetDetailCloseDelegate close = onPetDetailClose;
            onPetDetailClose = null;
            close(petData, hadUpdate);
        }
    }
}
