/// <summary>
/// One quest of an event.
/// </summary>
public class EventQuestSetting
{
    public int id;
    public string description = "";
}
