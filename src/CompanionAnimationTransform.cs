/// <summary>
/// Which transform value an animation's placement entry holds: local position, rotation (Euler
/// angles) or scale.
/// </summary>
public enum CompanionAnimationTransform
{
    Position,
    Rotation,
    Scale,
}
