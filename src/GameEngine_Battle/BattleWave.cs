using System.Collections.Generic;
using SimpleJSON;
using GameEngine_Pet;

namespace GameEngine_Battle
{
    /// <summary>
    /// One wave of a battle: its enemy pets (a slot may be empty), its god pets, the boss flag and
    /// the rewards it drops. Parsed from one element of a battle's "waves" array.
    /// </summary>
    public class BattleWave
    {
        public List<PetSerializedData_v2> Enemies = new List<PetSerializedData_v2>();
        public List<GodSerializedData> GodPets = new List<GodSerializedData>();
        public List<RewardData> Rewards = new List<RewardData>();
        public bool isBossWave;
        public bool IsUseJrc;

        public BattleWave()
        {
        }

        public BattleWave(JSONNode node, bool isUseJrc = true)
        {
            IsUseJrc = isUseJrc;
            if (node == null)
                return;
            isBossWave = node["is_boss"].AsBool;
            // An empty or "null" slot keeps its place as a null enemy, so stand positions stay.
            foreach (JSONNode enemy in node["enemies"].Childs)
            {
                if (enemy == null || enemy.Value == "null" || enemy.Count == 0)
                    Enemies.Add(null);
                else
                    Enemies.Add(new PetSerializedData_v2(enemy));
            }
            foreach (JSONNode god in node["gods"].Childs)
            {
                if (god != null && god.Count > 0)
                    GodPets.Add(new GodSerializedData(god));
            }
            foreach (JSONNode reward in node["rewards"].Childs)
            {
                Rewards.Add(new RewardData(reward));
            }
        }

        public bool IsAllDead()
        {
            foreach (PetSerializedData_v2 enemy in Enemies)
            {
                if (enemy != null && enemy.CurrentHP > 0)
                    return false;
            }
            return true;
        }
    }
}
