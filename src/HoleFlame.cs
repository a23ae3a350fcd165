using UnityEngine;

/// <summary>
/// A burning cell: linking over it hurts the team by v (unit u, as CalcVU: 1 = percent of max HP,
/// 2 = multiplier above 1, 3 = flat); it burns out after its rounds.
/// </summary>
public class HoleFlame : HoleAppend
{
    public SecretFloat v = 10f;
    public SecretInt u = 1;

    public void Countdown(int rounds)
    {
        round.Value = rounds;
    }

    public override void TouchOver(CoreGameSystem core)
    {
        if (destroyed || core == null || core.Mode == null)
            return;
        float max = core.Mode.GetPlayerHPMax();
        float damage = u == 1 ? max * v / 100f : u == 2 ? max * (v - 1f) : u == 3 ? (float)v : 0f;
        if (damage > 0f)
            core.damageOnPlayer(Mathf.Floor(damage));
    }
}
