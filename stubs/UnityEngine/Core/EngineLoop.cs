// Stand-in for the Unity player loop: boot hooks, the single frame step, posted actions, pending destroys.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Drives the simulated frame loop. Boot records the loop thread, starts Time and runs the
    /// game's static RuntimeInitializeOnLoadMethod methods. Each Step flushes destroys, advances
    /// Time, and runs posted actions, pending scenes, async operation ticks, due delayed destroys
    /// and Invokes. It then runs Start, FixedUpdate, Update, the normal coroutine pass, LateUpdate
    /// and the end-of-frame pass, and flushes destroys again.
    /// </summary>
    public enum RuntimeInitializeLoadType { AfterSceneLoad = 0, BeforeSceneLoad = 1, AfterAssembliesLoaded = 2, BeforeSplashScreen = 3, SubsystemRegistration = 4 }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeOnLoadMethodAttribute() { loadType = RuntimeInitializeLoadType.AfterSceneLoad; }
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) { this.loadType = loadType; }
        public RuntimeInitializeLoadType loadType { get; private set; }
    }

    public static class EngineLoop
    {
        static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        static readonly List<Object> toDestroy = new List<Object>();
        static readonly List<(Object obj, float at)> delayed = new List<(Object, float)>();
        internal static readonly List<AsyncOperation> Ticking = new List<AsyncOperation>();
        static Dictionary<string, string> hosts;

        public static bool QuitRequested { get; set; }

        // How many blank children a placeholder fills into an array/List field of a game script.
        public static int PlaceholderArrayLength { get; set; } = 5;

        public static Dictionary<string, string> Hosts
        {
            get
            {
                if (hosts != null) return hosts;
                var h = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (var part in (Environment.GetEnvironmentVariable("GAME_HOSTS") ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries))
                {
                    int i = part.IndexOf('=');
                    if (i > 0) h[part.Substring(0, i).Trim()] = part.Substring(i + 1).Trim();
                }
                return hosts = h;
            }
            set => hosts = value;
        }

        public static IEnumerable<GameObject> Roots => SceneManager.AllRoots();

        static int loopThread = -1;
        internal static bool OnLoopThread => loopThread == -1 || loopThread == Environment.CurrentManagedThreadId;

        public static void Boot(Assembly game)
        {
            loopThread = Environment.CurrentManagedThreadId;
            Time.Start();
            SceneManager.EnsureInitial();
            var methods = new List<(MethodInfo m, RuntimeInitializeLoadType t)>();
            foreach (var type in SafeTypes(game))
                foreach (var m in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var a = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                    if (a != null && m.GetParameters().Length == 0 && !m.ContainsGenericParameters) methods.Add((m, a.loadType));
                }
            // Every load type but AfterSceneLoad runs in one pass in the order the methods were
            // found, so unlike Unity SubsystemRegistration is not run ahead of BeforeSceneLoad.
            foreach (var (m, _) in methods.Where(x => x.t != RuntimeInitializeLoadType.AfterSceneLoad)) CallStatic(m);
            foreach (var (m, _) in methods.Where(x => x.t == RuntimeInitializeLoadType.AfterSceneLoad)) CallStatic(m);
        }
        static IEnumerable<Type> SafeTypes(Assembly a)
        {
            try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        }
        static void CallStatic(MethodInfo m)
        {
            try { m.Invoke(null, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }

        public static void Post(Action a) { if (a != null) posted.Enqueue(a); }

        public static void Step()
        {
            loopThread = Environment.CurrentManagedThreadId;
            FlushDestroy();
            Time.Advance();
            while (posted.TryDequeue(out var a))
            {
                try { a(); } catch (Exception e) { Debug.LogException(e); }
            }
            SceneManager.ProcessPending();
            foreach (var op in Ticking.ToList())
            {
                if (op.isDone) { Ticking.Remove(op); continue; }
                try { op.Tick?.Invoke(op); } catch (Exception e) { Debug.LogException(e); }
            }
            foreach (var d in delayed.ToList())
                if (Time.time >= d.at) { delayed.Remove(d); MarkForDestroy(d.obj); }
            Invokes.Run();
            var live = Lifecycle.Live.ToList();
            foreach (var mb in live) if (mb && mb.isActiveAndEnabled && !mb.started) { mb.started = true; Messages.Fire(mb, "Start"); }
            // FixedUpdate runs once per Step here, while Unity runs it as many times as fixed
            // timesteps fit into the frame, zero included.
            Call(live, "FixedUpdate");
            Call(live, "Update");
            Coroutines.Run(false);
            Call(live, "LateUpdate");
            Coroutines.Run(true);
            FlushDestroy();
        }

        static void Call(List<MonoBehaviour> live, string msg)
        {
            foreach (var mb in live)
                if (mb.started && mb && mb.isActiveAndEnabled && Messages.Has(mb, msg)) Messages.Call(mb, msg, null, false, out _);
        }

        // Sends an application message (OnApplicationPause, OnApplicationFocus, OnApplicationQuit) to every live script.
        public static void Broadcast(string message, object arg = null)
        {
            foreach (var mb in Lifecycle.Live.ToList())
                if (mb && Messages.Has(mb, message)) Messages.Call(mb, message, arg, arg != null, out _);
        }
        public static void Pause(bool paused)
        {
            Broadcast("OnApplicationPause", paused);
            Broadcast("OnApplicationFocus", !paused);
        }

        public static bool RunUntil(Func<bool> done, float timeoutSeconds)
        {
            var sw = System.Diagnostics.Stopwatch.StartNew();
            while (true)
            {
                if (done()) return true;
                if (sw.Elapsed.TotalSeconds >= timeoutSeconds) return done();
                Step();
                if (done()) return true;
                System.Threading.Thread.Sleep(16);
            }
        }

        public static void RunFor(float seconds)
        {
            var sw = System.Diagnostics.Stopwatch.StartNew();
            do { Step(); System.Threading.Thread.Sleep(16); } while (sw.Elapsed.TotalSeconds < seconds);
        }

        public static void Reset()
        {
            foreach (var r in Roots.ToList()) if (r) Lifecycle.DestroyGameObject(r);
            foreach (var so in ScriptableObject.Live.ToList()) Lifecycle.DestroyOther(so);
            Coroutines.Clear();
            Invokes.Clear();
            Lifecycle.Live.Clear();
            toDestroy.Clear();
            delayed.Clear();
            Ticking.Clear();
            while (posted.TryDequeue(out _)) { }
            SceneManager.ResetAll();
            Resources.ClearCache();
            PlayerPrefs.Forget();
            Input.SetPointer(Vector3.zero, false);
            QuitRequested = false;
            Time.Start();
        }

        internal static void MarkForDestroy(Object o) { if (!toDestroy.Contains(o)) toDestroy.Add(o); }
        internal static void DestroyLater(Object o, float t) => delayed.Add((o, Time.time + t));

        internal static void DestroyNow(Object o)
        {
            if (ReferenceEquals(o, null) || o.destroyed) return;
            if (o is GameObject go) Lifecycle.DestroyGameObject(go);
            else if (o is Component c) Lifecycle.DestroyComponent(c);
            else Lifecycle.DestroyOther(o);
        }

        static void FlushDestroy()
        {
            while (toDestroy.Count > 0)
            {
                var list = toDestroy.ToList();
                toDestroy.Clear();
                foreach (var o in list) DestroyNow(o);
            }
        }
    }
}
