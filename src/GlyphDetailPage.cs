/*
 * Shows one glyph's details in a panel: its leading battle stat, name, lock and equip state and
 * its joined effect descriptions, or a placeholder when a slot holds no glyph.
 * Setup(GlyphSlotCell) stores the slot and sends it to Setup(UserGlyph) or SetEmpty. That stored
 * slot is later used to restore the panel after comparing, equipping, removing or levelling up. A
 * second instance of this class, compareDetail, can show the slot's current glyph beside a
 * candidate. Lock, equip and level-up actions go through glyph service calls or popups, and their
 * callbacks refresh this panel and the owning mainPage, which the equip and level-up paths read
 * directly.
 */
using System.Collections.Generic;
using UnityEngine;

public class GlyphDetailPage : MonoBehaviour
{
    public GameObject equipedGroup;
    public GameObject editButtonGroup;
    public UISprite shapSprite;
    public GlyphIcon glyphIcon;
    public UILabel noneLabel;

    public UILabel nameLabel;

    public UIButton lockButton;
    public UIButton equipButton;

    public UISprite statusIcon;
    public UILabel statusLabel;
    public UISprite equipIcon;

    public UILabel effectLabel;
    public UIScrollView effectScrollView;
    public UIScrollBar effectScrollBar;

    public UILabel equipLabel;

    public GlyphMainPagePopup mainPage;
    public GlyphDetailPage compareDetail;
    public GlyphSelectCostPopup SelectCostPopup;

    private UserGlyph showingGlyphData;
    private GlyphSlotCell slotData;
    public void Setup(UserGlyph glyphData)
    {
        // Re-reads the glyph from the shared cache by id, so the panel shows the cached record
        // rather than the object passed in.
        showingGlyphData = InfoManagerOf<UserGlyph>.instance.Get(glyphData.id);
        BattleAbility abi = GlyphHelper.BattleAbility(showingGlyphData);
        // Only one stat is shown, picked in the order attack, hp, recovery; e.g. atk 0 and hp 120
        // shows "+120" with the HP icon. If none is positive, both label and icon are cleared.
        if (abi.atk > 0)
        {
            statusLabel.text = "+" + abi.atk;
            statusIcon.spriteName = "Icon_Attack";
        }
        else if (abi.hp > 0)
        {
            statusLabel.text = "+" + abi.hp;
            statusIcon.spriteName = "Icon_HP";
        }
        else if (abi.rhp > 0)
        {
            statusLabel.text = "+" + abi.rhp;
            statusIcon.spriteName = "Icon_Recovery";
        }
        else
        {
            statusLabel.text = string.Empty;
            statusIcon.spriteName = string.Empty;
        }

        glyphIcon.Setup(showingGlyphData);
        glyphIcon.gameObject.SetActive(true);
        nameLabel.text = GlyphHelper.DisplayName(showingGlyphData);

        // Undoes what SetEmpty hid, so switching from an empty slot to a glyph brings the full
        // panel back.
        noneLabel.gameObject.SetActive(false);
        equipedGroup.SetActive(true);
        if (editButtonGroup != null)
            editButtonGroup.SetActive(true);

        // equipLabel and editButtonGroup are optional; the label's key toggles between removing
        // and equipping based on the glyph's current equip state.
        if (equipLabel != null)
            equipLabel.text = Localization.Get(showingGlyphData.is_equiped ? "GlyphRemove" : "GlyphEquip");
        lockButton.gameObject.SetActive(true);
        // "Icon_Lock1" marks locked and "Icon_Lock2" unlocked; the lock callbacks repeat the same
        // mapping.
        lockButton.normalSprite = showingGlyphData.is_locked ? "Icon_Lock1" : "Icon_Lock2";
        equipIcon.gameObject.SetActive(showingGlyphData.is_equiped);

        // 輸出效果
        List<string> effectVisualList = GlyphHelper.ListOfEffectDesc(showingGlyphData);

        // Descriptions are joined with newlines, e.g. ["A","B","C"] becomes "A\nB\nC"; an empty
        // list clears the label.
        if (effectVisualList.Count > 0)
        {
            string effectDescText = effectVisualList[0];
            for (int i = 1; i < effectVisualList.Count; i++)
            {
                effectDescText = effectDescText + "\n" + effectVisualList[i];
            }
            effectLabel.text = effectDescText;
        }
        else
        {
            effectLabel.text = string.Empty;
        }

        // Scroll view and bar are reset so a newly shown glyph's effects start at the beginning
        // rather than at the previous offset.
        effectScrollView.ResetPosition();
        effectScrollBar.value = 0;

        // The equip button's state reads the slot stored by Setup(GlyphSlotCell).
        if (equipButton != null)
            equipButton.isEnabled = !slotData.isLocked;
    }

