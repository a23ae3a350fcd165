/*
 * Holds one training slot's item, loyalty and skill point rewards and audio, read from JSON with
 * t_id stored as the slot number.
 */
using GameDataEditor;
using MessageID;
using Newtonsoft.Json;
using SimpleJSON;
using UnityEngine;

public struct CompanionTrainingSetting
{
	public string itemId;
	public int loyaltyReward;
	public int skillPointReward;
	public int slot;
	public string audio;

	public CompanionTrainingSetting(JSONNode data)
	{
		this.itemId = (string)data["item_id"];
		this.loyaltyReward = data["loyalty_reward"].AsInt;
		this.skillPointReward = data["skill_point_reward"].AsInt;
		this.slot = data["t_id"].AsInt;
		this.audio = data["audio"].Value;
	}
}
