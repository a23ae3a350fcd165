/*
 * Keeps the player's daily, achievement and event quests in step with the server and tracks, per
 * quest type, whether a reward is waiting. Fetch calls fill the quest dictionaries on the running
 * game's player info and recompute a flag in m_NotificationList, then raise UpdateNotification so
 * listeners can redraw badges. Claim calls post to the server, add event-currency rewards to the
 * local shop points and run the caller's success action. A callback then plays feedback, refreshes
 * data and raises OnClaimRewardSuccss. Most calls show a loading indicator first and hide it from
 * the success or failure path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using UnityEngine;

public class ManagerQuest
{
    public ClaimRewardSuccessDelegate OnClaimRewardSuccss;
    public UpdateNotifiationDelegate UpdateNotification;
    public Action UpdateActivity;

    /// <summary>
    /// One flag per quest type, indexed by the enum value. All start false, and a flag becomes true
    /// when a completed but unclaimed reward is found for that type.
    /// </summary>
    private List<bool> m_NotificationList;
    private readonly string SERVER_DATA_KEY_DAILY = "daily_mission";
    private readonly string SERVER_DATA_KEY_ACHIEVEMENT = "achievement";
    private readonly string SERVER_DATA_KEY_EVENT = "event_achievement";
    /// <summary>
    /// GetServerDataKey indexes this list by quest type enum value, so its order must line up with
    /// QuestSetting.QuestType.
    /// </summary>
    private List<string> m_ServerDataKeyList;

    public ManagerQuest()
    {
        m_ServerDataKeyList = new List<string>
        {
            SERVER_DATA_KEY_DAILY, SERVER_DATA_KEY_EVENT, SERVER_DATA_KEY_ACHIEVEMENT,
        };

        m_NotificationList = new List<bool>();
        // Sized to MaxType so any type index below it is valid.
        for (int i = 0; i < (int) QuestSetting.QuestType.MaxType; i++)
        {
            m_NotificationList.Add(false);
        }
    }

    /// <summary>
    /// Returns the manager held by the running game, so it depends on
    /// MainGameController.RunningGame being set.
    /// </summary>
    public static ManagerQuest Instance
    {
        get { return MainGameController.RunningGame.QuestManager; }
    }

    /// <summary>
    /// Only Daily and Achievement map to dictionaries. Other types, or a null playerInfo, give
    /// null, which callers use to skip that type.
    /// </summary>
    Dictionary<int, QuestData> GetQuestList(QuestSetting.QuestType type)
    {
        Dictionary<int, QuestData> dict = null;
        var playerInfo = MainGameController.RunningGame.playerInfo;
        if (playerInfo != null)
        {
            switch (type)
            {
                case QuestSetting.QuestType.Daily:
                    dict = playerInfo.DailyQuestList;
                    break;
                case QuestSetting.QuestType.Achievement:
                    dict = playerInfo.AchievementList;
                    break;
            }
        }

        return dict;
    }

    string GetServerDataKey(QuestSetting.QuestType type)
    {
        // Throws ArgumentOutOfRangeException when the type's value is not below the list's count
        // of three.
        return m_ServerDataKeyList[(int) type];
    }


    /// <summary>
    /// 判断是否有未领取的任务
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public bool HasTypeNotification(QuestSetting.QuestType type)
    {
        // Reads the cached flag only; unlike HasNotification it does not check the reward-system
        // blocker.
        return m_NotificationList[(int) type];
    }


    /// <summary>
    /// 判断是否有未领取的任务
    /// </summary>
    /// <returns></returns>
    public bool HasNotification()
    {
        var lockDict = MainGameController.RunningGame.dict_blockSysGuide;
        // A missing blocker dictionary counts as nothing to show. A blocked reward system hides
        // all badges whatever the flags say.
        if (lockDict == null)
        {
            return false;
        }

        if (lockDict.ContainsKey(GameSystemBlocker.BlockedSystemType.RewardSystem))
        {
            return false;
        }

        foreach (var has in m_NotificationList)
        {
            if (has)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// 获取任务列表
    /// </summary>
    /// <param name="questType"></param>
    /// <returns></returns>
    public List<QuestData> GetQuestData(QuestSetting.QuestType questType)
    {
        // Builds a new list on each call; types other than Daily and Achievement give an empty
        // list. Unlike GetQuestList, playerInfo is not checked for null here.
        var questDataList = new List<QuestData>();
        switch (questType)
        {
            case QuestSetting.QuestType.Daily:
                foreach (var item in MainGameController.RunningGame.playerInfo.DailyQuestList)
                {
                    questDataList.Add(item.Value);
                }

                break;
            case QuestSetting.QuestType.Achievement:
                foreach (var item in MainGameController.RunningGame.playerInfo.AchievementList)
                {
                    questDataList.Add(item.Value);
                }

                break;
        }

        return questDataList;
    }

    /// <summary>
    /// 从服务器获取任务数据
    /// </summary>
    public void RefreshQuestData()
    {
        // The four requests start without waiting on each other. Achievement and daily responses
        // both go to RefreshQuestDataCallback, which reads whichever type keys the response
        // carries.
        APIRequest.APICall(
            APIPath.AchievementData,
            NetworkHandler.HTTP_METHOD_GET,
            null,
            RefreshQuestDataCallback,
            Utility.hideHalfLoadingIndicator,
            10f,
            true,
            false,
            false);

        APIRequest.APICall(
            APIPath.DailyQuestData,
            NetworkHandler.HTTP_METHOD_GET,
            null,
            RefreshQuestDataCallback,
            Utility.hideHalfLoadingIndicator,
            10f,
            true,
            false,
            false);

        UpdateEventQuestData();

        UpdateDailyQuestActivity();
    }
    
    //新增从地图进入任务时提示登入中的提示
    public IEnumerator RefreshQuestDataProcess()
    {
        
        // Each request is followed by a yield on APIRequester.WaitAPIFinish before the next one is
        // sent. The indicator is shown again before each request because every callback path hides
        // it.
        Utility.showLoadingIndicator(false, 0.5f);
        APIRequest.APICall(
            APIPath.AchievementData,
            NetworkHandler.HTTP_METHOD_GET,
            null,
            RefreshQuestDataCallback,
            Utility.hideHalfLoadingIndicator,
            10f,
            false,
            false,
            false);
        
        yield return APIRequester.WaitAPIFinish();

        
        Utility.showLoadingIndicator(false, 0.5f);
        APIRequest.APICall(
            APIPath.DailyQuestData,
            NetworkHandler.HTTP_METHOD_GET,
            null,
            RefreshQuestDataCallback,
            Utility.hideHalfLoadingIndicator,
            10f,
            false,
            false,
            false);
        
        yield return APIRequester.WaitAPIFinish();

        
        Utility.showLoadingIndicator(false, 0.5f);
        UpdateEventQuestData();
        
        yield return APIRequester.WaitAPIFinish();

        
        Utility.showLoadingIndicator(false, 0.5f);
        UpdateDailyQuestActivity();

        yield return APIRequester.WaitAPIFinish();

        Utility.hideHalfLoadingIndicator();
    }

    /// <summary>
    /// 领取任务奖励
    /// </summary>
    /// <param name="quest"></param>
    public void ClaimQuest(QuestData quest, Action successCallback)
    {
        Utility.showLoadingIndicator(false, 0.5f);
        var requestHashTable = new Hashtable();

        // The server identifies the reward by the quest's SettingID.
        requestHashTable.Add("reward_id", quest.SettingID);
        APIRequest.APICall(
            APIPath.ClaimQuestReward,
            NetworkHandler.HTTP_METHOD_POST,
            requestHashTable,
            (response) =>
            {
                // Event currency is added locally only for point ids the shop already tracks;
                // other ids are skipped, not added.
                var eventShopData = MainGameController.RunningGame.userEventShopData;
                if (eventShopData != null)
                {
                    foreach (var rewardData in quest.RewardList)
                    {
                        if (rewardData.RewardType == RewardType.EventCurrecny)
                        {
                            if (eventShopData.eventPoints.ContainsKey(rewardData.AssetId))
                            {
                                eventShopData.eventPoints[rewardData.AssetId] += rewardData.Value;
                            }
                        }
                    }
                }

                // The caller's action runs before ClaimQuestCallback, so at that moment the flags
                // and activity score are not yet updated.
                successCallback();
                ClaimQuestCallback(quest, response);
            },
            () =>
            {
                // The failure path clears the claim-in-progress flag; the success path here does
                // not touch it.
                MissionMainPage.isClaimProcess = false;
                Utility.hideHalfLoadingIndicator();
            });
    }

    /// <summary>
    /// 领取任务奖励
    /// </summary>
    /// <param name="questType"></param>
    public void ClaimAllQuest(int questType, Action<JSONNode> successCallback)
    {
        // Only types 0 and 1 are accepted; any other value returns without a request or a
        // callback.
        if (questType != 0 && questType != 1)
        {
            return;
        }

        // Set before the request; only the failure path here clears it.
        MissionMainPage.isClaimProcess = true;

        Hashtable requestHashTable = new Hashtable();
        requestHashTable.Add("reward_type", questType);
        Utility.showLoadingIndicator(false, 0.5f);
        APIRequest.APICall(
            APIPath.ClaimAllQuestRewardByType,
            NetworkHandler.HTTP_METHOD_POST,
            requestHashTable,
            (response) =>
            {
                Utility.hideHalfLoadingIndicator();
                // The raw response goes to the caller; local quest lists and flags are not
                // refreshed here.
                successCallback(response);
            },
            () =>
            {
                MissionMainPage.isClaimProcess = false;
                Utility.hideHalfLoadingIndicator();
            });
    }

    /// <summary>
    /// callBack may be null. When it is given, it runs only after the response has replaced
    /// dailyQuestActivityData and the Daily flag has been recomputed.
    /// </summary>
    public void UpdateDailyQuestActivity(Action callBack = null)
    {
        Utility.showLoadingIndicator(false, 0.5f);
        APIRequest.APICall(
            APIPath.GetDailyQuestActivityReward,
            NetworkHandler.HTTP_METHOD_GET,
            null,
            (node) =>
            {
                RefreshDailyQuestActivityDataCallback(node);
                if (callBack != null)
                {
                    callBack();
                }
            },
            Utility.hideHalfLoadingIndicator,
            10f,
            true,
            false,
            false);
    }

    /// <summary>
    /// 获取任务数据
    /// </summary>
    public void UpdateEventQuestData(Action callBack = null)
    {
        Utility.showLoadingIndicator(false, 0.5f);
        APIRequest.APICall(
            APIPath.EventQuestData,
            NetworkHandler.HTTP_METHOD_GET,
            null,
            (node) =>
            {
                // The event list is rebuilt and its flag recomputed before callBack runs.
                // ClaimEventQuest relies on this to show feedback after fresh data.
                RefreshEventQuestDataCallback(node);
                if (callBack != null)
                {
                    callBack();
                }
            },
            Utility.hideHalfLoadingIndicator,
            10f,
            true,
            true,
            false);
    }

    /// <summary>
    /// 处理活动任务数据
    /// </summary>
    /// <param name="responseNode"></param>
    private void RefreshEventQuestDataCallback(JSONNode responseNode)
    {
        bool hasComplete = false;
        // The list is replaced, not merged, so quests absent from this response disappear locally.
        MainGameController.RunningGame.playerInfo.EventQuestList = new Dictionary<int, EventQuestData>();

        foreach (var item in responseNode["quest_list"].JSONDict)
        {
            // Keys go through int.Parse, so a non-numeric key throws and leaves the list only
            // partly rebuilt.
            int key = int.Parse(item.Key);
            MainGameController.RunningGame.playerInfo.EventQuestList[key] = new EventQuestData(item.Value);

            //活动类型, 0是主页，目前让TB与活动的提示互通，但活动完成不会影响TB, 所以人物选择时做了过滤
            foreach (var questDict in ServerSettingManager.Instance.dict_EventQuestSettings.Values.ToList())
            {
                foreach (var questSetting in questDict.Values.Where(x => x.eventId == 0).ToList())
                {
                    if (questSetting.Status == QuestStatus.Completed)
                    {
                        hasComplete = true;
                        break;
                    }
                }

                if (hasComplete)
                {
                    break;
                }
            }
        }

        m_NotificationList[(int) QuestSetting.QuestType.EventQuest] = hasComplete;

        if (UpdateNotification != null)
        {
            UpdateNotification();
        }
    }

    /// <summary>
    /// 领取活动任务奖励
    /// </summary>
    public void ClaimEventQuest(EventQuestSetting quest, Action successCallback)
    {
        Utility.showLoadingIndicator(false, 0.5f);
        var requestHashTable = new Hashtable();
        // Event quests are sent by setting id as quest_id, while normal quests send SettingID as
        // reward_id.
        requestHashTable.Add("quest_id", quest.id);
        APIRequest.APICall(
            APIPath.ClaimEventQuest,
            NetworkHandler.HTTP_METHOD_POST,
            requestHashTable,
            (response) =>
            {
                var eventShopData = MainGameController.RunningGame.userEventShopData;
                if (eventShopData != null)
                {
                    foreach (var rewardData in quest.rewardList)
                    {
                        if (rewardData.RewardType == RewardType.EventCurrecny)
                        {
                            if (eventShopData.eventPoints.ContainsKey(rewardData.AssetId))
                            {
                                eventShopData.eventPoints[rewardData.AssetId] += rewardData.Value;
                            }
                        }
                    }
                }

                successCallback();
                // Feedback waits until the event list has been fetched again, so the event flag
                // already reflects the claim when OnClaimRewardSuccss fires.
                UpdateEventQuestData(() => { ClaimEventQuestCallback(quest, response); });
            },
            () =>
            {
                MissionMainPage.isClaimProcess = false;
                // A failed claim still refetches event quests so the local list matches the
                // server.
                UpdateEventQuestData();
                Utility.hideHalfLoadingIndicator();
            });
    }

    private void ClaimEventQuestCallback(EventQuestSetting quest, JSONNode responseNode)
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.func_achievement_reach);
        PopupAlert.ShowAlertMessage(Localization.Get("popup_collect_success"), 1.5f, "FFFFFFFF", 10002);
        UserActivityStream.Instance.GetMissionReward(quest);

        if (OnClaimRewardSuccss != null)
        {
            // Event quests add no activity points, so listeners receive 0.
            OnClaimRewardSuccss(0);
        }

        Utility.hideHalfLoadingIndicator();
    }
    

    private void RefreshQuestDataCallback(JSONNode responseNode)
    {
        // Outside the main scene the response is ignored: no dictionary or flag changes and no
        // notification is raised.
        if (MainSceneController.Instance == null)
        {
            return;
        }

        // Walks every type, but GetQuestList returns null for types without a dictionary, so only
        // Daily and Achievement change. A type whose key is missing from the response keeps its
        // old flag.
        for (int index = (int) QuestSetting.QuestType.Daily; index < (int) QuestSetting.QuestType.MaxType; index++)
        {
            string serverKey = GetServerDataKey((QuestSetting.QuestType) index);
            Dictionary<int, QuestData> dict = GetQuestList((QuestSetting.QuestType) index);
            bool hasNotification = false;
            if (dict != null && responseNode[serverKey] != null)
            {
                foreach (JSONNode node in responseNode[serverKey].AsArray)
                {
                    int key = node["group_id"].AsInt;
                    // Known group ids are updated in place and new ones added; groups missing from
                    // the response stay as they were.
                    if (dict.ContainsKey(key))
                    {
                        dict[key].ModifyQuestData(node);
                    }
                    else
                    {
                        dict[key] = new QuestData(node);
                    }

                    if (dict[key].Status == QuestStatus.Completed)
                    {
                        hasNotification = true;
                    }
                }

                var dailyQuestData = MainGameController.RunningGame.dailyQuestActivityData;
                if (index == (int) QuestSetting.QuestType.Daily && dailyQuestData != null)
                {
                    foreach (var dailyQuestActivitySetting in ServerSettingManager.Instance.dailyQuestActivitySettingList)
                    {
                        // Stage claims are a bit mask in which bit id-1 marks setting id as
                        // claimed. Example: claimedStage 5 (binary 101) with id 2 shifts by 1 to
                        // binary 10, and 10 & 1 is 0, so a reached target counts as claimable.
                        // With id 3 it shifts by 2 to 1, already claimed.
                        if (dailyQuestData.currentScore >= dailyQuestActivitySetting.targetScore &&
                            ((dailyQuestData.claimedStage >> (dailyQuestActivitySetting.id - 1)) & 1) != 1)
                        {
                            hasNotification = true;
                            break;
                        }
                    }
                }

                m_NotificationList[index] = hasNotification;
            }
        }

        if (UpdateNotification != null)
        {
            UpdateNotification();
        }
    }

    private void ClaimQuestCallback(QuestData quest, JSONNode responseNode)
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.func_achievement_reach);
        PopupAlert.ShowAlertMessage(Localization.Get("popup_collect_success"), 1.5f, "FFFFFFFF", 10002);
        // The claim response is parsed like a fetch response, so it must carry the same type keys.
        // Flags are updated here before the activity score is raised.
        RefreshQuestDataCallback(responseNode);
        UserActivityStream.Instance.GetMissionReward(quest.SettingData);

        // Adds the quest's Activity points to the local score instead of refetching; the same
        // value goes to OnClaimRewardSuccss.
        RefreshDailyQuestActivityDataCallback(quest.SettingData.Activity);
        if (OnClaimRewardSuccss != null)
        {
            OnClaimRewardSuccss(quest.SettingData.Activity);
        }

        Utility.hideHalfLoadingIndicator();
    }

    private void RefreshDailyQuestActivityDataCallback(int addPoint)
    {
        // Precondition: dailyQuestActivityData must already have been set by an earlier fetch.
        MainGameController.RunningGame.dailyQuestActivityData.currentScore += addPoint;

        DailyQuestNotificationUpdate();
    }


    private void RefreshDailyQuestActivityDataCallback(JSONNode responseNode)
    {
        // Replaces the whole activity data with the user_daily_activity node of the response.
        MainGameController.RunningGame.dailyQuestActivityData = new DailyQuestActivityData(responseNode["user_daily_activity"]);

        DailyQuestNotificationUpdate();
    }

    private void DailyQuestNotificationUpdate()
    {
        // UpdateActivity is raised first, so listeners see the new score before the Daily flag is
        // recomputed.
        if (UpdateActivity != null)
        {
            UpdateActivity();
        }

        string serverKey = GetServerDataKey(QuestSetting.QuestType.Daily);
        Dictionary<int, QuestData> dict = GetQuestList(QuestSetting.QuestType.Daily);
        bool hasNotification = false;
        if (dict != null)
        {
            // Rescans the whole local Daily dictionary, so the flag clears once no completed quest
            // or claimable stage remains.
            foreach (var questData in dict.Values)
            {
                if (questData.Status == QuestStatus.Completed)
                {
                    hasNotification = true;
                }
            }

            var dailyQuestData = MainGameController.RunningGame.dailyQuestActivityData;
            if (dailyQuestData != null)
            {
                foreach (var dailyQuestActivitySetting in ServerSettingManager.Instance.dailyQuestActivitySettingList)
                {
                    if (dailyQuestData.currentScore >= dailyQuestActivitySetting.targetScore &&
                        ((dailyQuestData.claimedStage >> (dailyQuestActivitySetting.id - 1)) & 1) != 1)
                    {
                        hasNotification = true;
                        break;
                    }
                }
            }

            // Left unchanged when playerInfo has no Daily dictionary.
            m_NotificationList[(int) QuestSetting.QuestType.Daily] = hasNotification;
        }

        if (UpdateNotification != null)
        {
            UpdateNotification();
        }

        // Both overloads end here, so this hides the indicator for the fetch in
        // UpdateDailyQuestActivity and for the claim path.
        Utility.hideHalfLoadingIndicator();
    }

    /// <summary>
    /// addPoint is the activity points a claim added: the quest's Activity for normal quests, 0 for
    /// event quests.
    /// </summary>
    public delegate void ClaimRewardSuccessDelegate(int addPoint);

    public delegate void UpdateNotifiationDelegate();
}