    public void Setup(GlyphSlotCell slotData)
    {
        // Kept so comparing, closing a comparison, the removal callback and level-up refresh can
        // all come back to this slot.
        this.slotData = slotData;
        if (!GlyphHelper.IsNull(slotData.equipedGlyph))
        {
            Setup(slotData.equipedGlyph);
        }
        else
        {
            SetEmpty(slotData.SlotShape);
        }
    }

    public void SetEmpty(GlyphShape shape)
    {
        // The placeholder sprite name is built from the shape's integer value, e.g. a shape with
        // value 2 gives "item_runef_type2".
        shapSprite.spriteName = "item_runef_type" + ((int)shape).ToString();
        glyphIcon.gameObject.SetActive(false);
        noneLabel.gameObject.SetActive(true);

        equipedGroup.SetActive(false);
        if (editButtonGroup != null)
            editButtonGroup.SetActive(false);

        lockButton.gameObject.SetActive(false);
        equipIcon.gameObject.SetActive(false);
    }

    /// <summary>
    /// If compareDetail is not already showing, it is filled with the slot's current contents and
    /// activated; this panel then shows the candidate glyph. If it is already active, only this
    /// panel changes, and nothing happens when compareDetail is null.
    /// </summary>
    public void ShowCompareDetail(UserGlyph glyphData)
    {
        if (compareDetail != null)
        {
            if (!compareDetail.isActiveAndEnabled)
            {
                compareDetail.Setup(slotData);
                compareDetail.gameObject.SetActive(true);
            }
            Setup(glyphData);
        }
    }
    /// <summary>
    /// Clears the main page's selection, hides the compare panel and rebuilds this panel from the
    /// stored slot; mainPage and compareDetail must both be set.
    /// </summary>
    public void CloseCompareDetail()
    {
        mainPage.ClearSelectedIcon();
        compareDetail.gameObject.SetActive(false);
        Setup(slotData);
    }

    /// <summary>
    /// Loads the shared popup prefab in LevelUp mode; ShowStarUpPopUp differs only in the mode
    /// passed. The popup's updateDeatil delegate points at UpdateGlyphAfterLevelUp so this panel
    /// refreshes when the popup reports a change.
    /// </summary>
    public void ShowLevelUpPopUp()
    {
        GameObject page = Resources.Load("Prefabs/Pages UI/Glyph/GlyphLevelUpPopup") as GameObject;
        GameObject go = CommonMethod.ShowPopUpPage(page, false);
        GlyphLevelUpPopup popup = go.GetComponent<GlyphLevelUpPopup>();
        if (popup != null)
        {
            popup.Setup(GlyphLevelUpPopup.LevelUpMode.LevelUp, showingGlyphData);
            popup.updateDeatil = UpdateGlyphAfterLevelUp;
        }
    }

    public void ShowStarUpPopUp()
    {
        GameObject page = Resources.Load("Prefabs/Pages UI/Glyph/GlyphLevelUpPopup") as GameObject;
        GameObject go = CommonMethod.ShowPopUpPage(page, false);
        GlyphLevelUpPopup popup = go.GetComponent<GlyphLevelUpPopup>();
        if (popup != null)
        {
            popup.Setup(GlyphLevelUpPopup.LevelUpMode.StarUp, showingGlyphData);
            popup.updateDeatil = UpdateGlyphAfterLevelUp;
        }
    }

