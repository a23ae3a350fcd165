/// <summary>
/// One rank step of the progression (VIP) table.
/// </summary>
public class ProgressionRankSetting
{
    public int level;

    /// <summary>A row of the system property's "progression_rank" table ("level").</summary>
    public ProgressionRankSetting(SimpleJSON.JSONNode node)
    {
        level = node["level"].AsInt;
    }
}
