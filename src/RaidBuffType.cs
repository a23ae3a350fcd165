/// <summary>
/// Kind of a guild-raid buff; the numbers are the buffType of GuildRaidSkillSetting where one
/// setting type maps to the kind (1-6 attack up, 7 damage down, 8 heart block, 9 and 10 freeze).
/// </summary>
public enum RaidBuffType
{
    ATTACK_UP = 1,
    DAMAGE_DOWN = 7,
    ADD_HEART_BLOCK = 8,
    PERFORM_ON_SKILL = 9,
    PERFORM_ON_ATK = 10,
    RHP_UP = 11,
    DAMAGE_UP = 12
}
