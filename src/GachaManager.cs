/*
 * Keeps a lazily created singleton that holds one guarantee record per machine id, each created
 * the first time it is looked up. Draw responses, claim responses and bulk lists update these
 * records. Each point is a ReactiveProperty, so banner subscriptions react to changes.
 * ClaimGuaranteeReward wraps a callback API call in a Subject that it returns as an observable.
 */
using System.Collections.Generic;
using UniRx;
using SimpleJSON;
using System.Linq;
using System;
using System.Collections;

public class GachaManager
{
    static private GachaManager _instance;
    static public GachaManager Instance 
    {
        get 
        {
            if (_instance == null)
            {
                _instance = new GachaManager ();
            }
            return _instance;
        }
    }
    private Dictionary<int, GachaGuaranteeRecord> guaranteeRecord = new Dictionary<int, GachaGuaranteeRecord>();

    public void resetRecord()
    {
        guaranteeRecord.Clear();
    }

    /// <summary>
    /// Never returns null: an unknown id gets a new record with point 0, so subscribers that attach
    /// before any data arrives still see later updates.
    /// </summary>
    public GachaGuaranteeRecord GetRecordOf(int machineId)
    {
        if (!guaranteeRecord.ContainsKey(machineId))
        {
            guaranteeRecord.Add(machineId, new GachaGuaranteeRecord(machineId));
        }
        return guaranteeRecord[machineId];
    }

    /// <summary>
    /// On success the record is updated before the rewards are emitted; on failure the observable
    /// ends with a "Fail Claim" error.
    /// </summary>
    public IObservable<RewardData[]> ClaimGuaranteeReward(int machineId)
    {
        var promise = new Subject<RewardData[]>();
        Hashtable param = new Hashtable ();
        param.Add ("id", machineId);

        APIRequest.APICall(APIPath.ClaimGuaranteeReward,NetworkHandler.HTTP_METHOD_POST, param,
            (response) =>
            {
                if (response["guarantee_record"] != null)
                {
                    GetRecordOf(machineId).Update(response["guarantee_record"]);
                }

                promise.OnNext(response["reward_list"].AsArray.Childs.Select(x => new RewardData(x)).ToArray());
                promise.OnCompleted();
            },
            () => {
                promise.OnError(new Exception("Fail Claim"));
                promise.OnCompleted();
            });

        return promise.AsObservable();
    }

    /// <summary>
    /// Keys are parsed as machine ids; an entry whose key is not numeric, or whose update throws,
    /// is skipped by the empty catch.
    /// </summary>
    public void UpdateGuaranteeRecord(JSONNode data)
    {
        foreach (var kv in data["guarantee_record_list"].JSONDict)
        {
            try
            {
                int machineId = int.Parse(kv.Key);
                GetRecordOf(machineId).Update(kv.Value);
            }
            catch (Exception)
            {
            }
        }
    }
}


public class GachaGuaranteeRecord
{
    public int poolId;
    public ReactiveProperty<int> point;
    public ReactiveProperty<int> drawCount;

    public GachaGuaranteeRecord(int poolId)
    {
        this.poolId = poolId;
        this.point = new ReactiveProperty<int>();
        this.drawCount = new ReactiveProperty<int>();
    }

    /// <summary>
    /// Both constructors start drawCount at 0; this one reads pool_id and point from the JSON.
    /// </summary>
    public GachaGuaranteeRecord(JSONNode data)
    {
        this.poolId = data["pool_id"].AsInt;
        this.point = new ReactiveProperty<int>(data["point"].AsInt);
        this.drawCount = new ReactiveProperty<int>();
    }

    /// <summary>
    /// Only point is refreshed, and drawCount is left unchanged.
    /// </summary>
    public void Update(JSONNode data)
    {
        this.point.Value = data["point"].AsInt;
    }
}
