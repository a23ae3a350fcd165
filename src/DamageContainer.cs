/// <summary>
/// Result of CoreGameSystem.calculateFinalDamage for one hit: the floored damage, whether it
/// was a critical or a blocked hit with their factors, and the extra damage kept apart.
/// </summary>
public class DamageContainer
{
    public readonly int damage;
    public readonly bool isCritical;
    public readonly float criticalMultiply;
    public readonly bool isBlocked;
    public readonly float blockDamageReduction;
    public readonly float extraDamage;

    public DamageContainer(int damage, bool isCritical, float criticalMultiply, bool isBlocked, float blockDamageReduction, float extraDamage)
    {
        this.damage = damage;
        this.isCritical = isCritical;
        this.criticalMultiply = criticalMultiply;
        this.isBlocked = isBlocked;
        this.blockDamageReduction = blockDamageReduction;
        this.extraDamage = extraDamage;
    }

    public static DamageContainer Empty()
    {
        return new DamageContainer(0, false, 1f, false, 0f, 0f);
    }
}
