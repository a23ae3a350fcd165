using System.Collections.Generic;
using SimpleJSON;
using UniRx;

/// <summary>
/// The Mora events by id. The current one is the event whose time window holds the server time.
/// </summary>
public class EventMoraManager
{
    static EventMoraManager _instance;

    public static EventMoraManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new EventMoraManager();
            }
            return _instance;
        }
    }

    public Dictionary<int, EventMoraSetting> EventSettings = new Dictionary<int, EventMoraSetting>();

    /// <summary>
    /// Both bounds are exclusive; -1 when no event runs.
    /// </summary>
    public static int CurrentEventId()
    {
        long now = GameTime.Instance.ServerUnixForCountDown;
        foreach (EventMoraSetting setting in Instance.EventSettings.Values)
        {
            if (now > setting.startTime && now < setting.endTime)
            {
                return setting.eventId;
            }
        }
        return -1;
    }

    /// <summary>
    /// Null when no event runs.
    /// </summary>
    public static EventMoraSetting CurrentEventSetting()
    {
        EventMoraSetting setting;
        Instance.EventSettings.TryGetValue(CurrentEventId(), out setting);
        return setting;
    }

    /// <summary>
    /// The player's record ("pet_event_user") by event id, as the server last sent it.
    /// </summary>
    public Dictionary<int, JSONNode> UserEventData = new Dictionary<int, JSONNode>();

    /// <summary>The energy of the player's last record, which the main page shows.</summary>
    public ReactiveProperty<int> Energy = new ReactiveProperty<int>(0);

    /// <summary>
    /// Keeps the record under the running event's id; an absent record is ignored.
    /// </summary>
    public void UpdateUserEventData(JSONNode node)
    {
        if (node == null)
        {
            return;
        }
        UserEventData[CurrentEventId()] = node;
        Energy.Value = node["energy"].AsInt;
    }
}
