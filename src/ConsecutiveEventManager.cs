/*
 * Drives the consecutive event quests from a client-side record store. Two coroutines talk to the
 * server: ClaimQuestReward posts a claim and merges the returned records, and QueryUserProgress
 * replaces every record with the server's copy. Each coroutine waits on a flag that both the
 * success and failure callbacks clear, then hides the loading indicators. The extension methods
 * read the event, quest and record stores directly, so their answers reflect whatever the last
 * coroutine stored. A quest with no record counts as Normal with zero progress.
 */
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class ConsecutiveEventManager
{
	public static IEnumerator ClaimQuestReward(string eventId, string questId, System.Action<bool> onClaimFinish)
	{
		yield return null;

		bool wait = true;
		bool claimSuccess = false;

		var request = new Hashtable();
		request["event_id"] = eventId;
		request["quest_id"] = questId;

		_ = APIRequest.APICall(APIPath.ClaimConsecutiveQuestReward, NetworkHandler.HTTP_METHOD_POST, request,
			delegate (JSONNode response)
			{
				var rewards = response["rewards"].AsArray.Childs.Select(x => new RewardData(x)).ToArray();
				Utility.ShowRewardListPopup(rewards);

				// event_quest_record is a two-level object, and SelectMany flattens its inner
				// values so that each one becomes a single record.
				InfoManagerOf<UserConsecutiveEventRecord>.instance.AddOrUpdate(
					response["event_quest_record"].JSONDict.SelectMany(
						kvp => kvp.Value.JSONDict.Select(
							kvp2 => new UserConsecutiveEventRecord(kvp2.Value)
						)
					)
				);
				wait = false;
				claimSuccess = true;
			}, delegate
			{
				// On failure claimSuccess stays false, so the callback receives false and no
				// record is added or updated.
				wait = false;
			});
		while (wait)
		{
			yield return null;
		}

		Utility.showLoadingIndicator(false);

		onClaimFinish(claimSuccess);

		Utility.hideHalfLoadingIndicator();
	}

	public static IEnumerator QueryUserProgress()
	{
		bool wait = true;
		_ = APIRequest.APICall(
			"consecutive-event/user-record",
			NetworkHandler.HTTP_METHOD_GET,
			null,
			delegate (JSONNode response)
			{
				// Because the store is cleared before the check, a response without
				// event_quest_record leaves no records at all, while a failed request keeps the
				// old ones.
				InfoManagerOf<UserConsecutiveEventRecord>.instance.Clear();
				if (response["event_quest_record"] != null)
				{
					InfoManagerOf<UserConsecutiveEventRecord>.instance.AddOrUpdate(
						response["event_quest_record"].JSONDict.SelectMany(
							kvp => kvp.Value.JSONDict.Select(
								kvp2 => new UserConsecutiveEventRecord(kvp2.Value)
							)
						)
					);
				}
				wait = false;
			},
			delegate
			{
				wait = false;
			});

		while (wait)
		{
			yield return null;
		}

		Utility.hideHalfLoadingIndicator();
	}

	public static ConsecutiveEventSetting getCurrentEvent()
	{
		return InfoManagerOf<ConsecutiveEventSetting>.instance.InfoMap.Values.FirstOrDefault(x => x.timeSlot.inTime());
	}

	public static List<ConsecutiveEventQuestSetting> getQuestList(this ConsecutiveEventSetting eventInfo)
	{
		// An event with an empty id yields an empty list instead of matching quests whose eventId
		// is also empty.
		if (!string.IsNullOrEmpty(eventInfo.id))
		{
			return InfoManagerOf<ConsecutiveEventQuestSetting>.instance.InfoMap.Values.Where(x => x.eventId == eventInfo.id).ToList();
		}
		return new List<ConsecutiveEventQuestSetting>();
	}

	public static EventQuestStatus getQuestStatus(this ConsecutiveEventQuestSetting info)
	{
		if (InfoManagerOf<UserConsecutiveEventRecord>.instance.InfoMap.TryGetValue(info.GenKey(), out var record))
		{
			return record.questStatus;
		}
		return EventQuestStatus.Normal;
	}

	public static int getDailyTopupQuestProgress(this ConsecutiveEventSetting info)
	{
		// Counts DailyTopup quests that are Completed or Collected; with three such quests in
		// Completed, Collected and Normal, the result is 2.
		return info.getQuestList().Where(x => x.questType == ConsecutiveEventQuestType.DailyTopup).Count(x => x.getQuestStatus() == EventQuestStatus.Collected || x.getQuestStatus() == EventQuestStatus.Completed);
	}

	public static bool isFinishPurchaseToday(this ConsecutiveEventSetting info)
	{
		// Each DailyTopup quest gives the date of its last count update once its status is above
		// Normal, else yesterday's local date, and the latest of these must reach today's server
		// date. Max throws when the event has no DailyTopup quest.
		var date = info.getQuestList().Where(x => x.questType == ConsecutiveEventQuestType.DailyTopup).Select(
			x => {
				var record = InfoManagerOf<UserConsecutiveEventRecord>.instance.Get(x.GenKey());
				if (record.questStatus > EventQuestStatus.Normal)
				{
					return record.lastCountUpdateTime.Date;
				}
				else
				{
					return DateTime.Now.Date.AddDays(-1);
				}
			}
		).Max();
		return date >= GameTime.Instance.ServerTime.Date;
	}

	public static int getProgressCount(this ConsecutiveEventQuestSetting info)
	{
		if (InfoManagerOf<UserConsecutiveEventRecord>.instance.InfoMap.TryGetValue(info.GenKey(), out var record))
		{
			return record.count;
		}
		return 0;
	}

	public static ConsecutiveEventQuestSetting getQuest(string eventId, string questId)
	{
		return InfoManagerOf<ConsecutiveEventQuestSetting>.instance.Get(ConsecutiveEventQuestSetting.makeKey(eventId, questId));
	}
}
