/// <summary>
/// One personal PvP reward tier.
/// </summary>
public class PvPPersonalRewardSetting
{
}
