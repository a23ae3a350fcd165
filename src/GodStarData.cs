/// <summary>
/// Data of one god star step.
/// </summary>
public class GodStarData
{
}
