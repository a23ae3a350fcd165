/*
 * Lets the player refill event energy with either the event item or gems, choosing a count on a
 * stepped slider. rewardType must be set before Start, which fixes the price per use, the holdings
 * and the slider step count. Update greys out and disables the quantity buttons at the slider
 * ends, and OnSliderValueChange turns the slider position into a use count and updates the labels.
 * Confirming posts the item refill directly, or for gems checks the balance and asks for
 * confirmation before posting the purchase; both close the popup on success.
 */
using System.Collections;
using SimpleJSON;
using UnityEngine;

public class EventMoraUseItemPopup : PopupPageContainer
{
	public ImageFromFile itemTexture;

	public UILabel itemUseCount;

	public UILabel itemCount;

	public UILabel itemWPAddAmount;

	public UILabel itemWPAddCount;

	public UISlider itemSlider;

	public UISprite GemSprite;

	public UILabel itemSlash;

	public UILabel wpSlash;

	/// <summary>
	/// Number of uses chosen, from 1 up to numberOfSteps.
	/// </summary>
	private int itemUsecount;

	private int itemQTY;

	/// <summary>
	/// Cost of one use in the shown currency: 1 item, or a gem price.
	/// </summary>
	private int itemRate;

	/// <summary>
	/// Energy gained per use.
	/// </summary>
	private int itemFillEngry;

	public RewardType rewardType = RewardType.Item;

	public UIButton addBtn;

	public UIButton lessBtn;

	public UIButton minBtn;

	public UIButton maxBtn;

	protected override void Start()
	{
		base.Start();
		itemFillEngry = EventMoraManager.CurrentEventSetting().energyRefillAmount;
		if (rewardType == RewardType.Item)
		{
			TitleLabel.text = Localization.Get("EventMora_UseitemPopup_Title_Item");
			itemRate = 1;
			itemTexture.LoadTex(ServerSettingManager.Instance.dict_AllItemBaseInfo[EventMoraManager.CurrentEventSetting().eventItem.AssetId].ItemIconPath);
			itemQTY = MainGameController.RunningGame.playerInfo.itemDict[EventMoraManager.CurrentEventSetting().eventItem.AssetId].ItemQTY;
			// One slider step per owned item, but at least 2 so the step size 1/(numberOfSteps -
			// 1) used by the add and less buttons stays finite; the cap below limits it to 10.
			itemSlider.numberOfSteps = ((MainGameController.RunningGame.playerInfo.itemDict[EventMoraManager.CurrentEventSetting().eventItem.AssetId].ItemQTY <= 2) ? 2 : MainGameController.RunningGame.playerInfo.itemDict[EventMoraManager.CurrentEventSetting().eventItem.AssetId].ItemQTY);
			GemSprite.gameObject.SetActive(false);
		}
		else if (rewardType == RewardType.Gem)
		{
			TitleLabel.text = Localization.Get("EventMora_UseitemPopup_Title_Gem");
			itemTexture.ui1.gameObject.SetActive(false);
			if (EventMoraManager.CurrentEventSetting().energyRefillCost.Count > 0)
			{
				// The first refill cost entry is the gem price of one use; with no entries the
				// price falls back to 200.
				itemRate = EventMoraManager.CurrentEventSetting().energyRefillCost[0];
			}
			else
			{
				itemRate = 200;
			}
			itemQTY = MainGameController.RunningGame.playerInfo.GemsAmount;
			itemSlider.numberOfSteps = 10;
			GemSprite.gameObject.SetActive(true);
		}
		itemUsecount = 1;
		if (itemSlider.numberOfSteps > 10)
		{
			itemSlider.numberOfSteps = 10;
		}
		itemWPAddAmount.text = (itemUsecount * itemFillEngry).ToString();
		// Shows the energy for the largest selectable count, numberOfSteps uses.
		itemWPAddCount.text = (itemSlider.numberOfSteps * itemFillEngry).ToString();
		itemUseCount.text = (itemUsecount * itemRate).ToString();
		itemCount.text = itemQTY.ToString();
	}

