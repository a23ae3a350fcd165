/// <summary>Which blocks of the board may be touched while linking.</summary>
public enum BlockAvailableMode
{
    DisplayAll,
    Connecting,
    StackedOnly,
    SwapOnly,
    TriggeredOnly
}
