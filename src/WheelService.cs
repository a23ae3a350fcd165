/*
 * Wraps the wheel event's server calls as UniRx observables. Each method puts its request
 * parameters in a Hashtable, calls APIRequest.APICall, and pushes one value or an error into a
 * Subject before completing it. Purchase records are cached per wheel in
 * WheelEventManager.Instance.UserPurchaseRecord, so only the first query for a wheel reaches the
 * server. QueryUserRecord also writes its result into WheelEventHelper's record for that type,
 * while PurchaseToken and Spin only return what they parse.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;

public class WheelService
{
    private static WheelService _instance;

    public static WheelService instance
    {
        get
        {
            // The shared instance is created on first access and reused by every later call.
            if (_instance == null)
            {
                _instance = new WheelService();
            }

            return _instance;
        }
    }

    public UniRx.IObservable<Dictionary<string, int>> QueryUserPurchaseRecord(string wheelId)
    {
        var promise = new Subject<Dictionary<string, int>>();
        Hashtable data = new Hashtable();
        data.Add("wheel_id", wheelId);


        // A cached wheel is answered after a 0.1 second timer instead of at once. A Subject does
        // not replay values, so emitting synchronously would fire before the caller could
        // subscribe to the returned observable.
        if (WheelEventManager.Instance.UserPurchaseRecord.ContainsKey(wheelId))
        {
            Observable.Timer(TimeSpan.FromSeconds(0.1f)).Subscribe(r =>
            {
                promise.OnNext(WheelEventManager.Instance.UserPurchaseRecord[wheelId]);
                promise.OnCompleted();
            });
        }
        else
        {
            // An empty entry with count 0 is seeded before the request. The lookup in the success
            // callback then finds the wheel key even when the response has no user_shop_record. A
            // second query made while this one is pending takes the cached path and gets that
            // empty entry.
            WheelEventManager.Instance.UpdatePurchaseRecord(wheelId, "", 0);
            APIRequest.APICall(APIPath.WheelPurchaseRecrod,
                NetworkHandler.HTTP_METHOD_GET,
                data,
                response =>
                {
                    if (response["user_shop_record"] != null)
                    {
                        // Each shop record is stored under its setting_id with its purchase_count
                        // as an int.
                        foreach (var item in response["user_shop_record"].JSONDict)
                        {
                            WheelEventManager.Instance.UpdatePurchaseRecord(wheelId,
                                item.Value["setting_id"],
                                item.Value["purchase_count"].AsInt);

                        }
                    }
                    promise.OnNext(WheelEventManager.Instance.UserPurchaseRecord[wheelId]);
                    promise.OnCompleted();
                },
                () =>
                {
                    promise.OnError(new Exception("Query wheel record fail"));
                    promise.OnCompleted();
                });
        }


        return promise.AsObservable<Dictionary<string, int>>();
    }


    public UniRx.IObservable<UserWheelData> QueryUserRecord(WheelType wheelType)
    {
        var promise = new Subject<UserWheelData>();
        Hashtable data = new Hashtable();
        data.Add("type", (int)wheelType);
        APIRequest.APICall(APIPath.QueryUserWheelRecord,
            NetworkHandler.HTTP_METHOD_GET, 
            data,
            response =>
            {
                UserWheelData rData = new UserWheelData(response["user_record"]);
                // The shared per-type record is updated before the subscriber is notified, so code
                // reading WheelEventHelper during OnNext already sees the new data.
                WheelEventHelper.GetUserRecord(wheelType).Update(rData);
                promise.OnNext(rData);
                promise.OnCompleted();
            }, 
            () =>
            {
                promise.OnError(new Exception("Query wheel record fail"));
                promise.OnCompleted();
            }
            );

        return promise.AsObservable<UserWheelData>();
    }

    public UniRx.IObservable<UserWheelData> PurchaseToken(WheelType wheelType, int amount, int cost)
    {
        var promise = new Subject<UserWheelData>();
        Hashtable data = new Hashtable();
        data.Add("type", (int)wheelType);
        data.Add("amount", amount);
        data.Add("cost", cost);
        APIRequest.APICall(APIPath.PurchaseWheelToken,
            NetworkHandler.HTTP_METHOD_POST,
            data,
            response =>
            {
                // This result is not written into WheelEventHelper's record, so the caller has to
                // apply it.
                promise.OnNext(new UserWheelData(response["user_record"]));
                promise.OnCompleted();
            },
            () =>
            {
                promise.OnError(new Exception("Purchase Wheel Token Fail!"));
                promise.OnCompleted();
            }
            );

        return promise.AsObservable<UserWheelData>();
    }

    public UniRx.IObservable<SpinResult> Spin(bool isMulti, int eventId, int cost)
    {
        Hashtable data = new Hashtable();
        data.Add("id", eventId);
        data.Add("cost", cost);
        // The server expects the multi flag as an integer, 1 or 0, not a boolean.
        data.Add("multi", isMulti ? 1 : 0);
        var promise = new Subject<SpinResult>();
        APIRequest.APICall(APIPath.SpinWheel,
            NetworkHandler.HTTP_METHOD_POST,
            data,
            response =>
            {
                promise.OnNext(new SpinResult(response));
                promise.OnCompleted();
            },
            () =>
            {
                promise.OnError(new Exception("Spin Error"));
                promise.OnCompleted();
            },
            10,
            false,
            false,
            false,
            () =>
            {
                // This extra callback reports a separate error whose message is "Data Update".
                // Subscribers can tell it apart from the plain "Spin Error" failure by that
                // message.
                promise.OnError(new Exception("Data Update"));
                promise.OnCompleted();
            });
        return promise.AsObservable<SpinResult>();
    }
    public UniRx.IObservable<SpinResult> MockSpin(string eventId, int amount)
    {
        var promise = new Subject<SpinResult>();

        // After a two-second delay, it emits default(SpinResult) and then completes, without
        // contacting the server.
        Observable.Timer(TimeSpan.FromSeconds(2d)).Subscribe(x =>
        {
            promise.OnNext(default(SpinResult));
            promise.OnCompleted();
        });

        return promise.AsObservable<SpinResult>();
    }
}