	protected override void Update()
	{
		base.Update();
		// With a single item there is nothing to choose: every quantity control is disabled and
		// the slider is pinned to its top, which still means one use.
		if (itemQTY == 1 && rewardType == RewardType.Item)
		{
			addBtn.GetComponent<UISprite>().color = Color.gray;
			lessBtn.GetComponent<UISprite>().color = Color.gray;
			minBtn.GetComponent<UISprite>().color = Color.gray;
			maxBtn.GetComponent<UISprite>().color = Color.gray;
			addBtn.GetComponent<BoxCollider>().enabled = false;
			lessBtn.GetComponent<BoxCollider>().enabled = false;
			minBtn.GetComponent<BoxCollider>().enabled = false;
			maxBtn.GetComponent<BoxCollider>().enabled = false;
			itemSlider.value = 1f;
			itemSlider.GetComponent<BoxCollider>().enabled = false;
			itemSlider.thumb.GetComponent<BoxCollider>().enabled = false;
		}
		else if (itemSlider.value == 0f)
		{
			lessBtn.GetComponent<UISprite>().color = Color.gray;
			minBtn.GetComponent<UISprite>().color = Color.gray;
			lessBtn.GetComponent<BoxCollider>().enabled = false;
			minBtn.GetComponent<BoxCollider>().enabled = false;
			addBtn.GetComponent<UISprite>().color = Color.white;
			maxBtn.GetComponent<UISprite>().color = Color.white;
			addBtn.GetComponent<BoxCollider>().enabled = true;
			maxBtn.GetComponent<BoxCollider>().enabled = true;
		}
		else if (itemSlider.value == 1f)
		{
			addBtn.GetComponent<UISprite>().color = Color.gray;
			maxBtn.GetComponent<UISprite>().color = Color.gray;
			addBtn.GetComponent<BoxCollider>().enabled = false;
			maxBtn.GetComponent<BoxCollider>().enabled = false;
			lessBtn.GetComponent<UISprite>().color = Color.white;
			minBtn.GetComponent<UISprite>().color = Color.white;
			lessBtn.GetComponent<BoxCollider>().enabled = true;
			minBtn.GetComponent<BoxCollider>().enabled = true;
		}
		else
		{
			addBtn.GetComponent<UISprite>().color = Color.white;
			lessBtn.GetComponent<UISprite>().color = Color.white;
			minBtn.GetComponent<UISprite>().color = Color.white;
			maxBtn.GetComponent<UISprite>().color = Color.white;
			addBtn.GetComponent<BoxCollider>().enabled = true;
			lessBtn.GetComponent<BoxCollider>().enabled = true;
			minBtn.GetComponent<BoxCollider>().enabled = true;
			maxBtn.GetComponent<BoxCollider>().enabled = true;
		}
	}

	public void OnSliderValueChange()
	{
		if (itemQTY == 1 && rewardType == RewardType.Item)
		{
			itemUsecount = 1;
			// In the single-item case the slider has 2 steps, so this shows the energy of 1 use
			// rather than 2.
			itemWPAddCount.text = ((itemSlider.numberOfSteps - 1) * itemFillEngry).ToString();
		}
		else
		{
			itemWPAddCount.text = (itemSlider.numberOfSteps * itemFillEngry).ToString();
			// Maps slider value 0..1 onto 1..numberOfSteps: with 10 steps, value 0.5 gives
			// (int)(0.5 * 9) + 1 = 5 uses.
			itemUsecount = (int)(itemSlider.value * (float)(itemSlider.numberOfSteps - 1)) + 1;
		}
		// In gem mode the labels turn red when the chosen uses cost more gems than the player
		// holds; otherwise they use the normal blue.
		if (rewardType == RewardType.Gem && itemUsecount * itemRate > MainGameController.RunningGame.playerInfo.GemsAmount)
		{
			itemWPAddAmount.color = Color.red;
			itemWPAddCount.color = Color.red;
			itemUseCount.color = Color.red;
			itemCount.color = Color.red;
			itemSlash.color = Color.red;
			wpSlash.color = Color.red;
		}
		else
		{
			itemWPAddAmount.color = new Color(0f, 73f / 255f, 134f / 255f);
			itemWPAddCount.color = new Color(0f, 73f / 255f, 134f / 255f);
			itemUseCount.color = new Color(0f, 73f / 255f, 134f / 255f);
			itemCount.color = new Color(0f, 73f / 255f, 134f / 255f);
			itemSlash.color = new Color(0f, 73f / 255f, 134f / 255f);
			wpSlash.color = new Color(0f, 73f / 255f, 134f / 255f);
		}
		itemWPAddAmount.text = (itemUsecount * itemFillEngry).ToString();
		itemUseCount.text = (itemUsecount * itemRate).ToString();
		itemCount.text = itemQTY.ToString();
	}

	public void AddGiveQuantity()
	{
		SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
		// One step is 1/(numberOfSteps - 1) of the range: with 10 steps, about 0.111.
		itemSlider.value += 1f / (float)(itemSlider.numberOfSteps - 1);
	}

	public void PrevGiveQuantity()
	{
		SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
		itemSlider.value -= 1f / (float)(itemSlider.numberOfSteps - 1);
	}

	public void MaxQuantity()
	{
		SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
		itemSlider.value = 1f;
	}

	public void MinQuantity()
	{
		SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
		itemSlider.value = 0f;
	}

