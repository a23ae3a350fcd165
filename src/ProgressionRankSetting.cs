/// <summary>
/// One rank step of the progression (VIP) table.
/// </summary>
public class ProgressionRankSetting
{
}
