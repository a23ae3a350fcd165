using SimpleJSON;

/// <summary>
/// The player's progress in one pet event ("pet_event_user"): the intimacy (booster) level
/// reached, from 1.
/// </summary>
public class PlayerEventData
{
    public int eventId;
    public int boosterLevel = 1;

    public PlayerEventData(int eventId, JSONNode node)
    {
        this.eventId = eventId;
        if (node["booster_level"] != null)
            boosterLevel = node["booster_level"].AsInt;
    }
}
