/// <summary>
/// Action id of a guild log entry (a chat message or a membership event), as the guild chat room
/// reads them: 9 is a chat message, 1 joining the guild.
/// </summary>
public enum GActionType
{
    SEND_MESSSAGE = 9,
    JOIN_GUILD = 1,
    GUILD_MEMBER_APPLICATION = 3,
    GUILD_MEMBER_APPROVE = 4,
    GUILD_MEMBER_REJECT = 5,
    MEMBER_KICKED = 6,
    MEMBER_PROMOTE = 7,
    MEMBER_DISMISS = 8
}
