using UnityEngine;

/// <summary>
/// A buy button that shows its price: the asset icon and "CostTag + Value" (e.g. "x5") beside the
/// caption, and answers whether the player can pay it.
/// </summary>
public class PurchaseButtonModule : UIButtonModule
{
    [SerializeField]
    protected AssetIconModule m_AssetIcon;
    [SerializeField]
    protected UILabel m_CostLabel;

    private string m_CostTag = "";
    private int m_Value;

    public AssetIconModule AssetIcon
    {
        get { return m_AssetIcon; }
    }

    public RewardType AssetType
    {
        get { return m_AssetIcon != null ? m_AssetIcon.AssetType : RewardType.NONE; }
        set { if (m_AssetIcon != null) m_AssetIcon.AssetType = value; }
    }

    public string AssetID
    {
        get { return m_AssetIcon != null ? m_AssetIcon.AssetID : ""; }
        set { if (m_AssetIcon != null) m_AssetIcon.AssetID = value; }
    }

    public int Value
    {
        get { return m_Value; }
        set { m_Value = value; UpdateCostLabel(); }
    }

    public string CostTag
    {
        get { return m_CostTag; }
        set { m_CostTag = value ?? ""; UpdateCostLabel(); }
    }

    /// <summary>Shows or hides the price (icon and cost label).</summary>
    public void ActivateUIElements(bool active)
    {
        if (m_AssetIcon != null) m_AssetIcon.gameObject.SetActive(active);
        if (m_CostLabel != null) m_CostLabel.gameObject.SetActive(active);
    }

    public bool HasEnoughAsset()
    {
        return MainGameController.RunningGame.playerInfo.HasEnoughAsset(AssetType, AssetID, m_Value);
    }

    private void UpdateCostLabel()
    {
        if (m_CostLabel != null) m_CostLabel.text = m_CostTag + m_Value;
    }
}
