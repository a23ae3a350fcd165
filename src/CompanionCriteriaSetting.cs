/*
 * Describes one unlock condition for companion content read from JSON and turns it into a
 * localized description and a (current, required) progress pair based on the running player's
 * data. The criteria type decides what each param means: Stage uses param2 as the battle id and
 * param4 as the chapter id, CharacterFulfill counts pets by level, star or quality, and Companion
 * checks a companion's level or skill levels. IsCompleted builds on GetProgress, so both need
 * MainGameController.RunningGame and the manager singletons to be loaded. GenKey exposes the id as
 * the lookup key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GameDataEditor;
using GameEngine_Pet;
using Newtonsoft.Json.Linq;
using SimpleJSON;
using UniRx;
using UnityEngine;

public struct CompanionCriteriaSetting : IStructWithKey
{
	public string id;
	public UnlockCriteriaType criteriaType;
	public int param1;
	public int param2;
	public int param3;
	public int param4;
	public int param5;
	/// <summary>
	/// Keeps the raw ref_data node; GetDescription reads battle_number from it and GetProgress
	/// reads its battle_mission id list.
	/// </summary>
	public JSONNode refData;

	public CompanionCriteriaSetting(JSONNode data)
	{
		this.id = (string)data["id"];
		this.criteriaType = (UnlockCriteriaType)data["criteria_type"].AsInt;
		this.param1 = data["param_1"].AsInt;
		this.param2 = data["param_2"].AsInt;
		this.param3 = data["param_3"].AsInt;
		this.param4 = data["param_4"].AsInt;
		this.param5 = data["param_5"].AsInt;
		this.refData = data["ref_data"];
	}

	public string GenKey()
	{
		return this.id;
	}

	public string GetDescription()
	{
		// The builder is only filled by the CharacterFulfill branch; types with no branch, and
		// Companion cases without a matching template, return its empty text.
		StringBuilder stringBuilder = new StringBuilder();
		if (this.criteriaType == UnlockCriteriaType.Money)
		{
			return Localization.Get("unlockCriteria1Description");
		}
		if (this.criteriaType == UnlockCriteriaType.Summon)
		{
			return Localization.Get("unlockCriteria2Description");
		}
		if (this.criteriaType == UnlockCriteriaType.VIPLevel)
		{
			return Localization.Format("unlockCriteria3Description", new object[]
			{
				this.param1
			});
		}
		if (this.criteriaType == UnlockCriteriaType.Stage)
		{
			// Shown as the battle label when ref_data has no battle_number.
			string text = "---";
			if (this.refData != null && this.refData["battle_number"] != null)
			{
				text = (string)this.refData["battle_number"];
			}
			// param3 of zero selects the plain clear-count text with param1; otherwise the mission
			// text uses param3, the same split GetProgress makes.
			if (this.param3 == 0)
			{
				return Localization.Format("unlockCriteria4Description1", new object[]
				{
					text,
					this.param1
				});
			}
			return Localization.Format("unlockCriteria4Description2", new object[]
			{
				text,
				this.param3
			});
		}
		else
		{
			if (this.criteriaType == UnlockCriteriaType.Rank)
			{
				return Localization.Format("unlockCriteria5Description", new object[]
				{
					this.param1
				});
			}
			if (this.criteriaType == UnlockCriteriaType.CharacterFulfill)
			{
				// text2 stays empty for param4 0, so the template gets an empty filler; param4 1
				// and 2 fill it with a clan or element label.
				string text2 = "";
				switch (this.param4)
				{
				case 0:
					stringBuilder.Append(Localization.Format("unlockCriteria6Description1", new object[]
					{
						this.param1,
						text2
					}));
					break;
				case 1:
					// A clan id outside PetClanEnum falls back to its raw number instead of a
					// name.
					if (Enum.IsDefined(typeof(PetClanEnum), this.param5))
					{
						text2 = ((PetClanEnum)this.param5).GetDescription();
					}
					else
					{
						text2 = this.param5.ToString();
					}
					stringBuilder.Append(Localization.Format("unlockCriteria6Description1", new object[]
					{
						this.param1,
						text2
					}));
					break;
				case 2:
					// Element ids 1 to 5 map to localized labels; any other value leaves text2
					// empty.
					switch (this.param5)
					{
					case 1:
						text2 = Localization.Get("pet_target_fire");
						break;
					case 2:
						text2 = Localization.Get("pet_target_water");
						break;
					case 3:
						text2 = Localization.Get("pet_target_wind");
						break;
					case 4:
						text2 = Localization.Get("pet_target_storm");
						break;
					case 5:
						text2 = Localization.Get("pet_target_dark");
						break;
					}
					stringBuilder.Append(Localization.Format("unlockCriteria6Description1", new object[]
					{
						this.param1,
						text2
					}));
					break;
				// param4 3 targets one pet by id and writes only its name, or a PetID label when
				// no config is found, without the count template.
				case 3:
				{
					string text3;
					if (PetConfigDataHelper.toPetConfig(this.param5.ToString()) != null)
					{
						text3 = PetConfigDataHelper.toPetConfig(this.param5.ToString()).Name;
					}
					else
					{
						text3 = "PetID: " + this.param5;
					}
					stringBuilder.Append(text3);
					break;
				}
				}
				// param2 picks which attribute the threshold param3 applies to, matching the
				// level, starId and quality checks in GetProgress; case 2 displays param3 + 1, so
				// a stored 4 shows as 5, in step with the +1 on both sides of the single-pet star
				// progress.
				switch (this.param2)
				{
				case 1:
					stringBuilder.Append(Localization.Format("unlockCriteria6Description2-1", new object[]
					{
						this.param3
					}));
					break;
				case 2:
					stringBuilder.Append(Localization.Format("unlockCriteria6Description2-2", new object[]
					{
						this.param3 + 1
					}));
					break;
				case 3:
					stringBuilder.Append(Localization.Format("unlockCriteria6Description2-3", new object[]
					{
						this.param3
					}));
					break;
				}
			}
			if (this.criteriaType == UnlockCriteriaType.Item)
			{
				string itemName;
				// param2 is the item id; an id missing from the item table is shown as an ItemID
				// label.
				if (ServerSettingManager.Instance.dict_AllItemBaseInfo.TryGetValue(this.param2.ToString(), out ItemData itemData))
				{
					itemName = ServerSettingManager.Instance.dict_AllItemBaseInfo[this.param2.ToString()].ItemName;
				}
				else
				{
					itemName = "ItemID:" + this.param2;
				}
				return Localization.Format("unlockCriteria7Description", new object[]
				{
					this.param1,
					itemName
				});
			}
			else if (this.criteriaType == UnlockCriteriaType.Companion)
			{
				// param4 is the companion id used to look up the display name in
				// CompanionSettings.
				string name = CompanionManager.Instance.CompanionSettings[this.param4.ToString()].name;
				// param2 1 describes a companion level goal; param2 2 with param3 0 or 2 describes
				// a skill goal; any other combination breaks out to the empty builder text.
				switch (this.param2)
				{
				case 1:
					return Localization.Format("unlockCriteria8Description1", new object[]
					{
						name,
						this.param1
					});
				case 2:
					switch (this.param3)
					{
					case 0:
						return Localization.Format("unlockCriteria8Description2", new object[]
						{
							name,
							this.param1
						});
					case 2:
						return Localization.Format("unlockCriteria8Description4", new object[]
						{
							name,
							this.param1
						});
					}
					break;
				}
			}
			return stringBuilder.ToString();
		}
	}

	/// <summary>
	/// Returns Key as current progress and Value as the required amount. Money and Summon report 0
	/// of 1, so IsCompleted is false for them.
	/// </summary>
	public KeyValuePair<int, int> GetProgress()
	{
		int num = 0;
		int num2 = 0;
		PlayerData playerInfo = MainGameController.RunningGame.playerInfo;
		switch (this.criteriaType)
		{
		case UnlockCriteriaType.Money:
		case UnlockCriteriaType.Summon:
			num = 1;
			break;
		case UnlockCriteriaType.VIPLevel:
			// progressionLevel is offset by one before it is compared with param1, so level 5
			// counts as 4.
			num2 = playerInfo.progressionLevel - 1;
			num = this.param1;
			break;
		case UnlockCriteriaType.Stage:
			if (this.param3 == 0)
			{
				num = this.param1;
				// When the battle is not in DataEventBattleList, a chapter request for param4 is
				// sent with dontShowError set. The success callback reads CompleteCount from the
				// list, and the failure callback only hides the loading indicator.
				if (!playerInfo.DataEventBattleList.TryGetValue(this.param2.ToString(), out DataEventBattle dataEventBattle))
				{
					APIRequest apirequest = new APIRequest(APIPath.Chapter.Replace("%CHAPTER_ID%", this.param4.ToString()), NetworkHandler.HTTP_METHOD_GET);
					apirequest.dontShowError = true;
					string battleID = this.param2.ToString();
					APIRequester.Instance.SendAPIRequestWithResponse(apirequest, delegate(JSONNode responseJSONNode)
					{
						if (playerInfo.DataEventBattleList.TryGetValue(battleID, out dataEventBattle))
						{
							num2 = dataEventBattle.CompleteCount;
						}
					}, delegate(WWW www, APIError apiError)
					{
						Utility.hideHalfLoadingIndicator();
					}, null, 10f, false);
				}
				else
				{
					num2 = dataEventBattle.CompleteCount;
				}
			}
			else
			{
				// Chapters 997 and 998 keep mission data under event_battle_mission in MetaNode,
				// and other chapters use battle_mission. The walk goes chapter id, then battle id,
				// then the player's array of mission ids, and each id also listed in ref_data's
				// battle_mission adds one. For example, ref ids a, b, c against player ids a, c
				// gives 2.
				if (this.param4 == 997 || this.param4 == 998)
				{
					if (playerInfo.MetaNode["event_battle_mission"] != null && this.refData != null && this.refData["battle_mission"] != null)
					{
						IEnumerable<string> missionIds = from x in this.refData["battle_mission"].AsArray.Childs
						select x["id"].Value;
						foreach (KeyValuePair<string, JToken> kvp in ((JObject)playerInfo.MetaNode["event_battle_mission"]))
						{
							if (kvp.Key == this.param4.ToString())
							{
								foreach (KeyValuePair<string, JToken> keyValuePair in ((JObject)kvp.Value))
								{
									if (keyValuePair.Key == this.param2.ToString())
									{
										foreach (JToken jtoken in ((IEnumerable<JToken>)keyValuePair.Value))
										{
											if (missionIds.Contains(jtoken.ToString()))
											{
												num2++;
											}
										}
									}
								}
							}
						}
					}
				}
				else if (playerInfo.MetaNode["battle_mission"] != null && this.refData != null && this.refData["battle_mission"] != null)
				{
					IEnumerable<string> missionIds2 = from x in this.refData["battle_mission"].AsArray.Childs
					select x["id"].Value;
					foreach (KeyValuePair<string, JToken> kvp2 in ((JObject)playerInfo.MetaNode["battle_mission"]))
					{
						if (kvp2.Key == this.param4.ToString())
						{
							foreach (KeyValuePair<string, JToken> keyValuePair2 in ((JObject)kvp2.Value))
							{
								if (keyValuePair2.Key == this.param2.ToString())
								{
									foreach (JToken jtoken2 in ((IEnumerable<JToken>)keyValuePair2.Value))
									{
										if (missionIds2.Contains(jtoken2.ToString()))
										{
											num2++;
										}
									}
								}
							}
						}
					}
				}
				// param3 is the required mission count for both MetaNode branches.
				num = this.param3;
			}
			break;
		case UnlockCriteriaType.Rank:
			num2 = playerInfo.Level;
			num = this.param1;
			break;
		case UnlockCriteriaType.CharacterFulfill:
			switch (this.param4)
			{
			case 0:
				// Counts every pet whose level (param2 1), starId (2) or quality (3) is at least
				// param3; the target is param1 pets.
				foreach (KeyValuePair<string, PetSerializedData_v2> kvp3 in playerInfo.PetList)
				{
					switch (this.param2)
					{
					case 1:
						if (kvp3.Value.currentLv >= this.param3)
						{
							num2++;
						}
						break;
					case 2:
						if (kvp3.Value.starId >= this.param3)
						{
							num2++;
						}
						break;
					case 3:
						if (kvp3.Value.qualityId >= this.param3)
						{
							num2++;
						}
						break;
					}
				}
				num = this.param1;
				break;
			// Same counting as case 0 but limited to pets whose clan matches param5; case 2 does
			// the same with the property list.
			case 1:
				foreach (KeyValuePair<string, PetSerializedData_v2> kvp4 in playerInfo.PetList)
				{
					if (Extensions.First<PetClan>(kvp4.Value.ClanList, null).ID == this.param5)
					{
						switch (this.param2)
						{
						case 1:
							if (kvp4.Value.currentLv >= this.param3)
							{
								num2++;
							}
							break;
						case 2:
							if (kvp4.Value.starId >= this.param3)
							{
								num2++;
							}
							break;
						case 3:
							if (kvp4.Value.qualityId >= this.param3)
							{
								num2++;
							}
							break;
						}
					}
				}
				num = this.param1;
				break;
			case 2:
				foreach (KeyValuePair<string, PetSerializedData_v2> kvp5 in playerInfo.PetList)
				{
					if (Extensions.First<CharacterProperty>(kvp5.Value.PropertyList, null).ID == this.param5)
					{
						switch (this.param2)
						{
						case 1:
							if (kvp5.Value.currentLv >= this.param3)
							{
								num2++;
							}
							break;
						case 2:
							if (kvp5.Value.starId >= this.param3)
							{
								num2++;
							}
							break;
						case 3:
							if (kvp5.Value.qualityId >= this.param3)
							{
								num2++;
							}
							break;
						}
					}
				}
				num = this.param1;
				break;
			case 3:
				// For a single pet with id param5, the requirement is param3, or param3 + 1 for
				// stars, and current is that pet's level, starId + 1 or quality. For example,
				// starId 3 against param3 4 gives 4 of 5. The loop stops at the first match, and
				// no match leaves 0.
				num = ((this.param2 != 2) ? this.param3 : (this.param3 + 1));
				foreach (KeyValuePair<string, PetSerializedData_v2> kvp6 in playerInfo.PetList)
				{
					if (kvp6.Value.pet_id == this.param5.ToString())
					{
						switch (this.param2)
						{
						case 1:
							num2 = kvp6.Value.currentLv;
							break;
						case 2:
							num2 = kvp6.Value.starId + 1;
							break;
						case 3:
							num2 = kvp6.Value.qualityId;
							break;
						}
						break;
					}
				}
				break;
			}
			break;
		case UnlockCriteriaType.Item:
			// Current is the held quantity of item param2, or 0 if the player has none.
			if (playerInfo.itemDict.TryGetValue(this.param2.ToString(), out ItemData itemData))
			{
				num2 = itemData.ItemQTY;
			}
			num = this.param1;
			break;
		case UnlockCriteriaType.Companion:
		{
			// For an owned companion, param2 1 compares its level with param1. param2 2 with
			// param3 0 takes the highest skill level against param1. With param3 2 it counts
			// skills at param1 or above against the number of skills held, so levels 3, 5, 5 with
			// param1 5 give 2 of 3.
			if (CompanionManager.Instance.UserCompanions.TryGetValue(this.param4.ToString(), out UserCompanionRecord userCompanionRecord))
			{
				switch (this.param2)
				{
				case 1:
					num2 = userCompanionRecord.level.Value;
					num = this.param1;
					break;
				case 2:
					switch (this.param3)
					{
					case 0:
						num = this.param1;
						foreach (KeyValuePair<string, int> keyValuePair3 in userCompanionRecord.skillLevels.Value)
						{
							num2 = Mathf.Max(num2, keyValuePair3.Value);
						}
						break;
					case 2:
						num = userCompanionRecord.skillLevels.Value.Count<KeyValuePair<string, int>>();
						foreach (KeyValuePair<string, int> keyValuePair4 in userCompanionRecord.skillLevels.Value)
						{
							if (keyValuePair4.Value >= this.param1)
							{
								num2++;
							}
						}
						break;
					}
					break;
				}
				break;
			}
			// An unowned companion shows 0 progress. In the all-skills case the requirement
			// becomes the number of skill settings listed for param4, staying param1 when none are
			// listed.
			num = this.param1;
			num2 = 0;
			switch (this.param2)
			{
			case 2:
				switch (this.param3)
				{
				case 2:
				{
					List<CompanionSkillSetting> source;
					if (CompanionManager.Instance.CompanionSkillSettings.TryGetValue(this.param4.ToString(), out source))
					{
						num = source.Count<CompanionSkillSetting>();
						break;
					}
					break;
				}
				}
				break;
			}
			break;
		}
		}
		// Caps progress at the requirement, so Rank level 40 against param1 30 yields (30, 30).
		num2 = Mathf.Min(num, num2);
		return new KeyValuePair<int, int>(num2, num);
	}

	public bool IsCompleted()
	{
		KeyValuePair<int, int> progress = this.GetProgress();
		// A criterion whose requirement is 0, such as an unhandled type giving (0, 0) or an owned
		// companion with no skills, counts as complete.
		return progress.Key >= progress.Value;
	}
}
