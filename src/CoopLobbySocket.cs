using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// The co-op lobby connection: the room the player waits in before a co-op battle. The live
/// object registers itself as Instance while it exists.
/// </summary>
public class CoopLobbySocket : MonoBehaviour
{
    public static CoopLobbySocket Instance { get; private set; }

    public bool isInRoom;

    /// <summary>
    /// False when there is no lobby connection.
    /// </summary>
    public static bool IsInRoom
    {
        get { return Instance != null && Instance.isInRoom; }
    }

    /// <summary>The rooms of the last GetRooms answer (entries with lobbyId, pass, message ...).</summary>
    public List<JSONNode> roomList = new List<JSONNode>();

    /// <summary>True while a lobby request waits for its answer (at most requestTimeout seconds).</summary>
    public bool callAPI;

    public float requestTimeout = 10f;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Asks the co-op server for the open rooms ("lobby_rooms", answered {"rooms":[...]}) and fills
    /// roomList; callAPI stays true until the answer or the timeout.
    /// </summary>
    public static void GetRooms()
    {
        CoopLobbySocket lobby = Instance;
        if (lobby == null)
            return;
        lobby.roomList.Clear();
        lobby.StartCoroutine(lobby.Request("lobby_rooms", new JSONClass(), answer =>
        {
            JSONArray rooms = answer == null ? null : answer["rooms"].AsArray;
            if (rooms != null)
            {
                foreach (JSONNode r in rooms)
                    lobby.roomList.Add(r);
            }
        }));
    }

    /// <summary>
    /// Joins (or, as owner, opens with its detail) a lobby room with its password ("enter_room"); on
    /// an answer with success true the player is in the room and GlobalSocket.Room holds its state
    /// (the answer's room, with its members, where it gives one).
    /// </summary>
    public IEnumerator EnterRoom(JSONNode room, bool isOwner, string pass)
    {
        JSONNode json = new JSONClass();
        json.Add("room", room["lobbyId"].Value);
        json.Add("pass", pass ?? string.Empty);
        json.Add("owner", new JSONData(isOwner));
        if (isOwner)
            json.Add("detail", room);
        bool success = false;
        yield return StartCoroutine(Request("enter_room", json, answer =>
        {
            success = answer != null && answer["success"].AsBool;
            if (success && answer["room"] != null)
                room = answer["room"];
        }));
        if (success)
        {
            GlobalSocket.Room.SetRoom(room, pass);
            isInRoom = true;
        }
    }

    /// <summary>Leaves the current room ("quit_room"); the player is out of it at once.</summary>
    public IEnumerator QuitRoom()
    {
        JSONNode json = new JSONClass();
        json.Add("room", GlobalSocket.Room.lobbyId);
        isInRoom = false;
        yield return StartCoroutine(Request("quit_room", json, null));
        GlobalSocket.Room.lobbyId = string.Empty;
        GlobalSocket.Room.RoomDetailNode = null;
    }

    /// <summary>
    /// Emits one event over the co-op socket and waits for its acknowledgement (the first value of
    /// the ack, as SimpleJSON) or the timeout (answer null).
    /// </summary>
    IEnumerator Request(string ev, JSONNode data, System.Action<JSONNode> onAnswer)
    {
        callAPI = true;
        bool answered = false;
        JSONNode answer = null;
        SocketIO.SocketIOComponent socket = GlobalSocket.Socket;
        if (socket != null)
        {
            socket.Emit(ev, data, ack =>
            {
                JSONNode parsed = ack == null ? null : JSON.Parse(ack.ToString());
                answer = parsed is JSONArray && parsed.Count > 0 ? parsed[0] : parsed;
                answered = true;
            });
        }
        float end = Time.realtimeSinceStartup + requestTimeout;
        while (socket != null && !answered && Time.realtimeSinceStartup < end)
            yield return null;
        if (onAnswer != null)
            onAnswer(answer);
        callAPI = false;
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }
}
