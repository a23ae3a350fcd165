/// <summary>
/// One promoted event banner (APIPath.GetBattleBanner): its picture, its time window in server
/// unix seconds, and the part of the game a tap opens (system, with subSystemId choosing within
/// it, e.g. which shop tab).
/// </summary>
public class BattleBannerSetting
{
    public string imgPath = "";
    public long event_start_time;
    public long event_end_time;
    public GameSystem system = GameSystem.DEFAULT;
    public int subSystemId;

    public BattleBannerSetting()
    {
    }

    /// <summary>From "img_path", "event_start_time", "event_end_time", "system" and "sub_system_id".</summary>
    public BattleBannerSetting(SimpleJSON.JSONNode node)
    {
        imgPath = node["img_path"].Value;
        event_start_time = node["event_start_time"].AsLong;
        event_end_time = node["event_end_time"].AsLong;
        system = (GameSystem)node["system"].AsInt;
        subSystemId = node["sub_system_id"].AsInt;
    }
}
