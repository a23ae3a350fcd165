/*
 * One row of the affection-level list, standing for a single level setting. SetData keeps the
 * row's own setting plus the setting for the player's current level, whose upgrade cost is the one
 * shown and charged. UpdateStatus compares the player's current level plus one with the row level
 * to choose lock, upgrade button or tick. On upgrade, a shortage shows an alert and, a second
 * later, calls GiftNotEnough. Otherwise the cost is posted to the upgrade endpoint, and on success
 * the returned event user data is stored and AfterUpgradeLevel is called.
 */
using System;
using System.Collections;
using UnityEngine;

public class IntimacyLevelBar : MonoBehaviour
{
	public Action AfterUpgradeLevel;

	public Action GiftNotEnough;

	public int eventId;

	public IntimacyLevelSetting setting;

	public IntimacyLevelSetting currentSetting;

	public int barLevel;

	public int playerGiftQty;

	public UISprite characterIconLoader;

	public UISprite[] heartIcons;

	public UILabel levelLabel;

	public UILabel xpLabel;

	public UILabel energyLabel;

	public GameObject lockIcon;

	public GameObject tickIcon;

	public GameObject upgradeButton;

	public AssetIconModule giftIcon;

	public UILabel needGiftLabel;

	public UISprite bg;

	public void SetData(IntimacyLevelSetting setting, Action AfterUpgradeLevel, Action GiftNotEnough)
	{
		eventId = EventManager.CurrentEventId();
		this.setting = setting;
		this.AfterUpgradeLevel = AfterUpgradeLevel;
		this.GiftNotEnough = GiftNotEnough;
		barLevel = setting.level;
		// The sprite name is built by appending poseLevel, e.g. poseLevel 2 gives
		// "UI_HCGLevel_02".
		characterIconLoader.spriteName = "UI_HCGLevel_0" + setting.poseLevel;
		xpLabel.text = "+" + setting.clickExp;
		energyLabel.text = "-" + setting.energyCost;
		currentSetting = EventManager.CurrentIntimacySetting();
		// The amount comes from the current level's setting, while the icon on the next line comes
		// from this row's setting.
		needGiftLabel.text = currentSetting.upgradeCost.Value.ToString();
		giftIcon.SetAsset(setting.upgradeCost.RewardType, setting.upgradeCost.AssetId);
		// One heart is filled per level, so heartIcons needs at least setting.level entries or the
		// index throws.
		for (int i = 0; i < setting.level; i++)
		{
			heartIcons[i].spriteName = "UI_icon_Heart1";
		}
		// Level 1 rows hide the level label; other rows format it with the first
		// finishConversation entry.
		if (setting.level != 1)
		{
			levelLabel.text = string.Format(Localization.Get("IntimacyLevel"), setting.finishConversation[0]);
		}
		else
		{
			levelLabel.gameObject.SetActive(value: false);
		}
		UpdateStatus();
	}

	public void UpdateStatus()
	{
		PlayerData playerInfo = MainGameController.RunningGame.playerInfo;
		// num is the next level to reach. Example: at current level 2, num is 3, so row 3 shows
		// the upgrade button and cost, rows 4 and up show the lock, rows 1 and 2 show the tick,
		// and row 2 gets the tinted background as the level just reached.
		int num = EventManager.CurrentIntimacyLevel() + 1;
		// Only gem and item costs are matched against a balance; any other type counts as 0 owned,
		// so the cost label turns red and a click reports a shortage.
		if (currentSetting.upgradeCost.RewardType == RewardType.Gem)
		{
			playerGiftQty = playerInfo.GemsAmount;
		}
		else if (currentSetting.upgradeCost.RewardType == RewardType.Item)
		{
			playerGiftQty = EventManager.Instance.PlayerGiftQty();
		}
		else
		{
			playerGiftQty = 0;
		}
		lockIcon.SetActive(num < barLevel);
		upgradeButton.SetActive(num == barLevel);
		needGiftLabel.gameObject.SetActive(num == barLevel);
		bg.color = ((num - 1 == barLevel) ? Utility.hexToColor("F8C4C4") : Color.white);
		tickIcon.SetActive(num > barLevel);
		needGiftLabel.color = ((playerGiftQty >= currentSetting.upgradeCost.Value) ? Utility.hexToColor("320909") : Color.red);
	}

	public void OnClickUpgradeButton()
	{
		// playerGiftQty is only as current as the last UpdateStatus call.
		if (playerGiftQty < currentSetting.upgradeCost.Value)
		{
			StartCoroutine(OnGiftNotEnough());
			return;
		}
		// The cost is built with JSONObject and then reparsed into a SimpleJSON node, so that it
		// fits the request's array.
		SimpleJSON.JSONArray jSONArray = new SimpleJSON.JSONArray();
		JSONObject jSONObject = new JSONObject();
		jSONObject.AddField("asset_id", currentSetting.upgradeCost.AssetId);
		jSONObject.AddField("asset_type", (int)currentSetting.upgradeCost.RewardType);
		jSONObject.AddField("value", currentSetting.upgradeCost.Value);
		jSONArray.Add(SimpleJSON.JSONNode.Parse(jSONObject.ToString()));
		Hashtable hashtable = new Hashtable();
		hashtable.Add("eventId", eventId);
		hashtable.Add("level", setting.level);
		hashtable.Add("cost", jSONArray);
		APIRequest paramAPIRequest = new APIRequest(APIPath.UpgradeBooster, NetworkHandler.HTTP_METHOD_POST, hashtable);
		// The indicator shown before the request is hidden in both the success and the failure
		// callback.
		Utility.showLoadingIndicator(false);
		APIRequester.Instance.SendAPIRequestWithResponse(paramAPIRequest, delegate(SimpleJSON.JSONNode responseJSONNode)
		{
			EventManager.Instance.UpdateUserEventData(eventId, responseJSONNode["pet_event_user"]);
			Utility.hideHalfLoadingIndicator();
			if (AfterUpgradeLevel != null)
			{
				AfterUpgradeLevel();
			}
		}, delegate
		{
			Utility.hideHalfLoadingIndicator();
		});
	}

	public IEnumerator OnGiftNotEnough()
	{
		PopupAlert.ShowAlertMessage(Localization.Get("intimacyitemnotenough"));
		// Waits one second after the alert before handing control to GiftNotEnough.
		yield return new WaitForSeconds(1f);
		if (GiftNotEnough != null)
		{
			GiftNotEnough();
		}
	}
}
