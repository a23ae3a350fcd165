/*
 * Popup listing one bar per affection level of the current event. It closes itself when a bar
 * finishes an upgrade or reports too few gifts. SetData runs only when the current event id has
 * settings, and it builds bars from the level list in reverse, skipping the last entry.
 * showShopPage records that the close came from a gift shortage.
 */
using System.Collections.Generic;
using UnityEngine;

public class IntimacyLevelPopup : PopupPageContainer
{
	public bool showShopPage;

	public AssetIconModule giftIcon;

	public UILabel giftQtyLabel;

	public UILabel introductionLabel;

	public UIGrid levelBarGrid;

	protected override void Start()
	{
		base.Start();
		TitleLabel.text = Localization.Get("intimacytitle");
		introductionLabel.text = Localization.Get("intimacydescription");
		SetData();
	}

	public void SetData()
	{
		if (EventManager.Instance.EventSettings.ContainsKey(EventManager.CurrentEventId()))
		{
			PlayerData playerInfo = MainGameController.RunningGame.playerInfo;
			PlayerEventData playerEventData = EventManager.Instance.UserEventData[EventManager.CurrentEventId()];
			EventSetting eventSetting = EventManager.CurrentEventSetting();
			List<IntimacyLevelSetting> list = eventSetting.intimacyLevelSetting;
			giftQtyLabel.text = EventManager.Instance.PlayerGiftQty().ToString();
			giftIcon.SetAsset((RewardType)eventSetting.eventExpItemType, eventSetting.eventExpItemId.ToString());
			// Starts at Count - 2, so the last setting gets no bar, and counts down so higher
			// levels are created first; with 5 settings, bars are made for indices 3, 2, 1 and 0.
			for (int num = list.Count - 2; num >= 0; num--)
			{
				IntimacyLevelBar component = (Object.Instantiate(Resources.Load("Prefabs/Event/IntimacyLevelBarRENVIBEX")) as GameObject).GetComponent<IntimacyLevelBar>();
				component.SetData(list[num], UpdateLevel, OnAddGiftButtonClick);
				component.transform.parent = levelBarGrid.transform;
				component.transform.localScale = new Vector3(1f, 1f, 1f);
			}
			levelBarGrid.Reposition();
		}
	}

	public void OnAddGiftButtonClick()
	{
		// The flag is set before closing; UpdateLevel closes with it left unchanged.
		showShopPage = true;
		OnClose();
	}

	public void UpdateLevel()
	{
		OnClose();
	}
}
