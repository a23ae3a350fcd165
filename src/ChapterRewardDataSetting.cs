/// <summary>
/// The reward of one chapter progress step.
/// </summary>
public class ChapterRewardDataSetting
{
}
