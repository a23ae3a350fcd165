/// <summary>
/// A set of battle stats: HP (current and max), attack, recovery, speed, critical and block rates
/// and percentages, and flat extra damage. Bonuses (glyphs, companions, gods) are summed with +.
/// </summary>
public class BattleAbility
{
    public float hp;
    public float hpMax;
    public float atk;
    public float rhp;
    public float speed;
    public float critRate;
    public float critDamage;
    public float blockRate;
    public float blockPercent;
    public float additionalDamage;

    public BattleAbility Clone()
    {
        return (BattleAbility)MemberwiseClone();
    }

    public static BattleAbility operator +(BattleAbility a, BattleAbility b)
    {
        BattleAbility r = a == null ? new BattleAbility() : a.Clone();
        if (b == null)
            return r;
        r.hp += b.hp;
        r.hpMax += b.hpMax;
        r.atk += b.atk;
        r.rhp += b.rhp;
        r.speed += b.speed;
        r.critRate += b.critRate;
        r.critDamage += b.critDamage;
        r.blockRate += b.blockRate;
        r.blockPercent += b.blockPercent;
        r.additionalDamage += b.additionalDamage;
        return r;
    }
}
