/*
 * Builds the co-op connection lazily on first access: one object that survives scene loads carries
 * the socket component, this class and a CoopLobbySocket, and the server events are bound before
 * any connect. RegisterClient is polled; it sends the player's name, user id and server prefix,
 * returns false until isRegistered is set, and holds off resending for 10 seconds. A disconnect
 * clears isRegistered, so the next poll registers again.
 */
using SimpleJSON;
using SocketIO;
using UnityEngine;

/// <summary>
/// The co-op server connection shared by the lobby, rooms, co-op battles and guild raids; it holds
/// the lobby connection and shows other players' room invites as notices.
/// </summary>
public class GlobalSocket : MonoSocket
{
    public const string ObjectName = "GlobalSocket";

    static GlobalSocket instance;

    public static SocketState State = SocketState.None;

    public static GlobalSocket Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject go = new GameObject(ObjectName);
                Object.DontDestroyOnLoad(go);
                instance = go.AddComponent<GlobalSocket>();
                instance.socket = go.AddComponent<SocketIOComponent>();
                // The socket does not connect by itself when the component starts.
                instance.socket.autoConnect = false;
                instance.socket.On("register_response", instance.OnRegister);
                // After a reconnect, the cleared flag makes the next RegisterClient call emit
                // "register" again.
                instance.socket.On("disconnect", e => instance.isRegistered = false);
                instance.socket.On("room_invite", instance.OnRoomInvite);
                go.AddComponent<CoopLobbySocket>();
            }
            return instance;
        }
    }

    public static SocketIOComponent Socket
    {
        get { return Instance.socket; }
    }

    public static CoopRoomSocket Room
    {
        get { return CoopRoomSocket.Instance; }
    }

    protected override string ServerUrl
    {
        get { return APIPath.CHAT_SERVER_PROTO + APIPath.COOP_SERVER_DOMAIN; }
    }

    protected override bool RegisterClient()
    {
        if (isRegistered) return true;
        // If a send happened at 3s, a call at 8s returns false without emitting, and a call at 13s
        // sends again.
        if (isRegCall && Time.time - registerTime < 10f) return false;
        PlayerData pd = MainGameController.RunningGame.playerInfo;
        JSONNode json = JSON.Parse("{}");
        json.Add("name", pd.PlayerName);
        json.Add("userId", pd.UserID);
        json.Add("prefix", pd.ServerPrefix);
        socket.Emit("register", json);
        isRegCall = true;
        registerTime = Time.time;
        // Sending is not enough to succeed; only isRegistered turning true makes this return true.
        return false;
    }

    /// <summary>Another player's invite to a co-op room ({"lobbyId", "battle"}) becomes a notice.</summary>
    void OnRoomInvite(SocketIOEvent e)
    {
        MainSceneController scene = MainSceneController.Instance;
        if (scene != null && e.data != null)
        {
            // The "battle" payload is reparsed from its text into a SimpleJSON node for the
            // notice.
            scene.noticeCenter.PushCoop(e.data.GetString("lobbyId"), JSON.Parse(e.data["battle"].ToString()));
        }
    }

    void OnDestroy()
    {
        // The static is cleared only by the live instance, so the next Instance access builds a
        // fresh object and binds its events again.
        if (instance == this) instance = null;
    }
}
