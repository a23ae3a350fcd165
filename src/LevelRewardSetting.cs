/// <summary>
/// The reward for reaching one player level.
/// </summary>
public class LevelRewardSetting
{
}
