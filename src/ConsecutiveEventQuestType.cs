/// <summary>
/// Kind of a consecutive (top-up) event quest ("quest_type").
/// </summary>
public enum ConsecutiveEventQuestType
{
    ConsecutiveTopup = 0,
    DailyTopup = 1,
}
