/*
 * Fills the exchange confirm dialog from m_exchangeItemData, which must be set before either
 * method runs. CreateSprite puts one scaled reward icon per cost and per reward into the matching
 * grid, and UpdateLocalization writes the title, a message naming the first reward and the button
 * texts.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The confirm dialog of an exchange offer: CreateSprite lays out an icon per cost and per reward,
/// UpdateLocalization fills the texts; the owner wires confimBtn and cancelBtn.
/// </summary>
public class AddIcon : MonoBehaviour
{
    public ExchangeItemData m_exchangeItemData;

    public UIGrid costGrid;

    public UIGrid rewardGrid;

    public UILabel titleLabel;

    public UILabel messageLabel;

    public UILabel confirmLabel;

    public UILabel cancelLabel;

    public UIButton confimBtn;

    public UIButton cancelBtn;

    public void CreateSprite()
    {
        if (m_exchangeItemData == null) return;
        AddIcons(costGrid, m_exchangeItemData.ExchangeDataList);
        AddIcons(rewardGrid, m_exchangeItemData.RewardDataList);
    }

    void AddIcons(UIGrid grid, List<RewardData> list)
    {
        if (grid == null || list == null) return;
        foreach (RewardData data in list)
        {
            // Each entry loads and instantiates the shared reward icon prefab from Resources and
            // sets it up before parenting it.
            RewardIconController icon = ((GameObject)Instantiate(Resources.Load("Prefabs/Common/RewardIconPrefab"))).GetComponent<RewardIconController>();
            icon.SetupRewardData(data);
            icon.transform.parent = grid.transform;
            // Shrunk to 70% to fit the grid cells.
            icon.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
        }
        // Laid out once, after every icon has been added.
        grid.Reposition();
    }

    public void UpdateLocalization()
    {
        if (titleLabel != null) titleLabel.text = Localization.Get("exchange");
        if (messageLabel != null && m_exchangeItemData != null && m_exchangeItemData.RewardDataList != null && m_exchangeItemData.RewardDataList.Count > 0)
        {
            // Only the first reward is named, e.g. "exchange <name> x3" when its Value is 3.
            RewardData reward = m_exchangeItemData.RewardDataList[0];
            messageLabel.text = Localization.Get("exchange") + " " + Converter.GetAssetName(reward.RewardType, reward.AssetId) + " x" + reward.Value;
        }
        if (confirmLabel != null) confirmLabel.text = Localization.Get("confirm");
        if (cancelLabel != null) cancelLabel.text = Localization.Get("cancel");
    }
}
