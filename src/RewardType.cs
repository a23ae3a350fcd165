/// <summary>
/// Kind of asset a reward or cost entry gives or takes; the server sends it as "asset_type".
/// </summary>
public enum RewardType
{
    NONE = 0,
    Gem = 1,
    Gold = 2,
    AP = 3,
    BP = 4,
    AccExp = 5,
    Item = 6,
    Pet = 7,
    PetFragment = 8,
    GodPet = 9,
    GodFragment = 10,
    Coin = 11,
    Honor = 12,
    SpiritPoint = 13,
    GodSpiritPoint = 14,
    GuildCoin = 15,
    GuildExp = 16,
    PVPTowerPoint = 17,
    DeathMatchPoint = 18,
    OblationPoint = 19,
    SuccinctStone = 20,
    Glyph = 21,
    GameCurrency = 22,
    EventCurrecny = 23,
    Wheel_Chip = 24,
    Wheel_Coin = 25,
    Skin = 26,
    RealMoney = 27,
    /// <summary>Another name of Coin.</summary>
    Coins = Coin
}
