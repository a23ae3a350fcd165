/// <summary>
/// The two stage lists of the clock tower: the daily stages (chapter 997) and the limited-time
/// episode stages (chapter 998).
/// </summary>
public enum ClockTowerChapterType
{
    DailyStage,
    EpisodeStage
}
