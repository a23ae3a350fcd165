/// <summary>
/// Phase of a running battle, held by CoreGameSystem and checked by the board, the modes and
/// the co-op code before they accept input or advance.
/// </summary>
public enum GameState
{
    GAME_ENTRY,
    GAME_PLAYING,
    GAME_WORK,
    GAME_WORKING,
    GAME_SWAP_BLOCK,
    GAME_DESTROYING_BLOCK,
    GAME_ATTACKING,
    GAME_SELECTING_SKILL,
    GAME_RUNNING_SKILL_3TIMES,
    GAME_RUNNING_SKILL_BIG_BOMB,
    GAME_EASTER,
    GAME_PAUSED,
    GAME_RESULT,
    GAME_RESULT_SCORE_SUMMARY,
    GAME_END,
    GAME_PET_DETAIL,
}
