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

    public UIButton leaveButton;

    /// <summary>
    /// Lays a won room's prizes face-up on the cards, one a card (cards beyond them are hidden),
    /// as the prefab wires them: a card's collect ends in its shuffle, the shuffle in its
    /// animation's end, a draw counts one more open. The leave button calls onLeave.
    /// </summary>
    public void Setup(System.Collections.Generic.List<RewardData> rewards, EventDelegate.Callback onLeave)
    {
        openCount = 0;
        for (int i = 0; i < cards.Length; i++)
        {
            CardReward c = cards[i];
            c.gameObject.SetActive(i < rewards.Count);
            if (i >= rewards.Count) continue;
            c.SetupData(i, rewards[i], this);
            // Face-up is half a turn about Y, as the cards read their side (CardReward.Update).
            c.transform.localRotation = Quaternion.Euler(0, 180, 0);
            EventDelegate.Set(c.collectTween.onFinished, c.ShuffleCard);
            EventDelegate.Set(c.shuffleTween.onFinished, c.AnimationFinish);
            c.updateCardController = (card, reward) => openCount++;
        }
        EventDelegate.Set(leaveButton.onClick, onLeave);
    }

    /// <summary>A tap on a face-up card ends the preview: every card shown turns over and is shuffled.</summary>
    public void CardPreView()
    {
        if (cards == null) return;
        foreach (CardReward c in cards)
        {
            if (c != null && c.gameObject.activeSelf) c.RotateCard(true);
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
