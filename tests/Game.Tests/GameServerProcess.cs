/*
 * Runs the stub game server as a child dotnet process for one test, on its own loopback port and
 * with its own copy of the stub data. The constructor finds the data folder by searching upward
 * from the test binaries, copies it into a unique temp folder, reserves a port, starts the process
 * and blocks until it prints "listening". From then on, a background task appends each stdout line
 * to Requests. The game is sent to the port through both GAME_HOSTS and EngineLoop.Hosts. Tests
 * change answers with Write and read Requests under its lock; Dispose ends the whole process tree.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace Game.Tests
{
    /// <summary>
    /// Runs the server stand-in on a free loopback port with a copy of its data folder, and maps
    /// the game's host to it through GAME_HOSTS.
    /// </summary>
    public sealed class GameServerProcess : IDisposable
    {
        readonly Process process;
        public readonly string DataDir;
        public readonly int Port;
        /// <summary>The requests the server printed, a line each (method, route, form).</summary>
        public readonly System.Collections.Generic.List<string> Requests = new System.Collections.Generic.List<string>();

        public GameServerProcess()
        {
            // A GUID in "N" format (32 hex digits) gives each instance its own folder, so edits
            // made by Write never reach another test's data.
            DataDir = Path.Combine(Path.GetTempPath(), "game-server-" + Guid.NewGuid().ToString("N"));
            Copy(FindData(), DataDir);
            // Binding port 0 lets the operating system pick a free port; the listener is stopped
            // so the server process can bind that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            ProcessStartInfo info = new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "GameServer.dll")}\" --port {Port} --data \"{DataDir}\"");
            info.RedirectStandardOutput = true;
            info.UseShellExecute = false;
            process = Process.Start(info);
            string line;
            // Start-up lines are skipped until one contains "listening". If the process exits
            // first, ReadLine returns null and the constructor carries on.
            while ((line = process.StandardOutput.ReadLine()) != null && !line.Contains("listening")) { }
            System.Threading.Tasks.Task.Run(() =>
            {
                string request;
                while ((request = process.StandardOutput.ReadLine()) != null)
                {
                    // The lock is needed because tests read the list on their own thread while
                    // this task keeps adding to it.
                    lock (Requests) Requests.Add(request);
                }
            });
            Environment.SetEnvironmentVariable("GAME_HOSTS", "game-api.example=http://127.0.0.1:" + Port);
            UnityEngine.EngineLoop.Hosts.Clear();
            UnityEngine.EngineLoop.Hosts["game-api.example"] = "http://127.0.0.1:" + Port;
        }

        public void Write(string route, string content)
        {
            // The route is a path relative to the copied data folder, such as
            // "wheel/record/0.json"; missing folders are created.
            string path = Path.Combine(DataDir, route);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
        }

        static string FindData()
        {
            // The search walks from the output folder up to the drive root, and the first
            // stubs/GameServer/data found wins.
            for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
            {
                string data = Path.Combine(d.FullName, "stubs", "GameServer", "data");
                if (Directory.Exists(data)) return data;
            }
            throw new DirectoryNotFoundException("stubs/GameServer/data");
        }

        static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from)) File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            foreach (string dir in Directory.GetDirectories(from)) Copy(dir, Path.Combine(to, Path.GetFileName(dir)));
        }

        public void Dispose()
        {
            // Kill(true) also ends child processes; an InvalidOperationException, thrown when the
            // process is already gone, is ignored.
            try { process.Kill(true); } catch (InvalidOperationException) { }
            process.Dispose();
        }
    }
}
