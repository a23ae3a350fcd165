using System.Collections.Generic;
using System.Linq;
using GameEngine_Pet;
using UnityEngine;

/// <summary>
/// A pet's glyph board (PvE or PvP): its slots, the summed glyph abilities, and the player's
/// glyphs that fit the chosen slot, equipped first, then by grade, star and level. The detail
/// panel shows the chosen slot's glyph; a glyph picked in the list shows beside it in the compare
/// panel, to equip, lock, level up or star up. A picked glyph that is neither equipped nor locked
/// can be decomposed; the set bonuses and the summed abilities open in their popups.
/// </summary>
public class GlyphMainPagePopup : PopupPageContainer
{
    /// <summary>Cast to int it is the isPVP flag the glyph service takes.</summary>
    public enum GlyphMode
    {
        PVE = 0,
        PVP = 1
    }

    public PetSerializedData_v2 petData;

    public GlyphMode mode = GlyphMode.PVE;

    public GlyphSlotCell[] slots;

    public GlyphSlotCell currentSlot;

    public UIScrollModule glyhpScroll;

    public UILabel abilityNameLabel;

    public UILabel abilitySumLabel;

    /// <summary>The glyph icon picked in the list, and its glyph.</summary>
    public GlyphIcon selectedIcon;

    public UserGlyph selectedglyph;

    public GlyphDetailPage detailPage;

    public GlyphDetailPage compareDetail;

    public GameObject setBonusPopupPrefab;

    public GameObject abilitySumPopupPrefab;

    bool poolReady;

    protected override void Awake()
    {
        base.Awake();
        detailPage.mainPage = compareDetail.mainPage = this;
        detailPage.compareDetail = compareDetail;
        compareDetail.compareDetail = null;
    }

    /// <summary>
    /// Shows the pet's board of this kind: each slot's shape (four, or five when the pet's config
    /// names an extra glyph) with the glyph on it, the summed abilities, and the glyphs that fit
    /// the first slot.
    /// </summary>
    public void Setup(PetSerializedData_v2 pet, GlyphMode glyphMode)
    {
        petData = pet;
        mode = glyphMode;
        bool pvp = mode == GlyphMode.PVP;
        PetConfigData config = PetConfigManager.instance.GetPetConfigData(pet.pet_id) ?? new PetConfigData(null) { pet_id = pet.pet_id };
        GlyphShape[] shapes = config.GetPetEquipableGlyphs(pvp);
        List<UserGlyph> equipped = pet.GetEquipedGlyph(pvp);
        currentSlot = null;
        for (int i = 0; i < slots.Length; i++)
        {
            bool open = i < shapes.Length && shapes[i] != GlyphShape.None;
            slots[i].Setup(open ? shapes[i] : GlyphShape.None, i, pet.qualityId, 0, open, 10);
            slots[i].SetupEquipedData(equipped.FirstOrDefault(g => g.slotIndex == i + 1));
            slots[i].clicked = SelectSlot;
            slots[i].isSelect = false;
            if (open && currentSlot == null)
            {
                currentSlot = slots[i];
            }
        }
        if (!poolReady && glyhpScroll != null)
        {
            StartCoroutine(glyhpScroll.initPool(8, OnGlyphCellUpdate, 4));
            poolReady = true;
        }
        compareDetail.gameObject.SetActive(false);
        if (currentSlot != null)
        {
            currentSlot.isSelect = true;
            detailPage.Setup(currentSlot);
        }
        SetupAbility(pvp);
        SortDataList();
    }

    void OnGlyphCellUpdate(GameObject go, object data)
    {
        GlyphIcon icon = go.GetComponent<GlyphIcon>();
        UserGlyph glyph = (UserGlyph)data;
        icon.Setup(glyph, selectedglyph.id == glyph.id, glyph.is_locked);
        icon.onClick = OnGlyphIconClicked;
    }

    /// <summary>A glyph tapped in the list is picked and shown beside the slot's own.</summary>
    public void OnGlyphIconClicked(GlyphIcon icon)
    {
        SelectIcon(icon);
        detailPage.ShowCompareDetail(icon.glyph);
    }

