/// <summary>
/// One activity step of the daily quests.
/// </summary>
public class DailyQuestActivitySetting
{
}
