/// <summary>
/// Tile and rune codes of the link-match board. The colours share their numbers with the pet
/// element ids (1 fire/red, 2 water/blue, 3 wind/green, 4 storm/yellow, 5 dark), so a pet's
/// property casts straight to a BlockType. Special blocks are 2xy (x the family, y the level);
/// enemy blocks are above 400. AutoBattleMachine relies on each family being one contiguous range.
/// </summary>
public enum BlockType
{
    IGNORE = -1,
    NONE = 0,

    COLOR_RED = 1,
    COLOR_BLUE = 2,
    COLOR_GREEN = 3,
    COLOR_YELLOW = 4,
    COLOR_DARK = 5,
    ANY_COLOR = 7,

    Fire = COLOR_RED,
    Water = COLOR_BLUE,
    Wood = COLOR_GREEN,
    Light = COLOR_YELLOW,
    Dark = COLOR_DARK,

    MATCHED_1LINE = 211,
    MATCHED_2LINES = 212,
    MATCHED_3LINES = 213,
    MATCHED_POWER2 = 214,
    MATCHED_BOMB1 = 221,
    MATCHED_BOMB2 = 222,
    MATCHED_BOMB3 = 223,
    MATCHED_HEAL1 = 231,
    MATCHED_HEAL2 = 232,
    MATCHED_HEAL3 = 233,
    MATCHED_THUNDER1 = 241,
    MATCHED_THUNDER2 = 242,
    MATCHED_THUNDER3 = 243,
    MATCHED_CROSS1 = 251,
    MATCHED_CROSS2 = 252,
    MATCHED_CROSS3 = 253,

    LINE_BLOCK_VERTICAL_LINE = MATCHED_1LINE,
    LINE_BLOCK_HORIZONTAL_LINE = MATCHED_2LINES,
    X_CROSS_LINE_BLOCK = MATCHED_3LINES,
    BOMB_1__BLOCK = MATCHED_BOMB1,
    X_CROSS_BOMB_BLOCK = MATCHED_BOMB2,
    X_CROSS_BOMB_BLOCK_LEVEL_2 = MATCHED_BOMB3,
    THUNDER_2_BLOCK = MATCHED_THUNDER2,

    ENEMY_BLOCK = 400,
    DEATH_BLOCK = 401,
    ICE_BLOCK = 411,
}
