/// <summary>
/// What the co-op lobby page is doing: creating a room from a battle or joining existing rooms.
/// </summary>
public enum CoopLobbyPageMode
{
    CreateRoom,
    JoinRoom
}
