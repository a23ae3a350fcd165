/*
 * Runs in-app purchases on top of PayKit. LetsGo stores the callbacks and item, lets the base
 * class create the purchase, and for cash items saves the transaction to PlayerPrefs, sends a
 * Payment to the external SDK and opens its payment view. On success, DoClaimTransaction fetches
 * uncollected records and runs CollectTransaction for each, which posts the id to the server and
 * shows the rewards. Restore resumes collection from the saved transaction id, and getSdkMessage
 * sends RCODE messages to the success or failure handler. failCB, successCB, paidedItem and
 * currentTransactionId are shared across these async callbacks, and each LetsGo call overwrites
 * them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using TORVATRA.Unity;
using System.Linq;

public class TORVATRAPaykit : PayKit {
    private static TORVATRAPaykit _instance;
    /// <summary>
    /// Creates a new persistent GameObject with this component the first time the getter runs while
    /// nothing is assigned. The setter lets an existing component register itself instead.
    /// </summary>
    public static TORVATRAPaykit Instance {
        get {
            if(_instance == null) {
                var newGO = new GameObject("Main Camera");
                newGO.transform.parent = null;
                _instance = newGO.AddComponent<TORVATRAPaykit>();
                DontDestroyOnLoad(newGO);
            }
            return _instance;
        }
        set {
            _instance = value;
        }
    }

	/// <summary>
	/// Set by LetsGo and read by later async callbacks; successCB is cleared once
	/// CollectTransaction delivers it.
	/// </summary>
	private System.Action failCB = null;
	private System.Action<SimpleJSON.JSONNode> successCB = null;
	/// <summary>
	/// Item of the latest LetsGo; getSdkMessage ignores messages while this is null.
	/// </summary>
	private Payable paidedItem = null;
	/// <summary>
	/// Only a collection whose id matches this value delivers successCB; LetsGo resets it to null.
	/// </summary>
	private string currentTransactionId = null;

	/// <summary>
	/// Each purchase path that ends calls DisableBlock to undo this NavBar blocker.
	/// </summary>
	public void EnableBlock () {
		if (NavBar.Instance != null) {
			NavBar.Instance.EnableBlocker ();
		}
	}

	public void DisableBlock () {
		if (NavBar.Instance != null) {
			NavBar.Instance.DisableBlocker ();
		}
	}

    /// <summary>
    /// The request is callback-based, so the flag `wait` is polled each frame. With maxRetry at 1
    /// the loop sends one request; a "retry" answer or an error only adds the 2-second delay before
    /// the loop exits. On error needRetry keeps its initial true, so the delay still runs.
    /// </summary>
    public override IEnumerator CollectTransaction(string transactionId, Action restoreFinish = null, bool showSuccessAlert = true)
    {
		Utility.showLoadingIndicator (false, 0.5f);

		Hashtable paras = new Hashtable ();
		paras.Add ("transaction_id", transactionId);
		paras.Add("purchase_type", "paycenter");

		bool wait = true;
		bool needRetry = true;
		int maxRetry = 1;

		WaitForSeconds delayRetry = new WaitForSeconds (2f);
		SimpleJSON.JSONNode linkedNode = null;
		while (needRetry && maxRetry > 0) {
			maxRetry--;
			wait = true;

			var request = new APIRequest (APIPath.CollectTransaction, NetworkHandler.HTTP_METHOD_POST, paras);
			request.dontShowDataOutOfSync = true;
			APIRequester.Instance.SendAPIRequestWithResponse (request, (response) => {
				// Retry only when "retry" exists and equals "1"; a missing key or any other value
				// counts as finished.
				needRetry = response["retry"] != null && response["retry"].Value.Equals("1");

				if (!needRetry) {
					linkedNode = needRetry ? null : response;
					wait = false;
					if (restoreFinish != null) {
						restoreFinish ();
					}

					// Restore or uncollected-record collections with other ids skip this, so
					// successCB fires once, for the purchase LetsGo started.
					if (currentTransactionId == transactionId) {
						if (successCB != null) {
							successCB (response);
							successCB = null;
							currentTransactionId = null;
						}
					}
					if (showSuccessAlert) {
						Debug.LogFormat ("Reward reponse: {0}", response.ToString());
						// "rewards" may be an array (each child becomes a RewardData), a single
						// object (wrapped in a one-element array), or absent (generic success
						// notice).
						if (response ["rewards"] != null) {
							if (response ["rewards"].AsArray != null) {
								Utility.ShowRewardListPopup (
									response ["rewards"]
												.AsArray
												.Childs
												.Select (x => new RewardData (x)).ToArray ()
								);
							} else {
								Utility.ShowRewardListPopup (
									new RewardData[]{ new RewardData (response ["rewards"]) }
								);
							}
						} else {
							Utility.ShowAlertMessageBox (
								Localization.Get ("notice"),
								Localization.Get ("purchaseSuccess"),
								""
							);
						}
					}
				} 
			}, (www, apiError) => {
				// Zeroing maxRetry ends the loop; restoreFinish is not called on error.
				linkedNode = null;
				wait = false;
				maxRetry = 0;
			}, (modifyResponse) => {
				// This third callback only releases the wait and handles no result.
				wait = false;
			});

			while (wait) {
				yield return null;
			}

			if (needRetry) {
				yield return delayRetry;
			}
		}

		// The end-of-frame yield lets the hide apply before the blocker is released.
		Utility.hideHalfLoadingIndicator ();
		yield return new WaitForEndOfFrame ();
		DisableBlock ();
    }

	/// <summary>
	/// Waits sec seconds, then hides the loading indicator and releases the blocker.
	/// </summary>
	private IEnumerator DelayHideLoadingIndicator(float sec) {
		yield return new WaitForSeconds (sec);
		Utility.hideHalfLoadingIndicator ();
		DisableBlock ();
	}

    /// <summary>
    /// Called after the payment view reports success. It fetches the server's uncollected
    /// transaction ids and starts one CollectTransaction per id, each refreshing player info when
    /// it finishes. failCB runs in every branch here.
    /// </summary>
    private void DoClaimTransaction (SimpleJSON.JSONNode trascationResponse) {
		Utility.showLoadingIndicator(false, 0.5f);
		var request = new APIRequest(APIPath.GetUncollectedRecord, NetworkHandler.HTTP_METHOD_GET);
		APIRequester.Instance.SendAPIRequestWithResponse(request, (SimpleJSON.JSONNode responce) => {
			Utility.hideHalfLoadingIndicator();
			DisableBlock();
			if (responce["transactionIdList"] != null && responce["transactionIdList"].Count > 0)
			{
				for (int i = 0; i < responce["transactionIdList"].Count; i++)
				{
					// These coroutines are started without being awaited, so the collections
					// overlap.
					StartCoroutine(CollectTransaction(responce["transactionIdList"][i].Value, () => {
						MainGameController.RunningGame.playerInfo.OnUpdateInfo.Invoke();
					}));
				}
				if (failCB != null)
				{
					failCB();
				}
			}
			else
			{
				if (failCB != null)
				{
					failCB();
				}
				MainGameController.RunningGame.playerInfo.OnUpdateInfo.Invoke();
			}
		}, (www, error) => {
			if (failCB != null) {
				failCB();
			}
			Utility.hideHalfLoadingIndicator();
			MainGameController.RunningGame.playerInfo.OnUpdateInfo.Invoke();
		});
    }

    /// <summary>
    /// The create callback splits cash items, which go through the external payment SDK, from
    /// non-cash items, whose creation response is the final result.
    /// </summary>
    protected override IEnumerator LetsGo<T>(T item, Action<SimpleJSON.JSONNode> success, Action fail = null) {
		failCB = fail;
		successCB = success;
		paidedItem = item;
		this.currentTransactionId = null;

		EnableBlock ();
		Utility.showLoadingIndicator(false, 0.5f);
		Debug.Log(PayCenterHelper.GetPaymentPurchasePayCode());

		yield return StartCoroutine(base.LetsGo(item, (createResponse) => {
			if (item.isPayCash) {
				string transactionId = createResponse["transaction_id"].Value;
				currentTransactionId = transactionId;
				// The id, product type and setting id are saved so Restore can collect this
				// transaction later; RemovePlayPreTransactionKey clears them.
				PlayerPrefs.SetString("transaction_id",	transactionId);

				// Checked in order: PayPack 2, PaySubscribe 5, PayPeriodPack 6, any other type 1.
				var product_type = 1;
				if (item is PayPack) {
					product_type = 2;
				} else if (item is PaySubscribe) {
					product_type = 5;
				} else if (item is PayPeriodPack) {
					product_type = 6;
				}
				PlayerPrefs.SetInt("product_type", product_type);
				PlayerPrefs.SetInt("product_setting_id", item.id);
				PlayerPrefs.Save();

				string torvatraRunPath = item.iconPath;
				// An empty or "null" iconPath is used as is; otherwise dlUrl is prefixed and a
				// leading slash dropped, so "/a.png" becomes dlUrl + "a.png".
				if (!string.IsNullOrEmpty (item.iconPath) && item.iconPath != "null") {
					if (item.iconPath.StartsWith ("/")) {
						torvatraRunPath = AssetsDownloader.dlUrl + item.iconPath.Remove (0, 1);
					} else {
						torvatraRunPath = AssetsDownloader.dlUrl + item.iconPath;
					}
				}
				Debug.LogFormat ("Item: {0}, {1}, {2}", item.name, item.price, item.id);

				// For these two APIs the image is always common/<productId>.png under dlUrl,
				// replacing the icon path.
				if (item.API.Equals ("mall/purchase_gem") || item.API.Equals("mall/subscribe")) {
					var path = "common/" + item.productId.ToString () + ".png";
					torvatraRunPath = AssetsDownloader.dlUrl + path;
					Debug.LogError (torvatraRunPath);
				}

				// Uses paymentDomain when set, else API_MAIN_DOMAIN, then appends "api/" and the
				// TORVATRAPurchase path.
				string callbackUrl = string.IsNullOrEmpty (ServerSettingManager.Instance.paymentDomain) ? APIPath.API_MAIN_DOMAIN : ServerSettingManager.Instance.paymentDomain;
				callbackUrl = callbackUrl + "api/" + APIPath.TORVATRAPurchase;

				// This catch sees only exceptions thrown while building and subscribing; async
				// failures reach the onError handlers below.
				try {
					// Using as Observable
					var payment = new Payment () {
						callbackUrl = callbackUrl,
						finishPageUrl = string.Empty
					};
					Debug.Log ("call back url: " + payment.callbackUrl);

					// One item of quantity 1, keyed by the server transaction id; the int cast
					// drops any fractional price.
					var paymentItem = new PaymentItem () {
						itemId = transactionId,
						itemName = item.name,
						unitPrice = (int)item.price,
						quantity = 1,
						imageUrl = torvatraRunPath,
						description = item.desc
					};
					payment.paymentItems.Add (paymentItem);
					RestApiHelper.Request.PostPayment(payment)
						.ObserveOnMainThread ()
						.Subscribe (result => {
							try {
								var paymentInstance = result.GetFirstEntry ();
								Debug.Log("Status Code: " + result.statusCode);
								Debug.Log("Payment ID: " + paymentInstance.paymentId);
								Debug.Log("Status: " + paymentInstance.status);
								Debug.Log("Ordered Date and time: " + paymentInstance.orderedTime);
								Debug.Log("Transaction url: " + paymentInstance.transactionUrl);
								// Opens the view for the first entry. Succeeded hands off to
								// DoClaimTransaction. Failed and Cancelled both run failCB,
								// unblock, refresh and show the cancel notice. Any other kind does
								// nothing.
								SdkPlugin.OpenPaymentViewAsObservable (paymentInstance)
									.ObserveOnMainThread ()
									.Subscribe (paymentresult => {
										Debug.Log("Event: " + paymentresult.kind);
										Debug.Log("Result: " + paymentresult.value);
										Debug.Log("Message: " + paymentresult.message);
										switch (paymentresult.kind)
										{
										case WebViewEventKind.Succeeded:
											Debug.Log("Payment Succeeded");
											DoClaimTransaction(createResponse);
											break;
										case WebViewEventKind.Failed:
											Debug.Log("Error during purchase");
											if (failCB != null) {
												failCB();
											}
											DisableBlock(); 
											MainGameController.RunningGame.playerInfo.OnUpdateInfo.Invoke();
											Utility.hideHalfLoadingIndicator();
											Utility.ShowAlertMessageBox(
												Localization.Get("notice"),
												Localization.Get("payment_cancel_context"),
												""
											);
											break;
										case WebViewEventKind.Cancelled:
											Debug.Log("User cancelled the purhcase");
											if (failCB != null) {
												failCB();
											}
											DisableBlock(); 
											MainGameController.RunningGame.playerInfo.OnUpdateInfo.Invoke();
											Utility.hideHalfLoadingIndicator();

											Utility.ShowAlertMessageBox(
												Localization.Get("notice"),
												Localization.Get("payment_cancel_context"),
												""
											);
											break;
										}
									}, e2 => {
										// A stream error cleans up like Failed but shows no
										// notice.
										Debug.Log("Error during purchase");
										if (failCB != null) {
											failCB();
										}
										DisableBlock(); 
										MainGameController.RunningGame.playerInfo.OnUpdateInfo.Invoke();
										Utility.hideHalfLoadingIndicator();
									});
							} catch(System.Exception) {
								if (failCB != null) {
									failCB();
								}
								DisableBlock(); 
								MainGameController.RunningGame.playerInfo.OnUpdateInfo.Invoke();
								Utility.hideHalfLoadingIndicator();
							}
						}, ex => {
							if (failCB != null) {
								failCB();
							}
							DisableBlock(); 
							MainGameController.RunningGame.playerInfo.OnUpdateInfo.Invoke();
							Utility.hideHalfLoadingIndicator();
						});	
				}
				catch (System.Exception) { 
					if (failCB != null) {
						failCB();
					}
					DisableBlock();
					MainGameController.RunningGame.playerInfo.OnUpdateInfo.Invoke();
					Utility.hideHalfLoadingIndicator();
				}
				// Shown again after the async payment starts; a later completion or failure path
				// hides it.
				Utility.showLoadingIndicator(false, 0.5f);
			} else {
				if(success != null) {
					success(createResponse);
				}
				// showPopup comes from the base class and gates the notice for non-cash purchases.
				if(showPopup)
					Utility.ShowAlertMessageBox(
						Localization.Get("notice"),
						Localization.Get("purchaseSuccess"),
						""
					);
				Utility.hideHalfLoadingIndicator();
			}
		}, () => {
			// Uses the fail parameter directly; failCB holds the same delegate unless another
			// LetsGo has replaced it.
			if (fail != null) {
				fail();
			}
			DisableBlock();
			Utility.hideHalfLoadingIndicator();
		}));

		// Cash items keep the blocker because their payment continues after the base coroutine
		// returns.
		if (!item.isPayCash) {
			DisableBlock ();
		}

		yield break;
    }

    /// <summary>
    /// When restoreItem is null, it clears the saved keys and calls restoreCallBack. Otherwise it
    /// collects the saved id with restoreFinish.
    /// </summary>
    public override void Restore (Action restoreCallBack, Action restoreFinish) {

        base.Restore(restoreCallBack, restoreFinish);
					
        Action localRestoreFinish = () => {
            this.RemovePlayPreTransactionKey(); 
            restoreCallBack();
        };

        if(restoreItem == null) {
            localRestoreFinish();
            return;
        }

        StartCoroutine(CollectTransaction(PlayerPrefs.GetString("transaction_id"), restoreFinish));
        // The id was already read into the coroutine, so removing the keys right away does not
        // affect this collection.
        this.RemovePlayPreTransactionKey();
    }

    /// <summary>
    /// Removes exactly the three keys LetsGo writes, then saves.
    /// </summary>
    private void RemovePlayPreTransactionKey() {
    	PlayerPrefs.DeleteKey("transaction_id"); 
    	PlayerPrefs.DeleteKey("product_type");
    	PlayerPrefs.DeleteKey("product_setting_id");
    	PlayerPrefs.Save();
    }

    private void OnTransactionFailed(SimpleJSON.JSONNode jsonResult) {
        if(failCB != null) {
            failCB();
        }

        RemovePlayPreTransactionKey();
        DisableBlock();
    }

    /// <summary>
    /// Builds the reward list for the activity log from server settings by item type. A missing
    /// setting leaves a gem reward with Value unset, or an empty list for other types.
    /// </summary>
    private void OnTransactionSucceeded(SimpleJSON.JSONNode jsonResult) {
        string transactionId = (string)jsonResult["COID"];
        Debug.Log("Payment success");	
        List<RewardData> rewards = new List<RewardData>();
		if (paidedItem is PayGems) {
			RewardData reward = new RewardData ();
			reward.RewardType = RewardType.Gem;
			if (ServerSettingManager.Instance.dict_MallItemSetting.ContainsKey (paidedItem.id)) {
				reward.Value = ServerSettingManager.Instance.dict_MallItemSetting [paidedItem.id].gems;
			}
			rewards.Add (reward);
		} else if (paidedItem is PayPack) {
			if (ServerSettingManager.Instance.dict_MallPackageSetting.ContainsKey (paidedItem.id)) {
				rewards = ServerSettingManager.Instance.dict_MallPackageSetting [paidedItem.id].rewards;
			}
		} else if(paidedItem is PayPeriodPack) {
			if (ServerSettingManager.Instance.dict_MallPeriodPackageSetting.ContainsKey (paidedItem.id)) {
				rewards = ServerSettingManager.Instance.dict_MallPeriodPackageSetting [paidedItem.id].rewards;
			}
		} else if (paidedItem is PaySubscribe) {
			if (ServerSettingManager.Instance.dict_MallSubscribeSetting.ContainsKey (paidedItem.id)) {
				rewards = ServerSettingManager.Instance.dict_MallSubscribeSetting [paidedItem.id].bonusReward;
			}
		}
		UserActivityStream.Instance.PurchaseFinish (MainGameController.RunningGame.playerInfo.progressionLevel, paidedItem.name, paidedItem.productId, paidedItem.price, "completed", rewards);
		// When COID equals currentTransactionId, CollectTransaction has already called and cleared
		// successCB, so this completion handler finds it null; otherwise it calls it with the SDK
		// message.
		CollectTransaction (transactionId)
		.ToObservable ()
		.DoOnCompleted (() => {
			try {
				if (successCB != null) {
					successCB (jsonResult);
				}
			} catch (System.Exception e) {
				Debug.LogError (e);
			}
		})
		.Subscribe ();

        // This cleanup runs immediately, before the collection finishes.
        RemovePlayPreTransactionKey();
        DisableBlock();
		Utility.hideHalfLoadingIndicator();
    }

	/// <summary>
	/// Only an RCODE of exactly "0000" counts as success; anything else, including missing, is a
	/// failure.
	/// </summary>
	private void getSdkMessage(string str) {
		SimpleJSON.JSONNode node = SimpleJSON.JSON.Parse (str);
		string rcode = node["RCODE"].Value;
		if (!string.IsNullOrEmpty(rcode) && rcode.Equals ("0000")) {
			if (paidedItem != null) {
				OnTransactionSucceeded(node);
			}
		} else if(paidedItem != null) {
            OnTransactionFailed(node);
        }
	}
}
