using UnityEngine;

/// <summary>
/// One reward of a guild-altar donation option: its asset kind and amount.
/// </summary>
public class DonatePrizeBlock : MonoBehaviour
{
    public UILabel amountLabel;
    RewardType assetType;
    int amount;

    public RewardType AssetType
    {
        get { return assetType; }
        set { assetType = value; }
    }

    public int Amount
    {
        get { return amount; }
        set
        {
            amount = value;
            if (amountLabel != null) amountLabel.text = value.ToString("N0");
        }
    }
}
