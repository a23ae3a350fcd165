/*
 * Quest event definition read from a JSON node and keyed by its id as a string through GenKey.
 * event_type is cast straight to QuestEventType, so a number with no named member is kept as it
 * is.
 */
using SimpleJSON;

public struct QuestEventSetting : IStructWithKey
{
	public int id;

	public PlayerData.Timeslot timeSlot;

	public string bannerUrl;

	public string backgroundUrl;

	public QuestEventType eventType;

	public string currencyId;

	public QuestEventSetting(JSONNode node)
	{
		id = node["id"].AsInt;
		timeSlot = new PlayerData.Timeslot(node["timeslot_detail"]);
		bannerUrl = (string)node["banner_url"];
		backgroundUrl = (string)node["background_url"];
		eventType = (QuestEventType)node["event_type"].AsInt;
		currencyId = node["game_currency_id"].Value;
	}

	public string GenKey()
	{
		return id.ToString();
	}
}
