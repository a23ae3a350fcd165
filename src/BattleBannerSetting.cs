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
}
