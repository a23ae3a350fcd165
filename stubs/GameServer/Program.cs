// Stand-in for the game's server: answers each route with a file from a data folder, on loopback, and relays Socket.IO events.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

public static class GameServer
{
    public static string DataDir;
    static int registered;

    public static void Main(string[] args)
    {
        int port = 5080;
        string data = null;
        for (int i = 0; i < args.Length - 1; i++)
        {
            if (args[i] == "--port") port = int.Parse(args[++i]);
            else if (args[i] == "--data") data = args[++i];
        }
        DataDir = Path.GetFullPath(data ?? DefaultDataDir());

        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
        builder.Logging.ClearProviders();
        builder.WebHost.UseKestrel(o => o.Listen(IPAddress.Loopback, port));
        var app = builder.Build();
        app.UseWebSockets();
        app.Run(Handle);
        app.Start();
        Console.WriteLine($"GameServer listening on http://127.0.0.1:{port}/ data={DataDir}");
        app.WaitForShutdown();
    }

    // The data folder beside the project (found by walking up from the build output), else the copy in the output.
    static string DefaultDataDir()
    {
        for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
            if (File.Exists(Path.Combine(d.FullName, "GameServer.csproj")))
                return Path.Combine(d.FullName, "data");
        return Path.Combine(AppContext.BaseDirectory, "data");
    }

    // The one place that shapes an error answer.
    public static string ErrorBody(int code, string message) =>
        "{\"error\":{\"code\":" + code + ",\"message\":" + System.Text.Json.JsonSerializer.Serialize(message) + "}}";

    static async Task Handle(HttpContext ctx)
    {
        var req = ctx.Request;
        string route = (req.Path.Value ?? "").Trim('/');
        if (route == "socket.io" || route.StartsWith("socket.io/"))
        {
            if (ctx.WebSockets.IsWebSocketRequest)
            {
                await SocketHub.Serve(await ctx.WebSockets.AcceptWebSocketAsync());
                return;
            }
            await Answer(ctx, 400, "application/json", ErrorBody(400, "socket.io takes websocket transport only"));
            return;
        }

        var fields = new List<string>();
        foreach (var q in req.Query)
            foreach (var v in q.Value) fields.Add(Enc(q.Key) + "=" + Enc(v));
        if (req.HasFormContentType)
        {
            var form = await req.ReadFormAsync();
            foreach (var f in form)
                foreach (var v in f.Value) fields.Add(Enc(f.Key) + "=" + Enc(v));
            foreach (var file in form.Files) fields.Add(Enc(file.Name) + "=<file " + file.Length + " bytes>");
        }
        else if (req.ContentLength > 0 || req.Headers.ContainsKey("Transfer-Encoding"))
        {
            using var r = new StreamReader(req.Body);
            string body = await r.ReadToEndAsync();
            if (body.Length > 0) fields.Add(body.Replace('\n', ' ').Replace('\r', ' '));
        }
        Console.WriteLine(req.Method + " " + (route == "" ? "/" : route) + (fields.Count > 0 ? " " + string.Join("&", fields) : ""));

        string[] parts = route.Split('/', StringSplitOptions.RemoveEmptyEntries);
        if (parts.Any(p => p == "." || p == ".." || p.Contains('\\')))
        {
            await Answer(ctx, 404, "application/json", ErrorBody(404, "no data for " + route));
            return;
        }
        // The wheel's spin and purchases change the player's wheel record (WheelRoutes.cs).
        var wheel = WheelRoutes.Answer(route, fields, DataDir);
        if (wheel != null)
        {
            await Answer(ctx, wheel.Value.status, "application/json; charset=utf-8", wheel.Value.body);
            return;
        }
        // The death match's teams are saved and answered (DeathMatchRoutes.cs).
        string deathMatch = DeathMatchRoutes.Answer(route, fields, DataDir);
        if (deathMatch != null)
        {
            await Answer(ctx, 200, "application/json; charset=utf-8", deathMatch);
            return;
        }
        string basePath = Path.Combine(new[] { DataDir }.Concat(parts).ToArray());
        // A registration makes the next of the data's accounts (a list in DIR/auth/register/user.json);
        // a player's later requests name it by user_id or token, whose files answer for that player.
        if (route == "auth/register/user" && System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(basePath + ".json")) is System.Text.Json.Nodes.JsonArray accounts)
        {
            await Answer(ctx, 200, "application/json; charset=utf-8", accounts[(System.Threading.Interlocked.Increment(ref registered) - 1) % accounts.Count].ToJsonString());
            return;
        }
        // A route that answers per item (a battle id, say) has a file per value of one of its fields: DIR/<route>/<value>.json.
        string byValue = fields.Select(f => Uri.UnescapeDataString(f.Substring(f.IndexOf('=') + 1)))
            .Where(v => v.Length > 0 && v.IndexOfAny(new[] { '/', '\\', '.' }) < 0).Select(v => Path.Combine(basePath, v + ".json")).FirstOrDefault(File.Exists);
        if (byValue != null)
            await Answer(ctx, 200, "application/json; charset=utf-8", Clock(File.ReadAllText(byValue)));
        else if (parts.Length > 0 && File.Exists(basePath + ".json"))
            await Answer(ctx, 200, "application/json; charset=utf-8", Clock(File.ReadAllText(basePath + ".json")));
        else if (parts.Length > 0 && File.Exists(basePath + ".txt"))
            await Answer(ctx, 200, "text/plain; charset=utf-8", File.ReadAllText(basePath + ".txt"));
        else if (parts.Length > 0 && File.Exists(basePath))
        {
            ctx.Response.ContentType = "application/octet-stream";
            await ctx.Response.Body.WriteAsync(File.ReadAllBytes(basePath));
        }
        else if (File.Exists(Path.Combine(basePath, "index.json")))
            await Answer(ctx, 200, "application/json; charset=utf-8", File.ReadAllText(Path.Combine(basePath, "index.json")));
        else
            await Answer(ctx, 404, "application/json; charset=utf-8", ErrorBody(404, "no data for " + route));
    }

    // The data's times (unix seconds) are written as of its log-in's server_time, 2026-12-18 00:00 UTC.
    const long DataClock = 1797552000;

    // A server answers as of its own clock: each unix time of an answer (a field of 10 digits) is moved by the
    // distance from the data's clock to this machine's, so server_time is now and the others stand to it as written.
    static string Clock(string json) =>
        Regex.Replace(json, "(\"\\w+\":\\s*\"?)(1[6-9]\\d{8})(?=[\"\\s,}\\]])",
            m => m.Groups[1].Value + (long.Parse(m.Groups[2].Value) + DateTimeOffset.UtcNow.ToUnixTimeSeconds() - DataClock));

    static string Enc(string s) => Uri.EscapeDataString(s ?? "");

    static async Task Answer(HttpContext ctx, int status, string type, string body)
    {
        ctx.Response.StatusCode = status;
        ctx.Response.ContentType = type;
        await ctx.Response.WriteAsync(body, Encoding.UTF8);
    }
}
