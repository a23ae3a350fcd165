/// <summary>
/// One Mora (finger-guessing) event: its id and its time window in server unix seconds.
/// </summary>
public class EventMoraSetting
{
    public int eventId;
    public long startTime;
    public long endTime;
}
