/*
 * Builds a guild boss contribution leaderboard from a JSON node by sorting members by
 * contribution, largest first, and filling a reusable pool of cells under a grid. Members whose
 * contribution is not positive are skipped and take no rank. Repeated Setup calls reuse earlier
 * cells and hide any left over. The local player's score and rank labels are filled when the
 * player is listed; otherwise a message label replaces them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class GuildBossRankingPage : MonoBehaviour {
	public UIGrid grid;
	public UILabel playerScoreLabel;
	public UILabel playerRankingLabel;
	public UILabel guildCountLabel;
	public UILabel msgLabel;

	[Header(" - Prefabs - ")]
	public GameObject rankingCellPrefab;

	/// <summary>
	/// Pooled cells indexed by zero-based rank; the pool grows only when rank reaches its count.
	/// </summary>
	List<FriendSelectionBase> rankCellList = new List<FriendSelectionBase>();
	public SimpleJSON.JSONNode rankingNode;
	
	public void Setup (SimpleJSON.JSONNode rankingNode) {
		this.rankingNode = rankingNode;
		if (rankingNode["guild_contribution_list"] != null) {
			var isPlayerInRanking = false;
			var rank = 0;
			var player = MainGameController.RunningGame.playerInfo;
			var rankingList = new List<RankData>();
		
			foreach (SimpleJSON.JSONNode contributionData in rankingNode["guild_contribution_list"].AsArray) {
				rankingList.Add(new RankData(){
					ID = contributionData["user_id"].Value,
					Name = contributionData["display_name"].Value,
					Conribution = contributionData["conribution"].AsInt
				});
			}
			// Comparing y to x puts larger contributions first, so 50, 120, 80 becomes 120, 80,
			// 50; List.Sort is unstable, so ties may come out in any order.
			rankingList.Sort(
				delegate(RankData x, RankData y)
				{ return y.Conribution.CompareTo(x.Conribution); }
			);
			FriendSelectionBase decoInstance;
			foreach (RankData rankData in rankingList)
			{
				if (rankData.Conribution > 0) {
					decoInstance = null;
					if (rankData.ID == player.UserID) {
						playerScoreLabel.text = rankData.Conribution.ToString ("#,##0");
						playerRankingLabel.gameObject.SetActive (true);
						guildCountLabel.gameObject.SetActive(true);
						msgLabel.gameObject.SetActive (false);
						playerRankingLabel.text = (rank + 1).ToString ();
						isPlayerInRanking = true;
					}
					// Check Guild Ranking Isn't Spawned
					if (rank == rankCellList.Count) {
						decoInstance = Instantiate (rankingCellPrefab).GetComponent<FriendSelectionBase> ();
						rankCellList.Add(decoInstance);
					} else {
						decoInstance = rankCellList[rank];
						decoInstance.gameObject.SetActive (true);
					}
					// Ranks 1 to 3 show a medal icon on the "Flag" background; from rank 4 on, the
					// icon is hidden and the number is shown.
					if (rank + 1 > 3) {
						decoInstance.PVPRaningLabel.text = (rank + 1).ToString ("N0");
						decoInstance.PVPRankingIcon.gameObject.SetActive (false);
						decoInstance.PositionBGSprite.spriteName = "Flag2";
					} else {
						decoInstance.PositionBGSprite.spriteName = "Flag";
						decoInstance.PVPRankingIcon.gameObject.SetActive (true);
						switch (rank + 1) {
						case 1:
							decoInstance.PVPRankingIcon.spriteName = "UI_LeaderBoard_1st";
							break;
						case 2:
							decoInstance.PVPRankingIcon.spriteName = "UI_LeaderBoard_2nd";
							break;
						case 3:
							decoInstance.PVPRankingIcon.spriteName = "UI_LeaderBoard_3rd";
							break;
						}
					}
					decoInstance.SelectionType = FriendSelectionBase.PlayerSelectionType.GuildBossMemberRanking;
					// Cell data is imported only when this member is found in the guild data.
					var member = GuildDataManager.Manager.GetGuildMember (player.guildData.GuildId, rankData.ID);
					if (member != null) {
						member.PlayerName = rankData.Name;
						member.GuildContribution = rankData.Conribution;
						decoInstance.importTeamateData (member);
					}
	
					decoInstance.transform.parent = grid.transform;
					decoInstance.transform.localScale = grid.transform.localScale;
					decoInstance.transform.localPosition = Vector3.zero;
					rank++;
				}
			}
			// Hides cells left over from an earlier, longer ranking.
			for (int i = rank; i < rankCellList.Count; i++) {
				rankCellList[i].gameObject.SetActive (false);
			}
			grid.Reposition ();
			// Rank now equals the number of members with positive contribution, so twelve such
			// members give "/12".
			guildCountLabel.text = "/" + rank.ToString ();
			if (!isPlayerInRanking) {
				playerScoreLabel.text = "0";
				playerRankingLabel.gameObject.SetActive (false);
				guildCountLabel.gameObject.SetActive(false);
				msgLabel.gameObject.SetActive (true);
			}
		}
		
	}
	
	public class RankData
	{
		public string ID { get; set; }
		public string Name { get; set; }
		public int Conribution { get; set; }
	}
}
