using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// The death-match leaderboard tab: the season's top players by rank (one cell each, name and
/// points) and the player's own rank and points, asked for each time the tab shows.
/// </summary>
public class DeathMatchRankingPage : MonoBehaviour
{
    public UIScrollModule scrollModule;

    public UILabel ownRankLabel;

    public UILabel ownPointLabel;

    public List<DeathMatchPlayer> rankingList = new List<DeathMatchPlayer>();

    bool poolReady;

    void OnEnable()
    {
        StartCoroutine(LoadRanking());
    }

    IEnumerator LoadRanking()
    {
        if (!poolReady)
        {
            poolReady = true;
            yield return StartCoroutine(scrollModule.initPool(10, UpdateRankCell, 1, 2));
        }
        APIRequest.APICall(APIPath.DeathMatchRankingList, NetworkHandler.HTTP_METHOD_GET, null, json =>
        {
            if (this != null) SetRanking(json);
        });
    }

    /// <summary>
    /// Reads the answer: "ranking" (players with "rank") shown from the first rank down, and "user"
    /// (the player's own rank and points, 0 while unranked).
    /// </summary>
    public void SetRanking(JSONNode json)
    {
        rankingList = new List<DeathMatchPlayer>();
        foreach (JSONNode node in json["ranking"].Childs)
        {
            rankingList.Add(new DeathMatchPlayer(node));
        }
        rankingList.Sort((a, b) => a.rank.CompareTo(b.rank));
        DeathMatchPlayer own = DeathMatchManager.instance.ownPlayer;
        own.Import(json["user"]);
        ownRankLabel.text = own.rank > 0 ? own.rank.ToString() : "-";
        ownPointLabel.text = own.point.ToString();
        scrollModule.SetDataList(rankingList, false, 0f);
    }

    void UpdateRankCell(GameObject go, object data)
    {
        go.GetComponent<DeathMatchPlayerCell>().SetupPlayerData((DeathMatchPlayer)data, false);
    }
}
