/// <summary>
/// Which transform value a pet-event animation setting holds.
/// </summary>
public enum PetEventAnimationTransform
{
    Position,
    Rotation,
    Scale,
}
