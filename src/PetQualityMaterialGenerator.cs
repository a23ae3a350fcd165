/*
 * Builds the material list for raising a pet's quality out of the pet settings config. It looks up
 * this pet's ID and its current quality ID, then clones each listed item from the server item
 * table with the required quantity. Any missing level of the config gives an empty list.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using GameEngine_Pet;

public class PetQualityMaterialGenerator 
{
    public static List<ItemData> GeneratePetQualityMaterials(GameEngine_Pet.PetSerializedData_v2 petData)
    {
        List<ItemData> materials = new List<ItemData>();
        // The config path is pet_setting, then pet_quality_advance_materials, then the pet_id,
        // then the quality Id, then items; each level is checked against null before the next one
        // is indexed.
        var pet_setting = Config.CurrentSetting[ConfigKey.kPetSetting]["pet_setting"];
        if (pet_setting != null)
        {
            var pet_quality_advance_materials = pet_setting["pet_quality_advance_materials"];
            if (pet_quality_advance_materials != null)
            {
                pet_quality_advance_materials = pet_quality_advance_materials[petData.pet_id];
                if (pet_quality_advance_materials != null)
                {
                    pet_quality_advance_materials = pet_quality_advance_materials[petData.QualityData.Id];
                    if (pet_quality_advance_materials != null)
                    {
                        pet_quality_advance_materials = pet_quality_advance_materials["items"];
                        if (pet_quality_advance_materials != null)
                        {
                            foreach (var item in pet_quality_advance_materials.AsArray)
                            {
                                // Entries missing either item_id or value are skipped without a
                                // trace.
                                if (item["item_id"] != null && item["value"] != null)
                                {
                                    if (ServerSettingManager.Instance.dict_AllItemBaseInfo.ContainsKey(item["item_id"].Value))
                                    {
                                        // The quantity is written on the object returned by Clone;
                                        // for example, an entry with value 3 yields an ItemData
                                        // whose ItemQTY is 3.
                                        var shouldAdd = ServerSettingManager.Instance.dict_AllItemBaseInfo[item["item_id"].Value].Clone();
                                        shouldAdd.ItemQTY = item["value"].AsInt;
                                        materials.Add(shouldAdd);
                                    }
                                    else
                                    {
                                        // Item IDs that are not in dict_AllItemBaseInfo are traced
                                        // and left out of the list.
                                        Utility.Trace("[Data Error] Item data (" + item["item_id"].Value + ") not found in " + "\" pet_quality_advance_common_materials \"");
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        return materials;
    }
}
