/// <summary>
/// What a companion skill raises ("effect_type" of its setting): attack, max HP or recovery (RHP)
/// of the pets of one block colour (Blue, Red, Green, Yellow, Void = dark) or of one clan (Art =
/// Support, PE = Damage, Literature = Heal, Science = Defence). Three values per group, in that
/// order.
/// </summary>
public enum CompanionSkillEffectType
{
    None = 0,
    BlueAtk = 1,
    BlueHP = 2,
    BlueRHP = 3,
    RedAtk = 4,
    RedHP = 5,
    RedRHP = 6,
    GreenAtk = 7,
    GreenHP = 8,
    GreenRHP = 9,
    YelloAtk = 10,
    YellowHP = 11,
    YelloRHP = 12,
    ArtAtk = 13,
    ArtHP = 14,
    ArtRHP = 15,
    PEAtk = 16,
    PEHP = 17,
    PERHP = 18,
    LiteratureAtk = 19,
    LiteratureHP = 20,
    LiteratureRHP = 21,
    ScienceAtk = 22,
    ScienceHP = 23,
    ScienceRHP = 24,
    VoidAtk = 25,
    VoidHP = 26,
    VoidRHP = 27,
}
