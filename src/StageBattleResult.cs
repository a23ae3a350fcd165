/*
 * Carries one stage battle's outcome as a value type, handed whole to
 * UserActivityStream.BattleResult and from there to OnBattleResult subscribers.
 */
using System.Collections.Generic;

public struct StageBattleResult
{
	public string chapterId;

	public string stageId;

	public string stageName;

	public string stageDifficulty;

	public string stageType;

	public List<string> petIds;

	public int reviveTimes;

	public int reviveGems;

	public int apConsume;

	public bool isWin;

	public int failAttempts;

	public int stars;

	public List<RewardData> items;

	public int goldObtain;

	/// <summary>
	/// Null strings become "" and null lists become new empty lists, so readers need no null
	/// checks; a default(StageBattleResult) skips this constructor and leaves those fields null.
	/// </summary>
	public StageBattleResult(string chapterId, string stageId, string stageName, string stageDifficulty, string stageType, List<string> petIds, int reviveTimes, int reviveGems, int apConsume, bool isWin, int failAttempts, int stars, List<RewardData> items, int goldObtain)
	{
		this.chapterId = chapterId ?? "";
		this.stageId = stageId ?? "";
		this.stageName = stageName ?? "";
		this.stageDifficulty = stageDifficulty ?? "";
		this.stageType = stageType ?? "";
		this.petIds = petIds ?? new List<string>();
		this.reviveTimes = reviveTimes;
		this.reviveGems = reviveGems;
		this.apConsume = apConsume;
		this.isWin = isWin;
		this.failAttempts = failAttempts;
		this.stars = stars;
		this.items = items ?? new List<RewardData>();
		this.goldObtain = goldObtain;
	}
}
