/// <summary>
/// PvP ranks by ELO score (Converter.EloScoreToRank): a score at or above a rank's threshold
/// reaches that rank, D from 1000 up to S from 1800; below 1000 is NONE.
/// </summary>
public class PvPData
{
    public enum ERank
    {
        NONE = 0,
        D,
        C,
        B,
        A,
        S,
    }

    public const int RANK_SCORE_D = 1000;
    public const int RANK_SCORE_C = 1200;
    public const int RANK_SCORE_B = 1400;
    public const int RANK_SCORE_A = 1600;
    public const int RANK_SCORE_S = 1800;

    /// <summary>The player's ELO score ("elo_score").</summary>
    public double ELOScore;
}
