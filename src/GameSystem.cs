/// <summary>
/// Part of the game that a banner, a marquee or a quest points to (servers send its number).
/// </summary>
public enum GameSystem
{
    DEFAULT = 0,
    SYSTEM = 1,
    BATTLE = 2,
    GM = 3,
    GUILD = 4,
    MAIL = 5,
    PvP = 6,
    ClockTower = 7,
    Summon = 8,
    CMS = 9,
    Auth = 10,
    Mall = 11,
    GameEvent = 12,
    Achievement = 13,
}
