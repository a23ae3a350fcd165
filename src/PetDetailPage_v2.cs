using GameEngine_Pet;
using UnityEngine;

/// <summary>
/// The pet detail page: a pet's art, name, rarity, level and ATK/HP/RHP. In SummonedPet mode
/// (a pet the player owns) it offers level-up and potential popups, which write back through
/// setupPetData(true); on leaving, onPetDetailClose learns whether the pet changed. In Summoning
/// mode (a pet just drawn) it shows the pet, with the fragments it turned into when it was owned
/// already, and a tap continues through onSkipToNext (whose owner pops the page), or closes it.
/// </summary>
public class PetDetailPage_v2 : PageControllerBase
{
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

    DisplayMode mode = DisplayMode.SummonedPet;
    bool inPvP;
    CharacterBaseInfo_v2 petData;
    int fragments;
    bool showBottomUI = true;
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
    }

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
        showBottomUI = _showBottomUI;
        hadUpdate = false;
        setupPetData(false);
        SoundManger.PlaySound(SoundManger.SoundEffectType.func_summon);
    }

    /// <summary>Redraws the pet; updated marks that it changed (level up, potential).</summary>
    public void setupPetData(bool updated)
    {
        hadUpdate |= updated;
        if (petData == null)
        {
            return;
        }
        PetSerializedData_v2 owned = petData as PetSerializedData_v2;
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
            petTexture.mainTexture = AssetsManager.CreatePetBigIconSpriteWithPetId(petData.pet_id, owned != null ? owned.starId : -1, true);
        }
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
        ApplyMode();
    }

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

    public override void willDisappear(bool isPageIn = false, PageControllerBase nextPage = null)
    {
        base.willDisappear(isPageIn, nextPage);
        if (!isPageIn && onPetDetailClose != null)
        {
            PetDetailCloseDelegate close = onPetDetailClose;
            onPetDetailClose = null;
            close(petData, hadUpdate);
        }
    }
}
