namespace GameEngine_Battle
{
    /// <summary>
    /// Status of the death-match season as the server reports it, in time order: the trial
    /// (qualifier), the classic league (fixture), then each finals round with its prepare, lock,
    /// start and result steps, the reward and the season end.
    /// </summary>
    public enum DeathMatchType
    {
        NONE = 0,
        QUALIFIER = 1,
        FIXURE_PREP = 2,
        FIXURE_START = 3,
        FIXURE_END = 4,
        GEN_FINAL_32 = 5,
        FINAL_32_PREP = 6,
        FINAL_32_LOCK = 7,
        FINAL_32_START = 8,
        FINAL_32_RESULT = 9,
        FINAL_16_PREP = 10,
        FINAL_16_LOCK = 11,
        FINAL_16_START = 12,
        FINAL_16_RESULT = 13,
        FINAL_8_PREP = 14,
        FINAL_8_LOCK = 15,
        FINAL_8_START = 16,
        FINAL_8_RESULT = 17,
        FINAL_4_PREP = 18,
        FINAL_4_LOCK = 19,
        FINAL_4_START = 20,
        FINAL_4_RESULT = 21,
        FINAL_PREP = 22,
        FINAL_LOCK = 23,
        FINAL_START = 24,
        FINAL_RESULT = 25,
        REWARD = 26,
        SEASON_END = 27
    }
}
