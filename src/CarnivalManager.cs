/*
 * Lazily created singleton that holds the carnival event's shop catalogue and the player's
 * purchase record, and handles the buy flow. SetupShopSetting fills the catalogue from JSON, and
 * GetPurchaseRecord loads the record that CarnivalShopItem reads to work out the amount left. A
 * product click stores the chosen item and opens a quantity dialog. Confirming posts the purchase.
 * On success the record and the local amount are updated and the one registered page callback is
 * called.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

public class CarnivalManager {

	static CarnivalManager _instance;

	/// <summary>
	/// Outer key is the number parsed from the JSON. GetShopDict looks it up by setting.id, and the
	/// inner key is the item key from the JSON.
	/// </summary>
	public Dictionary<int, Dictionary<string, CarnivalShopItem>> shopItemDict =
		new Dictionary<int, Dictionary<string, CarnivalShopItem>>();

	public JSONNode shopRecordNode;

	/// <summary>
	/// Upper limit on how many starred items the main page's mini shop shows.
	/// </summary>
	public int displayShopItemAmount = 4;

	public string festival = "Chirstmas";

	/// <summary>
	/// A single slot that the last page to register overwrites. It is called after every successful
	/// purchase.
	/// </summary>
	public Action successPurchaseCallBack = null;

	public static CarnivalManager instance{
		get {
			if (_instance == null) {
				_instance = new CarnivalManager();
			}
			return _instance;
		}
	}

	#region data

	public int currency {
		get {
			// Returns 0 when no event is active or the player has no balance entry for the event
			// currency.
			if (setting.id != 0 && MainGameController.RunningGame.playerInfo.gameCurrency.ContainsKey(setting.currencyId)) {
				return MainGameController.RunningGame.playerInfo.gameCurrency[setting.currencyId];
			}
			return 0;
		}
	}

	QuestEventSetting _setting;

	public QuestEventSetting setting {
		get {
			// Uses the cached setting only while it is set and inside its time slot. Otherwise it
			// asks EventQuestManager for the next carnival event.
			if (_setting.id != 0 && _setting.timeSlot.inTime()) {
				return _setting;
			}
			return EventQuestManager.Next (QuestEventType.Carnival);
		}
	}
	#endregion

    public bool IsOpen() {
        return EventQuestManager.Next(QuestEventType.Carnival).id != 0;
    }

    public void SetupShopSetting(JSONNode json) {
		foreach (var tmp in json.JSONDict) {
            // int.Parse throws on a key that is not numeric. A repeated key replaces that key's
            // whole item dictionary.
            int difficulty = int.Parse(tmp.Key);
			shopItemDict[difficulty] = new Dictionary<string, CarnivalShopItem>();

            foreach (var feedback in tmp.Value.JSONDict) {
                shopItemDict[difficulty][feedback.Key] = new CarnivalShopItem(feedback.Value);
            }
		}
	}

	public Dictionary<string, CarnivalShopItem> GetShopDict() {
		// An unknown or inactive event gives a new empty dictionary instead of null, so callers
		// can loop over it without checks.
		if (shopItemDict.ContainsKey(setting.id))
			return shopItemDict[setting.id];
		else
			return new Dictionary<string, CarnivalShopItem>();
	}

	public void GetPurchaseRecord(){
		Utility.showLoadingIndicator(false, 0.5f);
		APIRequest.APICall(APIPath.GetCarnivalStoreRecord, NetworkHandler.HTTP_METHOD_GET, null,
			(response) => {
				// Replaces the whole record node. CarnivalShopItem.currentAmmount reads per-item
				// counts from it.
				shopRecordNode = response["user_store_record"];
			},() => {
				Utility.hideHalfLoadingIndicator();
			});
	}

	#region purchase

	ShopItemData _currentShopItemData;

	public void OnProductClicked(ShopItemCell cell, ShopItemData data) {
		// Kept so the confirm callback, which receives only an amount, knows which item is being
		// bought.
		_currentShopItemData = data;
		int amount = data.currentAmount;
        // The discounted price is used only when discount is above zero.
        int cost = data.discount > 0 ? (int)data.discountPrice : (int)data.price;
		if (data.currentAmount > 0 && amount > 0) {
			Utility.ShowMultiPurchaseDialog(setting.currencyId, cost, data.rewardData, amount, OnConfirmPurchaseClicked);
		}
		else {
			// Reached when the remaining amount is zero or below.
			PopupAlert.ShowAlertMessage(Localization.Get("sellout"), 2.0f, "eb3b1e");
		}
	}

	void OnConfirmPurchaseClicked(int amount) {
		int cost = _currentShopItemData.discount > 0 ? (int)_currentShopItemData.discountPrice : (int)_currentShopItemData.price;
		Hashtable postData = new Hashtable();
		postData.Add("event_id", setting.id);
		postData.Add("gift_id", ((CarnivalShopItem)_currentShopItemData.oriDataObject).id);
		postData.Add("amount", amount);
		// The total sent is unit cost times amount. For example, a discountPrice of 30 and an
		// amount of 3 send 90.
		postData.Add("cost", cost * amount);

		Utility.showLoadingIndicator(false, 0.5f);

		APIRequest.APICall(APIPath.CarnivalStorePurchase, NetworkHandler.HTTP_METHOD_POST, postData,
			(response) => {
				SuccessPurchase(amount, response);
			},() => {
				Utility.hideHalfLoadingIndicator();
			});
	}

	void SuccessPurchase(int amount, JSONNode purchaseNode){
		Utility.hideHalfLoadingIndicator();
		SoundManger.PlaySound (SoundManger.SoundEffectType.func_buy_success);

		// The server's updated record replaces the local one, so every item's remaining amount is
		// worked out again from it.
		shopRecordNode = purchaseNode["user_store_record"];
		// The local copy is also lowered so that the display updates before any cell reads the
		// record again.
		_currentShopItemData.currentAmount -= amount;
		if (successPurchaseCallBack != null) {
			successPurchaseCallBack();
		}
		// Wheel chips change the wheel event record, so it is fetched again when a wheel event is
		// running.
		if(_currentShopItemData.rewardData.RewardType == RewardType.Wheel_Chip) {
			WheelEventSetting wheelEvent = WheelEventManager.Instance.GetCurrentEvent ();
			if(!string.IsNullOrEmpty(wheelEvent.id) &&  wheelEvent.timeSlot.inTime ()) {
				//Update Wheel 
				Hashtable postData = new Hashtable ();
				postData.Add ("type", (int)WheelEventManager.Instance.GetCurrentEvent ().wheelType);
				APIRequest.APICall (APIPath.QueryUserWheelRecord, NetworkHandler.HTTP_METHOD_GET, postData,
					(response) => {
						MainGameController.RunningGame.playerInfo.WheelRecord = new UserWheelData (response ["user_record"]);
					},() => {
					});
			}
		}
		PopupAlert.ShowAlertMessage(Localization.Get("popup_exchange_success"), 2.0f, "FFFFFFFF");
	}
	#endregion
}
