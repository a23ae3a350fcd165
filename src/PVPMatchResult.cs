/// <summary>
/// The outcome of one simulated PvP team battle: who won, after how many rounds, the most full
/// attacks the player's side made in a round (its combo), and the damage each side dealt.
/// </summary>
public class PVPMatchResult
{
    public bool isWin;
    public int RoundPass;
    public int ComboHighest;
    public long PlayerDamageDeal;
    public long EnemyDamageDeal;
}
