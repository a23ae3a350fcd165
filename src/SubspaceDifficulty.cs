/// <summary>
/// Difficulty of a subspace event stage or boss. The server's boss_stage and normal_stage arrays
/// are read in this order (index n is the difficulty with value n).
/// </summary>
public enum SubspaceDifficulty
{
    Normal = 0,
    Hard = 1,
    Inferno = 2,
    Easy = 3,
}
