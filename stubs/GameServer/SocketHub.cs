// Stand-in for the game's Socket.IO chat and co-op server: Engine.IO-style text frames over one WebSocket, room relay, answers from DIR/socket/.
//
// Frames (text, one packet a frame):
//   server on open      0{"sid":"<sid>","upgrades":[],"pingInterval":25000,"pingTimeout":60000}
//   client 2[probe]     server 3[probe]            (ping/pong)
//   client 40[/nsp,]    server 40[/nsp,]           (join a namespace; "/" when absent)
//   client 41[/nsp,]    leaves the namespace; client 1 closes
//   event               42[/nsp,][ackId]["event",data]
//   ack answer          43[/nsp,]ackId[data]
// An event is relayed (without its ack id) to the other sockets of its namespace; when its data is an
// object with a RoomKeys field, the sender joins that room and only the room's other members get it.
// A socket's "register" names its player (userId, name). Chat is delivered, not relayed: a private
// "chat_message" goes to its sender's and receiver's sockets and a world "global_chat" to every
// registered socket, as chat_message_response and global_chat_response with the server's date.
// Co-op rooms: an owner's "enter_room" (owner true, the room's detail) opens a room that lobby_rooms
// lists beside DIR/socket/lobby_rooms.json's; entering it (with its pass) or quitting it acks with
// the room (its members) and sends the room to its other members as "room_detail"; "join_battle"
// answers join_battle_response with the waves of the sender's room.
// Answers to the sender: DIR/socket/<event>.json as the same event (or as the ack when an ack id was given),
// and each DIR/socket/<event>/<name>.json as event <name> (in name order); a death match's start takes its teams
// from DeathMatchRoutes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

public class SocketHub
{
    static readonly string[] RoomKeys = { "room", "room_id" };
    static readonly List<SocketHub> All = new List<SocketHub>();
    static readonly Dictionary<string, JsonObject> Rooms = new Dictionary<string, JsonObject>();
    static int nextId;

    readonly WebSocket ws;
    readonly SemaphoreSlim sendLock = new SemaphoreSlim(1, 1);
    readonly HashSet<string> namespaces = new HashSet<string>();
    readonly HashSet<string> rooms = new HashSet<string>();
    readonly string sid;
    string user, name, lobby;   // the registered player, and the co-op room the socket is in

    SocketHub(WebSocket ws)
    {
        this.ws = ws;
        sid = "s" + Interlocked.Increment(ref nextId);
    }

