/*
 * Turns one mission entry of JSON into its serial id, mission id and reward; the reward is built
 * from the same whole node.
 */
using SimpleJSON;
using LitJson;
using GameEngine_Data.Data_Formats;
using GameEngine_Pet.Management;
using GameEngine_UI;

namespace GameEngine_Battle
{
    public class BattleMission
    {
        public string SerialId;
        public string MissionId;
        public RewardData RewardData;

        public BattleMission(JSONNode dataNode)
        {
            SerialId = dataNode["id"].Value;
            MissionId = dataNode["battle_mission_id"].Value;

            RewardData = new RewardData(dataNode);
        }
    }


} //namespace
