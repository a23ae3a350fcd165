/// <summary>
/// Kinds of battle status shown with a name (Converter.GetBuffDescription): attack up, damage
/// reduced, burnt, recovering and poisoned; BD_NONE for none.
/// </summary>
public enum BuffType
{
    BD_NONE = 0,
    BD_AttackBuff,
    BD_ReduceDmg,
    BD_Burnt,
    BD_Recover,
    BD_Poisoned,
}
