/// <summary>
/// Type ids of skill conditions, compared with EffectProperty_v2.Type.ID (a string). The ids
/// from 101 on match the SCC helper that checks each one (SCC101 for 101 ...); 29 and 30 are the
/// two kinds checked before the literal "31" in checkConditionProperties.
/// </summary>
public static class EPetSkill
{
    public const string SKILL_TYPE_CHARS_ON_STAGE = "29";
    public const string SKILL_TYPE_ROUND_PET_STATUS = "30";
    public const string SKILL_TYPE_ACTION_DEL_GLYPH = "101";
    public const string SKILL_TYPE_TEAM_PROPERTY = "102";
    public const string SKILL_TYPE_ATTACK_EXCLUDE_PET = "103";
    public const string SKILL_TYPE_COMBO_IN_ROUND = "105";
    public const string SKILL_TYPE_TARGET_PROPERTY_PET = "107";
    public const string SKILL_TYPE_BLOCK_DEL_COUNT_ONCE = "108";
    public const string SKILL_TYPE_GLYPH_DEL_EVERY = "109";
    public const string SKILL_TYPE_GLYPH_DEL_ONCE = "110";
    public const string SKILL_TYPE_BLOCK_DEL_2_PROP = "111";
    public const string SKILL_TYPE_BLOCK_DEL_4_PROP = "112";
}
