using GameEngine_Battle;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// The co-op room waiting page: the room's battle, its lobby id and message, and whether the
/// player owns the room.
/// </summary>
public class CoopRoomWaitingNavPage : PageControllerBase
{
    public JSONNode battleNode;
    public BattleObject CoopBattle;
    public bool _isRoomOwner;
    public string LobbyId = string.Empty;
    public UIInput InputField;
    public bool roomConnected;
    public string SocketID = string.Empty;

    public override void pageSignature()
    {
    }

    /// <summary>Takes the room's detail into the page; the owner may edit the message.</summary>
    public void InitRoom()
    {
        if (InputField != null) InputField.enabled = _isRoomOwner;
    }
}
