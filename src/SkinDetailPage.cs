/*
 * Setup stores the skin and pet ids, registers Refresh once with the skin service and draws the
 * parts that do not depend on level: picture, name and description. It then calls Refresh, which
 * draws the level, stat gains, equip label and level-up cost. The buttons only send requests to
 * the service. Its notice of changed skin data calls Refresh again, so the page redraws after the
 * change. OnDestroy removes the listener again.
 */
using UnityEngine;

/// <summary>
/// Detail popup of one pet skin: picture, name, description, level (or not obtained), the stats
/// the skin adds at its level, an equip/unequip button for an owned skin and a level-up button
/// that spends the skin's level-up item for one level. It refreshes whenever the player's skin
/// data changes (equip or level-up answered by the server).
/// </summary>
public class SkinDetailPage : PopupPageContainer
{
    public const int MAX_SKIN_LEVEL = 10;

    [SerializeField] private UITexture skinImg;
    [SerializeField] private UILabel nameLabel;
    [SerializeField] private UILabel descLabel;
    [SerializeField] private UILabel levelLabel;
    [SerializeField] private UILabel atkLabel;
    [SerializeField] private UILabel hpLabel;
    [SerializeField] private UILabel defLabel;
    [SerializeField] private UIButton equipBtn;
    [SerializeField] private UILabel equipLabel;
    [SerializeField] private UIButton levelUpBtn;
    [SerializeField] private UILabel materialLabel;

    /// <summary>
    /// Every read and request on this page goes through this one service instance, taken when the
    /// page is created.
    /// </summary>
    private SkinServicesAbstract skinServices = SkinServicesSingleton.Instance;
    private string skinId;
    private string petId;
    private bool listening;

    public string SkinId { get { return skinId; } }

    public void Setup(string skinId, string petId)
    {
        this.skinId = skinId;
        this.petId = petId;
        // Setup can run again for another skin, and this guard stops Refresh from being registered
        // twice.
        if (!listening)
        {
            skinServices.AddListener_UserSkinsData(Refresh);
            listening = true;
        }
        Texture2D texture = AssetsManager.CreateSkinPetTeamTexureWithPetId(skinId, true);
        skinImg.mainTexture = texture;
        // Without a texture the picture is hidden rather than drawn empty.
        skinImg.gameObject.SetActive(texture != null);
        nameLabel.text = Localization.Get(skinServices.GetSkinName(skinId));
        descLabel.text = Localization.Get(skinServices.GetSkinDescription(skinId));
        Refresh();
    }

    public int Level
    {
        get { return skinServices.GetSkinLv(petId, skinId); }
    }

    public bool IsEquipped
    {
        get { return skinServices.GetEquipedSkin(petId) == skinId; }
    }

    /// <summary>Material units needed for the next level, 0 at max level.</summary>
    public int NextLevelMaterialCount
    {
        get
        {
            int lv = Level;
            // At level 10 there is no next level, so the cost is 0.
            if (lv >= MAX_SKIN_LEVEL)
            {
                return 0;
            }
            // The cost in the skin's level-up item to go from the current level to the next one,
            // e.g. level 3 to level 4.
            return skinServices.GetLevelUpMatUseCount(lv, lv + 1, skinServices.GetSkinLevelUpItem(skinId));
        }
    }

    private int OwnedMaterialCount()
    {
        string matId = skinServices.GetSkinLevelUpItem(skinId);
        PlayerData player = MainGameController.RunningGame != null ? MainGameController.RunningGame.playerInfo : null;
        // A missing player, an empty item id or no inventory entry all count as owning none.
        if (player == null || string.IsNullOrEmpty(matId) || !player.itemDict.ContainsKey(matId))
        {
            return 0;
        }
        return player.itemDict[matId].ItemQTY;
    }

    public void Refresh()
    {
        // Once the page is destroyed this Unity object check is true, so a late notice from the
        // service does nothing.
        if (this == null)
        {
            return;
        }
        int lv = Level;
        // Level 0 or less shows the not-obtained text; level 3 shows "Lv.3" and level 10 shows
        // "Lv.MAX".
        levelLabel.text = lv <= 0 ? Localization.Get("skin_not_obtained") : (lv >= MAX_SKIN_LEVEL ? "Lv.MAX" : "Lv." + lv);
        atkLabel.text = "+" + skinServices.GetAddATK(lv, skinId);
        hpLabel.text = "+" + skinServices.GetAddHP(lv, skinId);
        defLabel.text = "+" + skinServices.GetAddDEF(lv, skinId);

        // Only an owned skin, one with a level above 0, shows the equip button.
        equipBtn.gameObject.SetActive(lv > 0);
        equipLabel.text = Localization.Get(IsEquipped ? "skin_unequip" : "skin_equip");

        int need = NextLevelMaterialCount;
        int own = OwnedMaterialCount();
        // At max level the label is blank; need is then 0, so the colour check gives white.
        materialLabel.text = lv >= MAX_SKIN_LEVEL ? "" : own + "/" + need;
        materialLabel.color = own >= need ? Color.white : Color.red;
        // need > 0 also blocks a level-up that costs nothing.
        levelUpBtn.isEnabled = lv < MAX_SKIN_LEVEL && need > 0 && own >= need;
    }

    public void OnClick_Equip()
    {
        // An unowned skin cannot be equipped.
        if (Level <= 0)
        {
            return;
        }
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_confirm);
        // Toggles the skin: sends unequip when it is equipped and equip when it is not.
        skinServices.SetSkinEquiped(petId, skinId, !IsEquipped);
    }

    public void OnClick_LevelUp()
    {
        int need = NextLevelMaterialCount;
        // Checks again with current values, because the inventory or level may have changed since
        // the last Refresh.
        if (Level >= MAX_SKIN_LEVEL || need <= 0 || OwnedMaterialCount() < need)
        {
            SoundManger.PlaySound(SoundManger.SoundEffectType.btn_blocked);
            return;
        }
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_confirm);
        // Spends need units of the item. The new level reaches the page through the listener.
        skinServices.LevelUpSkin(petId, skinId, skinServices.GetSkinLevelUpItem(skinId), need);
    }

    private void OnDestroy()
    {
        if (listening)
        {
            // Unregisters so the service no longer calls this page.
            skinServices.RemoveListener_UserSkinsData(Refresh);
            listening = false;
        }
    }
}
