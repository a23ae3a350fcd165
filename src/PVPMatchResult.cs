/// <summary>
/// The outcome of one simulated PvP team battle: who won, after how many rounds, and the damage
/// each side dealt.
/// </summary>
public class PVPMatchResult
{
    public bool isWin;
    public int RoundPass;
    public long PlayerDamageDeal;
    public long EnemyDamageDeal;
}
