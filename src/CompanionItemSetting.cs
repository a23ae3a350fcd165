/*
 * Holds the loyalty and skill point rewards given for one companion item, read from JSON and keyed
 * by the item id through GenKey.
 */
using GameDataEditor;
using MessageID;
using Newtonsoft.Json;
using SimpleJSON;

public struct CompanionItemSetting : IStructWithKey
{
	public string id;
	public int loyaltyReward;
	public int skillPoinReward;

	public CompanionItemSetting(JSONNode data)
	{
		this.id = (string)data["item_id"];
		this.loyaltyReward = data["loyalty_reward"].AsInt;
		this.skillPoinReward = data["skill_point_reward"].AsInt;
	}

	public string GenKey()
	{
		return this.id;
	}
}