    public void GlyphLockClicked()
    {
        // 解鎖時，檢查免費額度是否超過限制。
        if (this.SelectCostPopup != null && !SelectCostPopup.CheckUnlock(this.showingGlyphData))
        {
            Utility.ShowAlertMessageBox(Localization.Get("notice"), Localization.Get("Glyph_CantLockGlyph"), "", null);
            return;
        }
        // Both callbacks have the same body (the third argument is null): each takes the returned
        // glyph, redraws the lock sprite, then updates the main page's selected icon only when it
        // shows the same glyph id, or, with no main page, the icon in SelectCostPopup.
        MainGameController.glyphService.LockGlyph(showingGlyphData,
        (glyph) =>
        {
            this.showingGlyphData = glyph;
            this.lockButton.normalSprite = this.showingGlyphData.is_locked ? "Icon_Lock1" : "Icon_Lock2";
            if (this.mainPage != null)
            {
                if (this.mainPage.selectedIcon != null && mainPage.selectedglyph.id == this.showingGlyphData.id)
                {
                    mainPage.selectedIcon.isLocked = showingGlyphData.is_locked;
                }
            }
            else if (this.SelectCostPopup != null)
            {
                // try update pieceGlyph icon in spendGlyphList
                SelectCostPopup.UpdateGlyphIconLock(this.showingGlyphData);
            }
        }, null,
        (glyph) =>
        {
            this.showingGlyphData = glyph;
            this.lockButton.normalSprite = this.showingGlyphData.is_locked ? "Icon_Lock1" : "Icon_Lock2";
            if (this.mainPage != null)
            {
                if (this.mainPage.selectedIcon != null && mainPage.selectedglyph.id == this.showingGlyphData.id)
                {
                    mainPage.selectedIcon.isLocked = showingGlyphData.is_locked;
                }
            }
            else if (this.SelectCostPopup != null)
            {
                // try update pieceGlyph icon in spendGlyphList
                SelectCostPopup.UpdateGlyphIconLock(this.showingGlyphData);
            }
        });
    }

    public void EquipGlyphClicked()
    {
        Dictionary<string, ItemData> itemDict = MainGameController.RunningGame.playerInfo.itemDict;
        // The removal cost is the item from glyphDisarmCostItem while the player holds at least
        // one; at quantity 0 or with no entry it falls back to the gem cost.
        RewardData itemCost = ServerSettingManager.Instance.glyphDisarmCostItem;
        if (!itemDict.ContainsKey(itemCost.AssetId) || itemDict[itemCost.AssetId].ItemQTY <= 0)
        {
            itemCost = ServerSettingManager.Instance.glyphDisarmCostGem;
        }
        // An equipped glyph gets one paid confirmation, then removal. Otherwise an equip
        // confirmation is shown, and if the slot already holds a glyph the paid removal
        // confirmation follows before equipping.
        if (showingGlyphData.is_equiped)
        {
            Utility.ShowConfirmPurchaseDialog(Localization.Get("GlyphRemove_Title"), Localization.Get("GlyphRemove_Content"), itemCost.RewardType, itemCost.Value, itemCost.AssetId,
            () =>
            {
                EquipGlyphApiCall(false, itemCost);
            }, null
            );
        }
        else
        {
            // The message uses inline color tags, and the returned dialog's message label is set
            // to white.
            Utility.ShowConfirmDialog(Localization.Get("GlyphEquip_Title"), "[643002FF]" + Localization.Get("GlyphEquip_Content") + "[-]" + "\n\n" + "[FF0000FF]" + Localization.Get("GlyphEquip_Content2") + "[-]",
            () =>
            {
                if (GlyphHelper.IsNull(slotData.equipedGlyph))
                {
                    this.EquipGlyphApiCall(true, itemCost);
                }
                else
                {
                    Utility.ShowConfirmPurchaseDialog(Localization.Get("GlyphRemove_Title"), Localization.Get("GlyphRemove_Content"), itemCost.RewardType, itemCost.Value, itemCost.AssetId,
                    () =>
                    {
                        this.EquipGlyphApiCall(true, itemCost);
                    }, null
                    );
                }
            }).messageLabel.color = Color.white;
        }
    }

