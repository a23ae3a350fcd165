/*
 * Runs a paid purchase from start to finish on top of the PayKit base. LetsGo stores the caller's
 * callbacks and item in fields and lets the base coroutine create the order. For cash items, it
 * saves the transaction id to PlayerPrefs and passes a PaymentData to the H365 payment client. The
 * SDK result goes through OnH365PurchaseBack either to DoClaimTransaction or to an alert, and
 * DoClaimTransaction fetches uncollected ids and runs CollectTransaction for each, which posts the
 * claim and shows rewards. Restore replays the saved id through CollectTransaction, and the screen
 * blocker raised in LetsGo is lowered on each finishing path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LitJson;
using SimpleJSON;
using H365.Sdk.Unity;
using H365.Sdk.Unity.Payment;
using UWWW = UnityEngine.Networking.UnityWebRequest;
using Selvotro;
using UniRx;


public class H365Paykit : PayKit
{
    static H365Paykit _instance = null;
    /// <summary>
    /// On first access this creates a root GameObject named PayKit with this component added; the
    /// setter replaces the stored instance directly.
    /// </summary>
    public static H365Paykit Instance
    {
        get
        {
            if (_instance == null)
            {
                var gameObject = new GameObject("PayKit");
                gameObject.transform.parent = null;
                _instance = gameObject.AddComponent<H365Paykit>();
            }
            return _instance;
        }
        set
        {
            _instance = value;
        }
    }

    /// <summary>
    /// Static and shared by every instance; LetsGo reads gem and month card image paths and the
    /// channel from it.
    /// </summary>
    static StreamingLoaderAbstract streamLoader = new RENVIBEXStreamingLoader();
    static RENVIBEXStreamingSettingProviderAbstract settingProvider = new RENVIBEXStreamingSettingProvider(streamLoader);

    /// <summary>
    /// These four fields describe the purchase in progress and are overwritten by each LetsGo call,
    /// so later server or SDK replies reach only the latest caller's callbacks.
    /// </summary>
    Action failCB;
    Action<JSONNode> successCB;
    Payable paidedItem;
    string currentTransactionId;

    /// <summary>
    /// Both delegates are reassigned per purchase in LetsGo and read by OnH365PurchaseBack.
    /// </summary>
    private Action OnH365PurchaseSuccess;

    private Action<string> OnH365PurchaseFail;
    
    public void EnableBlock()
    {
        // When NavBar.Instance is null, blocking is skipped without error; DisableBlock behaves
        // the same way.
        if (NavBar.Instance != null)
        {
            NavBar.Instance.EnableBlocker();
        }
    }

    public void DisableBlock()
    {
        if (NavBar.Instance != null)
        {
            NavBar.Instance.DisableBlocker();
        }
    }

    /// <summary>
    /// Collects the transaction.
    /// </summary>
    public override IEnumerator CollectTransaction(string transactionId, Action restoreFinish = null, bool showSuccessAlert = true)
    {
        // Posts the claim for one id, then polls every frame until one of the three response
        // callbacks clears wait; restoreFinish runs only for a response without the retry flag,
        // and it runs before any popup.
        Utility.showLoadingIndicator(false, 0.5f);

        Hashtable paras = new Hashtable();
        paras.Add("transaction_id", transactionId);
        paras.Add("purchase_type", "h365");
        bool wait = true;
        bool needRetry = true;
        int maxRetry = 1;
        WaitForSeconds delayRetry = new WaitForSeconds(2);
        JSONNode node = null;

        // With maxRetry at 1 the body runs once: the test sees 1 and leaves maxRetry at 0, so a
        // retry flag adds only the 2 second delay before the loop ends.
        while (needRetry && maxRetry-- > 0)
        {
            wait = true;
            APIRequest request = new APIRequest(APIPath.CollectTransaction, NetworkHandler.HTTP_METHOD_POST, paras);
            request.dontShowDataOutOfSync = true;
            APIRequester.Instance.SendAPIRequestWithResponse(request, (response) =>
            {
                // The flag counts only when the field exists and equals "1" exactly; any other
                // value makes this response final.
                needRetry = response["retry"] != null && response["retry"].Value.Equals("1");
                if (!needRetry)
                {
                    node = needRetry ? null : response;
                    wait = false;
                    if(restoreFinish != null)
                    {
                        restoreFinish.Invoke();
                    }
                    if (showSuccessAlert)
                    {
                        Debug.LogFormat("Reward reponse: {0}", response.ToString());
                        // A rewards array is mapped item by item, a single reward object is
                        // wrapped in a one-element array, and when there is no rewards field a
                        // plain success alert is shown instead.
                        if (response["rewards"] != null)
                        {
                            if (response["rewards"].AsArray != null)
                            {
                                Utility.ShowRewardListPopup(response["rewards"].AsArray.Childs.Select(x => new RewardData(x)).ToArray());
                            }
                            else
                            {
                                Utility.ShowRewardListPopup(new RewardData[] { new RewardData(response["rewards"]) });
                            }
                        }
                        else
                        {
                            Utility.ShowAlertMessageBox(Localization.Get("notice"), Localization.Get("purchaseSuccess"));
                        }
                    }
                }
            },
            (www, apiError) =>
            {
                node = null;
                wait = false;
                // On error needRetry keeps its earlier value, so the delay may still run, but
                // maxRetry 0 stops the loop.
                maxRetry = 0;
            },
            (modifyResponse) =>
            {
                // A modified response only releases the wait; needRetry is left unchanged.
                wait = false;
            }, 10);

            while (wait)
            {
                yield return null;
            }
            if (needRetry)
            {
                yield return delayRetry;
            }
        }

        Utility.hideHalfLoadingIndicator();

        // The blocker is lowered at the end of the frame after the indicator hides.
        yield return new WaitForEndOfFrame();
        DisableBlock();
    }

    /// <summary>
    /// Waits sec seconds, then hides the indicator and lowers the blocker; it has to be started
    /// with StartCoroutine to run.
    /// </summary>
    IEnumerator DelayHideLoadingIndicator(float sec)
    {
        yield return new WaitForSeconds(sec);
        Utility.hideHalfLoadingIndicator();
        DisableBlock();
    }

    /// <summary>
    /// Runs after the SDK reports payment. Rather than claiming only the current order, it asks the
    /// server for every uncollected transaction id and collects each one in its own coroutine.
    /// </summary>
    void DoClaimTransaction(JSONNode trascationResponse)
    {
        Utility.showLoadingIndicator(false, 0.5f);
        APIRequest request = new APIRequest(APIPath.GetUncollectedRecord, NetworkHandler.HTTP_METHOD_GET);
        APIRequester.Instance.SendAPIRequestWithResponse(request, (responce) =>
        {
            Utility.hideHalfLoadingIndicator();
            DisableBlock();

            if (responce["transactionIdList"] != null && responce["transactionIdList"].Count > 0)
            {
                for (int i = 0; i < responce["transactionIdList"].Count; i++)
                {
                    // Each claim's finish callback refreshes player info and passes the list
                    // response, not the claim response, to successCB; three ids can therefore call
                    // successCB up to three times.
                    StartCoroutine(CollectTransaction(responce["transactionIdList"][i].Value, () =>
                    {
                        MainGameController.RunningGame.playerInfo.OnUpdateInfo();

                        // callback method
                        if (successCB != null)
                        {
                            successCB.Invoke(responce);
                        }
                    }));
                }

                // send fail callback when json node is exist
                if(failCB != null)
                {
                    // This runs as soon as the coroutines have been started, before any of them
                    // finishes, whenever the list is non-empty.
                    failCB.Invoke();
                }
            }
            else
            {
                if (failCB != null)
                {
                    failCB.Invoke();
                }

                MainGameController.RunningGame.playerInfo.OnUpdateInfo();
            }
        }, (www, error)=>
        {
            // When the list request fails, the caller's fail callback runs and player info is
            // refreshed.
            if (failCB != null)
            {
                failCB.Invoke();
            }
            Utility.hideHalfLoadingIndicator();
            MainGameController.RunningGame.playerInfo.OnUpdateInfo();
        });
    }


    /// <summary>
    /// Stores the callbacks and item, then yields to the base LetsGo, which calls the first lambda
    /// with the order-creation response or the second on failure.
    /// </summary>
    protected override IEnumerator LetsGo<T>(T item, Action<JSONNode> success, Action fail = null)
    {
        
        failCB = fail;
        successCB = success;
        paidedItem = item;
        currentTransactionId = null;

        EnableBlock();

        // Start a loading Animation
        Utility.showLoadingIndicator(false, 0.5f);

        yield return StartCoroutine(base.LetsGo(item, createResponse =>
        {
            if(item.isPayCash)
            {
                // Start payment process
                string renvibex_transIdString = createResponse["transaction_id"].Value;
                // The id is saved before checkout so that Restore can claim it later from
                // PlayerPrefs, even in a later session.
                currentTransactionId = renvibex_transIdString;
                PlayerPrefs.SetString("transaction_id", renvibex_transIdString);
                // Product type is 1 by default, 2 for PayPack, 5 for PaySubscribe and 6 for
                // PayPeriodPack; the checks run in that order, so the first match wins.
                int type = 1;
                if (item is PayPack)
                {
                    type = 2;
                }
                else if(item is PaySubscribe)
                {
                    type = 5;
                }
                else if(item is PayPeriodPack)
                {
                    type = 6;
                }
                PlayerPrefs.SetInt("product_type", type);
                PlayerPrefs.SetInt("product_setting_id", item.id);
                PlayerPrefs.Save();
                
                // The path is appended directly, so the chosen domain must end with a slash.
                string pUrl = string.IsNullOrEmpty(ServerSettingManager.Instance.paymentDomain) ? APIPath.API_MAIN_DOMAIN : ServerSettingManager.Instance.paymentDomain;
                pUrl += "api/iap_h365/h365_purchase";         
                Debug.Log(pUrl);
                
                string icon_path = item.iconPath;
                // A relative icon path is joined to dlUrl after dropping one leading slash:
                // "/icons/a.png" becomes dlUrl plus "icons/a.png". Empty paths and "null" are left
                // as they are.
                if (!string.IsNullOrEmpty(item.iconPath) && item.iconPath != "null")
                {
                    if(item.iconPath.StartsWith("/"))
                    {
                        icon_path = AssetsDownloader.dlUrl + item.iconPath.Remove(0, 1);
                    }
                    else
                    {
                        icon_path = AssetsDownloader.dlUrl + item.iconPath;
                    }
                }
                Debug.LogFormat("Item: {0}, {1}, {2}", item.name, item.price, item.id);
                // Gem and subscription items replace that icon with a path from the settings
                // provider.
                if (item.API.Equals("mall/purchase_gem"))
                {
                    if(settingProvider != null)
                    {
                        icon_path = AssetsDownloader.dlUrl + settingProvider.GetGemImgPath(item.id.ToString());
                    }
                }
                else if (item.API.Equals("mall/subscribe"))
                {
                    if (settingProvider != null)
                    {
                        icon_path = AssetsDownloader.dlUrl + settingProvider.GetMonthCardImgPath(item.id.ToString());
                    }
                }
                var iapItem = new PaymentItem(renvibex_transIdString, item.name, item.price, 1, icon_path, item.desc);
                var data = new PaymentData(pUrl, renvibex_transIdString, iapItem, "USD");
                // For a channel containing "51jtw", the order id gets the "51-" prefix unless it
                // contains "ikc"; the PaymentItem keeps the unprefixed id.
                if(settingProvider.GetChannel().Contains("51jtw") && !data.OrderId.Contains("ikc"))
                {
                    data.OrderId = "51-" + data.OrderId;
                }
                Debug.Log("send paydata id: " + data.OrderId);
                Debug.Log(item.price);
                Debug.Log("pay: " + data.Item.ItemName + ", price: " + data.Item.UnitPrice);
                Debug.Log("sent paydata call back url: " + data.CallbackUrl);
                CompositeDisposable disposables = new CompositeDisposable();
                // Success leads to the uncollected-list claim; failure shows the SDK exception
                // message and releases the screen.
                OnH365PurchaseSuccess = () => DoClaimTransaction(createResponse);
                OnH365PurchaseFail = (rs) =>
                {
                    Utility.ShowAlertMessageBox(Localization.Get("notice"), rs);
                    if (failCB != null)
                    {
                        failCB.Invoke();
                    }
                    RemovePlayPreTransactionKey();
                    Utility.hideHalfLoadingIndicator();
                    DisableBlock();
                };
                H365SDK.PaymentClient.Purchase(data, OnH365PurchaseBack);
            }
            else
            {
                // For non-cash items, order creation completes the purchase, so success receives
                // the creation response directly.
                if(success != null)
                {
                    success(createResponse);
                }

                if(showPopup)
                {
                    Utility.ShowAlertMessageBox(Localization.Get("notice"),
                        Localization.Get("purchaseSuccess"),
                        "", null, NGUIText.Alignment.Center);
                }

                Utility.hideHalfLoadingIndicator();
            }
        }, () =>
        {
            if(fail != null)
            {
                fail();
            }
            DisableBlock();
            Utility.hideHalfLoadingIndicator();

        }));

        // Cash purchases keep the blocker raised here; the SDK result paths lower it later.
        if (!item.isPayCash)
        {
            DisableBlock();
        }
    }

    /// <summary>
    /// A null exception counts as a completed payment; any exception sends its message to the
    /// failure handler.
    /// </summary>
    void OnH365PurchaseBack(PurchaseResult _result)
    {
        var ex = _result.Exception;
        if (ex == null)
        {
            if (OnH365PurchaseSuccess != null)
                OnH365PurchaseSuccess();
        }
        else
        {
            if (OnH365PurchaseFail != null)
                OnH365PurchaseFail(ex.Message);
        }
    }

    /// <summary>
    /// Returns the shared subject, so subscribers see every later result; once OnError has run, Rx
    /// ignores further OnNext calls on it.
    /// </summary>
    private IObservable<string> Begin365Payment(PaymentData data)
    {
        H365SDK.PaymentClient.Purchase(data, OnSDKPurchaseCallback);
        return paymentResult;
    }

    private Subject<string> paymentResult = new Subject<string>();

    private void OnSDKPurchaseCallback(PurchaseResult result)
    {
        var ex = result.Exception;
        if (ex == null)
        {
            paymentResult.OnNext(result.Info.PaymentId);
        }
        else
        {
            paymentResult.OnError(ex);
        }
    }

    public override void Restore(Action restoreCallBack, Action restoreFinish)
    {
        // The base call sets restoreItem; when it is null, the saved keys are cleared and
        // restoreCallBack runs without a server call.
        base.Restore(restoreCallBack, restoreFinish);
        Action money = () =>
        {
            RemovePlayPreTransactionKey();
            restoreCallBack();
        };
        if (restoreItem == null)
        {
            money();
            return;
        }
        MainThreadExecutor.instance.StartCoroutine(CollectTransaction(PlayerPrefs.GetString("transaction_id"), restoreFinish));
        // Clearing happens right after the claim starts; the id was already read, so the running
        // claim is unaffected.
        RemovePlayPreTransactionKey();
    }

    private void RemovePlayPreTransactionKey()
    {
        PlayerPrefs.DeleteKey("transaction_id");
        PlayerPrefs.DeleteKey("product_type");
        PlayerPrefs.DeleteKey("product_setting_id");
        PlayerPrefs.Save();
    }

    private void OnTransactionFailed(JSONNode jsonResult)
    {
        if (failCB != null)
        {
            failCB();
        }

        // The saved keys are cleared so that a failed payment is not replayed by Restore.
        RemovePlayPreTransactionKey();
        DisableBlock();
    }

    private void OnTransactionSucceeded(JSONNode jsonResult)
    {
        JSONNode result = jsonResult;
        // The COID field supplies the transaction id for the claim below.
        string transactionId = (string)result["COID"];

        Debug.Log("Payment success");

        // This list is built from local mall settings only for the activity report; the claim's
        // popup shows the rewards returned by the server.
        List<RewardData> rewards = new List<RewardData>();
        if (paidedItem is PayGems)
        {
            RewardData gems = new RewardData();
            gems.RewardType = RewardType.Gem;
            // If the id is missing, the gem reward keeps its default Value but is still added.
            if (ServerSettingManager.Instance.dict_MallItemSetting.ContainsKey(paidedItem.id))
            {
                gems.Value = ServerSettingManager.Instance.dict_MallItemSetting[paidedItem.id].gems;
            }
            rewards.Add(gems);
        }
        else if (paidedItem is PayPack)
        {
            if (ServerSettingManager.Instance.dict_MallPackageSetting.ContainsKey(paidedItem.id))
            {
                rewards = ServerSettingManager.Instance.dict_MallPackageSetting[paidedItem.id].rewards;
            }
        }
        else if (paidedItem is PayPeriodPack)
        {
            if (ServerSettingManager.Instance.dict_MallPeriodPackageSetting.ContainsKey(paidedItem.id))
            {
                rewards = ServerSettingManager.Instance.dict_MallPeriodPackageSetting[paidedItem.id].rewards;
            }
        }
        else if(paidedItem is PaySubscribe)
        {
            if(ServerSettingManager.Instance.dict_MallSubscribeSetting.ContainsKey(paidedItem.id))
            {
                rewards = ServerSettingManager.Instance.dict_MallSubscribeSetting[paidedItem.id].bonusReward;
            }
        }
        UserActivityStream.Instance.PurchaseFinish(MainGameController.RunningGame.playerInfo.progressionLevel, paidedItem.name, paidedItem.productId, paidedItem.price, "completed", rewards);
        // UniRx runs the claim coroutine, and successCB is called only once it completes;
        // exceptions from the callback are logged so they do not reach the subscription.
        Observable.ToObservable(CollectTransaction(transactionId)).DoOnCompleted(() =>
        {
            try
            {
                if (successCB != null)
                {
                    successCB(jsonResult);
                }
            }
            catch(Exception e)
            {
                Debug.LogError(e);
            }
        }).Subscribe();
        // These steps run immediately and do not wait for the claim to finish.
        RemovePlayPreTransactionKey();
        DisableBlock();
        Utility.hideHalfLoadingIndicator();
    }

    private void getSdkMessage(string str)
    {
        JSONNode requestPayCallBack = JSON.Parse(str);
        string rcode = requestPayCallBack["RCODE"].Value;
        // Only the exact code "0000" counts as success; any other or missing code goes to the
        // failure path. When paidedItem is null, no purchase is in progress and the message is
        // ignored.
        if (!string.IsNullOrEmpty(rcode) && rcode.Equals("0000"))
        {
            if (paidedItem != null)
                OnTransactionSucceeded(requestPayCallBack);
            return;
        }
        if (paidedItem != null)
            OnTransactionFailed(requestPayCallBack);
        return;
    }
}
