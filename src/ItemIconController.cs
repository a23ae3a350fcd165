using System.Collections;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Icon of one item kind for a material slot: the item's picture on this object's UI2DSprite and
/// the amount asked for. A tap goes to the slot that holds the icon (its
/// ItemIconDidClick(ItemIconController)); an icon whose holders take no taps opens the item's
/// redirect popup instead (where to get it), which carries the page to bring back and the pet.
/// </summary>
public class ItemIconController : MonoBehaviour
{
    const string ClickMessage = "ItemIconDidClick";

    /// <summary>Quantity label on the icon; pages may write "owned/required" on it.</summary>
    public UILabel lb_QTY;

    ItemData itemData;
    RestorePageId restorePageId = RestorePageId.None;
    string petId = "";
    GameObject redirectPopup;

    public ItemData MyItemData
    {
        get { return itemData; }
    }

    /// <summary>
    /// Shows item; pageId and petId go to the redirect popup so that a battle started from it
    /// returns to this page (and pet).
    /// </summary>
    public void setupItemData(ItemData item, RestorePageId pageId, string petId)
    {
        itemData = item;
        restorePageId = pageId;
        this.petId = petId ?? "";
        UI2DSprite sprite = GetComponent<UI2DSprite>();
        if (sprite != null)
        {
            sprite.sprite2D = item != null && !string.IsNullOrEmpty(item.ItemIconPath)
                ? AssetsManager.CreateSpriteFromDocumentPath(item.ItemIconPath, true)
                : null;
        }
        RequestAmount = 0;
        if (lb_QTY != null)
        {
            lb_QTY.text = "";
            lb_QTY.gameObject.SetActive(false);
        }
    }

    /// <summary>How many of the item the slot asks for.</summary>
    public int RequestAmount { get; private set; }

    /// <summary>
    /// Sets the amount asked for and shows the quantity label when it is above 0: the text a page
    /// wrote there stays, an empty label shows "x" and the amount (e.g. "x5").
    /// </summary>
    public void SetAmountRequest(int qty)
    {
        RequestAmount = qty;
        if (lb_QTY == null)
            return;
        lb_QTY.gameObject.SetActive(qty > 0);
        if (string.IsNullOrEmpty(lb_QTY.text))
            lb_QTY.text = "x" + qty;
    }

    void OnClick()
    {
        if (itemData == null)
            return;
        if (HasClickReceiver())
        {
            SendMessageUpwards(ClickMessage, this, SendMessageOptions.DontRequireReceiver);
            return;
        }
        OpenRedirect();
    }

    // True when a component on this object or a parent has ItemIconDidClick, as SendMessageUpwards
    // would reach it.
    bool HasClickReceiver()
    {
        for (Transform t = transform; t != null; t = t.parent)
        {
            foreach (MonoBehaviour mb in t.GetComponents<MonoBehaviour>())
            {
                if (mb != null && mb.GetType().GetMethod(ClickMessage, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) != null)
                    return true;
            }
        }
        return false;
    }

    void OpenRedirect()
    {
        if (redirectPopup != null)
            return;
        var redirectData = RedirectSetting.Instance.getRedirectDataBy(RewardType.Item, itemData.Item_id);
        if (redirectData == null)
            return;
        redirectPopup = CommonMethod.ShowPopUpPage(Resources.Load("Prefabs/Pages UI/RedirectSys/ItemRedirectPopup") as GameObject, false);
        RedirectPopup popup = redirectPopup != null ? redirectPopup.GetComponent<RedirectPopup>() : null;
        if (popup == null)
            return;
        popup.onCloseDelegate = delegate { redirectPopup = null; };
        Hashtable parameters = new Hashtable();
        parameters.Add("page_id", restorePageId);
        parameters.Add("pet_id", petId);
        popup.setupPopup(redirectData, parameters);
    }
}
