using System.Collections;
using SimpleJSON;
using SocketIO;
using UnityEngine;

/// <summary>
/// Base of the game's Socket.IO connections: holds the socket, keeps it connected while wanted
/// and registers the player once connected (the subclass sends its own register event).
/// </summary>
public abstract class MonoSocket : MonoBehaviour
{
    public SocketIOComponent socket;
    public bool isRegistered;
    public bool isRegCall;
    public bool keepConnect;
    public float registerTime;
    public int registerFail;
    public long markTime;
    /// <summary>When true, connection errors are not shown to the player.</summary>
    public bool slient = true;

    public bool isConnected
    {
        get { return socket != null && socket.IsConnected; }
    }

    /// <summary>The server address; the chat server unless a subclass says otherwise.</summary>
    protected virtual string ServerUrl
    {
        get { return APIPath.CHAT_SERVER_PROTO + APIPath.CHAT_SERVER_DOMAIN; }
    }

    /// <summary>Sends the register event when due; true once registered.</summary>
    protected abstract bool RegisterClient();

    /// <summary>Keeps the connection up and registers as soon as it is connected.</summary>
    public void Register()
    {
        keepConnect = true;
        if (socket == null) return;
        if (!string.IsNullOrEmpty(ServerUrl) && ServerUrl != APIPath.CHAT_SERVER_PROTO && socket.url != ServerUrl)
        {
            socket.url = ServerUrl;
        }
        if (!socket.IsConnected)
        {
            socket.autoConnect = true;
            return;
        }
        RegisterClient();
    }

    public virtual void OnRegister(SocketIOEvent e)
    {
        isRegCall = false;
        JSONObject success = e.data == null ? null : e.data["success"];
        isRegistered = success != null && success.ToString() == "true";
        if (isRegistered) registerFail = 0;
    }

    protected virtual void Update()
    {
        if (keepConnect && !isRegistered && isConnected)
        {
            RegisterClient();
        }
    }

    public void Emit(string key, JSONNode json)
    {
        if (socket != null) socket.Emit(key, json);
    }

    /// <summary>Waits until the socket is connected, at most five seconds.</summary>
    public IEnumerator PingPong()
    {
        float end = Time.realtimeSinceStartup + 5f;
        while (!isConnected && Time.realtimeSinceStartup < end)
        {
            yield return null;
        }
    }
}
