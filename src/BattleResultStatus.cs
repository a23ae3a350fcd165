/// <summary>
/// Outcome of one death-match battle.
/// </summary>
public enum BattleResultStatus
{
    Pending = 0,
    Win = 1,
    Lose = 2
}
