/*
 * Counts down a running expedition on a map icon and, when tapped, either shows its status or
 * claims its rewards. Start reads the end time from player info, snapshots level, AP and
 * friend-limit values, requests the battle object and starts a one-second coroutine that redraws
 * the label until the time runs out. PopUpExpedition compares the end time with server time:
 * before it, the current record opens a status popup; after it, the claim response goes to
 * ShowExpeditonResult. That method reads battleObj's fields when FindBattle's response has
 * arrived. Confirming the result page clears the record and destroys both the page and this
 * icon.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using ExpeditionData = PlayerData.ExpeditionData;

public class ExpeditionMapIcon : MonoBehaviour
{
	public delegate void ExpeditionIconDelegate();

	/// <summary>
	/// Invoked when the status popup opened by PopUpExpedition is closed.
	/// </summary>
	public ExpeditionMapIcon.ExpeditionIconDelegate ExpeditonIconControl;

	public UILabel TimeLabel;

	public GameObject ExpeditionResultPrefab;

	private GameEngine_Battle.BattleObject battleObj;

	private long FinishTime;

	/// <summary>
	/// The old* fields are copied to the result page so it can compare values from before the claim
	/// with the new ones.
	/// </summary>
	public int oldLevel;

	public int oldAP;

	public int oldCurrentAP;

	public int oldFD;

	private IEnumerator ICountdown;

	private WaitForSeconds CountDownDelay;

	private void Start()
	{
		this.FinishTime = MainGameController.RunningGame.playerInfo.ExpeditionRecord.endTime;
		// Taken at Start, before any claim in PopUpExpedition can change these player values.
		this.OldLvData();
		this.FindBattle();
		this.StartCountDown();
	}

	private void Update()
	{
	}

	public void OldLvData()
	{
		this.oldLevel = MainGameController.RunningGame.playerInfo.Level;
		this.oldAP = MainGameController.RunningGame.playerInfo.APMaxLimit;
		this.oldCurrentAP = MainGameController.RunningGame.playerInfo.APAmount;
		this.oldFD = MainGameController.RunningGame.playerInfo.FriendLimit;
	}

	public void FindBattle()
	{
		// The request is skipped once the battle is loaded. The error handler is empty, so after a
		// failure battleObj stays null and the next tap requests it again.
		if (this.battleObj == null)
		{
			Hashtable hashtable = new Hashtable();
			hashtable.Add("battle_id", MainGameController.RunningGame.playerInfo.ExpeditionRecord.battleID);
			APIRequest request = new APIRequest(APIPath.GetBattleObj, NetworkHandler.HTTP_METHOD_GET, hashtable);
			APIRequester.Instance.SendAPIRequestWithResponse(request, delegate(JSONNode battleResponseJSONNode)
			{
				if (battleResponseJSONNode["battle"] != null)
				{
					this.battleObj = new GameEngine_Battle.BattleObject(battleResponseJSONNode["battle"]);
				}
			}, delegate(WWW www, APIError apiError)
			{
			}, null, 10f, false);
		}
	}

	public void PopUpExpedition()
	{
		SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
		this.FindBattle();
		if (this.FinishTime > GameTime.Instance.ServerUnixForCountDown)
		{
			APIRequest request = new APIRequest(APIPath.GetExpeditionRecord, NetworkHandler.HTTP_METHOD_GET);
			Utility.showLoadingIndicator(false, 0.5f);
			APIRequester.Instance.SendAPIRequestWithResponse(request, delegate(JSONNode responseJSONNode)
			{
				Utility.hideHalfLoadingIndicator();
				if (responseJSONNode["expedition_record"] != null)
				{
					ExpeditionData expeditionData = new ExpeditionData(responseJSONNode["expedition_record"]);
					// If the server already reports the expedition finished, no popup opens; the
					// loading indicator has already been hidden above.
					if (expeditionData.status == ExpeditionStatus.FINISHED)
					{
						return;
					}
					GameObject gameObject = CommonMethod.ShowPopUpPage(Resources.Load("Prefabs/Pages UI/Expedition/ExpeditionStatusPopupPage") as GameObject, false);
					if (gameObject.GetComponent<ExpeditionStatusPopupPage>() != null)
					{
						ExpeditionStatusPopupPage component = gameObject.GetComponent<ExpeditionStatusPopupPage>();
						component.SetBattle(this.battleObj);
						component.SetupExpedition(expeditionData);
						component.onCloseDelegate = delegate()
						{
							this.ExpeditonIconControl();
						};
					}
				}
			}, delegate(WWW www, APIError apiError)
			{
				Utility.hideHalfLoadingIndicator();
			}, null, 10f, false);
		}
		else
		{
			// This flag is set before the claim request is sent, so it is set even if the claim
			// fails.
			NavBar.Instance.navTopBar.expeditonLevelUp = true;
			APIRequest request2 = new APIRequest(APIPath.ClaimExpedition, NetworkHandler.HTTP_METHOD_GET);
			Utility.showLoadingIndicator(false, 0.5f);
			APIRequester.Instance.SendAPIRequestWithResponse(request2, delegate(JSONNode responseJSONNode)
			{
				// Cancels a scheduled expedition notification once the claim succeeds.
				NM.ScheduleExpeditonCancel();
				Utility.hideHalfLoadingIndicator();
				this.ShowExpeditonResult(responseJSONNode);
			}, delegate(WWW www, APIError apiError)
			{
				Utility.hideHalfLoadingIndicator();
			}, null, 10f, false);
		}
	}

	private void StartCountDown()
	{
		// The same enumerator is kept, so calling this again after StopCountDown resumes that
		// enumerator instead of creating a new one.
		if (this.ICountdown == null)
		{
			this.ICountdown = this.StartCountDownCR();
		}
		base.StartCoroutine(this.ICountdown);
	}

	private IEnumerator StartCountDownCR()
	{
		// FinishTime is not changed inside this loop; the countdown ends when UpdateCountDownText
		// calls StopCountDown once the remaining time is zero or less.
		while (this.FinishTime > 0L)
		{
			this.UpdateCountDownText();
			if (this.CountDownDelay == null)
			{
				this.CountDownDelay = new WaitForSeconds(1f);
			}
			yield return this.CountDownDelay;
		}
		this.ICountdown = null;
		yield break;
	}

	private void StopCountDown()
	{
		if (this.ICountdown != null)
		{
			base.StopCoroutine(this.ICountdown);
		}
	}

	public void UpdateCountDownText()
	{
		// Example: 3725 seconds left formats as 01:02:05. Whole days count into the hours, so
		// 90000 seconds (one day and one hour) formats as 25:00:00.
		TimeSpan timeSpan = TimeSpan.FromSeconds((double)(this.FinishTime - GameTime.Instance.ServerUnixForCountDown));
		this.TimeLabel.text = string.Format("{0:D2}:{1:D2}:{2:D2}", (int)timeSpan.TotalHours, timeSpan.Minutes, timeSpan.Seconds);
		if (timeSpan.TotalSeconds <= 0.0)
		{
			this.TimeLabel.text = Localization.Get("finish") + "!";
			this.StopCountDown();
		}
	}

	/// <summary>
	/// Reloads the end time from player info and redraws at once; it does not start the coroutine
	/// again.
	/// </summary>
	public void UpdateFinishTime()
	{
		this.FinishTime = MainGameController.RunningGame.playerInfo.ExpeditionRecord.endTime;
		this.UpdateCountDownText();
	}

	/// <summary>
	/// Flattens the nested dictionary from Utility.ConvertJsonToRewardData into one list, returning
	/// an empty list when the key is missing.
	/// </summary>
	public List<RewardData> SetAllReward(JSONNode responseNode, string key = "reward_list")
	{
		List<RewardData> list = new List<RewardData>();
		if (responseNode[key] != null)
		{
			Dictionary<int, Dictionary<string, RewardData>> dictionary = Utility.ConvertJsonToRewardData(responseNode[key]);
			foreach (KeyValuePair<int, Dictionary<string, RewardData>> keyValuePair in dictionary)
			{
				foreach (KeyValuePair<string, RewardData> keyValuePair2 in keyValuePair.Value)
				{
					list.Add(keyValuePair2.Value);
				}
			}
		}
		return list;
	}

	public void ShowExpeditonResult(JSONNode responseObject)
	{
		// The back button stays blocked until OnConfirmed runs.
		MainSceneController.Instance.blockBackButton = true;
		GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.ExpeditionResultPrefab);
		gameObject.transform.parent = MainSceneController.Instance._controllerContainer.transform.parent;
		gameObject.transform.localScale = Vector3.one;
		gameObject.transform.localPosition = new Vector3(0f, 0f, -60f);
		List<RewardData> list2 = this.SetAllReward(responseObject, "reward_list");
		int num = 0;
		int num2 = 0;
		List<RewardData> list3 = new List<RewardData>();
		// Experience and coin entries are summed rather than listed: AccExp 50 and 30 with Coin
		// 100 give AddExpValue 80 and AddCoinValue 100, and every other entry goes to rewards.
		foreach (RewardData rewardData in list2)
		{
			if (rewardData.RewardType == RewardType.AccExp)
			{
				num += rewardData.Value;
			}
			else if (rewardData.RewardType == RewardType.Coin)
			{
				num2 += rewardData.Value;
			}
			else
			{
				list3.Add(rewardData);
			}
		}
		ExpeditonResultPage component = gameObject.GetComponent<ExpeditonResultPage>();
		component.StageNumberLabel.text = (this.battleObj != null) ? this.battleObj.BattleNumber : string.Empty;
		component.StageNameLabel.text = (this.battleObj != null) ? this.battleObj.BattleName : string.Empty;
		component.rewards = list3;
		component.oldAP = this.oldAP;
		component.oldCurrentAP = this.oldCurrentAP;
		component.oldFD = this.oldFD;
		component.oldLevel = this.oldLevel;
		component.AddExpValue = num;
		component.AddCoinValue = num2;
		component.UserRankUpNode = responseObject["user_add_exp"];
		// The record is cleared only on confirmation.
		component.OnConfirmed = delegate()
		{
			MainSceneController.Instance.blockBackButton = false;
			MainGameController.RunningGame.playerInfo.ExpeditionRecord = null;
			UnityEngine.Object.Destroy(gameObject);
			UnityEngine.Object.Destroy(base.gameObject);
		};
	}
}
