/*
 * Drives one reward icon widget: SetupRewardData, or the narrower SetPetIcon and SetGodIcon,
 * switches which child widgets are visible and fills them for the reward kind. The child widgets
 * are the pet icon, god portrait, glyph, common currency sprite and the item sprite on the root
 * UI2DSprite, and the amount label is filled too. SetupRewardData also keeps the RewardData for
 * later. Start makes sure the root and the pet icon both carry a UIEventTrigger and BoxCollider
 * and routes their press and release to onPressed and onReleased. A press records the pointer and
 * touch and starts showToolTip, which builds a title and description from the stored rewardData.
 * It shows the shared ToolTip only if the pointer is still held near the press point; release
 * stops that coroutine and hides the tooltip. Further helpers set subspace claim states, a
 * remaining-quantity label and an order badge.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LevelAssets;
using UnityEngine;

public class RewardIconController : MonoBehaviour
{
    /// <summary>
    /// Signature of the click callback; iconClicked passes this controller so a listener can read
    /// its data.
    /// </summary>
    public delegate void IconClickedDelegate (RewardIconController itemIcon);

    public IconClickedDelegate _iconClicked;

    /// <summary>
    /// Last reward passed to SetupRewardData; showToolTip reads it, and SetPetIcon and SetGodIcon
    /// leave it unchanged.
    /// </summary>
    public RewardData rewardData;

    public UISprite BGSprite;
    public UISprite itemBound;

    public UISprite petGodBound;
    public UISprite petGodFrag;
    public UILabel lb_QTY;

    public PetIconController_v2 petIcon;
    public GlyphIcon glyphIcon;

    public UISprite CommonIconSprite;
    public UILabel CommonAmountLabel;
    public UISprite PVPTowerIconSprite;
    public UISprite DeathMatchIconSprite;
    public UISprite Mask;


    public UI2DSprite petGodSprite;
    public UISprite petGodProperty;
    public UISprite petGodRarity;
    
    public GameObject bgSprite;
    public GameObject extraIcon;

    public UISprite WheelSprite;

    /// <summary>
    /// Order number stored by SetRewardOrderIcon and returned by GetRewardOrder.
    /// </summary>
    private int rewardOrder;
    public UISprite rewardOrderIcon;

    public GameObject getIcon;
    public GameObject mainIcon;

    public GameObject soldOutIcon;
    public GameObject canGetMask;

    public UILabel remainQtyLabel;

    public RewardData MyRewardData
    {
        get { return rewardData; }
    }

    public bool disablePopupTips = false;
    public bool closePopupFirst = false;
    public bool canShowToolTip;

    public float pressTime = 0;

    /// <summary>
    /// Loads an item sprite through AssetsManager from the item's icon path; used only by the Item
    /// branch of SetupRewardData.
    /// </summary>
    private Sprite getIconSprite(string key)
    {
        return AssetsManager.CreateSpriteFromDocumentPath(key, true);
    }

    private void Start()
    {
        if (GetComponent<UIEventTrigger>() == null) gameObject.AddComponent<UIEventTrigger>();
        // A collider is needed for NGUI to deliver presses; when one is added here the widget is
        // told to keep it sized to itself, so this object must also carry a UIWidget.
        if (GetComponent<BoxCollider>() == null)
        {
            gameObject.AddComponent<BoxCollider>();
            GetComponent<UIWidget>().autoResizeBoxCollider = true;
        }

        // The pet icon gets its own trigger and collider, so presses on it still reach the same
        // handlers when it is shown.
        if (petIcon.GetComponent<UIEventTrigger>() == null) petIcon.gameObject.AddComponent<UIEventTrigger>();
        if (petIcon.GetComponent<BoxCollider>() == null)
        {
            petIcon.gameObject.AddComponent<BoxCollider>();
            petIcon.GetComponent<UIWidget>().autoResizeBoxCollider = true;
        }
        
        // Root and pet icon both forward press and release to the same pair of methods, so
        // pressing either object starts and stops the same tooltip.
        EventDelegate.Add(GetComponent<UIEventTrigger>().onPress, onPressed);
        EventDelegate.Add(GetComponent<UIEventTrigger>().onRelease, onReleased);


        EventDelegate.Add(petIcon.GetComponent<UIEventTrigger>().onPress, onPressed);
        EventDelegate.Add(petIcon.GetComponent<UIEventTrigger>().onRelease, onReleased);
    }

    private void Update()
    {
    }


    #region ==========set icon data==========

    /// <summary>
    /// Shows a pet instead of a common or god icon, without touching rewardData; isFragment
    /// switches the pet icon to its fragment mode and shows the fragment count.
    /// </summary>
    public void SetPetIcon(GameEngine_Pet.CharacterBaseInfo_v2 pet, bool isFragment = false, int fragment = 1)
    {
        CommonIconSprite.gameObject.SetActive(false);
        petIcon.gameObject.SetActive(true);
        petGodBound.gameObject.SetActive(false);        
        itemBound.gameObject.SetActive(false);
        if (bgSprite) bgSprite.SetActive(false);
        if (glyphIcon != null) glyphIcon.gameObject.SetActive(false);
        

        if (isFragment)
        {
            // Counts below 1 are clamped to 1, and the label appears only above 1: fragment 0
            // becomes 1 and stays hidden, fragment 5 shows "5".
            if (fragment < 1) fragment = 1;
            petIcon.setupIcon(pet, PetIconController_v2.Mode.PetFragmentReward, false, true);
            CommonAmountLabel.gameObject.SetActive(fragment > 1);
            CommonAmountLabel.text = fragment.ToString();
        }
        else
        {
            petIcon.setupIcon(pet, PetIconController_v2.Mode.Normal, false, true);
            CommonAmountLabel.gameObject.SetActive(false);
        }

        // Rarity is shown for whole pets and hidden for fragments.
        if (petIcon.rarity != null)
        {
            petIcon.rarity.gameObject.SetActive(!isFragment);
        }
        petIcon.activateInUseLabel(false);
    }


    /// <summary>
    /// Shows a god portrait with its first property's sprite; by default it is treated as a
    /// fragment, and forceShowFrag keeps the fragment marker visible even for a count of 1.
    /// </summary>
    public void SetGodIcon(GameEngine_Pet.GodBaseInfo god, bool isFragment = true, int fragment = 1,
        bool forceShowFrag = false)
    {
        CommonIconSprite.gameObject.SetActive(false);
        // For non-fragments this hides the amount label for good; for fragments the branch below
        // narrows it to counts above 1.
        CommonAmountLabel.gameObject.SetActive(isFragment);
        petIcon.gameObject.SetActive(false);
        petGodBound.gameObject.SetActive(true);
        itemBound.gameObject.SetActive(false);
        if (glyphIcon != null) glyphIcon.gameObject.SetActive(false);
        if (bgSprite) bgSprite.SetActive(false);

        var property = BlockType.ANY_COLOR;
        // The first entry of PropertyList picks the property by casting its ID to BlockType; a
        // null or empty list falls back to ANY_COLOR.
        if (god.PropertyList != null && god.PropertyList.Count > 0) property = (BlockType) god.PropertyList[0].ID;

        petGodSprite.sprite2D = AssetsManager.CreateGodIconSpriteWithPetId(god.pet_id);
        petGodProperty.spriteName = Utility.getPropertySpriteName(property);

        if (BGSprite != null) BGSprite.gameObject.SetActive(false);

        if (isFragment)
        {
            // The fragment marker shows when forced or when the count exceeds 1, e.g. fragment 1
            // without force hides it, fragment 3 shows it.
            petGodFrag.gameObject.SetActive(forceShowFrag || fragment > 1);
            CommonAmountLabel.gameObject.SetActive(fragment > 1);
            CommonAmountLabel.text = fragment.ToString();
        }
        else
        {
            petGodFrag.gameObject.SetActive(false);
        }
    }
    #endregion ==========set icon data==========


    /// <summary>
    /// Stores the reward, resets shared widgets, then takes exactly one branch by RewardType to
    /// enable the widgets that kind needs and hide the rest. A type matched by none of the branches
    /// gets only the resets at the top.
    /// </summary>
    public void SetupRewardData(RewardData rewardData)
    {
        this.rewardData = rewardData;
        // The border is reset to level 1 on each call so a quality border from an earlier item
        // does not carry over to this reward.
        itemBound.spriteName = "CharacterIcon_Border_Lv1";
        // Optional overlays are hidden first; only the branch that needs one turns it back on.
        if (glyphIcon != null) glyphIcon.gameObject.SetActive(false);
        if (PVPTowerIconSprite != null) PVPTowerIconSprite.gameObject.SetActive(false);
        if (DeathMatchIconSprite != null) DeathMatchIconSprite.gameObject.SetActive(false);
        if (WheelSprite != null) WheelSprite.gameObject.SetActive(false);
        if (bgSprite) bgSprite.SetActive(true);
        if (extraIcon != null)
        {
            extraIcon.SetActive(rewardData.isExtra);
        }
        // Pet and pet fragment: shown through the pet icon, with the root sprite and item border
        // cleared.
        if (rewardData.RewardType == RewardType.Pet || rewardData.RewardType == RewardType.PetFragment)
        {
            if (bgSprite) bgSprite.SetActive(false);
            
            CommonIconSprite.gameObject.SetActive(false);
            CommonAmountLabel.gameObject.SetActive(false);
            petIcon.gameObject.SetActive(true);
            itemBound.gameObject.SetActive(false);
            // Clears the root sprite so an item icon from an earlier setup does not remain behind
            // the pet.
            GetComponent<UI2DSprite>().sprite2D = null;

            if (rewardData.RewardType == RewardType.Pet)
            {
                petIcon.setupIcon(RewardData.FindPetDataByRewardData(rewardData), PetIconController_v2.Mode.Normal,
                    false, true);
                petIcon.activateInUseLabel(false);
                // Whole pets show no stars.
                petIcon.starList.ForEach(x => x.enabled = false);
            }
            else
            {
                // Fragments use the fragment mode, show Value as the count and hide rarity.
                petIcon.setupIcon(RewardData.FindPetDataByRewardData(rewardData), PetIconController_v2.Mode.PetFragmentReward,false,true);
                CommonAmountLabel.gameObject.SetActive(true);
                CommonAmountLabel.text = rewardData.Value.ToString();                
                if (petIcon.rarity != null)
                {
                    petIcon.rarity.gameObject.SetActive(false);
                }
                // The amount label is put 100 above the pet icon's depth so it draws on top of it.
                var depth = petIcon.GetComponent<UIWidget>().depth;
                CommonAmountLabel.depth = depth + 100;
            }

            if (petGodBound != null)
            {
                petGodBound.gameObject.SetActive(false);
            }
            if (petGodSprite != null)
            {
                petGodSprite.gameObject.SetActive(false);
            }
        }
        else if (rewardData.RewardType == RewardType.Gem || rewardData.RewardType == RewardType.Coin ||
                 rewardData.RewardType == RewardType.AP || rewardData.RewardType == RewardType.BP ||
                 rewardData.RewardType == RewardType.AccExp ||
                 rewardData.RewardType == RewardType.SuccinctStone ||
                 rewardData.RewardType == RewardType.GuildCoin ||
                 rewardData.RewardType == RewardType.Honor ||
                 rewardData.RewardType == RewardType.SpiritPoint ||
                 rewardData.RewardType == RewardType.GodSpiritPoint ||
                 rewardData.RewardType == RewardType.PVPTowerPoint ||
                 rewardData.RewardType == RewardType.DeathMatchPoint ||
                 rewardData.RewardType == RewardType.Gold)
        {
            // Currency-like rewards use the common sprite with the item border; the sprite name is
            // picked by type below.
            petIcon.gameObject.SetActive(false);
            CommonIconSprite.gameObject.SetActive(true);
            itemBound.gameObject.SetActive(true);
            
            if (rewardData.RewardType == RewardType.Gem)
            {
                CommonIconSprite.spriteName = "UI_Diamond";
            }
            else if (rewardData.RewardType == RewardType.Coin)
            {
                CommonIconSprite.spriteName = "UI_EXP";
            }
            else if (rewardData.RewardType == RewardType.SuccinctStone)
            {
                CommonIconSprite.spriteName = "Icon_WakeStone";
            }
            else if (rewardData.RewardType == RewardType.Honor)
            {
                CommonIconSprite.spriteName = "UI_ArenaCoin";
            }
            else if (rewardData.RewardType == RewardType.AccExp)
            {
                CommonIconSprite.spriteName = "UI_PlayerEXP";
            }
            else if (rewardData.RewardType == RewardType.AP)
            {
                CommonIconSprite.spriteName = "UI_Icon_AP";
            }
            else if (rewardData.RewardType == RewardType.GuildCoin)
            {
                CommonIconSprite.spriteName = "Icon_Guild_coin";
            }
            else if (rewardData.RewardType == RewardType.SpiritPoint)
            {
                CommonIconSprite.spriteName = "UI_Fragment";
            }
            else if (rewardData.RewardType == RewardType.GodSpiritPoint)
            {
                CommonIconSprite.spriteName = "UI_SHOP_celestials";
            }
            else if (rewardData.RewardType == RewardType.PVPTowerPoint)
            {
                // PVP tower and death match points hide the common sprite and show their own
                // dedicated sprite instead, when one is assigned.
                CommonIconSprite.gameObject.SetActive(false);
                if (PVPTowerIconSprite != null)
                {
                    PVPTowerIconSprite.gameObject.SetActive(true);
                }
            }
            else if (rewardData.RewardType == RewardType.DeathMatchPoint)
            {
                CommonIconSprite.gameObject.SetActive(false);
                if (DeathMatchIconSprite != null)
                {
                    DeathMatchIconSprite.gameObject.SetActive(true);
                }
            }
            else if (rewardData.RewardType == RewardType.Gold)
            {
                CommonIconSprite.spriteName = "UI_Money";
            }

            // Every currency-like type shows Value as its amount.
            CommonAmountLabel.gameObject.SetActive(true);
            CommonAmountLabel.text = rewardData.Value.ToString();

            GetComponent<UI2DSprite>().sprite2D = null;

            if (petGodBound != null)
            {
                petGodBound.gameObject.SetActive(false);
            }
            if (petGodSprite != null)
            {
                petGodSprite.gameObject.SetActive(false);
            }
        }
        else if (rewardData.RewardType == RewardType.EventCurrecny)
        {
            // Event currency draws its icon on the root UI2DSprite rather than the common sprite.
            petIcon.gameObject.SetActive(false);
            itemBound.gameObject.SetActive(true);

            GetComponent<UI2DSprite>().sprite2D = Converter.GetEventPointIcon("");
            CommonIconSprite.gameObject.SetActive(false);
            CommonAmountLabel.gameObject.SetActive(true);
            CommonAmountLabel.text = rewardData.Value.ToString();

            if (petGodBound != null)
            {
                petGodBound.gameObject.SetActive(false);
            }
            if (petGodSprite != null)
            {
                petGodSprite.gameObject.SetActive(false);
            }
        }
        else if (rewardData.RewardType == RewardType.Item)
        {
            // Items load their icon from the item data's path into the root sprite; when no item
            // data is found, the border stays at the level 1 set at the top.
            petIcon.gameObject.SetActive(false);
            itemBound.gameObject.SetActive(true);
            var itemDate = RewardData.FindItemDataByRewardData(rewardData);
            if (itemDate != null)
            {
                var icon = getIconSprite(itemDate.ItemIconPath);
                GetComponent<UI2DSprite>().sprite2D =  icon;

                // Quality picks the border name, e.g. ItemQuality 3 gives
                // "CharacterIcon_Border_Lv3"; 0 or below keeps level 1.
                if (itemDate.ItemQuality > 0)
                    itemBound.spriteName = "CharacterIcon_Border_Lv" +
                                           itemDate.ItemQuality;
                else
                    itemBound.spriteName = "CharacterIcon_Border_Lv1";
            }

            CommonIconSprite.gameObject.SetActive(false);
            CommonAmountLabel.gameObject.SetActive(true);
            CommonAmountLabel.text = rewardData.Value.ToString();

            if (petGodBound != null)
            {
                petGodBound.gameObject.SetActive(false);
            }
            if (petGodSprite != null)
            {
                petGodSprite.gameObject.SetActive(false);
            }
        }
        else if (rewardData.RewardType == RewardType.GodPet ||
                 rewardData.RewardType == RewardType.GodFragment)
        {
            // Gods and god fragments use the portrait widgets instead of the pet icon or the root
            // sprite.
            if (BGSprite != null) BGSprite.gameObject.SetActive(false);
            if (bgSprite) bgSprite.SetActive(false);
            
            petGodBound.gameObject.SetActive(true);
            petGodSprite.gameObject.SetActive(true);
            petGodSprite.sprite2D = AssetsManager.CreateGodIconSpriteWithPetId(rewardData.AssetId);
            if (petGodProperty != null)
            {
                var data = RewardData.FindGodDataByRewardData(rewardData);
                if (data != null && data.PropertyList != null && data.PropertyList.Count > 0)
                {
                    // Property ID maps to a sort sprite, e.g. 2 gives "UI_Sort_Water".
                    petGodProperty.spriteName = selectPetPropertySpriteName(data.PropertyList[0].ID);
                }
            }
            
            // Rarity is set only when the god's base info is known; otherwise the rarity sprite
            // keeps whatever it showed before.
            if (petGodRarity != null && ServerSettingManager.Instance.dict_AllGodBaseInfo.ContainsKey(rewardData.AssetId))
            {
                var imageName = "";
                switch (ServerSettingManager.Instance.dict_AllGodBaseInfo[rewardData.AssetId].rarity)
                {
                    case GameEngine_Pet.Rarity.N:
                        imageName = "CharacterIcon_N";
                        break;
                    case GameEngine_Pet.Rarity.R:
                        imageName = "CharacterIcon_R";
                        break;
                    case GameEngine_Pet.Rarity.SR:
                        imageName = "CharacterIcon_SR";
                        break;
                    case GameEngine_Pet.Rarity.SSR:
                        imageName = "CharacterIcon_SSR";
                        break;
                    case GameEngine_Pet.Rarity.SSR_Plus:
                        imageName = "CharacterIcon_SSR+";
                        break;
                    case GameEngine_Pet.Rarity.Event:
                        imageName = "CharacterIcon_Event";
                        break;
                }
                
                // Free aspect lets the width change without scaling the height: SSR_Plus gets 51
                // and every other rarity gets 40.
                petGodRarity.keepAspectRatio = UIWidget.AspectRatioSource.Free;
                petGodRarity.width = ServerSettingManager.Instance.dict_AllGodBaseInfo[rewardData.AssetId].rarity == GameEngine_Pet.Rarity.SSR_Plus ? 51 : 40;
                petGodRarity.spriteName = imageName;
            }

            // The fragment marker is shown only for god fragments.
            petGodFrag.gameObject.SetActive(rewardData.RewardType == RewardType.GodFragment);

            itemBound.gameObject.SetActive(false);
            petIcon.gameObject.SetActive(false);
            CommonIconSprite.gameObject.SetActive(false);
            // Whole gods show no count; fragments show Value.
            if (rewardData.RewardType == RewardType.GodPet)
            {
                CommonAmountLabel.gameObject.SetActive(false);
            }
            else
            {
                CommonAmountLabel.gameObject.SetActive(true);
                CommonAmountLabel.text = rewardData.Value.ToString();
            }
            GetComponent<UI2DSprite>().sprite2D = null;
        }
        else if (rewardData.RewardType == RewardType.Glyph)
        {
            // Glyphs use the glyph icon, set up from GlyphInfo by AssetId.
            petIcon.gameObject.SetActive(false);
            petGodBound.gameObject.SetActive(false);
            GetComponent<UI2DSprite>().sprite2D = null;
            itemBound.gameObject.SetActive(false);
            CommonIconSprite.gameObject.SetActive(false);
            if (petGodSprite != null)
            {
                petGodSprite.gameObject.SetActive(false);
            }

            if (glyphIcon != null)
            {
                glyphIcon.gameObject.SetActive(true);
                var glyphData = InfoManagerOf<GlyphInfo>.instance.Get(rewardData.AssetId);
                glyphIcon.Setup(glyphData, false);
                // The glyph's own collider is switched off, so it no longer receives touches
                // itself.
                glyphIcon.GetComponent<BoxCollider>().enabled = false;

            }
            CommonAmountLabel.gameObject.SetActive(true);
            CommonAmountLabel.text = rewardData.Value.ToString();
        }
        else if (rewardData.RewardType == RewardType.GameCurrency)
        {
            // Game currency reuses the common sprite with a fixed name.
            CommonIconSprite.spriteName = "UI_CarnivalCoin";
            GetComponent<UI2DSprite>().sprite2D = null;
            
            CommonIconSprite.gameObject.SetActive(true);
            CommonAmountLabel.gameObject.SetActive(true);
            CommonAmountLabel.text = rewardData.Value.ToString();
            petIcon.gameObject.SetActive(false);

            if (petGodBound != null)
            {
                petGodBound.gameObject.SetActive(false);
            }
            if (petGodSprite != null)
            {
                petGodSprite.gameObject.SetActive(false);
            }
        }
        else if (rewardData.RewardType == RewardType.Wheel_Chip)
        {
            petIcon.gameObject.SetActive(false);
            itemBound.gameObject.SetActive(true);
            CommonIconSprite.gameObject.SetActive(false);
            GetComponent<UI2DSprite>().sprite2D = null;
            // Wheel chips show an amount only when Value is positive.
            if (rewardData.Value > 0)
            {
                CommonAmountLabel.gameObject.SetActive(true);
                CommonAmountLabel.text = rewardData.Value.ToString();
            }
            else
            {
                CommonAmountLabel.gameObject.SetActive(false);
            }
            WheelSprite.gameObject.SetActive(true);
            if (petGodBound != null)
            {
                petGodBound.gameObject.SetActive(false);
            }
            if (petGodSprite != null)
            {
                petGodSprite.gameObject.SetActive(false);
            }
        }
        else if (rewardData.RewardType == RewardType.Skin)
        {
            // Skins reuse the pet icon in fragment mode, then swap its texture for the skin image.
            if (bgSprite) bgSprite.SetActive(false);
            
            CommonIconSprite.gameObject.SetActive(false);
            CommonAmountLabel.gameObject.SetActive(false);
            petIcon.gameObject.SetActive(true);
            itemBound.gameObject.SetActive(false);
            GetComponent<UI2DSprite>().sprite2D = null;
                        
            petIcon.setupIcon(RewardData.FindPetDataByRewardData(rewardData), PetIconController_v2.Mode.PetFragmentReward,false,true);
            // This runs after setupIcon so the skin texture replaces whatever setupIcon applied.
            petIcon.petIconSprite.mainTexture = AssetsManager.CreatePetIconWithSkinId(rewardData.AssetId, true);
            CommonAmountLabel.gameObject.SetActive(true);
            CommonAmountLabel.text = rewardData.Value.ToString();                
            if (petIcon.rarity != null)
            {
                petIcon.rarity.gameObject.SetActive(false);
            }
            var depth = petIcon.GetComponent<UIWidget>().depth;
            CommonAmountLabel.depth = depth + 100;

            if (petGodBound != null)
            {
                petGodBound.gameObject.SetActive(false);
            }
            if (petGodSprite != null)
            {
                petGodSprite.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Optional overlay; nothing happens when Mask is not assigned.
    /// </summary>
    public void SetMaskEnable(bool bEnabled) {
        if (Mask != null) {
            Mask.gameObject.SetActive(bEnabled);
        }
    }

    /// <summary>
    /// Property IDs 1 to 4 map to Fire, Water, Earth and Wind sprites; any other ID returns an
    /// empty name.
    /// </summary>
    public string selectPetPropertySpriteName(int propertyID)
    {
        string selectName = "";
        switch (propertyID)
        {
            case 1:
                selectName = "UI_Sort_Fire";
                break;
            case 2:
                selectName = "UI_Sort_Water";
                break;
            case 3:
                selectName = "UI_Sort_Earth";
                break;
            case 4:
                selectName = "UI_Sort_Wind";
                break;
        }
        return selectName;
    }

    /// <summary>
    /// Changes only alpha, so the label stays active and keeps its place in the layout.
    /// </summary>
    public void showQty()
    {
        lb_QTY.alpha = 1f;
    }

    public void hideQty()
    {
        lb_QTY.alpha = 0f;
    }

    /// <summary>
    /// Calls the registered callback with this icon; does nothing when no callback is set.
    /// </summary>
    public void iconClicked()
    {
        if (_iconClicked != null)
            _iconClicked(this);
    }

    /// <summary>
    /// Shifts every child's depth by the difference from the root sprite's depth, e.g. root at 10
    /// and target 25 moves each child up by 15; equal depths change nothing.
    /// </summary>
    public void setDepth(int targetDepth)
    {
        if (targetDepth != GetComponent<UI2DSprite>().depth)
        {
            CommonMethod.resetDepthOfAllChild(targetDepth - GetComponent<UI2DSprite>().depth, transform);
        }
    }

    /// <summary>
    /// Screen position of the pointer when the press began; showToolTip compares it with the later
    /// position.
    /// </summary>
    public Vector2 mousePosition = Vector2.zero;
    public Vector2 currentInputPos = Vector2.zero;
    /// <summary>
    /// Touch captured at press time, used to anchor the tooltip to the pressed widget.
    /// </summary>
    private UICamera.MouseOrTouch touch;
    /// <summary>
    /// Handle of the running tooltip coroutine so onReleased can stop it.
    /// </summary>
    private Coroutine showToolTips;

    /// <summary>
    /// Ignored when popup tips are disabled; otherwise it captures the press position and touch
    /// before starting the coroutine that reads them.
    /// </summary>
    public void onPressed()
    {
        if (disablePopupTips) return;

        mousePosition = Input.mousePosition;
        touch = UICamera.currentTouch;
        showToolTips = StartCoroutine(showToolTip());
    }

    /// <summary>
    /// Waits one frame, then shows a tooltip only if the left button is still held within 30 pixels
    /// of where the press began. Title and description come from rewardData by type.
    /// </summary>
    private IEnumerator showToolTip()
    {
        //딜레이 시간
        yield return new WaitForSeconds(0.0f);
        enabled = true;

        var clickEvent = true;
        clickEvent = Input.GetMouseButton(0);
        // When the button is no longer held, clickEvent is already false and a far-off position is
        // stored instead of the pointer.
        currentInputPos = clickEvent ? (Vector2)Input.mousePosition : new Vector2(10000, 10000);
        // Distance of at most 30 keeps the tooltip: pressed at (100,100) and now at (120,100)
        // gives 20 and shows it, while (140,100) gives 40 and suppresses it.
        clickEvent &= Vector2.Distance(mousePosition, currentInputPos).CompareTo(30.0f) <= 0;

        if (clickEvent)
        {
            if (rewardData != null)
            {
                var titleStr = "";
                var desStr = "";
                // Amount stays -1 unless the reward's Value is positive.
                var amount = -1;

                switch (rewardData.RewardType)
                {
                    case RewardType.Coin:
                    case RewardType.Gem:
                    case RewardType.AP:
                    case RewardType.BP:
                    case RewardType.SuccinctStone:
                    case RewardType.Honor:
                    case RewardType.OblationPoint:
                    case RewardType.GuildExp:
                    case RewardType.GuildCoin:
                    case RewardType.EventCurrecny:
                    case RewardType.PVPTowerPoint:
                    case RewardType.DeathMatchPoint:
                        // Keys are built from the enum name, e.g. Gem reads "Gem_title" and
                        // "Gem_description".
                        titleStr = Localization.Get(rewardData.RewardType + "_title");
                        desStr = Localization.Get(rewardData.RewardType + "_description");
                        break;
                    case RewardType.PetFragment:
                    case RewardType.Pet:
                        var data = RewardData.FindPetDataByRewardData(rewardData);
                        if (rewardData.RewardType == RewardType.Pet)
                        {
                            titleStr = data.Name;
                            desStr = "";
                        }
                        else
                        {
                            // The fragment title's format string receives the pet's name.
                            titleStr = string.Format(Localization.Get(rewardData.RewardType + "_title"), data.Name);
                            desStr = Localization.Get(rewardData.RewardType + "_description");
                        }

                        break;
                    case RewardType.GodPet:
                        var godData = RewardData.FindGodDataByRewardData(rewardData);
                        if(godData != null)
                        {
                            titleStr = string.Format(godData.Name);
                            desStr = Localization.Get(rewardData.RewardType + "_description");
                        }
                        break;
                    case RewardType.GodFragment:
                        var godPieceData = RewardData.FindGodDataByRewardData(rewardData);
                        if (godPieceData != null)
                        {
                            titleStr = string.Format(Localization.Get(rewardData.RewardType + "_title"), godPieceData.Name);
                            desStr = Localization.Get(rewardData.RewardType + "_description");
                        }
                        break;
                    case RewardType.AccExp:
                        var pd = MainGameController.RunningGame.playerInfo;
                        var expPer = Mathf.InverseLerp(pd.CurrentLevelBaseExp, pd.NextLevelBaseExp, pd.ExpAmount);
                        titleStr = Localization.Get(rewardData.RewardType + "_title");
                        // The description is formatted with the player's current experience and
                        // the next level's base experience.
                        desStr = Localization.Format(rewardData.RewardType + "_description", pd.ExpAmount,
                            pd.NextLevelBaseExp);
                        break;
                    case RewardType.Item:
                        var itemData = RewardData.FindItemDataByRewardData(rewardData);
                        if (itemData != null)
                        {
                            titleStr = itemData.ItemName;
                            // Literal backslash-n sequences in the stored description become real
                            // line breaks.
                            desStr = itemData.Description.Replace("\\n","\n");
                        }

                        break;
                    case RewardType.Glyph:
                        var glyphData = InfoManagerOf<GlyphInfo>.instance.Get(rewardData.AssetId);
                        titleStr = glyphData.name;
                        desStr = glyphData.description;
                        break;
                    case RewardType.GameCurrency:
                        GameCurrencySetting item = null;
                        // Unknown currency IDs leave both title and description empty.
                        if (ServerSettingManager.Instance.dict_GameCurrencySetting.ContainsKey(rewardData.AssetId))
                        {
                            item = ServerSettingManager.Instance.dict_GameCurrencySetting[rewardData.AssetId];
                        }
                        if (item != null)
                        {
                            titleStr = item.name;
                            desStr = item.description;
                        }
                        break;
                    case RewardType.Wheel_Chip:
                        titleStr = Localization.Get("wheel_chip_title");
                        desStr = Localization.Get("wheel_chip");
                        break;
                    case RewardType.Wheel_Coin:
                        titleStr = Localization.Get("wheel_coin_title");
                        desStr = Localization.Get("wheel_coin");
                        break;
                    case RewardType.Gold:
                        titleStr = Localization.Get("Gold");
                        desStr = Localization.Get("Gold_message");
                        break;
                    case RewardType.SpiritPoint:
                        titleStr = Localization.Get("SpiritPoint_title");
                        desStr = Localization.Get("SpiritPoint_description");
                        break;
                    case RewardType.Skin:
                        // Skin text is looked up by keys carrying the skin's AssetId.
                        titleStr = Localization.Get("skin_display_name_" + rewardData.AssetId);
                        desStr = Localization.Get("skin_item_desc_" + rewardData.AssetId);
                        break;
                }

                if (rewardData.Value > 0) amount = rewardData.Value;

                // The tooltip is anchored to the UIWidget of the object under the touch captured
                // at press time.
                ToolTip.showToolTip(touch.current.GetComponent<UIWidget>(), touch, titleStr, amount, desStr, 410);
            }
        }
    }


    #region SubspaceRewardInfo
    /// <summary>
    /// canClaim shows the claimable mask; claimed shows the got icon and the dim Mask; any other
    /// status hides all three.
    /// </summary>
    public void SetGetIcon(SubspaceStepRewardStatus status)
    {
        canGetMask.SetActive(status == SubspaceStepRewardStatus.canClaim);
        getIcon.SetActive(status == SubspaceStepRewardStatus.claimed);

        SetMaskEnable(status == SubspaceStepRewardStatus.claimed);
    }

    public int GetRewardOrder()
    {
        return rewardOrder;
    }

    public void SetRewardOrderIcon(int order)
    {
        // The badge sprite name carries the order, e.g. 2 gives "subspace_reward_2".
        rewardOrder = order;
        rewardOrderIcon.gameObject.SetActive(true);
        rewardOrderIcon.spriteName = $"subspace_reward_{order}";
    }


    /// <summary>
    /// A remaining count of 0 or below dims the icon, shows sold out and hides the main-reward
    /// marker, which needs mainReward and stock left.
    /// </summary>
    public void setRemainQty(int remainQty, int totalQty, bool mainReward = false)
    {
        remainQtyLabel.gameObject.SetActive(true);
        SetMaskEnable(remainQty <= 0);
        
        mainIcon.SetActive(mainReward && remainQty > 0);
        soldOutIcon.SetActive(remainQty <= 0);

        // NGUI colour markup tints only the total part, e.g. 3 of 10 renders "3" followed by a
        // coloured "/10".
        remainQtyLabel.text = $"{remainQty}[FDD152FF]/{totalQty}[-]";
    }
    #endregion SubspaceRewardInfo





    /// <summary>NGUI's press on the icon: held, it shows the tooltip; let go, it hides it.</summary>
    void OnPress(bool pressed)
    {
        if (pressed)
        {
            onPressed();
        }
        else
        {
            onReleased();
        }
    }

    public void onReleased()
    {
        // Stops the coroutine started in onPressed, so a pending tooltip never appears after
        // release.
        if (showToolTips != null) StopCoroutine(showToolTips);

        StopCoroutine(showToolTip());
        if (ToolTip.sharedToolTip != null) ToolTip.hiddenToolTip();
    }

    /// <summary>
    /// Clears any tooltip when this icon is enabled or reused.
    /// </summary>
    private void OnEnable()
    {
        ToolTip.hiddenToolTip();
    }

    /// <summary>
    /// Hides the shared tooltip so it does not outlive this icon.
    /// </summary>
    private void OnDestroy()
    {
        ToolTip.hiddenToolTip();
    }
}
