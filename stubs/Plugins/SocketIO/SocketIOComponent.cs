// Stand-in for the Socket.IO plug-in's SocketIOComponent: a real WebSocket client whose events reach handlers on the frame loop.
//
// Framing (Engine.IO v3/v4 text packets, one packet per WebSocket text frame):
//   server -> client  0{"sid":"..","pingInterval":ms,...}   open; the client answers 40
//   client -> server  40                                     connect the default namespace; server answers 40
//   client -> server  2       server -> client  3            ping / pong (client pings every pingInterval s);
//   server -> client  2       client -> server  3            (a server ping is answered too)
//   both ways         42["event",data]                       event (data optional, any JSON)
//   client -> server  42<id>["event",data]                   event that waits for an ack
//   server -> client  43<id>[data...]                        the ack; the callback gets the array
//   server -> client  41 / 1                                 disconnect / close
// URL: `url` (ws/wss/http/https); its host is mapped through EngineLoop.Hosts (GAME_HOSTS) to a loopback
// base, the scheme becomes ws, and /socket.io/?EIO=4&transport=websocket is used when the URL has no path.
// Local events raised to handlers: "open" (engine open), "connect" (namespace joined), "close", "disconnect", "error".
using System;
using System.Collections.Generic;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace SocketIO
{
    public class SocketIOEvent
    {
        public string name { get; set; }
        public JSONObject data { get; set; }
        public SocketIOEvent(string name) : this(name, null) { }
        public SocketIOEvent(string name, JSONObject data) { this.name = name; this.data = data; }
        public override string ToString() => string.Format("[SocketIOEvent: name={0}, data={1}]", name, data);
    }

    public class SocketIOComponent : MonoBehaviour
    {
        public string url = "ws://127.0.0.1:4567/socket.io/?EIO=4&transport=websocket";
        public bool autoConnect = true;
        public int reconnectDelay = 5;
        /// <summary>
        /// Never read here, so an ack callback whose reply never comes stays in acks until
        /// ClearCallback or the component is gone; the Socket.IO plug-in drops acks older than this
        /// many seconds.
        /// </summary>
        public float ackExpirationTime = 1800f;
        public float pingInterval = 25f;
        /// <summary>
        /// Never read here, so a missing pong never drops the connection; the Socket.IO plug-in
        /// closes the socket once no pong has arrived for this many seconds.
        /// </summary>
        public float pingTimeout = 60f;

        public string sid { get; set; }
        public bool IsConnected { get; private set; }
        // Time.realtimeSinceStartup of the last packet heard (pong or anything else).
        public float pingLast { get; private set; }

        readonly Dictionary<string, List<Action<SocketIOEvent>>> handlers = new Dictionary<string, List<Action<SocketIOEvent>>>();
        readonly Dictionary<int, Action<JSONObject>> acks = new Dictionary<int, Action<JSONObject>>();
        readonly List<string> outbox = new List<string>();
        int nextAck;
        ClientWebSocket ws;
        CancellationTokenSource cts;
        readonly object sendLock = new object();
        Task sendTail = Task.CompletedTask;
        bool connecting, userClosed;
        float nextAttempt, nextPing;
        string activeUrl;
        int generation;

        public void Start()
        {
            if (autoConnect && ws == null) Connect();
        }

        public void Update()
        {
            float now = Time.realtimeSinceStartup;
            // A changed url takes effect at once: the old connection is dropped and the new one opened.
            if (ws != null && url != activeUrl) { Dropped(generation, null); nextAttempt = 0f; }
            if (ws == null && autoConnect && !userClosed && !connecting && (now >= nextAttempt || url != activeUrl)) Connect();
            if (IsConnected && now >= nextPing)
            {
                nextPing = now + Mathf.Max(0.5f, pingInterval);
                Send("2");
            }
        }

        public void OnDestroy() => Close();
        public void OnApplicationQuit() => Close();

        public void Connect()
        {
            if (ws != null) return;
            userClosed = false;
            connecting = true;
            int gen = ++generation;
            activeUrl = url;
            var socket = new ClientWebSocket();
            var token = new CancellationTokenSource();
            ws = socket;
            cts = token;
            Uri uri;
            try { uri = MapUrl(url); }
            catch (Exception e) { Fail(gen, e.Message); return; }
            Task.Run(async () =>
            {
                try
                {
                    await socket.ConnectAsync(uri, token.Token);
                    var buf = new byte[8192];
                    var msg = new System.IO.MemoryStream();
                    while (socket.State == WebSocketState.Open)
                    {
                        var r = await socket.ReceiveAsync(buf, token.Token);
                        if (r.MessageType == WebSocketMessageType.Close) break;
                        msg.Write(buf, 0, r.Count);
                        if (!r.EndOfMessage) continue;
                        string text = Encoding.UTF8.GetString(msg.ToArray());
                        msg.SetLength(0);
                        if (r.MessageType == WebSocketMessageType.Text)
                            EngineLoop.Post(() => { if (gen == generation) OnPacket(text); });
                    }
                    EngineLoop.Post(() => Dropped(gen, null));
                }
                catch (Exception e)
                {
                    string why = e is OperationCanceledException ? null : e.Message;
                    EngineLoop.Post(() => Dropped(gen, why));
                }
            });
        }

        public void Close()
        {
            userClosed = true;
            if (ws == null) return;
            var socket = ws;
            var token = cts;
            bool was = IsConnected;
            Reset();
            outbox.Clear();
            lock (sendLock) sendTail = sendTail.ContinueWith(async _ =>
            {
                try
                {
                    await SendOn(socket, "1");
                    if (socket.State == WebSocketState.Open)
                        await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
                }
                catch { }
                token.Cancel();
                socket.Dispose();
            }).Unwrap();
            if (was) Raise(new SocketIOEvent("close"));
        }

        void Reset()
        {
            generation++;
            ws = null;
            cts = null;
            IsConnected = false;
            connecting = false;
            sid = null;
        }

        void Fail(int gen, string why)
        {
            if (gen != generation) return;
            Reset();
            nextAttempt = Time.realtimeSinceStartup + reconnectDelay;
            Raise(new SocketIOEvent("error", JSONObject.CreateStringObject(why)));
        }

        void Dropped(int gen, string why)
        {
            if (gen != generation) return;
            bool was = IsConnected;
            var token = cts;
            var socket = ws;
            Reset();
            nextAttempt = Time.realtimeSinceStartup + reconnectDelay;
            try { token?.Cancel(); socket?.Dispose(); } catch { }
            if (why != null) Raise(new SocketIOEvent("error", JSONObject.CreateStringObject(why)));
            if (was) { Raise(new SocketIOEvent("disconnect")); Raise(new SocketIOEvent("close")); }
        }

        void OnPacket(string p)
        {
            pingLast = Time.realtimeSinceStartup;
            if (p.Length == 0) return;
            switch (p[0])
            {
                case '0':
                    var open = new JSONObject(p.Substring(1));
                    sid = open.GetString("sid", null);
                    Raise(new SocketIOEvent("open", open));
                    Send("40", true);
                    return;
                case '1': Dropped(generation, null); return;
                case '2': Send("3" + p.Substring(1), true); return;
                case '3': return;
                case '4': break;
                default: return;
            }
            if (p.Length < 2) return;
            char kind = p[1];
            string rest = p.Substring(2);
            if (rest.StartsWith("/"))
            {
                int comma = rest.IndexOf(',');
                rest = comma < 0 ? "" : rest.Substring(comma + 1);
            }
            if (kind == '0')
            {
                connecting = false;
                IsConnected = true;
                nextPing = Time.realtimeSinceStartup + Mathf.Max(0.5f, pingInterval);
                var queued = outbox.ToArray();
                outbox.Clear();
                foreach (var q in queued) Send(q, true);
                Raise(new SocketIOEvent("connect"));
            }
            else if (kind == '1') Dropped(generation, null);
            else if (kind == '2' || kind == '3')
            {
                int n = 0;
                while (n < rest.Length && char.IsDigit(rest[n])) n++;
                int id = n > 0 ? int.Parse(rest.Substring(0, n)) : -1;
                JSONObject arr;
                try { arr = new JSONObject(rest.Substring(n)); }
                catch (Exception e) { Debug.LogWarning("[SocketIO] bad packet " + p + ": " + e.Message); return; }
                if (kind == '3')
                {
                    if (acks.TryGetValue(id, out var cb))
                    {
                        acks.Remove(id);
                        try { cb(arr); } catch (Exception e) { Debug.LogException(e); }
                    }
                }
                else if (arr.IsArray && arr.Count > 0 && arr[0].IsString)
                    Raise(new SocketIOEvent(arr[0].str, arr.Count > 1 ? arr[1] : new JSONObject()));
            }
        }

        void Raise(SocketIOEvent ev)
        {
            if (!handlers.TryGetValue(ev.name, out var list)) return;
            foreach (var h in list.ToArray())
            {
                try { h(ev); } catch (Exception e) { Debug.LogException(e); }
            }
        }

        // unique: the handler replaces every earlier handler of that event.
        public void On(string ev, Action<SocketIOEvent> callback, bool unique = false)
        {
            if (!handlers.TryGetValue(ev, out var list)) handlers[ev] = list = new List<Action<SocketIOEvent>>();
            if (unique) list.Clear();
            list.Add(callback);
        }

        public void Off(string ev, Action<SocketIOEvent> callback)
        {
            if (handlers.TryGetValue(ev, out var list)) list.Remove(callback);
        }

        public void ClearCallback()
        {
            handlers.Clear();
            acks.Clear();
        }

        public void Emit(string ev) => EmitRaw(ev, null, null);
        public void Emit(string ev, Action<JSONObject> action) => EmitRaw(ev, null, action);
        public void Emit(string ev, JSONObject data) => EmitRaw(ev, data?.ToString(), null);
        public void Emit(string ev, JSONObject data, Action<JSONObject> action) => EmitRaw(ev, data?.ToString(), action);
        public void Emit(string ev, SimpleJSON.JSONNode data) => EmitRaw(ev, data?.ToString(), null);
        public void Emit(string ev, SimpleJSON.JSONNode data, Action<JSONObject> action) => EmitRaw(ev, data?.ToString(), action);

        void EmitRaw(string ev, string json, Action<JSONObject> action)
        {
            var sb = new StringBuilder("42");
            if (action != null)
            {
                int id = nextAck++;
                acks[id] = action;
                sb.Append(id);
            }
            sb.Append('[').Append(JSONObject.CreateStringObject(ev).ToString());
            if (json != null) sb.Append(',').Append(json);
            sb.Append(']');
            Send(sb.ToString());
        }

        // Events wait in the outbox until the namespace is joined; engine packets go straight out.
        void Send(string packet, bool now = false)
        {
            if (!now && !IsConnected) { outbox.Add(packet); return; }
            var socket = ws;
            if (socket == null) return;
            lock (sendLock) sendTail = sendTail.ContinueWith(_ => SendOn(socket, packet)).Unwrap();
        }

        static async Task SendOn(ClientWebSocket socket, string packet)
        {
            try
            {
                if (socket.State == WebSocketState.Open)
                    await socket.SendAsync(Encoding.UTF8.GetBytes(packet), WebSocketMessageType.Text, true, CancellationToken.None);
            }
            catch (Exception) { }
        }

        static Uri MapUrl(string raw)
        {
            var u = new Uri(raw);
            string scheme = u.Scheme == "https" || u.Scheme == "wss" ? "wss" : "ws";
            string authority = u.Authority;
            foreach (var h in EngineLoop.Hosts)
            {
                if (!string.Equals(h.Key, u.Host, StringComparison.OrdinalIgnoreCase)) continue;
                var b = new Uri(h.Value);
                scheme = b.Scheme == "https" || b.Scheme == "wss" ? "wss" : "ws";
                authority = b.Authority;
                break;
            }
            string path = u.PathAndQuery;
            if (path == "/" || path == "") path = "/socket.io/?EIO=4&transport=websocket";
            return new Uri(scheme + "://" + authority + path);
        }
    }
}
