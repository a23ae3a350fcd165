/*
 * Returns the first quest event of the given type whose time slot is now open, or the default
 * struct, with id 0, when none is open.
 */
using System.Linq;
using SimpleJSON;
using UnityEngine;

public static class EventQuestManager
{
	public static QuestEventSetting Next(QuestEventType eventType)
	{
		return (from x in InfoManagerOf<QuestEventSetting>.instance.InfoMap.Values
			where x.timeSlot.inTime() && x.eventType == eventType
			select x).FirstOrDefault();
	}
}
