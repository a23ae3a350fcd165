/// <summary>
/// One quest (mission) of the server's quest settings.
/// </summary>
public class QuestSetting
{
    public enum QuestType
    {
        Daily,
        Event,
        Achievement
    }

    public int ID;
    public string Description = "";
}
