/*
 * Extension that collects every event quest setting, across all inner dictionaries, whose eventId
 * matches this event's id into a new list, which is empty if none match.
 */
using System.Collections.Generic;
using System.Linq;

public static class QuestEventHelper
{
	public static List<EventQuestSetting> GetQuestList(this QuestEventSetting eventInfo)
	{
		return ServerSettingManager.Instance.dict_EventQuestSettings.SelectMany((KeyValuePair<int, Dictionary<int, EventQuestSetting>> x) => from v in x.Value
			where v.Value.eventId == eventInfo.id
			select v.Value).ToList();
	}
}
