using UnityEngine;

/// <summary>
/// A bomb: counts down times rounds and then blows up, hurting the team by v (in unit u, as the
/// buffs' CalcVU reads it: 1 = percent of max HP, 2 = multiplier above 1, 3 = flat). Destroying the
/// block defuses it.
/// </summary>
public class LockBomb : BlockLock
{
    public SecretFloat v = 1f;
    public SecretInt u = 1;

    public override bool AbleConnect()
    {
        return true;
    }

    public override bool DestroyWithBlock()
    {
        return true;
    }

    public override bool Hit(CoreGameSystem core)
    {
        SelfDestroy();
        return false;
    }

    public override void RoundEnd(CoreGameSystem core)
    {
        times.Value = times - 1;
        if (times > 0)
            return;
        if (core != null && core.Mode != null)
        {
            float max = core.Mode.GetPlayerHPMax();
            float damage = u == 1 ? max * v / 100f : u == 2 ? max * (v - 1f) : u == 3 ? (float)v : 0f;
            if (damage > 0f)
                core.damageOnPlayer(Mathf.Floor(damage));
        }
        SelfDestroy();
    }
}
