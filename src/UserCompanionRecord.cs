/*
 * Keeps one companion's user state from server JSON in reactive properties so subscribers see
 * changes. The constructor builds each property, and Update writes new values into those same
 * properties, so subscriptions made after construction keep receiving changes.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using SimpleJSON;
using UniRx;

public class UserCompanionRecord
{
	public string id;
	public ReactiveProperty<int> level;
	public ReactiveProperty<int> loyalty;
	public ReactiveProperty<int> skillPoint;
	public ReactiveProperty<Dictionary<string, int>> skillLevels;
	/// <summary>
	/// Maps a numeric key parsed from JSON to a name-to-int table; it stays null until some JSON
	/// includes animation_status.
	/// </summary>
	public ReactiveProperty<Dictionary<int, Dictionary<string, int>>> animationStatus;

	public UserCompanionRecord(JSONNode json)
	{
		this.id = (string)json["c_id"];
		this.level = new ReactiveProperty<int>(json["level"].AsInt);
		this.loyalty = new ReactiveProperty<int>(json["loyalty"].AsInt);
		this.skillPoint = new ReactiveProperty<int>(json["skill_point"].AsInt);
		// skill_level becomes a skill key to level dictionary; Update replaces the whole
		// dictionary, so subscribers are notified on replacement, not on per-entry edits.
		Dictionary<string, int> value = json["skill_level"].JSONDict.ToDictionary((KeyValuePair<string, JSONNode> kvp) => kvp.Key, (KeyValuePair<string, JSONNode> kvp) => kvp.Value.AsInt);
		this.skillLevels = new ReactiveProperty<Dictionary<string, int>>(value);
		if (json["animation_status"] != null)
		{
			Dictionary<int, Dictionary<string, int>> dictionary = new Dictionary<int, Dictionary<string, int>>();
			foreach (KeyValuePair<string, JSONNode> keyValuePair in json["animation_status"].JSONDict)
			{
				Dictionary<string, int> value2 = keyValuePair.Value.JSONDict.ToDictionary((KeyValuePair<string, JSONNode> kvp) => kvp.Key, (KeyValuePair<string, JSONNode> kvp) => kvp.Value.AsInt);
				int id;
				// Keys that do not parse as int are skipped, so "2" is kept as 2 and "x" is
				// dropped.
				if (int.TryParse(keyValuePair.Key, out id))
				{
					dictionary.Add(id, value2);
				}
			}
			this.animationStatus = new ReactiveProperty<Dictionary<int, Dictionary<string, int>>>(dictionary);
		}
	}

	/// <summary>
	/// Expects the same JSON shape as the constructor; level, loyalty and skill point notify only
	/// when the new value differs, as ReactiveProperty skips equal values.
	/// </summary>
	public void Update(JSONNode json)
	{
		this.level.Value = json["level"].AsInt;
		this.loyalty.Value = json["loyalty"].AsInt;
		this.skillPoint.Value = json["skill_point"].AsInt;
		Dictionary<string, int> value = json["skill_level"].JSONDict.ToDictionary((KeyValuePair<string, JSONNode> kvp) => kvp.Key, (KeyValuePair<string, JSONNode> kvp) => kvp.Value.AsInt);
		this.skillLevels.Value = value;
		// A response without animation_status leaves the previous table in place instead of
		// clearing it.
		if (json["animation_status"] != null)
		{
			Dictionary<int, Dictionary<string, int>> dictionary = new Dictionary<int, Dictionary<string, int>>();
			foreach (KeyValuePair<string, JSONNode> keyValuePair in json["animation_status"].JSONDict)
			{
				Dictionary<string, int> value2 = keyValuePair.Value.JSONDict.ToDictionary((KeyValuePair<string, JSONNode> kvp) => kvp.Key, (KeyValuePair<string, JSONNode> kvp) => kvp.Value.AsInt);
				int id;
				if (int.TryParse(keyValuePair.Key, out id))
				{
					dictionary.Add(id, value2);
				}
			}
			// The property is created on first arrival, because the constructor leaves it null
			// when its JSON lacked animation_status.
			if (this.animationStatus == null)
			{
				this.animationStatus = new ReactiveProperty<Dictionary<int, Dictionary<string, int>>>(dictionary);
			}
			else
			{
				this.animationStatus.Value = dictionary;
			}
		}
	}
}
