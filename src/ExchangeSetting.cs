/*
 * Holds an exchange event's id, event id, banner URL and timeslot read from server JSON; the
 * timeslot is keyed by the id written as a string.
 */
using SimpleJSON;

public class ExchangeSetting
{
    private int m_id;
    private string m_eventId;
    private string m_bannerUrl;
    private int m_timeSlotType;
    private PlayerData.Timeslot m_timeSlot;

    /// <summary>
    /// A default instance has id -1 and timeslot type 0; its strings and timeslot stay null.
    /// </summary>
    public ExchangeSetting()
    {
        m_id = -1;
        m_timeSlotType = 0;
    }

    public ExchangeSetting(JSONNode node)
    {
        if (node != null)
        {
            m_id = node["id"].AsInt;
            m_eventId = node["event_id"].Value;
            m_bannerUrl = node["banner_url"].Value;
            m_timeSlot = new PlayerData.Timeslot(m_id.ToString(), node["timeslot_detail"]);
            m_timeSlotType = node["timeslot_type"].AsInt;
        }
    }

    public PlayerData.Timeslot ExchangeSettingTimeSlot
    {
        get { return m_timeSlot; }
    }

    public string EventId
    {
        get { return m_eventId; }
    }

    public string GetBannerUrl
    {
        get { return m_bannerUrl; }
    }
}
