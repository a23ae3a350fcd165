/// <summary>
/// Difficulty of the PvP tower run.
/// </summary>
public enum PVPTowerDifficulty
{
    Normal = 0,
    Hard = 1
}
