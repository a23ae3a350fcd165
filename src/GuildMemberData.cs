/// <summary>
/// A player's standing in a guild.
/// </summary>
public class GuildMemberData
{
    /// <summary>The server's position numbers: 1 leader, 2 co-leader, 3 member; 0 no guild.</summary>
    public enum GuildPos
    {
        None = 0,
        Leader = 1,
        CoLeader = 2,
        Member = 3
    }

    public GuildPos Position = GuildPos.None;
    public System.DateTime JoinDate = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
}
