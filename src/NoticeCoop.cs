/*
 * Represents one invite to a cooperative room. Set fills the stage label from battle JSON. A tap
 * runs JoinRoom, which makes sure the global socket is registered, leaves any current lobby room,
 * refreshes the room list and finds the entry whose lobbyId equals roomId. That entry goes to
 * SocketAndEnter, which enters the room and pushes a waiting page. coEntering blocks a second join
 * while one is running, and used blocks rejoining after a join has succeeded.
 */
using Newtonsoft.Json;
using SimpleJSON;
using SocketIO;
using System.Collections;
using System.Collections.Generic;
using GameEngine_Battle;
using UnityEngine;

public class NoticeCoop : NoticeBasic {
    [Header("- Room Data -")]
    public string roomId = string.Empty;

    public UILabel title;
    public UILabel stage;
    public UILabel stageType;
    public ImageFromFile iconLoader;

    public GameObject coopRoomPrefab;
    public Coroutine coEntering;

    public void Set(JSONNode battle) {
        if (battle != null) {
            string ln = string.Empty;
            if (battle["name"] != null) ln = battle["name"].Value;
            // A battle_id found in the server's battleName map overrides the plain name. Otherwise
            // the raw name is localized.
            if (battle["battle_id"] != null) {
                string id = battle["battle_id"].Value;
                Dictionary<string, string> dn = ServerSettingManager.Instance.battleName;
                if (dn.ContainsKey(id)) {
                    ln = Localization.Get(dn[id]);
                }
            }
            stage.text = Localization.Get(ln);
        }

    }
    public void OnClick_Join() {
        PagesManager m = MainGameController.RunningGame.pageManager;
        if (m._currentDisplayConetentLayer is SummonPageController) {
            SummonPageController p = m._currentDisplayConetentLayer as SummonPageController;
            if (p.hadSummon) return;    // give up join room.
        }
        if (coEntering == null && !used) {
            coEntering = StartCoroutine(JoinRoom());
        }
    }

    IEnumerator JoinRoom() {
        Utility.showLoadingIndicator(false, 0.5f);
        WaitForEndOfFrame eof = new WaitForEndOfFrame();
        NavBar.Instance.EnableBlocker();
        GlobalSocket gs = GlobalSocket.Instance;
        SocketIOComponent sk = gs.socket;
        // When the socket is not registered, autoConnect is switched on and the coroutine waits
        // half a second. It then calls Register and checks once per frame until isRegistered turns
        // true, for at most ten seconds; without it the room is then not found and the join fails.
        if (!gs.isRegistered) {
            sk.autoConnect = true;
            yield return new WaitForSeconds(0.5f);
            gs.Register();
            float end = Time.realtimeSinceStartup + 10f;
            while (!GlobalSocket.Instance.isRegistered && Time.realtimeSinceStartup < end) {
                yield return eof;
            }
        }
        Utility.showLoadingIndicator(false, 0.5f);
        CoopLobbySocket lobby = CoopLobbySocket.Instance;
        // Any room the client is already in is quit before the new one is looked up.
        if (lobby.isInRoom) {
            yield return StartCoroutine(lobby.QuitRoom());
        }

        Utility.showLoadingIndicator(false, 0.5f);
        yield return new WaitForSeconds(1);

        // The coroutine polls GetRooms each frame until callAPI clears. It then searches roomList
        // for the first entry with a matching lobbyId and takes its pass when one is present.
        CoopLobbySocket.GetRooms();
        while (lobby.callAPI) {
            yield return eof;
        }
        JSONNode node = null;
        string pass = string.Empty;
        foreach (JSONNode r in lobby.roomList) {
            if (r != null && r["lobbyId"] != null && r["lobbyId"].Value.Equals(roomId)) {
                node = r;
                if (r["pass"] != null) {
                    pass = r["pass"].Value;
                }
                break;
            }
        }
        if (node != null) {
            Utility.showLoadingIndicator(false, 0.5f);
            yield return StartCoroutine(SocketAndEnter(node, pass));
            // Only a successful entry marks the notice used and fades it out at once. A failed
            // entry leaves it tappable.
            if (CoopLobbySocket.Instance.isInRoom) {
                used = true;
                FadeOut(0, 0.5f);
            }
        } else {
            Utility.ShowAlertMessageBox(Localization.Get("coop_join_title"), Localization.Get("coop_join_fail"));
        }
        // The blocker and the indicator are cleared, and coEntering is reset, on both paths, so a
        // later tap can start a new join.
        NavBar.Instance.DisableBlocker();
        Utility.hideHalfLoadingIndicator();
        coEntering = null;
    }

    /// <summary>
    /// Waits for EnterRoom. Only if isInRoom then holds, it builds a new waiting page as a
    /// non-owner from GlobalSocket.Room's state and pushes it onto the page stack.
    /// </summary>
    public IEnumerator SocketAndEnter(JSONNode room, string pass) {
        yield return StartCoroutine(CoopLobbySocket.Instance.EnterRoom(room, false, pass));

        if (CoopLobbySocket.Instance.isInRoom) {
            GameObject go = GameObject.Instantiate(coopRoomPrefab);
            CoopRoomWaitingNavPage d = go.GetComponent<CoopRoomWaitingNavPage>();
            d.battleNode = GlobalSocket.Room.RoomDetailNode;
            d.CoopBattle = new BattleObject(room);
            d._isRoomOwner = false;
            d.LobbyId = GlobalSocket.Room.lobbyId;
            d.InputField.value = Config.MessageRule(GlobalSocket.Room.roomMessage, 150);
            
            d.InitRoom();
            d.roomConnected = true;
            d.SocketID = GlobalSocket.Socket.sid;
            MainGameController.RunningGame.pageManager.PushNewNavPageLayer(d);

            // The log code is "1" when roomPass is non-empty, otherwise "2" when roomNear is set,
            // otherwise "3". A password takes precedence over nearness.
            string pass_rule = "3"; // 3 different location
            if (!string.IsNullOrEmpty(CoopRoomSocket.Instance.roomPass)) {
                pass_rule = "1";
            } else if (CoopRoomSocket.Instance.roomNear) {
                pass_rule = "2";
            }
            MainGameController.SendCoopRoomLog(false, true, pass_rule, d.CoopBattle.BattleId, d.LobbyId);
        } else {
            Utility.ShowAlertMessageBox(Localization.Get("coop_join_title"), Localization.Get("coop_join_fail"));
        }
    }
}
