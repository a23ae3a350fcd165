/*
 * Does the same job for pets: it works out which owned pets can be summoned, raised a star or
 * raised in quality, and turns that into alert icons. checkPrompts rebuilds the three sets from
 * the player's PetList and then refreshes every registered PromptRoot. checkSpecifyPrompt
 * re-evaluates one pet through its base info's SerialPetData without broadcasting.
 * getPromptSpriteNameList reads the sets to choose icons and registers its caller for later
 * broadcasts.
 */
using System;
using System.Collections.Generic;
using GameEngine_Pet;
using UnityEngine;

public class PetInspector : PromptInspector
{
	/// <summary>
	/// The three sets are keyed by pet_id and filled only by checkPetData.
	/// </summary>
	public Dictionary<string, CharacterBaseInfo_v2> canSummonDict = new Dictionary<string, CharacterBaseInfo_v2>();
	public Dictionary<string, CharacterBaseInfo_v2> canStarUpDict = new Dictionary<string, CharacterBaseInfo_v2>();
	public Dictionary<string, CharacterBaseInfo_v2> canQualityUpDict = new Dictionary<string, CharacterBaseInfo_v2>();

	/// <summary>
	/// Bumps refreshVersion, recreates the sets so pets no longer in PetList drop out, checks every
	/// pet, then broadcasts.
	/// </summary>
	public override void checkPrompts()
	{
		refreshVersion++;

        canSummonDict = new Dictionary<string, CharacterBaseInfo_v2>();
		canStarUpDict = new Dictionary<string, CharacterBaseInfo_v2>();
		canQualityUpDict = new Dictionary<string, CharacterBaseInfo_v2>();

		foreach (PetSerializedData_v2 petData in MainGameController.RunningGame.playerInfo.PetList.Values)
		{
			checkPetData(petData);
		}

		broadcastToAllPrompt();
	}

	/// <summary>
	/// Acts only when dict_AllPetBaseInfo has the key and its SerialPetData is non-null; it does
	/// not broadcast.
	/// </summary>
	public override void checkSpecifyPrompt(string key)
	{
		if(ServerSettingManager.Instance.dict_AllPetBaseInfo.ContainsKey(key))
		{
            CharacterBaseInfo_v2 petBaseData = ServerSettingManager.Instance.dict_AllPetBaseInfo[key];
			if(petBaseData.SerialPetData != null)
			{
				refreshVersion++;

				// The dictionaries are public and may be set to null, so they are recreated before
				// checkPetData writes to them.
				if (canSummonDict == null)
				{
					canSummonDict = new Dictionary<string, CharacterBaseInfo_v2>();
				}
				if (canStarUpDict == null)
				{
					canStarUpDict = new Dictionary<string, CharacterBaseInfo_v2>();
				}
				if (canQualityUpDict == null)
				{
					canQualityUpDict = new Dictionary<string, CharacterBaseInfo_v2>();
				}

                checkPetData(petBaseData.SerialPetData);
			}
		}
	}

	/// <summary>
	/// Always returns a list, empty for a null prompt or when nothing applies. Non-null prompts are
	/// cached so that broadcastToAllPrompt reaches them.
	/// </summary>
	public override List<PromptType> getPromptSpriteNameList(PromptRoot prompt, PromptRoot.PromptRootType rootType, string key = "", PromptType promptType = PromptType.None)
	{
		List<PromptType> resultList = new List<PromptType>();

		if(prompt != null)
		{

			switch(rootType)
			{
				case PromptRoot.PromptRootType.NavBarPrompt:
                    // The nav bar shows one GeneralAlert when any set is non-empty.
                    if (canSummonDict.Count > 0 || canStarUpDict.Count > 0 || canQualityUpDict.Count > 0)
					{
						resultList.Add(PromptType.GeneralAlert);
					}
					break;

				case PromptRoot.PromptRootType.MultiTargetPrompt:
                    // Icons follow a fixed order: quality-up, then star-up, then summon.
                    if (canQualityUpDict.Count > 0)
                        resultList.Add(PromptType.Pet_CanQualityUp);
					if (canStarUpDict.Count > 0)
						resultList.Add(PromptType.Pet_CanStartUp);
					if (canSummonDict.Count > 0)
						resultList.Add(PromptType.Pet_CanSummon);
					break;

				case PromptRoot.PromptRootType.SingleTargetPrompt:
					// A null or empty key yields no icons.
					if(!string.IsNullOrEmpty(key))
					{
						if(canQualityUpDict.ContainsKey(key))
                            resultList.Add(PromptType.Pet_CanQualityUp);
						if(canStarUpDict.ContainsKey(key))
							resultList.Add(PromptType.Pet_CanStartUp);
						if(canSummonDict.ContainsKey(key))
							resultList.Add(PromptType.Pet_CanSummon);
					}
					break;

				case PromptRoot.PromptRootType.OwnedPrompt:
					// Only the requested type is checked against its own set.
					switch(promptType)
					{
                        case PromptType.Pet_CanQualityUp:
							if(canQualityUpDict.ContainsKey(key))
                                resultList.Add(PromptType.Pet_CanQualityUp);
							break;
						
						case PromptType.Pet_CanStartUp:
							if (canStarUpDict.ContainsKey(key))
								resultList.Add(PromptType.Pet_CanStartUp);
							break;
						
						case PromptType.Pet_CanSummon:
							if (canSummonDict.ContainsKey(key))
								resultList.Add(PromptType.Pet_CanSummon);
							break;
					}
					break;
			}


			// Caching here is what makes later broadcasts refresh this prompt.
			if(!catchedPromptList.Contains(prompt))
				catchedPromptList.Add(prompt);
		}

		return resultList;
	}

