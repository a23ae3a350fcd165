using UnityEngine;

/// <summary>
/// Timing and size constants of the interface animations.
/// </summary>
public static class EAnimation
{
    /// <summary>Size the "new" badge pulses to.</summary>
    public static readonly Vector3 BATTLE_SELECTION_NEW_ICON_SCALE = new Vector3(1.2f, 1.2f, 1f);
    public const float BATTLE_SELECTION_NEW_ICON_SCALE_TWEEN_DURATION = 0.5f;
    public const float PET_IN_USE_LABEL_TWEEN_DURATION = 0.5f;
    /// <summary>Seconds before the covered cards of a multi-summon turn over by themselves.</summary>
    public const float SUMMON_RESULT_AUTO_REVEAL_ICON_DELAY = 1.0f;
}
