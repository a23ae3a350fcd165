/// <summary>
/// The player's record of one subscription (month card): whether it runs and whether today's
/// reward can be claimed.
/// </summary>
public class SubscribeRecord
{
    public bool isActive;
    public bool canGet;

    /// <summary>The month card's setting id (MallSubscribeSetting.id).</summary>
    public int id;

    /// <summary>Unix time at which the subscription ends.</summary>
    public long expireTime;

    /// <summary>Unix time of the last daily reward claimed.</summary>
    public long lastCollectedTime;
}
