/// <summary>
/// Where the shared game socket is being used.
/// </summary>
public enum SocketState
{
    None,
    InLobby,
    InRoom,
    InBattle,
    InBattleGuild
}
