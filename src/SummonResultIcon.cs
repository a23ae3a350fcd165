/*
 * Shows one summon reward: the icon controller draws it, and the label gets the asset's name with
 * a suffix added for pet and god fragments; RewardName reads or replaces that label.
 */
using UnityEngine;
using System;

public class SummonResultIcon : MonoBehaviour 
{
    [SerializeField]
    public RewardIconController m_RewardIcon;

    [SerializeField]
    protected UILabel m_PetName;

    public void SetResultData(RewardData data)
    {
        m_RewardIcon.SetupRewardData(data);
        string nameStr = Converter.GetAssetName(data.RewardType, data.AssetId);
        if (data.RewardType == RewardType.PetFragment || data.RewardType == RewardType.GodFragment)
        {
            nameStr = nameStr + "(碎片)";
        }
        m_PetName.text = nameStr;
    }

    public string RewardName
    {
        get { return m_PetName.text; }
        set { m_PetName.text = value; }
    }
}
