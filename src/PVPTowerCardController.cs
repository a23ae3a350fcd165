using UnityEngine;

/// <summary>
/// The PvP-tower reward cards: how many were opened and what the next one costs (openCosts
/// gives the gem cost by the number already opened; the last entry repeats).
/// </summary>
public class PVPTowerCardController : MonoBehaviour
{
    public int openCount;
    public int[] openCosts = new int[0];
    public CardReward[] cards;

    public int GetOpenCost()
    {
        if (openCosts == null || openCosts.Length == 0) return 0;
        return openCosts[Mathf.Min(openCount, openCosts.Length - 1)];
    }

    /// <summary>Shows every card's prize face-up before drawing.</summary>
    public void CardPreView()
    {
        if (cards == null) return;
        foreach (CardReward c in cards)
        {
            if (c != null) c.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// The server counted more draws than this screen knows (the draw was made elsewhere): take
    /// its count and lay the prizes still to be won on the cards not yet chosen, in order.
    /// </summary>
    public void RefreshNotSyncData(int newCount, System.Collections.Generic.List<RewardData> remainRewards)
    {
        openCount = newCount;
        if (cards == null || remainRewards == null) return;
        int next = 0;
        foreach (CardReward c in cards)
        {
            if (c == null || c.choosed) continue;
            if (next >= remainRewards.Count) break;
            c.RefreshReward(remainRewards[next++]);
        }
    }
}
