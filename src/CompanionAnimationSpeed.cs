/// <summary>
/// Playback states of a companion episode animation, each with its own speed: Normal, Click
/// (while the player taps the charge bar), Max (bar full) and Finish.
/// </summary>
public enum CompanionAnimationSpeed
{
    Normal,
    Click,
    Max,
    Finish,
}
