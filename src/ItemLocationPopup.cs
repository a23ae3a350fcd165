/*
 * Popup that shows an item's reward icon and name above a scroll list of location cells, which are
 * pooled on start and closed with a cancel sound.
 */
using UnityEngine;
using System;

public class ItemLocationPopup : PopupPageContainer
{

    [SerializeField]
    private RewardIconController m_RewardIcon;
    [SerializeField]
    private UILabel m_ItemName;
    [SerializeField]
    private UIScrollModule m_ScrollModule;

    void LocationCellUpdate(GameObject go, System.Object data)
    {
        var locationCell = go.GetComponent<LocationCell>();

    }

    protected void Start()
    {
        base.Start();
        // Builds the scroll pool with LocationCellUpdate as the per-cell callback.
        StartCoroutine(m_ScrollModule.initPool(4, LocationCellUpdate, 1, 2));

    }
    public override void OnClose()
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_cancel);
        base.OnClose();
    }
}
