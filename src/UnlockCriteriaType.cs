/// <summary>
/// Kind of an unlock condition (the server's "criteria_type" number): clear a stage, reach a
/// rank or VIP level, own a companion or item, pay money, summon, or fulfil a character condition.
/// </summary>
public enum UnlockCriteriaType
{
    None = 0,
    Stage = 1,
    Rank = 2,
    VIPLevel = 3,
    Companion = 4,
    Item = 5,
    Money = 6,
    Summon = 7,
    CharacterFulfill = 8,
}
