/// <summary>
/// What a glyph effect raises; the server's "effect_type" number. IncCritRate, IncCritDamage and
/// IncBlockPercent are other names of CriticalRate, CriticalPercent and BlockPercent.
/// </summary>
public enum GlyphEffectType
{
    None = 0,
    IncreaseAtk = 1,
    IncHp = 2,
    IncRHP = 3,
    ReduceCD = 4,
    IncSpeed = 5,
    CriticalRate = 6,
    CriticalPercent = 7,
    BlockPercent = 8,
    BlockRate = 9,
    AdditionalAttack = 10,
    PropertyIncAtk = 11,
    ClanIncAttack = 12,
    AllDamage = 13,
    DmgReduction = 14,
    DmgReductionFromClan = 15,
    DmgReductionFromProperty = 16,

    IncCritRate = CriticalRate,
    IncCritDamage = CriticalPercent,
    IncBlockPercent = BlockPercent
}
