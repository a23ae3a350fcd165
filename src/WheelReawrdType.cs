/// <summary>
/// Kind of a lucky-wheel slot reward ("reward_type").
/// </summary>
public enum WheelReawrdType
{
    Normal = 0,
}
