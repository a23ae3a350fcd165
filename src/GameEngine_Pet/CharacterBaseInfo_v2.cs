using System;
using System.Collections.Generic;
using SimpleJSON;
using UniRx;
using UnityEngine;

namespace GameEngine_Pet
{
    /// <summary>
    /// Base information of one pet kind (name, rarity, element, clan, stat curve); PetSerializedData_v2
    /// and GodBaseInfo build on it. The constructor hands the node to setupData, which subclasses
    /// extend; absent keys keep their values.
    /// </summary>
    public class CharacterBaseInfo_v2
    {
        public string pet_id = "";
        public string Name = "";
        public Rarity rarity = Rarity.N;
        public CollectType collectType = CollectType.None;
        public List<PetClan> ClanList = new List<PetClan>();
        public List<CharacterProperty> PropertyList = new List<CharacterProperty>();
        public PetExpType ExpType = ServerSetingDefaultValue.PetDefaultExpType;

        public float base_hp;
        public float base_atk;
        public float base_rhp;
        public float max_hp;
        public float max_atk;
        public float max_rhp;
        public float HP_growth = 1f;
        public float ATK_growth = 1f;
        public float RHP_growth = 1f;

        public int qualityType;
        public string evolve_itemID1 = "";
        public string evolve_itemID2 = "";
        public int clan_set;
        public int defaultStar;
        public bool is_enemy;

        /// <summary>The player's star spirit (fragments) of this kind.</summary>
        public int starSoul;
        /// <summary>Might: the strength figure the server computes for an owned pet.</summary>
        public int ability;

        public DateTime create_time;
        public DateTime last_update_time;

        /// <summary>Raised when setupData changes the pet's shown values.</summary>
        public Subject<bool> petInfoChange = new Subject<bool>();

        public CharacterBaseInfo_v2(JSONNode node)
        {
            setupData(node);
        }

        /// <summary>
        /// The owned pet behind this entry: an owned pet is its own; a base info gives the player's
        /// pet of that kind, or null when the player has none.
        /// </summary>
        public PetSerializedData_v2 SerialPetData
        {
            get
            {
                PetSerializedData_v2 self = this as PetSerializedData_v2;
                if (self != null)
                {
                    return self;
                }
                if (MainGameController.RunningGame == null || MainGameController.RunningGame.playerInfo == null)
                {
                    return null;
                }
                PlayerData player = MainGameController.RunningGame.playerInfo;
                string serialId;
                PetSerializedData_v2 pet = null;
                if (player.PetIdMap.TryGetValue(pet_id, out serialId) && player.PetList.TryGetValue(serialId, out pet))
                {
                    return pet;
                }
                return null;
            }
        }

        /// <summary>
        /// Value of a stat at a level: base at level 1, max at levelLimit, on the curve
        /// ((lv - 1) / (levelLimit - 1)) ^ growth, rounded.
        /// </summary>
        public static int CalcAbility(float baseValue, float maxValue, int level, float growth, int levelLimit)
        {
            if (levelLimit <= 1)
            {
                return Mathf.RoundToInt(maxValue);
            }
            double t = Math.Max(0.0, (level - 1) / (double)(levelLimit - 1));
            return (int)Math.Round(baseValue + (maxValue - baseValue) * Math.Pow(t, growth));
        }

        public virtual void setupData(JSONNode node = null)
        {
            if (node == null)
            {
                return;
            }
            if (node["pet_id"] != null) pet_id = node["pet_id"].Value;
            if (node["name"] != null) Name = node["name"].Value;
            if (node["rarity"] != null) rarity = (Rarity)node["rarity"].AsInt;
            if (node["collect_type"] != null) collectType = (CollectType)node["collect_type"].AsInt;
            // "clan" and "property" are one id or a list of ids.
            if (node["clan"] != null)
            {
                ClanList = new List<PetClan>();
                foreach (int id in Ids(node["clan"]))
                {
                    ClanList.Add(PetClan.Get(id));
                }
            }
            if (node["property"] != null)
            {
                PropertyList = new List<CharacterProperty>();
                foreach (int id in Ids(node["property"]))
                {
                    CharacterProperty property;
                    PropertyList.Add(ServerSetingDefaultValue.CharacterPropertyMapping.TryGetValue(id, out property) ? property : new CharacterProperty(id, ""));
                }
            }
            if (node["base_hp"] != null) base_hp = node["base_hp"].AsFloat;
            if (node["base_atk"] != null) base_atk = node["base_atk"].AsFloat;
            if (node["base_rhp"] != null) base_rhp = node["base_rhp"].AsFloat;
            if (node["max_hp"] != null) max_hp = node["max_hp"].AsFloat;
            if (node["max_atk"] != null) max_atk = node["max_atk"].AsFloat;
            if (node["max_rhp"] != null) max_rhp = node["max_rhp"].AsFloat;
            if (node["hp_growth"] != null) HP_growth = node["hp_growth"].AsFloat;
            if (node["atk_growth"] != null) ATK_growth = node["atk_growth"].AsFloat;
            if (node["rhp_growth"] != null) RHP_growth = node["rhp_growth"].AsFloat;
            if (node["quality_type"] != null) qualityType = node["quality_type"].AsInt;
            if (node["evolve_item_id_1"] != null) evolve_itemID1 = node["evolve_item_id_1"].Value;
            if (node["evolve_item_id_2"] != null) evolve_itemID2 = node["evolve_item_id_2"].Value;
            if (node["clan_set"] != null) clan_set = node["clan_set"].AsInt;
            if (node["default_star"] != null) defaultStar = node["default_star"].AsInt;
            if (node["is_enemy"] != null) is_enemy = node["is_enemy"].AsBool;
            if (node["might"] != null) ability = node["might"].AsInt;
        }

        static IEnumerable<int> Ids(JSONNode node)
        {
            JSONArray list = node.AsArray;
            if (list != null)
            {
                foreach (JSONNode item in list)
                {
                    yield return item.AsInt;
                }
            }
            else if (node.Value != "")
            {
                yield return node.AsInt;
            }
        }
    }
}
