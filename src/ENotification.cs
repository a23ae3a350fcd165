/// <summary>
/// Keys of the notification and play options kept in the local setting (Config.GetNotificationSetting).
/// </summary>
public static class ENotification
{
    /// <summary>
    /// These values are the stored key strings, so changing one no longer matches choices saved
    /// under the old string.
    /// </summary>
    public const string FULL_AP = "full_ap";
    public const string DAILY_LOGIN = "daily_login";
    public const string GUILD_BOSS = "guild_boss";
    public const string FREE_GACHA = "free_gacha";
    public const string COOP_FD = "coop_fd";
    public const string COOP_GUILD = "coop_guild";
    public const string PLAY_STORY = "play_story";
    public const string SKILL_CONFIRM = "skill_confirm";
    /// <summary>
    /// Separate keys for pets and gods let each skill animation be skipped independently.
    /// </summary>
    public const string SKIP_PET_SKILL_ANI = "skip_pet_skill_ani";
    public const string SKIP_GOD_SKILL_ANI = "skip_god_skill_ani";
    public const string SPEED_UP_AUTO_CONNECT = "speed_up_auto_connect";
    public const string END_EXPEDITON = "end_expedition";
    public const string END_EXPLORE = "end_explore";
}
