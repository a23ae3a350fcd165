/*
 * Keeps one battle, its restore table and the teammate list in static fields shared by all
 * callers. PrepareBattle stores the battle and the restore table. StartBattle later marks that
 * battle started and hands the table to the page-restore action, so the two must run in that
 * order. setTeammates rebuilds the teammate list from a JSON array, and FindStory loads a numbered
 * story file from persistent storage.
 */
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using MovementEffects;
using SimpleJSON;
using GameEngine_Pet.Management;
using UnityEngine;

namespace GameEngine_Battle
{
    public class BattleManager
    {
        // prepares the battle
        public static void PrepareBattle(BattleObject battleObject, Hashtable restoreInfo = null)
        {
            currentBattle = battleObject;
            _restoreInfo = restoreInfo;
        }

        // starts battle
        public static void StartBattle()
        {
			// With no prepared battle this does nothing, and the restore action keeps whatever it
			// held before.
			if (currentBattle != null)
            {
				currentBattle.isStarted = true;
                // force to reset the restore info, or battlePage will reconstruct the battle again in the Next Frame.
                MainGameController.RunningGame.RestorePageAction.PageId = RestorePageId.None;
                MainGameController.RunningGame.RestorePageAction.Info = _restoreInfo;
            }
        }

        // gets the current battle
        public static BattleObject GetCurrentBattle()
        {
            return currentBattle;
        }

        // ends the battle clear the current battle
        public static void EndCurrentBattle()
        {
            currentBattle = null;
        }

        /// <summary>
        /// Clears the list first, so each call replaces the previous team; an entry without user_id
        /// is registered under an empty id.
        /// </summary>
        public static void setTeammates(SimpleJSON.JSONNode teamatesNode)
        {
			teamates.Clear();

            foreach (JSONNode dataInfo in teamatesNode.AsArray)
            {
                TeamateData data = PlayerDataManager.Manager.AddPlayer(
                    dataInfo["user_id"] != null ? dataInfo["user_id"].Value : "",
                    dataInfo
                );

                teamates.Add(data);
            }
        }

		/// <summary>
		/// Returns the same list instance that setTeammates clears and refills, so a caller holding
		/// it sees later changes.
		/// </summary>
		public static List<TeamateData> AvailableTeammates()
		{
			return teamates;
		}

        /// <summary>
        /// Returns null for ids of zero or below and for a missing or empty file. Example: id 7
        /// reads persistentDataPath/Assets/story/7.json and parses its text.
        /// </summary>
        public static JSONNode FindStory(int storyId)
        {
            if (storyId > 0)
            {
                System.IO.FileInfo fi = new System.IO.FileInfo(string.Format("{0}/Assets/story/{1}.json", Application.persistentDataPath, storyId));
                if (fi.Exists && fi.Length > 0)
                {
                    return SimpleJSON.JSON.Parse(System.IO.File.ReadAllText(fi.FullName));
                }
            }
            return null;
        }


        private static BattleObject currentBattle = null;
        internal static string Json = string.Empty;
        private static List<TeamateData> teamates = new List<TeamateData>();
        private static Hashtable _restoreInfo = null;
    } //class
} //namespace
