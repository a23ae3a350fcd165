/// <summary>Error codes of APIError that the game reacts to.</summary>
public static class APIErrorCode
{
    public const int NETWORK = -1;
    public const int TIMEOUT = -2;
    public const int _DATA_OUT_OF_SYNC = 10001;
    public const int _OPENING_TIME_EXPIRED = 11024;
}
