/*
 * Holds one loyalty level's base and next-level thresholds and its max skill level from JSON. The
 * static GenKey lets callers build the same key from a bare level, so level 3 gives "3".
 */
using GameDataEditor;
using MessageID;
using Newtonsoft.Json;
using SimpleJSON;

public struct CompanionLoyaltySetting : IStructWithKey
{
	public int level;
	public int requiredLoyalty;
	public int nextLevelRequired;
	public int maxSkillLevel;

	public CompanionLoyaltySetting(JSONNode data)
	{
		this.level = data["level"].AsInt;
		this.requiredLoyalty = data["base_loyalty"].AsInt;
		this.nextLevelRequired = data["next_need"].AsInt;
		this.maxSkillLevel = data["max_skill_level"].AsInt;
	}

	public string GenKey()
	{
		return CompanionLoyaltySetting.GenKey(this.level);
	}

	public static string GenKey(int level)
	{
		return level.ToString();
	}
}
