/*
 * Shows one material needed for a pet quality-up, drawing the owned and requested counts as
 * owned/requested in one of two colour tags that depend on whether the player owns enough.
 */
using UnityEngine;

public class PetQualityMaterialCell : MonoBehaviour 
{
    [SerializeField] public ItemIconController itemController;
    [SerializeField] private UILabel lb_owmQty;

    
    public int displayQTY = 0;
    protected int requestQTY;

    public int RequestQTY
    {
        get
        {
            return requestQTY;
        }
    }

    public ItemData MyItemData
    {
        get
        {
            return itemController.MyItemData;
        }
    }


    /// <summary>
    /// Besides returning the check, this getter rewrites the count label. For example, owning 3 of
    /// 5 shows 3/5 in the shortage colour and returns false. With no item data it returns true and
    /// leaves the label alone.
    /// </summary>
    public bool isEnough
    {
        get
        {
            if (itemController.MyItemData != null)
            {
                if (displayQTY >= requestQTY)
                {
                    lb_owmQty.text = "[6CFF4FFF]" +displayQTY + "[-]/" + requestQTY;
                    return true;
                }
                lb_owmQty.text = "[FF6E6EFF]" +  displayQTY + "[-]/" + requestQTY;
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// The requested amount comes from item.ItemQTY; the owned amount defaults to 0 when it is not
    /// given.
    /// </summary>
    public void setupItem(ItemData item,string pet_id, int playerQTY = 0)
    {
        itemController.setupItemData(item,RestorePageId.Pet_QualityUp_RedirectPopup,pet_id);
        displayQTY = playerQTY;
        requestQTY = item.ItemQTY;
        itemController.SetAmountRequest(requestQTY);
        // Reads isEnough only for its side effect of drawing the count label.
        var isEnough = this.isEnough;
    }
	// Use this for initialization
	void Start () 
    {
	
	}
	
	// Update is called once per frame
	void Update () 
    {
	
	}
}
