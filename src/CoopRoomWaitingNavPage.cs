using System.Linq;
using GameEngine_Battle;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// The co-op room waiting page: the room's battle, its lobby id and message, its members (as the
/// server's "room_detail" updates them), and whether the player owns the room. The owner starts
/// the battle for the room ("room_start" over the co-op socket); every member, on that event,
/// prepares the room's battle and goes to it.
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
    public UILabel battleNameLabel;
    public UILabel memberLabel;
    public UILabel membersLabel;
    public UIButton startButton;

    public override void pageSignature()
    {
    }

    /// <summary>Takes the room's detail into the page; the owner may edit the message and start.</summary>
    public void InitRoom()
    {
        if (InputField != null) InputField.enabled = _isRoomOwner;
        battleNameLabel.text = CoopBattle.BattleName;
        ShowMembers();
        startButton.gameObject.SetActive(_isRoomOwner);
        GlobalSocket.Socket.On("room_start", OnRoomStart, true);
        GlobalSocket.Socket.On("room_detail", OnRoomDetail, true);
    }

    /// <summary>The room's member count and the members' names.</summary>
    void ShowMembers()
    {
        memberLabel.text = battleNode["amount"].AsInt + "/4";
        membersLabel.text = string.Join("\n", battleNode["members"].Childs.Select(m => m["name"].Value).ToArray());
    }

    void OnRoomDetail(SocketIO.SocketIOEvent e)
    {
        if (this != null && e.data != null && e.data.GetString("lobbyId") == LobbyId)
        {
            battleNode = GlobalSocket.Room.RoomDetailNode = JSON.Parse(e.data.ToString());
            ShowMembers();
        }
    }

    /// <summary>The owner starts the room's battle for every member.</summary>
    public void OnClick_Start()
    {
        if (!_isRoomOwner)
        {
            return;
        }
        JSONNode json = new JSONClass();
        json.Add("room", LobbyId);
        GlobalSocket.Instance.Emit("room_start", json);
        StartCoopBattle();
    }

    void OnRoomStart(SocketIO.SocketIOEvent e)
    {
        if (this != null && e.data != null && e.data.GetString("room") == LobbyId)
        {
            StartCoopBattle();
        }
    }

    /// <summary>Hands the room's battle to the battle scene.</summary>
    void StartCoopBattle()
    {
        BattleManager.PrepareBattle(CoopBattle);
        MainGameController.StartBattle();
    }
}
