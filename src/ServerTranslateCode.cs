/// <summary>
/// Server codes of guild log entries whose text the client translates itself.
/// </summary>
public enum ServerTranslateCode
{
    GUILD_ALTER_INFO_SUCCESS = 101,
    GUILD_ALTER_INFO_FAILD = 102
}
