/// <summary>
/// Spine animation names of a pet-event character (the name is the animation's name in the
/// skeleton). A "_touch" animation without its own transform setting uses its "_idle" partner's.
/// </summary>
public enum PetEventAnimationName
{
    normal_idle,
    normal_touch,
}