    /// <summary>
    /// Both branches pass the pet and slot from mainPage; equipping also passes whether the slot's
    /// current glyph is equipped and finishes in EquipGlyphCallback, while removal passes false and
    /// finishes in RemoveGlyphCallback.
    /// </summary>
    public void EquipGlyphApiCall(bool isEquip, RewardData costItem)
    {
        if (isEquip)
        {
            MainGameController.glyphService.EquipGlyph(
                mainPage.petData.SerialId, mainPage.currentSlot.slotID, showingGlyphData.id, (int)mainPage.mode,
                isEquip, mainPage.currentSlot.equipedGlyph.is_equiped,
                costItem,
                EquipGlyphCallback);
        }
        else
        {
            MainGameController.glyphService.EquipGlyph(
                mainPage.petData.SerialId, mainPage.currentSlot.slotID, showingGlyphData.id, (int)mainPage.mode,
                isEquip, false,
                costItem,
                RemoveGlyphCallback);
        }
    }

    public void EquipGlyphCallback(UserGlyph changedGlyph, int setLevel)
    {
        // A setLevel of -1 leaves the pet untouched; otherwise the pvp or pve set level is
        // written, chosen by the changed glyph's info.pvp, only if the pet is found in PetList.
        if (setLevel != -1)
        {
            GameEngine_Pet.PetSerializedData_v2 pet;
            if (MainGameController.RunningGame.playerInfo.PetList.TryGetValue(mainPage.petData.SerialId, out pet))
            {
                // update pet's glyph set level.
                if (changedGlyph.info.pvp)
                {
                    pet.pvp_glyph_set_lv = setLevel;
                }
                else
                {
                    pet.pve_glyph_set_lv = setLevel;
                }
            }
        }

        // Re-read from the cache after the service call so the slot, ability totals and sorted
        // list use the updated record.
        this.showingGlyphData = InfoManagerOf<UserGlyph>.instance.Get(showingGlyphData.id);
        // update glyph in slot.
        mainPage.currentSlot.SetupEquipedData(showingGlyphData);
        // update all effect's value
        mainPage.SetupAbility(showingGlyphData.info.pvp);
        // because showing glyph is equiped, it should sorted to front.
        mainPage.SortDataList();

        // CloseCompareDetail rebuilds the panel from the slot first, and the Setup call after it
        // redraws the newly equipped glyph, which is what stays visible.
        CloseCompareDetail();
        Setup(this.showingGlyphData);
    }

    public void RemoveGlyphCallback(UserGlyph changedGlyph, int setLevel)
    {
        if (setLevel != -1)
        {
            GameEngine_Pet.PetSerializedData_v2 pet;
            if (MainGameController.RunningGame.playerInfo.PetList.TryGetValue(mainPage.petData.SerialId, out pet))
            {
                // update pet's glyph set level.
                if (changedGlyph.info.pvp)
                {
                    pet.pvp_glyph_set_lv = setLevel;
                }
                else
                {
                    pet.pve_glyph_set_lv = setLevel;
                }
            }
        }

        // Same steps as equipping, except the slot receives a fresh UserGlyph and the panel is
        // rebuilt from the slot.
        this.showingGlyphData = InfoManagerOf<UserGlyph>.instance.Get(showingGlyphData.id);
        // update glyph in slot.
        mainPage.currentSlot.SetupEquipedData(new UserGlyph());
        // update all effect's value
        mainPage.SetupAbility(showingGlyphData.info.pvp);
        mainPage.SortDataList();

        CloseCompareDetail();
        Setup(slotData);
    }

    /// <summary>
    /// Called through the popup's delegate: ability totals and this panel are redrawn, and the slot
    /// is updated only when it holds the glyph with the same id.
    /// </summary>
    public void UpdateGlyphAfterLevelUp(UserGlyph newGlyph, bool updateGlyphBackpack = false)
    {
        // update all effect's value
        mainPage.SetupAbility(newGlyph.info.pvp);
        // update data and effect display.
        this.Setup(newGlyph);
        if (!GlyphHelper.IsNull(this.slotData.equipedGlyph) && this.slotData.equipedGlyph.id == newGlyph.id)
        {
            // update glyph in slot.
            this.slotData.SetupEquipedData(newGlyph);
        }
        // True means glyphs were consumed, so the list is re-sorted; otherwise existing rows are
        // redrawn in place.
        if (updateGlyphBackpack)
        {
            // glyph will be cost, sort glyph list to update.
            this.mainPage.SortDataList();
        }
        else
        {
            // not remove glyph, just update row data.
            this.mainPage.glyhpScroll._listGrid.UpdateAllItems();
        }
    }
}
