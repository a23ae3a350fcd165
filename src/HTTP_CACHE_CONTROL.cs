/// <summary>
/// How long a downloaded document stays fresh before it is fetched again; the value is in days.
/// </summary>
public enum HTTP_CACHE_CONTROL
{
    ONE_MOUNTH = 30,
}
