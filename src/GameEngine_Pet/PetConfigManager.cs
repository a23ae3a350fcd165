/*
 * Holds pet configs keyed by pet id. The first read of instance creates the single manager and
 * loads the config file from Application.persistentDataPath; GetPetConfigData then answers lookups
 * from petConfigMap. Load accepts either a JSON object keyed by pet id or a JSON array of configs.
 * An entry whose id is already present overwrites the earlier one.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

namespace GameEngine_Pet
{
    /// <summary>
    /// The pet configs, read once from the downloaded assets (Assets/setting/pet_config.json: a
    /// list, or an object keyed by pet id). Without the file the map is empty.
    /// </summary>
    public class PetConfigManager
    {
        private static PetConfigManager _instance;

        public static PetConfigManager instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new PetConfigManager();
                    // Loading happens once, on first access; later reads return the same map.
                    _instance.Load(string.Format("{0}/Assets/setting/pet_config.json", Application.persistentDataPath));
                }
                return _instance;
            }
        }

        public Dictionary<string, PetConfigData> petConfigMap = new Dictionary<string, PetConfigData>();

        public void Load(string path)
        {
            string text = AssetsManager.LoadJson(path);
            // Missing or empty text leaves the map as it was.
            if (string.IsNullOrEmpty(text)) return;
            JSONNode root = JSON.Parse(text);
            if (root == null) return;
            foreach (KeyValuePair<string, JSONNode> item in root.JSONDict)
            {
                PetConfigData data = new PetConfigData(item.Value);
                // In the object form, the key fills in a missing pet_id.
                if (string.IsNullOrEmpty(data.pet_id)) data.pet_id = item.Key;
                petConfigMap[data.pet_id] = data;
            }
            if (root.AsArray != null)
            {
                foreach (JSONNode node in root.AsArray)
                {
                    PetConfigData data = new PetConfigData(node);
                    petConfigMap[data.pet_id] = data;
                }
            }
        }

        public PetConfigData GetPetConfigData(string petId)
        {
            PetConfigData data;
            // A null id returns null before reaching TryGetValue, which throws on null keys.
            if (petId != null && petConfigMap.TryGetValue(petId, out data)) return data;
            return null;
        }
    }
}
