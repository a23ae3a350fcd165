/// <summary>
/// State of one step reward of the subspace gacha, as the server's step_extra_reward sends it.
/// </summary>
public enum SubspaceStepRewardStatus
{
    notReached = 0,
    canClaim = 1,
    claimed = 2,
}
