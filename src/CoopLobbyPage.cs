using System.Collections;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// The co-op lobby: the open rooms of the co-op server, a CoopBattleRoomCell each (its battle,
/// owner, message and members). Playing a room joins it, after its 4-digit password when it has
/// one, and opens the room's waiting page.
/// </summary>
public class CoopLobbyPage : PageControllerBase
{
    public UIGrid roomGrid;
    public GameObject roomCellPrefab;
    public PopupPassword passwordPopup;
    public GameObject coopRoomPrefab;

    /// <summary>The room waiting for its password.</summary>
    JSONNode pendingRoom;

    public override void pageSignature()
    {
    }

    public static CoopLobbyPage PushPage()
    {
        return GuildPageCotorller.PushPage<CoopLobbyPage>("CoopLobbyPage");
    }

    public override void Start()
    {
        base.Start();
        title = Localization.Get("coop_lobby");
        passwordPopup.gameObject.SetActive(false);
    }

    protected override IEnumerator loading()
    {
        GlobalSocket socket = GlobalSocket.Instance;
        socket.Register();
        float end = Time.realtimeSinceStartup + 10f;
        while (!socket.isRegistered && Time.realtimeSinceStartup < end)
        {
            yield return null;
        }
        yield return StartCoroutine(RefreshRooms());
    }

    public IEnumerator RefreshRooms()
    {
        CoopLobbySocket.GetRooms();
        while (CoopLobbySocket.Instance.callAPI)
        {
            yield return null;
        }
        Utility.DestroyChildren(roomGrid.transform);
        foreach (JSONNode room in CoopLobbySocket.Instance.roomList)
        {
            CoopBattleRoomCell cell = Instantiate(roomCellPrefab).GetComponent<CoopBattleRoomCell>();
            cell.transform.parent = roomGrid.transform;
            cell.transform.localScale = Vector3.one;
            cell.PageMode = CoopLobbyPageMode.CreateRoom;
            cell.roomPass = room["pass"].Value;
            cell.ImportBattleNode(room);
            cell.OnPlay = OnPlayRoom;
        }
        roomGrid.Reposition();
    }

    void OnPlayRoom(CoopBattleRoomCell cell)
    {
        if (string.IsNullOrEmpty(cell.roomPass))
        {
            StartCoroutine(Enter(cell.BattleNode, string.Empty));
            return;
        }
        pendingRoom = cell.BattleNode;
        passwordPopup.gameObject.SetActive(true);
        if (!passwordPopup.Load())
        {
            passwordPopup.Set("0000");
        }
    }

    /// <summary>Joins the room waiting for its password when the password shown is the room's.</summary>
    public void OnClick_EnterPassword()
    {
        if (pendingRoom == null)
        {
            return;
        }
        if (passwordPopup.password != pendingRoom["pass"].Value)
        {
            Utility.ShowAlertMessageBox(Localization.Get("coop_join_title"), Localization.Get("coop_pass_wrong"));
            return;
        }
        PopupPassword.Save(passwordPopup.password);
        passwordPopup.gameObject.SetActive(false);
        StartCoroutine(Enter(pendingRoom, passwordPopup.password));
        pendingRoom = null;
    }

    IEnumerator Enter(JSONNode room, string pass)
    {
        return Enter(coopRoomPrefab, room, false, pass);
    }

    /// <summary>
    /// Enters room on the co-op server, as its owner (a room the player opens) or a member, and shows
    /// its waiting page; a failed entry is told.
    /// </summary>
    internal static IEnumerator Enter(GameObject coopRoomPrefab, JSONNode room, bool owner, string pass)
    {
        yield return CoopLobbySocket.Instance.StartCoroutine(CoopLobbySocket.Instance.EnterRoom(room, owner, pass));
        if (!CoopLobbySocket.IsInRoom)
        {
            Utility.ShowAlertMessageBox(Localization.Get("coop_join_title"), Localization.Get("coop_join_fail"));
            yield break;
        }
        CoopRoomWaitingNavPage page = Instantiate(coopRoomPrefab).GetComponent<CoopRoomWaitingNavPage>();
        page.battleNode = GlobalSocket.Room.RoomDetailNode;
        page.CoopBattle = new GameEngine_Battle.BattleObject(room);
        page._isRoomOwner = owner;
        page.LobbyId = GlobalSocket.Room.lobbyId;
        page.InputField.value = Config.MessageRule(GlobalSocket.Room.roomMessage, 150);
        page.InitRoom();
        page.roomConnected = true;
        page.SocketID = GlobalSocket.Socket.sid;
        MainGameController.RunningGame.pageManager.PushNewNavPageLayer(page);
        MainGameController.SendCoopRoomLog(owner, !owner, string.IsNullOrEmpty(pass) ? "3" : "1", page.CoopBattle.BattleId, page.LobbyId);
    }
}