	public void OnConfirmClick()
	{
		SoundManger.PlaySound(SoundManger.SoundEffectType.btn_confirm);
		Utility.showLoadingIndicator(false, 0.5f);
		string path = "";
		Hashtable param = new Hashtable();
		if (rewardType == RewardType.Item)
		{
			path = APIPath.RefillEnergy;
			param = GetItemParam();
		}
		else if (rewardType == RewardType.Gem)
		{
			// If the gems do not cover itemUsecount * itemRate, the popup just closes without a
			// request.
			if (!MainGameController.RunningGame.playerInfo.HasEnoughAsset(new RewardData(RewardType.Gem, "0", itemUsecount * itemRate)))
			{
				OnClose();
				Utility.hideHalfLoadingIndicator();
				return;
			}
			// Nothing is sent here; the purchase request goes out only from the dialog's confirm
			// callback, OnConfirmClickGem.
			Utility.ShowConfirmPurchaseDialog(Localization.Get("EventMora_UseGem_confirm"), Localization.Format("EventMora_UseGem_Willpower", EventMoraManager.CurrentEventSetting().energyRefillAmount * itemUsecount), RewardType.Gem, itemUsecount * itemRate, "0", delegate
			{
				OnConfirmClickGem();
			}, null, true, "");
			Utility.hideHalfLoadingIndicator();
			return;
		}
		APIRequest request = new APIRequest(path, NetworkHandler.HTTP_METHOD_POST, param);
		// The request layer does not show errors; the error callback below shows them, with a
		// localized text for an expired opening time.
		request.dontShowError = true;
		APIRequester.Instance.SendAPIRequestWithResponse(request, delegate(JSONNode responseJSONNode)
		{
			EventMoraManager.Instance.UpdateUserEventData(responseJSONNode["pet_event_user"]);
			Utility.hideHalfLoadingIndicator();
			OnClose();
		}, delegate(WWW www, APIError apiError)
		{
			if (apiError.code == APIErrorCode._OPENING_TIME_EXPIRED)
			{
				Utility.ShowAlertMessageBox(Localization.Get("notice"), Localization.Get("11024_OPENING_TIME_EXPIRED"), "");
			}
			else
			{
				Utility.ShowAlertMessageBox(Localization.Get("notice"), apiError.message, "");
			}
			Utility.hideHalfLoadingIndicator();
		}, delegate(JSONNode updatedObj)
		{
			Utility.hideHalfLoadingIndicator();
			if (updatedObj["item"] != null)
			{
				MainGameController.RunningGame.playerInfo.itemDict["4001006"].ItemQTY = updatedObj["item"].AsInt;
			}
		});
	}

	/// <summary>
	/// Posts the gem purchase for the chosen count once the player has confirmed; the response is
	/// handled the same way as the item refill.
	/// </summary>
	private void OnConfirmClickGem()
	{
		Utility.showLoadingIndicator(false, 0.5f);
		string path = APIPath.PurchaseEnergy;
		Hashtable param = GetGemParam();
		APIRequest request = new APIRequest(path, NetworkHandler.HTTP_METHOD_POST, param);
		request.dontShowError = true;
		APIRequester.Instance.SendAPIRequestWithResponse(request, delegate(JSONNode responseJSONNode)
		{
			EventMoraManager.Instance.UpdateUserEventData(responseJSONNode["pet_event_user"]);
			Utility.hideHalfLoadingIndicator();
			OnClose();
		}, delegate(WWW www, APIError apiError)
		{
			if (apiError.code == APIErrorCode._OPENING_TIME_EXPIRED)
			{
				Utility.ShowAlertMessageBox(Localization.Get("notice"), Localization.Get("11024_OPENING_TIME_EXPIRED"), "");
			}
			else
			{
				Utility.ShowAlertMessageBox(Localization.Get("notice"), apiError.message, "");
			}
			Utility.hideHalfLoadingIndicator();
		}, delegate(JSONNode updatedObj)
		{
			Utility.hideHalfLoadingIndicator();
			if (updatedObj["item"] != null)
			{
				MainGameController.RunningGame.playerInfo.itemDict["4001006"].ItemQTY = updatedObj["item"].AsInt;
			}
		});
	}

	/// <summary>
	/// Builds the item refill body: the event id, the use count and a cost array whose one entry
	/// gives the event item's asset id and type and a value equal to the count.
	/// </summary>
	private Hashtable GetItemParam()
	{
		Hashtable hashtable = new Hashtable();
		hashtable.Add("eventId", EventMoraManager.CurrentEventId());
		hashtable.Add("count", itemUsecount);
		JSONArray jSONArray = new JSONArray();
		JSONNode jSONNode = JSON.Parse("{}");
		jSONNode["asset_id"] = EventMoraManager.CurrentEventSetting().eventItem.AssetId;
		jSONNode["asset_type"].AsInt = (int)EventMoraManager.CurrentEventSetting().eventItem.RewardType;
		jSONNode["value"].AsInt = itemUsecount;
		jSONArray.Add(jSONNode);
		hashtable.Add("cost", jSONArray);
		return hashtable;
	}

	/// <summary>
	/// This body names the event key "event_id", not "eventId" as the item body does, and sends the
	/// total gem cost.
	/// </summary>
	private Hashtable GetGemParam()
	{
		Hashtable hashtable = new Hashtable();
		hashtable.Add("event_id", EventMoraManager.CurrentEventId());
		hashtable.Add("count", itemUsecount);
		hashtable.Add("cost", itemUsecount * itemRate);
		return hashtable;
	}
}
