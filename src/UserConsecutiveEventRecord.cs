/*
 * Builds one user quest record from JSON, keyed like its quest setting so that lookups by setting
 * find it; the setting must already be loaded because the constructor reads its targetScore.
 */
using System;

using SimpleJSON;

public struct UserConsecutiveEventRecord : IStructWithKey
{
	public string eventId;
	public string questId;
	
	public int count;
	public EventQuestStatus questStatus;
	public DateTime lastCountUpdateTime;

	public UserConsecutiveEventRecord (JSONNode node)
	{
		this.eventId = node["event_id"];
		this.questId = node["quest_id"];
		this.count = node["count"].AsInt;

		var quest = ConsecutiveEventManager.getQuest(this.eventId, this.questId);

		this.questStatus = (EventQuestStatus)node["status"].AsInt;
		this.lastCountUpdateTime = DateTime.Parse(node["last_count_update_time"]);

		// A Normal record whose count has reached the target, for example 5 of 5, is treated as
		// Completed.
		if (this.questStatus == EventQuestStatus.Normal && this.count >= quest.targetScore)
		{
			this.questStatus = EventQuestStatus.Completed;
		}
	}

	public string GenKey()
	{
		return ConsecutiveEventQuestSetting.makeKey(this.eventId, this.questId);
	}
}
