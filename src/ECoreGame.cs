/// <summary>
/// Constants of the link-match battle: the board's size (Tiles is indexed [column, row]) and the
/// damage factor of dark pets.
/// </summary>
public static class ECoreGame
{
    public const int GAME_TILE_COLUMN = 7;
    public const int GAME_TILE_ROW = 5;
    public const float DARK_PET_DAMAGE_FACTOR = 1.5f;
}
