/// <summary>
/// The player's record of one subscription (month card): whether it runs and whether today's
/// reward can be claimed.
/// </summary>
public class SubscribeRecord
{
    public bool isActive;
    public bool canGet;
}
