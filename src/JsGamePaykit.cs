/*
 * Runs a purchase from start to reward. LetsGo opens the server transaction through the base
 * PayKit. For cash items it also saves the pending transaction in PlayerPrefs and opens the SDK
 * payment screen. When the app regains focus, DoClaimTransaction fetches uncollected records and
 * runs CollectTransaction on each, which collects on the server, shows rewards and lifts the input
 * blocker. getSdkMessage sends SDK result strings to OnTransactionSucceeded or
 * OnTransactionFailed, and Restore replays a stored transaction after a restart. The caller's
 * callbacks and the paid item are shared fields that the latest LetsGo overwrites, so only one
 * purchase can be tracked at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JsGame.Sdk.Unity;
using SimpleJSON;
using UniRx;
using UnityEngine;
using JsGame.Sdk;

public class JsGamePaykit : PayKit {
    private static JsGamePaykit _instance = null;
    /// <summary>
    /// Static loader and setting provider, used only to look up gem and month-card icon paths for
    /// cash purchases.
    /// </summary>
    private static Selvotro.StreamingLoaderAbstract streamLoader = new Selvotro.RENVIBEXStreamingLoader();
    private static Selvotro.RENVIBEXStreamingSettingProviderAbstract settingProvider =
        new Selvotro.RENVIBEXStreamingSettingProvider(streamLoader);

    /// <summary>
    /// These callbacks are stored, not just passed along, because the focus claim and the SDK
    /// result handlers run long after LetsGo returns and must still reach the caller.
    /// </summary>
    private Action failCB;
    private Action<JSONNode> successCB;
    /// <summary>
    /// Set by LetsGo; getSdkMessage ignores SDK results while this is null, and
    /// OnTransactionSucceeded builds rewards from its concrete type.
    /// </summary>
    private Payable paidedItem;
    private string currentTransactionId;
    private Action<AndroidPaymentCallbackInfo> OnJsGamePurchaseSuccess;
    private Action<AndroidPaymentErrorMsg> OnJsGamePurchaseFail;
    
    /// <summary>
    /// Lazily creates a root GameObject named PayKit carrying this component on first access, so
    /// callers never need one placed in a scene; the setter lets another instance replace it.
    /// </summary>
    public new static JsGamePaykit Instance {
        get {
            if (_instance == null) {
                GameObject go = new GameObject("PayKit");
                go.transform.parent = null;
                _instance = go.AddComponent<JsGamePaykit>();
            }

            return _instance;
        }
        set { _instance = value; }
    }
    
    /// <summary>
    /// NavBar may not exist yet, so the blocker is toggled only when it does; both helpers are
    /// no-ops otherwise.
    /// </summary>
    public void EnableBlock(){
        if(NavBar.Instance != null){
            NavBar.Instance.EnableBlocker();
        }
    }
    
    public void DisableBlock(){
        if(NavBar.Instance != null){
            NavBar.Instance.DisableBlocker();
        }
    }
    
    /// <summary>
    /// Posts the collection request and yields until a callback clears wait, so the coroutine ends
    /// only after the server has answered. restoreFinish runs once a non-retry response arrives,
    /// before any reward popup.
    /// </summary>
    public override IEnumerator CollectTransaction(string transactionId, Action restoreFinish = null, bool showSuccessAlert = true) {
        Utility.showLoadingIndicator();

        var paras = new Hashtable();
        paras.Add("transaction_id", transactionId);
        paras.Add("purchase_type", "jsgame");
        

        var wait = true;
        
        // If transaction is not sync, it will return need retry
        var needRetry = true;

        // maxRetry is decremented before each request, so starting at 1 the body sends exactly one
        // request; a retry answer then costs one extra 2-second wait before the loop exits.
        var maxRetry = 1;
        // 同步需要時間
        var delayRetry = new WaitForSeconds(2f);
        JSONNode node = null;
        while (needRetry && maxRetry > 0) {
            maxRetry--;
            wait = true;
            var getCollectTransResult = new APIRequest(APIPath.CollectTransaction, NetworkHandler.HTTP_METHOD_POST, paras);
            getCollectTransResult.dontShowDataOutOfSync = true;
            APIRequester.Instance.SendAPIRequestWithResponse(
                getCollectTransResult,
                (response) => {
                    // 資料還沒有 sync
                    needRetry = response["retry"] != null &&
                                response["retry"].Value.Equals("1");
                    // A response with retry equal to "1" skips everything here, including
                    // restoreFinish and the popups.
                    if (!needRetry) {
                        node = needRetry ? null : response;
                        wait = false;
                        if (restoreFinish != null) {
                            restoreFinish();
                        }
                        
                        if (showSuccessAlert) {
                            Debug.LogFormat("Reward reponse: {0}", response.ToString());
                            if (response["rewards"] != null) {
                                // SimpleJSON's AsArray gives null for a non-array node, so a
                                // single reward object is wrapped into a one-element list instead.
                                if (response["rewards"].AsArray != null	) {
                                    Utility.ShowRewardListPopup(response["rewards"].AsArray.Childs
                                        .Select(x => new RewardData(x)).ToArray());
                                } else {
                                    Utility.ShowRewardListPopup(new []{new RewardData(response["rewards"])});
                                }
                            } else {
                                Utility.ShowAlertMessageBox(Localization.Get("notice"),
                                    Localization.Get("purchaseSuccess"));
                            }
                        }
                    }
                },
                (www, apiError) => {
                    // A failed request ends the loop outright by zeroing maxRetry.
                    node = null;
                    wait = false;
                    maxRetry = 0;
                },
                modifyResponse => {
                    wait = false;
                }
            );

            // Polls once per frame, since the request callbacks are the only thing that can clear
            // wait.
            while (wait) {
                yield return null;
            }

            if (needRetry) {
                yield return delayRetry;
            }
        }
        // Waiting for the end of the frame before unblocking lets popups opened above appear
        // first.
        Utility.hideHalfLoadingIndicator();
        yield return new WaitForEndOfFrame();
        DisableBlock();
    }

    IEnumerator DelayHideLoadingIndicator(float sec)
    {
        yield return new WaitForSeconds(sec);
        Utility.hideHalfLoadingIndicator();
        DisableBlock();
    }

    #region Android third part function
    /// <summary>
    /// Asks the server for every uncollected transaction rather than only the current one, so
    /// earlier purchases left pending are collected too.
    /// </summary>
    void DoClaimTransaction(JSONNode trascationResponse) {
        Utility.showLoadingIndicator();
        var getCollectTransResult = new APIRequest(APIPath.GetUncollectedRecord, NetworkHandler.HTTP_METHOD_GET);
        APIRequester.Instance.SendAPIRequestWithResponse(getCollectTransResult, responce => {
            Utility.hideHalfLoadingIndicator();
            DisableBlock();
            if (responce["transactionIdList"] != null && responce["transactionIdList"].Count > 0) {
                for (var i = 0; i < responce["transactionIdList"].Count; i++) {
                    // Each collection's restoreFinish refreshes player info and passes the whole
                    // list response to successCB, so successCB can fire once per listed
                    // transaction.
                    StartCoroutine(CollectTransaction(responce["transactionIdList"][i].Value, () => {
                        MainGameController.RunningGame.playerInfo.OnUpdateInfo();
                        if (successCB != null) {
                            successCB(responce);
                        }
                    }));
                }
                if (failCB != null) {
                    failCB();
                }
            } else {
                if (failCB != null) {
                    failCB();
                }
                MainGameController.RunningGame.playerInfo.OnUpdateInfo();
            }
        }, (www, error) => {
            if (failCB != null) {
                failCB();
            }
            Utility.hideHalfLoadingIndicator();
            MainGameController.RunningGame.playerInfo.OnUpdateInfo();
        });
    }
    
    
    /// <summary>
    /// Stores the callbacks and item in fields first, because the SDK listener and the focus
    /// subscription read them later; the blocker stays up for cash items until a claim or failure
    /// path removes it.
    /// </summary>
    protected override IEnumerator LetsGo<T>(T item, Action<JSONNode> success, Action fail = null) {
        failCB = fail;
        successCB = success;
        paidedItem = item;
        currentTransactionId = null;
        EnableBlock();
        Utility.showLoadingIndicator();
        
        // base.LetsGo sends the server request and calls the first lambda with its response on
        // success or the second on failure.
        yield return StartCoroutine(base.LetsGo(item,
            createResponse => {
                if (item.isPayCash) {
                    var transactionId = createResponse["transaction_id"].Value;
                    
                    currentTransactionId = transactionId;
                    // The transaction id, product type and item id are saved so Restore can find
                    // an unfinished purchase if the game is killed during payment.
                    PlayerPrefs.SetString("transaction_id", transactionId);

                    // 0: subscription, 1: collection, 2: package, 3: IOS cash, 4: item, 5: class subscription (無線權限卡), 6: period package (定期禮包)
                    var transactionType = 1; // gift
                    if (item is PayPack) {
                        transactionType = 2;
                    } else if (item is PaySubscribe) {
                        transactionType = 5;
                    } else if (item is PayPeriodPack) {
                        transactionType = 6;
                    }

                    PlayerPrefs.SetInt("product_type", transactionType);
                    PlayerPrefs.SetInt("product_setting_id", item.id);
                    PlayerPrefs.Save();

                    var iconPath = item.iconPath;
                    string iconUrl = null;
                    // Skips empty or literal "null" paths; a leading slash is dropped before
                    // joining, so "/img/a.png" becomes dlUrl + "img/a.png".
                    if (!string.IsNullOrEmpty(item.iconPath) && item.iconPath != "null" ) {
                        if(item.iconPath.StartsWith("/"))
                        {
                            iconUrl = AssetsDownloader.dlUrl + item.iconPath.Remove(0, 1);
                        }else
                        {
                            iconUrl = AssetsDownloader.dlUrl + item.iconPath;
                        }
                    }
                    
                    Debug.LogFormat("Item: {0}, {1}, {2}", item.name,
                        item.price, item.id);

                    // Gem and subscription purchases replace the item icon URL with one taken from
                    // settingProvider.
                    if (item.API.Equals("mall/purchase_gem")) {
                        if (settingProvider != null) {
                            iconUrl = AssetsDownloader.dlUrl + settingProvider.GetGemImgPath(item.id.ToString());
                        }
                    } else if (item.API.Equals("mall/subscribe")) {
                        if (settingProvider != null)
                        {
                            iconUrl = AssetsDownloader.dlUrl + settingProvider.GetMonthCardImgPath(item.id.ToString());
                        }                   
                    }
                   
                    Debug.Log(item.price);
                    Debug.Log("pay: " + item.name + ", price: " + item.price);
                    
                    // The SDK success callback only shows a toast; the reward comes from the
                    // focus-triggered claim below.
                    OnJsGamePurchaseSuccess = (info) =>
                    {
                        JsGameUnitySDK.Instance.ToastMesssage("充值金额数"+info.money+" 消息提示："+info.msg);
                    };
                    // On SDK failure it reports to the caller, unblocks, refreshes player info and
                    // hides the loader.
                    OnJsGamePurchaseFail = (rs)=>
                    {
                        JsGameUnitySDK.Instance.ToastMesssage("充值失败：code:" + rs.code + "  ErrorMsg:" + rs.msg+"  预充值的金额："+rs.money);

                        if (failCB != null)
                        {
                            failCB();
                        }

                        DisableBlock();
                        MainGameController.RunningGame.playerInfo.OnUpdateInfo();
                        Utility.hideHalfLoadingIndicator();
                    };
                    // The price passes through Converter.TransCurrency before it reaches the SDK
                    // as a string.
                    string game_price = Converter.TransCurrency(item.price.ToString()).ToString();
                    // A missing ServerId is sent as "-1".
                    string server_id = PlayerPrefs.GetInt("ServerId", -1).ToString();
                    JsGameUnitySDK.Instance.ShowPay(MainGameController.RunningGame.playerInfo.UserID, game_price, server_id, item.name, item.desc, transactionId, new AndroidOnPaymentListener(OnJsGamePurchaseSuccess, OnJsGamePurchaseFail));

                    // Leaving the SDK screen brings focus back; the first focus-true event claims
                    // the transaction and disposes the group, so later focus changes do nothing.
                    var disposeGroup = new CompositeDisposable();
                    Observable
                        .EveryApplicationFocus()
                        .Subscribe(focus => {
                            if (focus) {
                                Debug.Log("Do claim transction");
                                DoClaimTransaction(createResponse);
                                disposeGroup.Dispose();
                            }
                        })
                        .AddTo(disposeGroup);
                } else {
                    // Non-cash purchases are already complete after the server call, so success
                    // fires at once and no SDK screen opens.
                    if (success != null) {
                        success(createResponse);
                    }
                    
                    if (showPopup) {
                        Utility.ShowAlertMessageBox(Localization.Get("notice"), Localization.Get("purchaseSuccess"));
                    }
                    Utility.hideHalfLoadingIndicator();
                }
            }, () => {
                // Server creation failure calls fail and unblocks immediately.
                if (fail != null) {
                    fail();
                }

                DisableBlock();
                Utility.hideHalfLoadingIndicator();
            }
        ));

        // Cash purchases keep the blocker until a claim or SDK result clears it.
        if (!item.isPayCash) DisableBlock();
    }
    #endregion

    // 重啟遊戲restore ios 才會用到這個
    public override void Restore(Action restoreCallBack, Action restoreFinish) {
        // restoreItem is read after base.Restore has run, which decides which branch is taken.
        base.Restore(restoreCallBack, restoreFinish);

        Action completeRestore = () => {
            RemovePlayPreTransactionKey();
            restoreCallBack();
        };

        // With nothing to restore, the stored keys are cleared and restoreCallBack runs at once.
        if (restoreItem == null) {
            completeRestore();
        } else {
            // The transaction id is read when CollectTransaction is called, so deleting the keys
            // on the next line does not affect the running collection.
            MainThreadExecutor.instance.StartCoroutine(CollectTransaction(PlayerPrefs.GetString("transaction_id"), restoreFinish));
            RemovePlayPreTransactionKey();
        }
    }
    
    /// <summary>
    /// Clears all three pending-purchase keys together so Restore never sees a partial record.
    /// </summary>
    void RemovePlayPreTransactionKey() {
        PlayerPrefs.DeleteKey("transaction_id");
        PlayerPrefs.DeleteKey("product_type");
        PlayerPrefs.DeleteKey("product_setting_id");
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Reports failure and drops the stored pending purchase.
    /// </summary>
    private void OnTransactionFailed(JSONNode jsonResult) {
        if (failCB != null) {
            failCB();
        }

        RemovePlayPreTransactionKey();
        DisableBlock();
    }
    
    /// <summary>
    /// Builds the reward list from local server settings by the paid item's type; an id missing
    /// from its dictionary leaves an empty list, or a gem entry with no value.
    /// </summary>
    private void OnTransactionSucceeded(JSONNode jsonResult) {
        // COID from the SDK message is used as the transaction id for collection.
        var sdkTransactionID = (string) jsonResult["COID"];
        Debug.Log("Payment success");
        List<RewardData> rewards = new List<RewardData>();

        if (paidedItem is PayGems) {
            var rewardData = new RewardData {
                RewardType = RewardType.Gem
            };

            if (ServerSettingManager.Instance.dict_MallItemSetting.ContainsKey(paidedItem.id)) {
                rewardData.Value = ServerSettingManager.Instance.dict_MallItemSetting[paidedItem.id].gems;
            }

            rewards.Add(rewardData);
        } else if (paidedItem is PayPack) {
            if (ServerSettingManager.Instance.dict_MallPackageSetting.ContainsKey(paidedItem.id)) {
                rewards = ServerSettingManager.Instance.dict_MallPackageSetting[paidedItem.id].rewards;
            }
        } else if (paidedItem is PayPeriodPack) {
            if (ServerSettingManager.Instance.dict_MallPeriodPackageSetting.ContainsKey(paidedItem.id)) {
                rewards = ServerSettingManager.Instance.dict_MallPeriodPackageSetting[paidedItem.id].rewards;
            }
        } else if (paidedItem is PaySubscribe) {
            if (ServerSettingManager.Instance.dict_MallSubscribeSetting.ContainsKey(paidedItem.id)) {
                rewards = ServerSettingManager.Instance.dict_MallSubscribeSetting[paidedItem.id].bonusReward;
            }
        }

        // The analytics event is sent before collection, using the locally derived rewards rather
        // than the server's.
        UserActivityStream.Instance.PurchaseFinish(
            MainGameController.RunningGame.playerInfo.progressionLevel,
            paidedItem.name,
            paidedItem.productId, (float)paidedItem.price, "completed",
            rewards);

        // Subscribing starts CollectTransaction through UniRx; successCB runs only after it
        // completes, and any exception it throws is logged instead of breaking the stream.
        ObservableExtensions.Subscribe(Observable
            .ToObservable(CollectTransaction(sdkTransactionID, null, true)).DoOnCompleted(()=>{
                try{
                    if(successCB != null){
                        successCB(jsonResult);
                    }
                }catch(Exception e){
                    Debug.LogError(e);
                }
            }));
        
        // These run immediately, without waiting for the collection above.
        RemovePlayPreTransactionKey();
        DisableBlock();
        Utility.hideHalfLoadingIndicator();
    }

    // jsgame android 獲取sdk的消息通知
    private void getSdkMessage(string str){
        // Parses the SDK message as JSON; only an RCODE of exactly "0000" counts as success, and
        // any other or missing code goes to the failure branch.
        JSONNode sdkMessage = SimpleJSON.JSON.Parse(str);
        string PayStatus = sdkMessage["RCODE"].Value;

        if (!string.IsNullOrEmpty(PayStatus) && PayStatus.Equals("0000"))
        {
            if (paidedItem != null)
            {
                OnTransactionSucceeded(sdkMessage);
            }
        }
        else if (paidedItem != null)
        {
            OnTransactionFailed(sdkMessage);
        }
    }
}
