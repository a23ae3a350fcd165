/*
 * Builds a guild donation leaderboard from a JSON array. Each entry becomes a DonateData and is
 * linked to its guild member record when the name matches, and the list is sorted by donated
 * points from high to low. Setup then walks the sorted list to assign shared ranks, reuses or
 * creates one cell per entry under the grid, and marks ranks one to three with medal icons. Last,
 * it fills the player's own points, experience and rank, or shows the message label when the
 * player's name is absent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft;
using SimpleJSON;
public class GuildDonateRankingPage : MonoBehaviour
{
    public UIGrid grid;

    public UILabel playerDonatePointLabel;
    public UILabel playerDonateExpLabel;
    public UILabel playerRankingLabel;
    public UILabel guildCountLabel;
    public UILabel msgLabel;

    [Header(" - Prefabs - ")]
    // Prefabs
    public GameObject rankingCellPrefab;

    /// <summary>
    /// Cells persist across Setup calls and are reused by index. A new cell is instantiated only
    /// when the list is longer than any earlier one.
    /// </summary>
    List<GuildDonateRankingCell> rankCellList = new List<GuildDonateRankingCell>();

    public JSONNode rankingNode;

    public void Setup(JSONNode rankingNode)
    {
        this.rankingNode = rankingNode;
        PlayerData playerData = MainGameController.RunningGame.playerInfo;
        GuildData guildData = GuildPageCotorller.instance.guildData;

        List<DonateData> datalist = new List<DonateData>();
        DonateData selfDonateData = null;
        if(rankingNode !=null){
            foreach (JSONNode item in rankingNode.AsArray) {
                var data = new DonateData(item);
                string id;
                // The lookup is by display name. When it fails, member stays null and the comparer
                // cannot break ties for that entry.
                if(guildData.NameOfMember.TryGetValue (data.name,out id)){
                    data.member = guildData.MemberList [id].DataGuildMember;
                }
                datalist.Add(data);
            }

            datalist.Sort (new DonateData.Comparer());

            // Ranks are shared on equal points. For points 500, 300, 300, 100: 500 gets rank 1.
            // The first 300 adds the count of one to reach rank 2, the second 300 stays at 2, and
            // 100 adds the count of two to reach rank 4.
            int rank = 1;
            int sameRankCount = 0;
            int lastPoint = 0;
            for (int i = 0; i < datalist.Count; i++) {
                var data = datalist [i];

                GuildDonateRankingCell cell = null;
                if (data.donatePoint != lastPoint) {
                    lastPoint = data.donatePoint;
                    rank += sameRankCount;
                    sameRankCount = 0;
                }

                // This matches by name, so if two entries share the player's name, the later one
                // wins.
                if(data.name==playerData.PlayerName)
                {
                    selfDonateData = data;
                    playerRankingLabel.text= rank.ToString();
                }

                // 拿取Cell
                if (i >= rankCellList.Count)
                {

                    cell = GameObject.Instantiate(rankingCellPrefab).GetComponent<GuildDonateRankingCell>();
                    rankCellList.Add(cell);
                }
                else
                {
                    cell = rankCellList[i];
                    cell.gameObject.SetActive(true);
                }

                // 設定第幾名 & 設定Icon
                if (rank > 3)
                {
                    cell.PVPRaningLabel.text = rank.ToString("N0");
                    cell.PVPRankingIcon.gameObject.SetActive(false);
                    cell.PositionBGSprite.spriteName = "Flag2";


                }
                else
                {
                    cell.PositionBGSprite.spriteName = "Flag";
                    cell.PVPRankingIcon.gameObject.SetActive(true);
                    // Only ranks 1 to 3 reach this switch, so every case sets an icon.
                    switch (rank)
                    {
                        case 1:
                            cell.PVPRankingIcon.spriteName = "UI_LeaderBoard_1st";
                            break;
                        case 2:
                            cell.PVPRankingIcon.spriteName = "UI_LeaderBoard_2nd";
                            break;
                        case 3:
                            cell.PVPRankingIcon.spriteName = "UI_LeaderBoard_3rd";
                            break;
                    }
                }
                cell.importData(data.name,data.donatePoint,data.exp);
                // After reparenting, the cell is reset to the grid's scale and to zero position,
                // and grid.Reposition later lays the cells out.
                cell.transform.parent = grid.transform; 
                cell.transform.localScale = grid.transform.localScale;
                cell.transform.localPosition = Vector3.zero;
                sameRankCount++;
            }

            // Shown beside the player's rank, so rank 2 in a 20-entry list reads "2" and "/20".
            guildCountLabel.text= "/"+datalist.Count.ToString();
            for (int i = datalist.Count; i < rankCellList.Count; i++) {
                rankCellList[i].gameObject.SetActive(false);
            }
            grid.Reposition();
        }


        // With a null rankingNode, selfDonateData stays null, so zeros and the message label are
        // shown.
        playerDonatePointLabel.text = selfDonateData==null? "0":selfDonateData.donatePoint.ToString("#,##0");
        playerDonateExpLabel.text = selfDonateData==null? "0":selfDonateData.exp.ToString("#,##0");
        playerRankingLabel.gameObject.SetActive(selfDonateData!=null);
        guildCountLabel.gameObject.SetActive(selfDonateData!=null);
        msgLabel.gameObject.SetActive(selfDonateData==null);
    }
}


public class DonateData{
    public GuildMemberData member = null;
    public string name;
    public int donatePoint = 0;
    public int exp;
    /// <summary>
    /// A missing key leaves name null or donatePoint at 0.
    /// </summary>
    public DonateData(JSONNode node){
        if(node["name"]!=null){
            name = node["name"].Value;
        }
        if(node["total_oblation"]!=null){
            donatePoint = node["total_oblation"].AsInt;
        }

    }

    public class Comparer:IComparer<DonateData>
    {
        public int Compare (DonateData x, DonateData y)
        {
            // Multiplying by -1 gives descending order by points.
            if (x.donatePoint != y.donatePoint)
                return x.donatePoint.CompareTo (y.donatePoint) * -1;
            else if (x.member != null && y.member != null) {
                if (x.member.Position != y.member.Position)
                    return (x.member.Position.CompareTo (y.member.Position));
                else
                    return (x.member.JoinDate.CompareTo (y.member.JoinDate));
            }
            return 0;
        }
    }
}
