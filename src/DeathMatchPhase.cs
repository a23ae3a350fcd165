/// <summary>
/// The three stages of a death-match season; a player's qualified stage is compared with it.
/// </summary>
public enum DeathMatchPhase
{
    Trial = 0,
    Classic = 1,
    Finals = 2
}
