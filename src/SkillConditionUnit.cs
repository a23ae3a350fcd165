/// <summary>
/// Unit of a skill condition or of a buff's duration ("u" in the skill data): the id is cast
/// straight from the data, so the order matters.
/// </summary>
public enum SkillConditionUnit
{
    Unknown = 0,
    Round = 1,
    Time = 2,
    BlockCount = 3,
    PetCount = 4,
    Point = 5,
    Count = 6,
    Wave = 7,
    Battle = 8,
    Move = 9,
    Passive = 10,
}
