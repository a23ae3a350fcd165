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
using System.Threading;
using System.Threading.Tasks;

public class SocketHub
{
    static readonly string[] RoomKeys = { "room", "room_id" };
    static readonly List<SocketHub> All = new List<SocketHub>();
    static int nextId;

    readonly WebSocket ws;
    readonly SemaphoreSlim sendLock = new SemaphoreSlim(1, 1);
    readonly HashSet<string> namespaces = new HashSet<string>();
    readonly HashSet<string> rooms = new HashSet<string>();
    readonly string sid;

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

        List<SocketHub> others;
        lock (All)
        {
            namespaces.Add(nsp);
            if (room != null) rooms.Add(nsp + "#" + room);
            others = All.Where(c => c != this && c.namespaces.Contains(nsp) && (room == null || c.rooms.Contains(nsp + "#" + room))).ToList();
        }
        foreach (var c in others) await c.Send("42" + prefix + json);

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

    Task Emit(string prefix, string ev, string content) =>
        Send("42" + prefix + "[" + JsonSerializer.Serialize(ev) + (content.Length > 0 ? "," + content : "") + "]");
}