	/// <summary>
	/// Clears this pet from all three sets before re-deciding. Because of that, the unguarded Add
	/// calls below cannot meet a duplicate key, and a pet that no longer qualifies loses its entry.
	/// </summary>
	protected void checkPetData(PetSerializedData_v2 petData)
	{
		if (canSummonDict.ContainsKey(petData.pet_id))
			canSummonDict.Remove(petData.pet_id);
		if (canStarUpDict.ContainsKey(petData.pet_id))
			canStarUpDict.Remove(petData.pet_id);
        if (canQualityUpDict.ContainsKey(petData.pet_id))
            canQualityUpDict.Remove(petData.pet_id);

		// A pet with star ID -1 can only be offered for summon; star and quality checks apply only
		// to the other branch.
		if(petData.starData.ID == -1)
		{
			// Uses the rarity's -1 row directly, without checking that it exists.
			if(petData.starSoul >= ServerSettingManager.Instance.dict_AllPetRaritySettings[petData.rarity][-1].PetSpiritNeeded)
			{
				canSummonDict.Add(petData.pet_id, petData);
			}
		}
		else
		{
			// Star-up needs the rarity and its row for the current star ID to exist, and the ID
			// must be below pet_star_limit. A missing row skips star-up instead of throwing.
			if(ServerSettingManager.Instance.dict_AllPetRaritySettings.ContainsKey(petData.rarity) 
				&& ServerSettingManager.Instance.dict_AllPetRaritySettings[petData.rarity].ContainsKey(petData.starData.ID)
				&& petData.starData.ID < ServerSettingManager.Instance.pet_star_limit)
			{
				if (petData.starSoul >= ServerSettingManager.Instance.dict_AllPetRaritySettings[petData.rarity][petData.starData.ID].PetSpiritNeeded)
				{
					canStarUpDict.Add(petData.pet_id, petData);
				}
			}

			bool checkMaterialValid = true;
			PlayerData player = MainGameController.RunningGame.playerInfo;
            // Quality-up is considered only below pet_quality_limit.
            if (petData.QualityData.Id < ServerSettingManager.Instance.pet_quality_limit)
            {
                // Index 1 of the requirement row is compared with the pet's level and index 0 with
                // the player's gold. For example, a row {500, 20} fails for a level 19 pet or for
                // a player holding 499 gold.
                if(petData.currentLv < ServerSetingDefaultValue.QualityRequirement[petData.QualityData.Id][1]
                    || MainGameController.RunningGame.playerInfo.Gold.Value < ServerSetingDefaultValue.QualityRequirement[petData.QualityData.Id][0])
                {
                    checkMaterialValid = false;
                }
                if (checkMaterialValid)
                {
                    for (int i = 0; i < petData.QualityData.MaterialList.Count; i++)
                    {
                        ItemData materialItem = petData.QualityData.MaterialList[i];
                        int currentVolume = 0;
                        // A material the player does not hold counts as 0.
                        if (player.itemDict.ContainsKey(materialItem.Item_id))
                        {
                            currentVolume = player.itemDict[materialItem.Item_id].ItemQTY;
                        }

                        if (currentVolume < materialItem.ItemQTY)
                        {
                            checkMaterialValid = false;
                            // The first short material settles the result, so the loop stops
                            // there.
                            break;
                        }
                    }
                }

                if (checkMaterialValid)
                {
                    canQualityUpDict.Add(petData.pet_id, petData);
                }
            }
		}
	}
}
