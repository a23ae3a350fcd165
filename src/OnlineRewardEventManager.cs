/*
 * Models rewards earned for time spent online and tracks progress through each event's steps.
 * OnlineRewardEventSetting is parsed from event JSON: a time slot, durations per step in minutes,
 * and reward lists keyed by string. OnlineRewardManager keeps an OnlineEventStatus per event id.
 * SetOnlineDuration replaces all of them, and OnGetCliamReward updates one after a claim.
 * GetNextRewardTime combines a setting with its status to find when the next step unlocks. Claims
 * are sent through ChatSocket, and granted currencies are added to the running player before the
 * nav bar and the main page buttons refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;

public struct OnlineRewardEventSetting:IStructWithKey{
    public string event_id;
    public PlayerData.Timeslot timeSlot;
    public Dictionary<string,RewardData[]> reward_list;
    public int[] step_id_list;
    public int[] duration_list;

    public OnlineRewardEventSetting(SimpleJSON.JSONNode json){
        event_id = json["event_id"];

        timeSlot = new PlayerData.Timeslot(json["timeslot_detail"]);

        // Each key of reward_list maps to an array of RewardData, one per child node.
        reward_list = json["reward_list"].JSONDict.ToDictionary( kvp => kvp.Key, kvp => kvp.Value.AsArray.Childs.Select(r => new RewardData(r)).ToArray());

        step_id_list = json["step_id_list"].AsArray.Childs.Select(x => x.AsInt).ToArray();
        // The values are minutes, indexed by the count of completed steps.
        duration_list = json["duration"].AsArray.Childs.Select(x => x.AsInt).ToArray();
    }

    #region IStructWithKey implementation
    public string GenKey()
    {
        return event_id;
    }
    #endregion
}

public struct OnlineEventStatus{
    public int completedStep;
    public string eventId;
    public DateTime serverTime;
    public int onlineSeconds;

    public OnlineEventStatus(string eventId){
        this.eventId = eventId;
        this.completedStep = 0;
        this.onlineSeconds = 0;
        this.serverTime = GameTime.Instance.ServerTimeUTC;
        // Trims milliseconds so the timestamp is in whole seconds.
        serverTime = serverTime.AddMilliseconds(-serverTime.Millisecond);
    }

    public OnlineEventStatus(string eventId,int step){
        this.eventId = eventId;
        this.completedStep = step;
        this.onlineSeconds = 0;
        this.serverTime = GameTime.Instance.ServerTimeUTC;
        serverTime = serverTime.AddMilliseconds(-serverTime.Millisecond);
    }

    public OnlineEventStatus(SimpleJSON.JSONNode json){
        completedStep = json["completed_step"].AsInt;
        eventId = json["event_id"].Value;
        onlineSeconds = json["online_duration"].AsInt;
        // serverTime is not read from the JSON. It records when this status was parsed, and that
        // moment is the origin GetNextRewardTime counts from.
        serverTime = GameTime.Instance.ServerTimeUTC;
        serverTime = serverTime.AddMilliseconds(-serverTime.Millisecond);
    }

	public override string ToString ()
	{
		return string.Format ("[OnlineEventStatus: completedStep={0}, eventId={1}, onlineSeconds={2}, serverTime={3}]", completedStep, eventId, onlineSeconds, serverTime);
	}

}

public static class OnlineRewardEventHelper{
    public static bool IsEventActive(this OnlineRewardEventSetting info){
		return info.timeSlot.inTime();
    }

    public static DateTime GetNextRewardTime(this OnlineRewardEventSetting info){
        OnlineEventStatus st = OnlineRewardManager.instance.GetEventStatus(info.event_id);
        // Example: completedStep 1, durations [5,10,30], onlineSeconds 120, serverTime 12:00:00
        // gives 12:00:00 + 10 min − 2 min = 12:08:00. When all steps are done, it returns the
        // current server time.
        if(st.completedStep < info.duration_list.Length){
            TimeSpan duration = TimeSpan.FromMinutes( info.duration_list[st.completedStep] );
            TimeSpan onlineDuration = TimeSpan.FromSeconds( st.onlineSeconds );

            return st.serverTime + duration - onlineDuration;
        }else{
            return GameTime.Instance.ServerTimeUTC;
        }
    }
}



public class OnlineRewardManager{

    private static OnlineRewardManager _instance;
    /// <summary>
    /// A plain object that is created lazily on first access and is not a scene component.
    /// </summary>
    public static OnlineRewardManager instance{
        get{
            if(_instance == null){
                _instance = new OnlineRewardManager();
            }
            return _instance;
        }
    }

    public void ClaimOnlineReward(string eventId,int step){
        ChatSocket.Instance.ClaimOnlineBonus(eventId, step);
    }

    public void OnGetCliamReward(string eventId,int step,RewardData[] rewardList){
        Utility.ShowRewardListPopup (rewardList);
        // Only Gem, AP, Coins and Gold are added here. Other types appear only in the popup.
        foreach (var r in rewardList) {
            if (r.RewardType == RewardType.Gem) {
                MainGameController.RunningGame.playerInfo.GemsAmount += r.Value;
            }
            if (r.RewardType == RewardType.AP) {
                MainGameController.RunningGame.playerInfo.APAmount += r.Value;
            }
            if (r.RewardType == RewardType.Coins) {
                MainGameController.RunningGame.playerInfo.CoinsAmount += r.Value;
            }
			if(r.RewardType == RewardType.Gold){
				MainGameController.RunningGame.playerInfo.Gold.Value += r.Value;
			}
		}

        // The fresh status has zero online seconds stamped now, so the next step's timer restarts
        // from the claim.
        eventStatusMap[eventId] = new OnlineEventStatus(eventId,step);
        NavBar.Instance.navTopBar.Refresh();
        MainPageController.instance.UpdateOnlineRewardBtns();
    }


    private Dictionary<string,OnlineEventStatus> eventStatusMap = new Dictionary<string, OnlineEventStatus>();

    public void SetOnlineDuration(OnlineEventStatus[] eventStatus){
        // Events missing from the array are dropped. ToDictionary throws if two statuses share an
        // id.
        eventStatusMap = eventStatus.ToDictionary( x => x.eventId );
        MainPageController.instance.UpdateOnlineRewardBtns();
    }

    public OnlineEventStatus GetEventStatus(string eventId){
        // For an unknown id, the default is step 0 stamped with the current time. It is never
        // stored, so every call gets a new timestamp.
        OnlineEventStatus rtv = new OnlineEventStatus(eventId);//default
        if (eventStatusMap.ContainsKey (eventId)) {
            return eventStatusMap [eventId];
        }
        return rtv;
    }

    public OnlineRewardManager(){

    }
}
