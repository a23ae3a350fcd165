/*
 * Shows one draw cost as an icon plus a number label, and the label text also serves as the amount
 * that HasEnoughAsset parses.
 */
using UnityEngine;

public class GachaCost : MonoBehaviour 
{
	public AssetIconModule icon;
	public UILabel costLabel;

	public RewardType AssetType 
	{
		get { return icon.AssetType; }
		set { icon.AssetType = value; }
	}
	
	public string AssetID 
	{
		get { return icon.AssetID; }
		set { icon.AssetID = value; }
	}
	
	public string Value 
	{
		get { return costLabel.text; }
		set { costLabel.text = value; }
	}
	
	public bool HasEnoughAsset()
	{
		int value = 0;
		// Label text that cannot be parsed counts as 0.
		int.TryParse(Value, out value);
		return MainGameController.RunningGame.playerInfo.HasEnoughAsset(AssetType, AssetID, value);
	}

	public void ShowCost(RewardData assetData) 
	{
		icon.SetAsset(assetData.RewardType, assetData.AssetId);
		costLabel.text = assetData.Value.ToString();
	}

	public void SetActive(bool isActive)
	{
		costLabel.gameObject.SetActive (isActive);
		icon.gameObject.SetActive (isActive);
	}
}
