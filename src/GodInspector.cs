/*
 * Works out which of the player's gods can be summoned, raised a star or levelled up, and turns
 * that into alert icons for the UI. checkPrompts rebuilds all three sets from every god the player
 * owns and then tells each registered PromptRoot to refresh. checkSpecifyPrompt re-evaluates a
 * single god without broadcasting. getPromptSpriteNameList reads the sets to pick icon types, and
 * registering a caller there is what lets later broadcasts reach it. Each set is keyed by pet_id.
 */
using System;
using System.Collections.Generic;
using GameEngine_Pet;
using UnityEngine;

public class GodInspector : PromptInspector
{
	/// <summary>
	/// Holds gods whose star Id is -1 and whose starSoul reaches the summon threshold. All three
	/// sets are rebuilt on each full check.
	/// </summary>
	public Dictionary<string, GodBaseInfo> canSummonDict = new Dictionary<string, GodBaseInfo>();
	public Dictionary<string, GodBaseInfo> canStarUpDict = new Dictionary<string, GodBaseInfo>();
	public Dictionary<string, GodBaseInfo> canLevelUpDict = new Dictionary<string, GodBaseInfo>();

	/// <summary>
	/// Bumps refreshVersion first, so anything that compares versions sees that this pass is a new
	/// one.
	/// </summary>
	public override void checkPrompts()
	{
		refreshVersion++;

        // Replacing the dictionaries outright drops entries for gods that are no longer in
        // GodPetList.
        canSummonDict = new Dictionary<string, GodBaseInfo>();
		canStarUpDict = new Dictionary<string, GodBaseInfo>();
		canLevelUpDict = new Dictionary<string, GodBaseInfo>();

		foreach (GodSerializedData godData in MainGameController.RunningGame.playerInfo.GodPetList.Values)
		{
			checkGodData(godData);
		}

		// Runs last, so every registered prompt reads the finished sets.
		broadcastToAllPrompt();
	}

	/// <summary>
	/// Acts only when the key exists in dict_AllGodBaseInfo and the player owns that god; otherwise
	/// nothing changes. It updates the sets but does not broadcast, so prompts refresh only when
	/// they next ask.
	/// </summary>
	public override void checkSpecifyPrompt(string key)
	{
		if(ServerSettingManager.Instance.dict_AllGodBaseInfo.ContainsKey(key))
		{
			GodBaseInfo godBaseData = ServerSettingManager.Instance.dict_AllGodBaseInfo[key];
			GodSerializedData godData = MainGameController.RunningGame.playerInfo.GodPetList.ContainsKey(key) ? MainGameController.RunningGame.playerInfo.GodPetList[key] : null;
			if(godData != null)
			{
				refreshVersion++;

				// The dictionaries are public and can be set to null from outside, so they are
				// recreated before checkGodData writes into them.
				if (canSummonDict == null)
				{
					canSummonDict = new Dictionary<string, GodBaseInfo>();
				}
				if (canStarUpDict == null)
				{
					canStarUpDict = new Dictionary<string, GodBaseInfo>();
				}
				if (canLevelUpDict == null)
				{
					canLevelUpDict = new Dictionary<string, GodBaseInfo>();
				}

				checkGodData(godData);
			}
		}
	}

	/// <summary>
	/// Always returns a list, never null; it is empty for a null prompt or when nothing applies. A
	/// non-null prompt is cached for later broadcasts.
	/// </summary>
	public override List<PromptType> getPromptSpriteNameList(PromptRoot prompt, PromptRoot.PromptRootType rootType, string key = "", PromptType promptType = PromptType.None)
	{
		List<PromptType> resultList = new List<PromptType>();

		if (prompt != null)
		{

			switch (rootType)
			{
				case PromptRoot.PromptRootType.NavBarPrompt:
					// The nav bar shows one GeneralAlert when any of the three sets is non-empty.
					if (canSummonDict.Count > 0 || canStarUpDict.Count > 0 || canLevelUpDict.Count > 0)
					{
						resultList.Add(PromptType.GeneralAlert);
					}
					break;

				case PromptRoot.PromptRootType.MultiTargetPrompt:
					// Icons are added in a fixed order: level-up, then star-up, then summon.
					if (canLevelUpDict.Count > 0)
						resultList.Add(PromptType.God_CanLevelUp);
					if (canStarUpDict.Count > 0)
						resultList.Add(PromptType.God_CanStartUp);
					if (canSummonDict.Count > 0)
						resultList.Add(PromptType.God_CanSummon);
					break;

				case PromptRoot.PromptRootType.SingleTargetPrompt:
					// An empty or null key yields an empty list for a single target.
					if (!string.IsNullOrEmpty(key))
					{
						if (canLevelUpDict.ContainsKey(key))
							resultList.Add(PromptType.God_CanLevelUp);
						if (canStarUpDict.ContainsKey(key))
							resultList.Add(PromptType.God_CanStartUp);
						if (canSummonDict.ContainsKey(key))
							resultList.Add(PromptType.God_CanSummon);
					}
					break;

				case PromptRoot.PromptRootType.OwnedPrompt:
					// Checks only the requested type. For example, promptType God_CanStartUp with
					// a key held only in canLevelUpDict returns an empty list.
					switch (promptType)
					{
						case PromptType.God_CanLevelUp:
							if (canLevelUpDict.ContainsKey(key))
								resultList.Add(PromptType.God_CanLevelUp);
							break;

						case PromptType.God_CanStartUp:
							if (canStarUpDict.ContainsKey(key))
								resultList.Add(PromptType.God_CanStartUp);
							break;

						case PromptType.God_CanSummon:
							if (canSummonDict.ContainsKey(key))
								resultList.Add(PromptType.God_CanSummon);
							break;
					}
					break;
			}


			// Registering the prompt here is what makes broadcastToAllPrompt refresh it later.
			if (!catchedPromptList.Contains(prompt))
				catchedPromptList.Add(prompt);
		}

		return resultList;
	}

