using System.Collections.Generic;

/// <summary>
/// One Mora (finger-guessing) event: its id and its time window in server unix seconds, the item
/// that refills energy, and the wines the player can bring.
/// </summary>
public class EventMoraSetting
{
    public int eventId;
    public long startTime;
    public long endTime;
    /// <summary>The event item spent on energy refills (one per refill).</summary>
    public RewardData eventItem = new RewardData();
    /// <summary>Energy gained per refill.</summary>
    public int energyRefillAmount;
    /// <summary>Gems per refill; the first entry is the price.</summary>
    public List<int> energyRefillCost = new List<int>();
    public List<WineSetting> wineDataList = new List<WineSetting>();
}