    public void OnClick_SetBonus()
    {
        CommonMethod.ShowPopUpPage(setBonusPopupPrefab).GetComponent<GlyphSetBonusPopup>().Setup(petData, mode == GlyphMode.PVP);
    }

    public void OnClick_AbilitySum()
    {
        CommonMethod.ShowPopUpPage(abilitySumPopupPrefab).GetComponent<GlyphAbilitySumPopup>().Setup(petData, mode == GlyphMode.PVP);
    }

    /// <summary>
    /// Breaks the picked glyph down into its decompose rewards, after a confirm; an equipped or
    /// locked glyph is kept.
    /// </summary>
    public void OnClick_Decompose()
    {
        UserGlyph glyph = selectedglyph;
        if (GlyphHelper.IsNull(glyph) || glyph.is_equiped || glyph.is_locked)
        {
            SoundManger.PlaySound(SoundManger.SoundEffectType.btn_blocked);
            return;
        }
        List<RewardData> rewards = glyph.GetDecomposeReward();
        Utility.ShowConfirmDialog(Localization.Get("GlyphDecompose"), GlyphHelper.DisplayName(glyph), () =>
        {
            MainGameController.glyphService.DecomposeGlyph(new List<UserGlyph> { glyph }, rewards, () =>
            {
                detailPage.CloseCompareDetail();
                SortDataList();
            });
        });
    }

    /// <summary>A tapped slot becomes the current one; the list shows the glyphs of its shape.</summary>
    public void SelectSlot(GlyphSlotCell slot)
    {
        if (slot == null || slot.isLocked)
        {
            return;
        }
        foreach (GlyphSlotCell cell in slots)
        {
            cell.isSelect = cell == slot;
        }
        currentSlot = slot;
        ClearSelectedIcon();
        compareDetail.gameObject.SetActive(false);
        detailPage.Setup(slot);
        SortDataList();
    }

    /// <summary>Fills the ability labels with the sums of the glyphs the pet has on (GlyphHelper).</summary>
    public void SetupAbility(bool isPVP)
    {
        BattleAbility ability = GlyphHelper.PetGlyphBattleAbility(petData, isPVP);
        if (abilityNameLabel != null)
        {
            abilityNameLabel.text = Localization.Get("attackPower") + "\n" + Localization.Get("hp") + "\n" + Localization.Get("recoverHp");
        }
        if (abilitySumLabel != null)
        {
            abilitySumLabel.text = "+" + ability.atk + "\n+" + ability.hp + "\n+" + ability.rhp;
        }
    }

    /// <summary>The glyphs of the current slot's shape and of this board's kind, re-sorted into the list.</summary>
    public void SortDataList()
    {
        bool pvp = mode == GlyphMode.PVP;
        IEnumerable<UserGlyph> glyphs = InfoManagerOf<UserGlyph>.instance.InfoMap.Values.Where(g => g.info.pvp == pvp);
        if (currentSlot != null)
        {
            GlyphShape shape = currentSlot.SlotShape;
            glyphs = glyphs.Where(g => g.info.shape == shape);
        }
        List<UserGlyph> list = glyphs
            .OrderByDescending(g => g.is_equiped)
            .ThenByDescending(g => (int)g.info.glyphGrade)
            .ThenByDescending(g => g.star)
            .ThenByDescending(g => g.level)
            .ToList();
        if (glyhpScroll != null) glyhpScroll.SetDataList(list);
    }

    public void SelectIcon(GlyphIcon icon)
    {
        ClearSelectedIcon();
        selectedIcon = icon;
        selectedglyph = icon != null ? icon.glyph : new UserGlyph();
        if (icon != null) icon.isSelect = true;
    }

    /// <summary>Unmarks every glyph of the list.</summary>
    public void ClearSelectedIcon()
    {
        selectedIcon = null;
        selectedglyph = new UserGlyph();
        if (glyhpScroll == null) return;
        foreach (GlyphIcon icon in glyhpScroll.GetComponentsInChildren<GlyphIcon>(true))
        {
            icon.isSelect = false;
        }
    }
}