	/// <summary>
	/// Updates this god's entries in the three sets without touching any other god, so both the
	/// full and the single-key paths can share it.
	/// </summary>
	protected void checkGodData(GodSerializedData godData)
	{
		if (godData.starData.Id == -1)
		{
			// The summon threshold is the rarity's row for star Id -1.
			if (godData.starSoul >= ServerSettingManager.Instance.dict_AllPetRaritySettings[godData.rarity][godData.starData.Id].PetGodSpiritNeeded)
			{
				if (!canSummonDict.ContainsKey(godData.pet_id))
					canSummonDict.Add(godData.pet_id, godData);
			}
		}
		else
		{
			// Once the star Id is no longer -1, the god cannot appear as summonable.
			if (canSummonDict.ContainsKey(godData.pet_id))
				canSummonDict.Remove(godData.pet_id);

			// Below god_star_limit, star-up depends on starSoul against the row for the current
			// star Id. At or above the limit, the god is removed from canStarUpDict.
			if (godData.starData.Id < ServerSettingManager.Instance.god_star_limit)
			{
				if (godData.starSoul >= ServerSettingManager.Instance.dict_AllPetRaritySettings[godData.rarity][godData.starData.Id].PetGodSpiritNeeded)
				{
					if (!canStarUpDict.ContainsKey(godData.pet_id))
						canStarUpDict.Add(godData.pet_id, godData);
				}
				else
				{
					if (canStarUpDict.ContainsKey(godData.pet_id))
						canStarUpDict.Remove(godData.pet_id);
				}
			}
			else
			{
				if (canStarUpDict.ContainsKey(godData.pet_id))
					canStarUpDict.Remove(godData.pet_id);
			}

			// A god at maxLv is taken out of canLevelUpDict.
			if (godData.currentLv < godData.maxLv)
			{
				bool checkMaterialValid = true;
				GodLevelUpAreaData godArea = godData.AreaData;

				// Because currentLv < maxLv here, this always equals currentLv + 1.
				int nextLv = Mathf.Min(godData.currentLv + 1, godData.maxLv);
				PlayerData player = MainGameController.RunningGame.playerInfo;
                // Every tenth level skips the material check, so the god counts as able to level.
                // For example, currentLv 9 gives nextLv 10 and is added without checking items,
                // while currentLv 12 gives nextLv 13 and must pass the item check.
                if (nextLv % 10 != 0)
                {
                    GodLevelMaterialData materialData = godData.LevelUpMaterialTypeSetting.getMaterialData(nextLv);

                    for (int i = 0; i < materialData.RequestItemDataList.Count; i++)
                    {
                        ItemData materialItem = materialData.RequestItemDataList[i];
                        int currentVolume = 0;
                        // An item the player does not hold counts as quantity 0.
                        if (player.itemDict.ContainsKey(materialItem.Item_id))
                        {
                            currentVolume = player.itemDict[materialItem.Item_id].ItemQTY;
                        }

                        // A single short item fails the check; the loop still runs to the end, but
                        // the result cannot change back.
                        if (currentVolume < materialItem.ItemQTY)
                        {
                            checkMaterialValid = false;
                        }
                    }
                }

				if (checkMaterialValid)
				{
					if (!canLevelUpDict.ContainsKey(godData.pet_id))
						canLevelUpDict.Add(godData.pet_id, godData);
				}
				else
				{
					if (canLevelUpDict.ContainsKey(godData.pet_id))
					{
						canLevelUpDict.Remove(godData.pet_id);
					}
				}
			}
			else
			{
				if (canLevelUpDict.ContainsKey(godData.pet_id))
				{
					canLevelUpDict.Remove(godData.pet_id);
				}
			}
		}
	}
}
