using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One node of the god level-up star board (GodLevelUpPage.pointList): the level it stands for,
/// its materials, battle and stat gains, and its stage. The link to the previous node is lit
/// (linkOn) once the node is activated and dark (linkOff) before; a locked node's stat icon is
/// greyed. A click on the node goes to the page's pointClicked.
/// </summary>
public class StarNode : MonoBehaviour
{
    public enum PointStage
    {
        Locked,
        CanActive,
        Activated,
    }

    public GameObject point;
    public GameObject linkAni;
    public UISprite linkOn;
    public UISprite linkOff;
    public UIWidget value_base;
    public UISprite icon;
    public UILabel lb_value;

    public int pointLevel;
    public StarNode nextNode;
    public List<ItemData> materialList = new List<ItemData>();
    public string battleID = string.Empty;
    public int atkValue;
    public int hpValue;
    public int rhpValue;

    public PointStage stage { get; private set; }

    public void changeStage(PointStage newStage)
    {
        stage = newStage;
        if (linkOn != null)
            linkOn.gameObject.SetActive(newStage == PointStage.Activated);
        if (linkOff != null)
            linkOff.gameObject.SetActive(newStage != PointStage.Activated);
        if (icon != null)
            icon.color = newStage == PointStage.Locked ? Color.gray : Color.white;
    }

    void OnClick()
    {
        GodLevelUpPage page = NGUITools.FindInParents<GodLevelUpPage>(gameObject);
        if (page != null)
            page.pointClicked(this);
    }
}
