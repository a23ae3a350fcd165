/// <summary>
/// The Spine animations of a companion figure; each name is the animation's name in the skeleton.
/// animation01..04 are an episode's parts (sub-episode 1..4), Train_* the training pose.
/// </summary>
public enum CompanionAnimationName
{
    animation01,
    animation02,
    animation03,
    animation04,
    Train_Idle,
    Train_Touch,
}
