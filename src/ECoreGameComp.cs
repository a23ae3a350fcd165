using UnityEngine;

/// <summary>
/// Layout values and Spine animation names shared by the battle screen and the result pages
/// (the win/lose banners play ANI_NAME_KEY_ENTRY once, then loop ANI_NAME_KEY_IDLE).
/// </summary>
public static class ECoreGameComp
{
    public const float PLAYER_PET_GRID_CHILD_X_POS = 106f;
    public static readonly Vector3 PLAYER_PET_GRID_TWEEN_START_POS = new Vector3(0f, -300f, 0f);

    public const string ANI_NAME_KEY_ENTRY = "Entry";
    public const string ANI_NAME_KEY_IDLE = "Idle";
}