    public static async Task Serve(WebSocket ws)
    {
        var c = new SocketHub(ws);
        lock (All) All.Add(c);
        Console.WriteLine("SOCKET " + c.sid + " open");
        try
        {
            await c.Send("0{\"sid\":\"" + c.sid + "\",\"upgrades\":[],\"pingInterval\":25000,\"pingTimeout\":60000}");
            var buf = new byte[8192];
            var msg = new MemoryStream();
            while (ws.State == WebSocketState.Open)
            {
                var r = await ws.ReceiveAsync(buf, CancellationToken.None);
                if (r.MessageType == WebSocketMessageType.Close)
                {
                    await ws.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
                    break;
                }
                msg.Write(buf, 0, r.Count);
                if (!r.EndOfMessage) continue;
                string text = Encoding.UTF8.GetString(msg.ToArray());
                msg.SetLength(0);
                if (r.MessageType == WebSocketMessageType.Text && !await c.OnPacket(text)) break;
            }
        }
        catch (Exception e) when (e is WebSocketException || e is OperationCanceledException) { }
        catch (Exception e) { Console.WriteLine("SOCKET " + c.sid + " error " + e.Message); }
        lock (All) All.Remove(c);
        if (ws.State == WebSocketState.Open)
            try { await ws.CloseAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None); } catch { }
        Console.WriteLine("SOCKET " + c.sid + " close");
    }

    async Task Send(string text)
    {
        await sendLock.WaitAsync();
        try
        {
            if (ws.State == WebSocketState.Open)
                await ws.SendAsync(Encoding.UTF8.GetBytes(text), WebSocketMessageType.Text, true, CancellationToken.None);
        }
        catch (WebSocketException) { }
        finally { sendLock.Release(); }
    }

    // Returns false when the client asked to close.
    async Task<bool> OnPacket(string p)
    {
        if (p.Length == 0) return true;
        switch (p[0])
        {
            case '1': return false;
            case '2': await Send("3" + p.Substring(1)); return true;
            case '4': break;
            default: return true;
        }
        if (p.Length < 2) return true;
        char type = p[1];
        string rest = p.Substring(2), nsp = "/";
        if (rest.StartsWith("/"))
        {
            int comma = rest.IndexOf(',');
            nsp = comma < 0 ? rest : rest.Substring(0, comma);
            rest = comma < 0 ? "" : rest.Substring(comma + 1);
        }
        string prefix = nsp == "/" ? "" : nsp + ",";
        if (type == '0')
        {
            lock (All) namespaces.Add(nsp);
            await Send("40" + prefix);
        }
        else if (type == '1')
        {
            lock (All) namespaces.Remove(nsp);
        }
        else if (type == '2')
        {
            int n = 0;
            while (n < rest.Length && char.IsDigit(rest[n])) n++;
            string ackId = rest.Substring(0, n), json = rest.Substring(n);
            await OnEvent(nsp, prefix, ackId, json);
        }
        return true;
    }

    async Task OnEvent(string nsp, string prefix, string ackId, string json)
    {
        string ev, data = null, room = null;
        try
        {
            using var doc = JsonDocument.Parse(json);
            var arr = doc.RootElement;
            ev = arr[0].GetString() ?? "";
            if (arr.GetArrayLength() > 1)
            {
                var d = arr[1];
                data = d.GetRawText();
                if (d.ValueKind == JsonValueKind.Object)
                    foreach (var k in RoomKeys)
                        if (d.TryGetProperty(k, out var v) && v.ValueKind != JsonValueKind.Null)
                        {
                            room = v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
                            break;
                        }
            }
        }
        catch (Exception e)
        {
            Console.WriteLine("SOCKET " + sid + " bad event " + json + " (" + e.Message + ")");
            return;
        }
        Console.WriteLine("SOCKET " + sid + " " + nsp + " " + ev + (ackId.Length > 0 ? " ack" + ackId : "") + " " + (data ?? "") + (room != null ? " room=" + room : ""));

        if (ev == "register" && data != null)
        {
            var r = JsonNode.Parse(data);
            user = (string)r["userId"];
            name = (string)r["name"];
        }
        if (ev == "chat_message" || ev == "global_chat")
        {
            await Deliver(prefix, ev, JsonNode.Parse(data ?? "{}"));
            return;
        }

        List<SocketHub> others;
        lock (All)
        {
            namespaces.Add(nsp);
            if (room != null) rooms.Add(nsp + "#" + room);
            others = All.Where(c => c != this && c.namespaces.Contains(nsp) && (room == null || c.rooms.Contains(nsp + "#" + room))).ToList();
        }
        foreach (var c in others) await c.Send("42" + prefix + json);
        if (await OnRoomEvent(prefix, ev, ackId, data == null ? new JsonObject() : JsonNode.Parse(data))) return;

        if (ev.Length == 0 || ev.Contains('/') || ev.Contains('\\') || ev.StartsWith(".")) return;
        string dir = Path.Combine(GameServer.DataDir, "socket");
        string file = Path.Combine(dir, ev + ".json");
        if (File.Exists(file))
        {
            string content = File.ReadAllText(file).Trim();
            if (ackId.Length > 0) await Send("43" + prefix + ackId + "[" + content + "]");
            else await Emit(prefix, ev, content);
            Console.WriteLine("SOCKET " + sid + " <- " + (ackId.Length > 0 ? "ack" + ackId : ev));
        }
        if (Directory.Exists(Path.Combine(dir, ev)))
            foreach (var f in Directory.GetFiles(Path.Combine(dir, ev), "*.json").OrderBy(f => f, StringComparer.Ordinal))
            {
                string name = Path.GetFileNameWithoutExtension(f);
                string content = File.ReadAllText(f).Trim();
                if (ev == "death_match_battle_start")
                    content = DeathMatchRoutes.BattleResult(content, data, GameServer.DataDir);
                await Emit(prefix, name, content);
                Console.WriteLine("SOCKET " + sid + " <- " + name);
            }
    }

    // The co-op room events the stand-in keeps rooms for; false for any other event.
    async Task<bool> OnRoomEvent(string prefix, string ev, string ackId, JsonNode d)
    {
        string id = (string)d["room"];
        JsonObject room = null, answer;
        lock (Rooms)
        {
            if (ev == "enter_room" || ev == "quit_room") lobby = ev == "enter_room" ? id : null;
            if (ev == "enter_room" && d["owner"]?.ToString() == "true" && d["detail"] is JsonObject detail)
            {
                Rooms[id] = room = (JsonObject)detail.DeepClone();
                room["pass"] = (string)d["pass"] ?? "";
                room["members"] = new JsonArray();
            }
            if (ev == "lobby_rooms")
            {
                answer = (JsonObject)JsonNode.Parse(File.ReadAllText(Path.Combine(GameServer.DataDir, "socket", "lobby_rooms.json")));
                foreach (var r in Rooms.Values) answer["rooms"].AsArray().Add(r.DeepClone());
            }
            else if (ev == "join_battle")
            {
                var data = (JsonArray)JsonNode.Parse(File.ReadAllText(Path.Combine(GameServer.DataDir, "socket", "lobby_rooms.json")))["rooms"];
                var mine = lobby != null && Rooms.TryGetValue(lobby, out var r) ? (JsonNode)r : data.FirstOrDefault(x => (string)x["lobbyId"] == lobby);
                if (mine == null) return false;
                answer = new JsonObject { ["success"] = true, ["response"] = new JsonObject { ["current_waves"] = mine["waves"]?.DeepClone() } };
            }
            else if ((ev == "enter_room" || ev == "quit_room") && id != null && Rooms.TryGetValue(id, out room))
            {
                var members = (JsonArray)room["members"];
                foreach (var m in members.Where(m => (string)m["userId"] == user).ToList()) members.Remove(m);
                bool ok = ev == "quit_room" || d["owner"]?.ToString() == "true" || (string)d["pass"] == (string)room["pass"];
                if (ev == "enter_room" && ok) members.Add(new JsonObject { ["userId"] = user, ["name"] = name });
                if (members.Count == 0) Rooms.Remove(id);
                room["amount"] = members.Count;
                if (!ok) lobby = null;
                answer = new JsonObject { ["success"] = ok, ["room"] = room.DeepClone() };
            }
            else return false;
        }
        if (ev == "join_battle") await Emit(prefix, "join_battle_response", answer.ToJsonString());
        else if (ackId.Length > 0) await Send("43" + prefix + ackId + "[" + answer.ToJsonString() + "]");
        if (room != null)
        {
            List<SocketHub> members;
            lock (All) members = All.Where(c => c != this && c.lobby == id).ToList();
            foreach (var c in members) await c.Emit(prefix, "room_detail", answer["room"].ToJsonString());
        }
        Console.WriteLine("SOCKET " + sid + " <- " + (ev == "join_battle" ? "join_battle_response" : "ack" + ackId) + " (room " + (lobby ?? id) + ")");
        return true;
    }

    async Task Deliver(string prefix, string ev, JsonNode m)
    {
        var now = DateTimeOffset.UtcNow;
        string sender = ev == "chat_message" ? (string)m["sender"] : user, receiver = (string)m["receiver"];
        var answer = ev == "chat_message"
            ? new JsonObject { ["success"] = true, ["response"] = new JsonObject { ["message"] = new JsonObject {
                ["sender"] = sender, ["receiver"] = receiver, ["message"] = (string)m["message"],
                ["sent_date"] = now.ToString("yyyy-MM-dd HH:mm:ss"), ["time_stamp"] = now.ToUnixTimeSeconds() } } }
            : new JsonObject { ["uid"] = sender, ["who"] = name, ["time"] = now.ToUnixTimeSeconds().ToString(),
                ["message"] = (string)m["message"], ["leaderPet"] = (string)m["leaderPet"] };
        List<SocketHub> to;
        lock (All) to = All.Where(c => c.user != null && (ev == "global_chat" || c.user == sender || c.user == receiver)).ToList();
        foreach (var c in to) await c.Emit(prefix, ev + "_response", answer.ToJsonString());
        Console.WriteLine("SOCKET " + sid + " " + ev + " -> " + to.Count + " sockets");
    }

    Task Emit(string prefix, string ev, string content) =>
        Send("42" + prefix + "[" + JsonSerializer.Serialize(ev) + (content.Length > 0 ? "," + content : "") + "]");
}
