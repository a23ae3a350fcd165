/// <summary>
/// When an area effect picks its targets: with the normal attack or with the skill.
/// </summary>
public enum AttackAreaTiming
{
    ATTACK,
    SKILL,
}
