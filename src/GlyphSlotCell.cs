/*
 * One glyph slot on a pet screen. It shows the slot's shape or an unopened state, a lock until the
 * required quality is reached, the equipped glyph's icon and a selection highlight, and it
 * forwards clicks to a listener.
 */
using UnityEngine;
using UnityEngine.Events;

public class GlyphSlotCell : MonoBehaviour
{
    public delegate void ClickedDelegate(GlyphSlotCell clickedCell);
    public ClickedDelegate clicked;
    
    public GlyphShape SlotShape;        //此Slot的種類
    public int slotID;

    public UISprite slotIcon;
    public UISprite lockIcon;
    public UILabel lockLabel;
    public UILabel unOpenLabel;
    public UITexture selectLayer;

    public GlyphIcon equipedGlyphIcon;

    public UserGlyph equipedGlyph;

    /// <summary>
    /// 如果by需求沒解開
    /// </summary>
    public bool isLocked;

    bool _isSelect;
    /// <summary>
    /// The highlight is toggled only when the value actually changes.
    /// </summary>
    public bool isSelect
    {
        get { return _isSelect; }
        set
        {
            if (_isSelect != value)
            {
                _isSelect = value;
                selectLayer.gameObject.SetActive(_isSelect);
            }
        }
    }

    /// <summary>
    /// An open slot gets its shape sprite from the shape's numeric value. It is locked when
    /// currentQuality is below unlockRequest, so quality 2 against a request of 3 shows the lock.
    /// An unopened slot disables its collider so it cannot be clicked.
    /// </summary>
    public void Setup(GlyphShape shape, int slotID, int currentQuality, int unlockRequest, bool isOpen, int depth)
    {
        this.slotID = slotID;
        CommonMethod.resetDepthOfAllChild(depth, transform);

        if (isOpen)
        {
            SlotShape = shape;
            slotIcon.spriteName = "item_runef_type" + (int)SlotShape;

            if (currentQuality < unlockRequest)
            {
                isLocked = true;
                lockIcon.gameObject.SetActive(true);
                lockLabel.text = Localization.Format("GlyphSort_unLockRequest", unlockRequest);
            }
        }
        else
        {
            unOpenLabel.gameObject.SetActive(true);
            GetComponent<BoxCollider>().enabled = false;
        }
    }

    public void SetupEquipedData(UserGlyph glyphData)
    {
        // The icon shows the cached glyph with the same id, not the object passed in.
        equipedGlyph = InfoManagerOf<UserGlyph>.instance.Get(glyphData.id);

        if (!GlyphHelper.IsNull(glyphData))
        {
            equipedGlyphIcon.Setup(equipedGlyph, false, false);
            equipedGlyphIcon.gameObject.SetActive(true);
        }
        else
        {
            equipedGlyphIcon.gameObject.SetActive(false);
        }
    }
    public void Clicked()
    {
        // Nothing happens when no listener is attached.
        if (clicked != null)
        {
            clicked(this);
        }
    }
}
