/// <summary>
/// Kind of asset a reward or cost entry gives or takes; the server sends it as "asset_type".
/// </summary>
public enum RewardType
{
    NONE = 0,
    Gem = 1,
    Gold = 2
}
