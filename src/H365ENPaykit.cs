/*
 * Runs the real-money purchase flow for the payment platform on top of PayKit. LetsGo lets the
 * base class create the order, saves the transaction id and product details in PlayerPrefs, builds
 * a PaymentData with a callback URL and price, and opens the SDK checkout. The SDK result reaches
 * OnH365PurchaseBack, which either shows the error or calls DoClaimTransaction. That method
 * fetches the uncollected transaction ids and starts one CollectTransaction coroutine per id to
 * claim it and show rewards. failCB, successCB and paidedItem are overwritten on every LetsGo
 * call, so they always refer to the latest purchase; Restore later collects whatever transaction
 * id is still saved.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using H365.Sdk.Unity;
using H365.Sdk.Unity.H365SDK;
using H365.Sdk.Unity.Payment;
using Selvotro;
using SimpleJSON;
using UniRx;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class H365ENPaykit : PayKit {
    /// <summary>
    /// Backing field for Instance; it stays null until first access or until the setter assigns it.
    /// </summary>
    private static H365ENPaykit _instance = null;
    
    
    /// <summary>
    /// Emits a payment id or an error from OnSDKPurchaseCallback and is handed back to callers of
    /// Begin365Payment.
    /// </summary>
    Subject<string> paymentResult = new Subject<string>();
    /// <summary>
    /// Caller callbacks stored by LetsGo and reused by the claim, success and failure paths that
    /// run after the SDK answers.
    /// </summary>
    private Action failCB;
    private Action< JSONNode> successCB;
 
    /// <summary>
    /// Item of the latest LetsGo call; getSdkMessage ignores results while this is null.
    /// </summary>
    private Payable paidedItem;
    /// <summary>
    /// Reset to null at the start of each LetsGo and filled from the order-creation response for
    /// cash items.
    /// </summary>
    string currentTransactionId;
    
    /// <summary>
    /// Replaced on every cash purchase inside LetsGo, so OnH365PurchaseBack always acts on the most
    /// recent order.
    /// </summary>
    private Action OnH365PurchaseSuccess;
    private Action<string> OnH365PurchaseFail;

    /// <summary>
    /// Static, so every instance shares them; settingProvider supplies the gem and month-card image
    /// paths used for the checkout icon.
    /// </summary>
    static StreamingLoaderAbstract streamLoader = new RENVIBEXStreamingLoader();
    static RENVIBEXStreamingSettingProviderAbstract settingProvider = new RENVIBEXStreamingSettingProvider(streamLoader);
    

    public static H365ENPaykit Instance {
        get {
            // Creates a root GameObject named PayKit on first access and keeps the added component
            // as the instance.
            if (_instance == null) {
                _instance = new GameObject("PayKit") { transform = { parent = null } }.AddComponent<H365ENPaykit>();
            }

            return _instance;
        }
        set {
            _instance = value;
        }
    }

    


    public void EnableBlock()
    {
        // The null check lets purchase code run in scenes without a NavBar, where blocking is
        // simply skipped.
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
    /// Claims one transaction on the server, optionally shows the rewards, and finally hides the
    /// loading indicator and releases the input blocker; it is a coroutine, so callers must start
    /// it.
    /// </summary>
    public override IEnumerator CollectTransaction(string transactionId, Action restoreFinish = null, bool showSuccessAlert = true)
    {
        
        Utility.showLoadingIndicator(false);
        
        Hashtable paras = new Hashtable();
        paras.Add("transaction_id", transactionId);
        paras.Add("purchase_type", "h365");
       
        bool wait = true;
        bool needRetry = true;
        // The loop stops when the server no longer asks for a retry or maxRetry reaches zero;
        // starting at 1, it sends a single request.
        int maxRetry = 1;
        WaitForSeconds delayRetry = new WaitForSeconds(2f);
        
        JSONNode node = null;
        while (needRetry && maxRetry > 0)
        {
            maxRetry--;
            wait = true;
            var request = new APIRequest(APIPath.CollectTransaction, NetworkHandler.HTTP_METHOD_POST, paras);
            request.dontShowDataOutOfSync = true;
            APIRequester.Instance.SendAPIRequestWithResponse(request,
                response =>
                {
                    // Only the string "1" in the retry field counts as a retry request; a missing
                    // field or any other value ends the loop.
                    needRetry = response["retry"] != null && response["retry"].Value.Equals("1");
                    if (!needRetry)
                    {
                        
                        node = needRetry ? null : response;
                        wait = false;
                        // restoreFinish runs only once a response arrives without a retry request,
                        // never on a request error.
                        if (restoreFinish != null)
                        {
                            restoreFinish();
                        }

                        if (showSuccessAlert)
                        {
                            Debug.LogFormat("Reward reponse: {0}", response.ToString());
                            // An array of rewards becomes one popup entry per element, a single
                            // reward node becomes a one-entry list, and no rewards at all falls
                            // back to a generic success message.
                            if (response["rewards"] != null)
                            {
                                if (response["rewards"].AsArray != null)
                                {
                                    Utility.ShowRewardListPopup(
                                        response["rewards"].AsArray.Childs.Select(x => new RewardData(x)).ToArray());
                                }
                                else
                                {
                                    Utility.ShowRewardListPopup(new[] { new RewardData(response["rewards"]) });
                                }
                            }
                            else
                            {
                                Utility.ShowAlertMessageBox(Localization.Get("notice"), Localization.Get("purchaseSuccess"), "");
                            }
                        }
                    }
                },
                (www, apiError) =>
                {
                    node = null;
                    wait = false;
                    // A request error zeroes maxRetry so the loop ends even if an earlier response
                    // asked for a retry.
                    maxRetry = 0;
                },
                modifyResponse =>
                {
                    // This third callback only releases the wait and leaves needRetry as it was.
                    wait = false;
                });
            // The request is asynchronous, so the coroutine yields one frame at a time until one
            // of the callbacks clears wait.
            while (wait)
            {
                yield return null;
            }

            if (needRetry)
            {
                yield return delayRetry;
            }
        }
        
        
        // Waiting for the end of the frame means the blocker is released only after the reward
        // popup or alert has been set up.
        Utility.hideHalfLoadingIndicator();
        yield return new WaitForEndOfFrame();
        DisableBlock();
    }

    /// <summary>
    /// Hides the indicator and releases the blocker after the given number of seconds.
    /// </summary>
    IEnumerator DelayHideLoadingIndicator(float sec)
    {
        yield return new WaitForSeconds(sec);
        Utility.hideHalfLoadingIndicator();
        DisableBlock();
    }

    /// <summary>
    /// Asks the server for every uncollected transaction and starts a collect coroutine for each
    /// one.
    /// </summary>
    private void DoClaimTransaction(JSONNode trascationResponse)
    {
        Utility.showLoadingIndicator(false);
        var request = new APIRequest(APIPath.GetUncollectedRecord, NetworkHandler.HTTP_METHOD_GET);
        APIRequester.Instance.SendAPIRequestWithResponse(request,
            responce =>
            {
                Utility.hideHalfLoadingIndicator();
                DisableBlock();
                // Each id gets its own coroutine; every completion refreshes player info and
                // passes this list response to successCB, so successCB can run once per id.
                if (responce["transactionIdList"] != null && responce["transactionIdList"].Count > 0)
                {
                    for (int i = 0; i < responce["transactionIdList"].Count; i++)
                    {
                        StartCoroutine(CollectTransaction(responce["transactionIdList"][i].Value, () =>
                        {
                            MainGameController.RunningGame.playerInfo.OnUpdateInfo();
                            if (null != successCB)
                            {
                                successCB(responce);
                            }
                        }));
                    }

                    if(null != failCB)
                        failCB();
                }
                else
                {
                    // An empty or missing list is reported through failCB, and player info is
                    // refreshed anyway.
                    if (failCB != null)
                    {
                        failCB();
                    }
                    MainGameController.RunningGame.playerInfo.OnUpdateInfo();
                }
            },
            (www, error) =>
            {
                // On a request error failCB runs and the indicator is hidden, but the blocker is
                // not released here.
                if (failCB != null)
                {
                    failCB();
                }
                Utility.hideHalfLoadingIndicator();
                MainGameController.RunningGame.playerInfo.OnUpdateInfo();
            });
    }

    /// <summary>
    /// Stores the callbacks and item, blocks input, and lets the base LetsGo create the order; its
    /// success callback receives createResponse.
    /// </summary>
    protected override IEnumerator LetsGo<T>(T item, Action<JSONNode> success, Action fail = null)
    {
        failCB = fail;
        successCB = success;

        paidedItem = item;

        currentTransactionId = null;
        
        EnableBlock();

        Utility.showLoadingIndicator(false);

        yield return StartCoroutine(base.LetsGo(item, createResponse =>
        {
            // Cash items go to the platform checkout; all other items are finished directly with
            // the server response.
            if (item.isPayCash)
            {
                currentTransactionId = createResponse["transaction_id"].Value;
                // Saving the order in PlayerPrefs lets Restore collect it if the app closes before
                // the claim finishes.
                PlayerPrefs.SetString("transaction_id", currentTransactionId);
                // Type codes: 1 by default, 2 for PayPack, 5 for PaySubscribe, 6 for
                // PayPeriodPack; the first matching check wins.
                int product_type = 1;
                if (item is PayPack)
                {
                    product_type = 2;
                }
                else if (item is PaySubscribe)
                {
                    product_type = 5;
                }
                else if (item is PayPeriodPack)
                {
                    product_type = 6;
                }
                PlayerPrefs.SetInt("product_type", product_type);
                PlayerPrefs.SetInt("product_setting_id", item.id);
                PlayerPrefs.Save();

                // The payment domain overrides the main API domain only when it is non-empty; the
                // callback path is appended to either one.
                var url = String.IsNullOrEmpty( ServerSettingManager.Instance.paymentDomain) ? APIPath.API_MAIN_DOMAIN : ServerSettingManager.Instance.paymentDomain;
                url += "api/iap_h365/h365_purchase";
                
                Debug.Log(url);

                var iconpath = item.iconPath;
                // A leading slash is removed before appending to AssetsDownloader.dlUrl, so
                // "/a.png" and "a.png" give the same URL; an empty path or the text "null" is kept
                // unchanged.
                if (!string.IsNullOrEmpty(item.iconPath) && item.iconPath != "null")
                {
                    if (item.iconPath.StartsWith("/"))
                    {
                        iconpath = AssetsDownloader.dlUrl + item.iconPath.Remove(0,1);
                    }
                    else
                    {
                        iconpath = AssetsDownloader.dlUrl + item.iconPath;
                    }
                }
                
                Debug.LogFormat("Item: {0}, {1}, {2}", item.name, item.price, item.id);

                // Gem and subscription purchases replace the icon with an image path looked up by
                // item id.
                if (item.API.Equals("mall/purchase_gem"))
                {
                    if (settingProvider != null)
                    {
                        iconpath = AssetsDownloader.dlUrl + settingProvider.GetGemImgPath(item.id
                                       .ToString()) ;
                    }
                } else if (item.API.Equals("mall/subscribe"))
                {
                    if (settingProvider != null)
                    {
                        iconpath = AssetsDownloader.dlUrl + settingProvider.GetMonthCardImgPath(item.id
                            .ToString()) ;
                    }
                }
                
                // The price is divided by 100 as a float, so 499 becomes 4.99 USD.
                var finalPrice = (item.price / 100f);
                
                // The transaction id serves as the platform order id, with a quantity of 1.
                var cart = new PaymentItem(currentTransactionId, item.name, finalPrice , 1 , iconpath ,item.desc);
                var data = new PaymentData(url,currentTransactionId, cart, "USD");
                
                Debug.Log("send paydata id: " +data.OrderId);
                
              
                
                Debug.Log("raw price: " + item.price);
                
                Debug.Log("convert price: " + finalPrice);
                Debug.Log("pay data: " + data.Item.ItemName + ", price: " + data.Item.UnitPrice);
                
                Debug.Log("sent paydata call back url: " + data.CallbackUrl);

                CompositeDisposable d = new CompositeDisposable();
                
                // Both delegates capture this purchase's createResponse, and only
                // OnH365PurchaseBack calls them.
                OnH365PurchaseSuccess = () =>
                {
                    DoClaimTransaction(createResponse);
                };
                OnH365PurchaseFail = rs =>
                {
                    Utility.ShowAlertMessageBox(Localization.Get("notice"), rs, "");
                    if (failCB != null)
                    {
                        failCB();
                    }
                    RemovePlayPreTransactionKey();
                    Utility.hideHalfLoadingIndicator();
                    DisableBlock();
                };
                
                H365SDK.PaymentClient.Purchase(data, OnH365PurchaseBack);
            }
            else
            {
                // Non-cash purchases report success at once; the blocker is released after the
                // base coroutine returns.
                if (success != null)
                {
                    success(createResponse);
                }

                if (showPopup)
                {
                    Utility.ShowAlertMessageBox(Localization.Get("notice"), Localization.Get("purchaseSuccess"), "");
                }
                Utility.hideHalfLoadingIndicator();
            }
        }, () =>
        {
            // When order creation fails, the caller is told first, then the blocker and indicator
            // are cleared.
            if (fail != null)
            {
                fail();
            }

            DisableBlock();
            Utility.hideHalfLoadingIndicator();
        }));

        // For cash items the blocker stays on until the SDK result or the claim clears it.
        if (!item.isPayCash)
        {
            DisableBlock();
        }
    }

    /// <summary>
    /// Any exception on the result counts as a failure, and its message is shown to the player.
    /// </summary>
    void OnH365PurchaseBack(PurchaseResult _result)
    {
        Exception ex = _result.Exception;
        if (ex == null)
        {
            if (OnH365PurchaseSuccess != null)
            {
                OnH365PurchaseSuccess();
            }
        }
        else
        {
            if (OnH365PurchaseFail != null)
            {
                OnH365PurchaseFail(ex.Message);
            }
        }
    }
    
    IObservable<string> Begin365Payment(PaymentData data)
    {
        H365SDK.PaymentClient.Purchase(data, OnSDKPurchaseCallback);
        return paymentResult;
    }

    /// <summary>
    /// Forwards the SDK result to paymentResult as a payment id or as an error.
    /// </summary>
    void OnSDKPurchaseCallback(PurchaseResult result)
    {
        Exception ex = result.Exception;
        if (ex == null)
        {
            paymentResult.OnNext(result.Info.PaymentId);
        }
        else
        {
            paymentResult.OnError(ex);
        }
    }
 
    /// <summary>
    /// After the base restore, collects the transaction saved by LetsGo; with nothing to restore it
    /// just clears the saved keys and calls restoreCallBack.
    /// </summary>
    public override void Restore(Action restoreCallBack, Action restoreFinish)
    {
        base.Restore(restoreCallBack, restoreFinish);
        Action action = () =>
        {
            RemovePlayPreTransactionKey();
            restoreCallBack();
        };
        if (restoreItem == null)
        {
            action();
            return;
        }
        // The keys are removed right after the coroutine starts, before the claim has finished.
        MainThreadExecutor.instance.StartCoroutine(CollectTransaction(PlayerPrefs.GetString("transaction_id"), restoreFinish));
        RemovePlayPreTransactionKey();
    }
    
    /// <summary>
    /// Clears all three keys that LetsGo writes, so a later Restore finds no pending order.
    /// </summary>
    private void RemovePlayPreTransactionKey()
    {
        PlayerPrefs.DeleteKey("transaction_id");
        PlayerPrefs.DeleteKey("product_type");
        PlayerPrefs.DeleteKey("product_setting_id");
        PlayerPrefs.Save();
    }
    
    /// <summary>
    /// Reports the failure, clears the saved order and releases the blocker.
    /// </summary>
    private void OnTransactionFailed(JSONNode jsonResult)
    {
        if (failCB != null)
        {
            failCB();
        }

        RemovePlayPreTransactionKey();

        DisableBlock();
    }

    /// <summary>
    /// Builds the expected reward list from local mall settings for analytics, then claims the
    /// transaction and calls successCB when the claim completes.
    /// </summary>
    private void OnTransactionSucceeded(JSONNode jsonResult)
    {
        // The transaction id is read from the COID field of the result.
        string transactionId = (string) jsonResult["COID"];
        Debug.Log("Payment success");
        
        List<RewardData> rewards = new List<RewardData>();
  
        // Item ids missing from the settings dictionaries leave the gem value unset or the reward
        // list empty; the analytics event is still sent.
        if (paidedItem is PayGems)
        {
            RewardData gem = new RewardData();
            gem.RewardType = RewardType.Gem;
            if(ServerSettingManager.Instance.dict_MallItemSetting.ContainsKey(paidedItem.id))
                gem.Value = ServerSettingManager.Instance.dict_MallItemSetting[paidedItem.id].gems;
            rewards.Add(gem);
        }
        else if (paidedItem is PayPack)
        {
            if (ServerSettingManager.Instance.dict_MallPackageSetting.ContainsKey(paidedItem.id))
                rewards = ServerSettingManager.Instance.dict_MallPackageSetting[paidedItem.id].rewards;
        }
        else if (paidedItem is PayPeriodPack)
        {
            if (ServerSettingManager.Instance.dict_MallPeriodPackageSetting.ContainsKey(paidedItem.id))
                rewards = ServerSettingManager.Instance.dict_MallPeriodPackageSetting[paidedItem.id].rewards;
        }
        else if (paidedItem is PaySubscribe)
        {
            if (ServerSettingManager.Instance.dict_MallSubscribeSetting.ContainsKey(paidedItem.id))
                rewards = ServerSettingManager.Instance.dict_MallSubscribeSetting[paidedItem.id].bonusReward;
        }
        
        UserActivityStream.Instance.PurchaseFinish(MainGameController.RunningGame.playerInfo.progressionLevel, paidedItem.name, paidedItem.productId , paidedItem.price, "completed", rewards);
       

        // UniRx runs the collection coroutine, and exceptions thrown by successCB are logged so
        // they do not end the stream.
        CollectTransaction(transactionId).ToObservable().DoOnCompleted(() =>
        {
            try
            {
                if (successCB != null)
                {
                    successCB(jsonResult);
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }).Subscribe();
        // These steps run immediately and do not wait for the claim to finish.
        RemovePlayPreTransactionKey();
        DisableBlock();
        Utility.hideHalfLoadingIndicator();
    }
    
    /// <summary>
    /// Parses a JSON result string and routes it by its RCODE field.
    /// </summary>
    void getSdkMessage(string str)
    {
        var node = JSON.Parse(str);
        var rcode = node["RCODE"];
        // Only the code "0000" counts as success; any other value, including a missing one, goes
        // to the failure path.
        if (rcode.Value != null && rcode.Value.Equals("0000"))
        {
            if (paidedItem != null)
            {
                OnTransactionSucceeded(node);
            }
            
            
        }
        else
        {
            if (paidedItem != null)
            {
                OnTransactionFailed(node);
            }
        }
    
    }
}
