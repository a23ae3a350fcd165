/*
 * Turns server JSON into the sign-in event definition shown by the popup, and into the player's
 * sign-in record used to decide whether today can be claimed. Each field is copied only when its
 * key exists and its text is not the literal "null"; otherwise the field keeps its initializer.
 * After a claim, the popup rewrites the record's count string and updateTime, and canSign compares
 * updateTime to the server clock.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class SignInEventData
{
	public enum SignInType { liberty, constraint }

	public string ID = null;
	public string name = null;
	public string description = null;
	public string finalRewardDescription = null;
	public string imageParh = null;
	public SignInType signInType;
	public System.DateTime starTime;
	public System.DateTime endTime;
	public string signInGroup;

	public List<RewardData> finalRewards = new List<RewardData>();
	public List<List<RewardData>> normalRewards = new List<List<RewardData>>();
	/// <summary>
	/// Stays -1 when the event data has no loop value.
	/// </summary>
	public int loop = -1;

	public List<string> beforeNormalReward = new List<string>();
	public List<string> beforeFinalReward = new List<string>();
	public List<string> afterReward = new List<string>();

	public SignInEventData(SimpleJSON.JSONNode dataNode = null)
	{
		if(dataNode != null)
		{
			SimpleJSON.JSONNode info;

			info = dataNode["id"];
			if (info != null && info.Value.Equals("null") == false)
			{
				ID = info.Value;
			}

			info = dataNode["name"];
			if (info != null && info.Value.Equals("null") == false)
			{
				name = info.Value;
			}

			info = dataNode["description"];
			if (info != null && info.Value.Equals("null") == false)
			{
				description = info.Value;
			}

			info = dataNode["final_description"];
			if (info != null && info.Value.Equals("null") == false)
			{
				finalRewardDescription = info.Value;
			}

			info = dataNode["img_path"];
			if (info != null && info.Value.Equals("null") == false)
			{
				imageParh = info.Value;
			}

			info = dataNode["skippable"];
			if (info != null && info.Value.Equals("null") == false)
			{
				// skippable is an integer cast to SignInType: 0 gives liberty and 1 gives
				// constraint.
				signInType = (SignInType)info.AsInt;
			}

			info = dataNode["group_id"];
			if (info != null && info.Value.Equals("null") == false)
			{
				signInGroup = info.Value;
			}

			info = dataNode["start_time"];
			if (info != null && info.Value.Equals("null") == false)
			{
				// Convert.ToDateTime throws a FormatException on text it cannot parse, unlike the
				// TryParse fallback used in SignInRecord.
				starTime = System.Convert.ToDateTime(info.Value);
			}

			info = dataNode["expiry_time"];
			if (info != null && info.Value.Equals("null") == false)
			{
				endTime = System.Convert.ToDateTime(info.Value);
			}

			info = dataNode["loop"];
			if (info != null && info.Value.Equals("null") == false)
			{
				loop = info.AsInt;
			}

			info = dataNode["price_settings"];
			if (info != null && info.Value.Equals("null") == false)
			{
				// price_settings is an array of arrays; each inner array holds one day's rewards,
				// so the outer order sets the day order in the popup.
				foreach (SimpleJSON.JSONNode dayDataNode in info.AsArray)
				{
					List<RewardData> rewardList = new List<RewardData>();
					foreach (SimpleJSON.JSONNode rewardNode in dayDataNode.AsArray)
					{
						RewardData rewardData = new RewardData(rewardNode);

						rewardList.Add(rewardData);
					}

					this.normalRewards.Add(rewardList);
				}
			}

			info = dataNode["final_reward"];
			if (info != null && info.Value.Equals("null") == false)
			{
				foreach (SimpleJSON.JSONNode rewardNode in info.AsArray)
				{
					RewardData rewardData = new RewardData(rewardNode);

					this.finalRewards.Add(rewardData);
				}
			}

			info = dataNode["speech_before"];
			if (info != null && info.Value.Equals("null") == false)
			{				
				// The three speech lists hold plain strings; the popup reads only the first entry
				// of final_speech and of speech_after.
				foreach (SimpleJSON.JSONNode good in info.AsArray)
				{
					this.beforeNormalReward.Add(good.Value);
				}
			}

			info = dataNode ["final_speech"];
			if (info != null && info.Value.Equals("null") == false)
			{				
				foreach (SimpleJSON.JSONNode good in info.AsArray)
				{
					this.beforeFinalReward.Add(good.Value);
				}
			}

			info = dataNode ["speech_after"];
			if (info != null && info.Value.Equals("null") == false)
			{				
				foreach (SimpleJSON.JSONNode good in info.AsArray)
				{
					this.afterReward.Add(good.Value);
				}
			}
		}
	}
}

public class SignInRecord
{
	public string user_id;
	public string signID;
	/// <summary>
	/// An empty count means no day is recorded, so the popup treats day 1 as the next day to claim.
	/// </summary>
	public string count = "";
	public string groupID;
	public System.DateTime createTime;
	public System.DateTime updateTime;
	public bool finished = false;

	public SignInRecord(SimpleJSON.JSONNode dataNode = null)
	{
		if(dataNode != null)
		{
			SimpleJSON.JSONNode info;

			info = dataNode["user_id"];
			if (info != null && info.Value.Equals("null") == false)
			{
				user_id = info.Value;
			}

			info = dataNode["setting_id"];
			if (info != null && info.Value.Equals("null") == false)
			{
				signID = info.Value;
			}

			info = dataNode["count"];
			if (info != null && info.Value.Equals("null") == false)
			{
				count = info.Value;
			}

			info = dataNode["group_id"];
			if (info != null && info.Value.Equals("null") == false)
			{
				groupID = info.Value;
			}

			info = dataNode["create_time"];
			if (info != null && info.Value.Equals("null") == false)
			{
				// Unparsable times become DateTime.MinValue, which makes canSign true for any
				// later current time.
				if(System.DateTime.TryParse(info.Value, out createTime) == false)
					createTime = System.DateTime.MinValue;
			}

			info = dataNode["update_time"];
			if (info != null && info.Value.Equals("null") == false)
			{
				if(System.DateTime.TryParse(info.Value, out updateTime) == false)
					updateTime = System.DateTime.MinValue;
			}

			info = dataNode["finished"];
			if (info != null && info.Value.Equals("null") == false)
			{
				finished = info.AsBool;
			}
		}
	}

	public bool canSign(DateTime currentTime)
	{
		// Requires both a later instant and a later calendar date: a record updated at 23:50 and
		// checked at 00:10 the next day gives true, while a check at 23:55 the same day gives
		// false.
		if(currentTime.CompareTo(updateTime) > 0)
		{
			if(currentTime.Date.CompareTo(updateTime.Date) > 0)
			{
				return true;
			}
		}
		return false;
	}
}
