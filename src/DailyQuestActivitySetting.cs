/// <summary>
/// One activity step of the daily quests.
/// </summary>
public class DailyQuestActivitySetting
{
    /// <summary>Step number from 1; bit id-1 of the claimed-stage mask marks it claimed.</summary>
    public int id;
    public int targetScore;
}
