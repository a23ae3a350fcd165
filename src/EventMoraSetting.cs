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

    /// <summary>
    /// A row of the pet event settings' "mora_event" table: "event_id", "start_time", "end_time",
    /// "event_item" (a reward node), "energy_refill_amount", "energy_refill_cost" (gems) and
    /// "wine_list".
    /// </summary>
    public EventMoraSetting(SimpleJSON.JSONNode node)
    {
        eventId = node["event_id"].AsInt;
        startTime = node["start_time"].AsLong;
        endTime = node["end_time"].AsLong;
        eventItem = new RewardData(node["event_item"]);
        energyRefillAmount = node["energy_refill_amount"].AsInt;
        foreach (SimpleJSON.JSONNode cost in node["energy_refill_cost"].Childs)
        {
            energyRefillCost.Add(cost.AsInt);
        }
        foreach (SimpleJSON.JSONNode wine in node["wine_list"].Childs)
        {
            wineDataList.Add(new WineSetting(wine));
        }
    }
}
