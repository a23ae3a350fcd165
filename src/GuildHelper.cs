/// <summary>
/// Guild rules shared by the guild pages and the nav bar.
/// </summary>
public static class GuildHelper
{
    /// <summary>Only the leader and co-leaders handle applications and invitations.</summary>
    public static bool CanInviteMember(GuildMemberData.GuildPos position)
    {
        return position == GuildMemberData.GuildPos.Leader || position == GuildMemberData.GuildPos.CoLeader;
    }

    public static bool CanInviteMember(GuildMemberData member)
    {
        return member != null && CanInviteMember(member.Position);
    }
}
