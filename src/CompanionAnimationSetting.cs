/*
 * Holds one companion animation entry read from a JSON node. It turns the one-based episode and
 * sub-episode numbers into a flat button index and an animation name, and defines the lock states
 * an animation can be in.
 */
using GameDataEditor;
using SimpleJSON;
using UnityEngine;

public struct CompanionAnimationSetting
{
	public int episodeId;
	public int episodeSubId;
	public string frontendName;
	public int storyId;
	public int unlock_criteria_1;
	public int unlock_criteria_2;
	public int unlock_criteria_3;
	public int unlock_criteria_4;
	public CompanionAnimationSetting(JSONNode data)
	{
		this.episodeId = data["ep_id"].AsInt;
		this.episodeSubId = data["ep_sub_id"].AsInt;
		this.frontendName = (string)data["frontend_name"];
		this.storyId = data["story_id"].AsInt;
		this.unlock_criteria_1 = data["unlock_criteria_1"].AsInt;
		this.unlock_criteria_2 = data["unlock_criteria_2"].AsInt;
		this.unlock_criteria_3 = data["unlock_criteria_3"].AsInt;
		this.unlock_criteria_4 = data["unlock_criteria_4"].AsInt;
	}

	/// <summary>
	/// Treats each episode as a block of three buttons with one-based ids, so episode 2, sub 3
	/// gives (2-1)*3+(3-1)=5.
	/// </summary>
	public int ToBtnIndex()
	{
		int numOfAnimation = 3;
		return (this.episodeId - 1) * numOfAnimation + (this.episodeSubId - 1);
	}

	public CompanionAnimationName AnimationName
	{
		get
		{
			// Sub ids 2 to 4 map to their own names; 1 and any other value fall back to
			// animation01.
			switch (this.episodeSubId)
			{
			case 2:
				return CompanionAnimationName.animation02;
			case 3:
				return CompanionAnimationName.animation03;
			case 4:
				return CompanionAnimationName.animation04;
			default:
				return CompanionAnimationName.animation01;
			}
		}
	}

	public enum AnimationStatus
	{
		Locked,
		Unlocked,
		Collected,
		/// <summary>
		/// Collectable shares the underlying value of Unlocked, so the two compare equal and a
		/// switch cannot list both as cases.
		/// </summary>
		Collectable = Unlocked
	}
}
