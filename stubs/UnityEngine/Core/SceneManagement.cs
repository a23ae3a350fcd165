// Stand-in for UnityEngine.SceneManagement: named scenes holding root objects; loading drops non-DontDestroyOnLoad roots.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    internal sealed class SceneData
    {
        static int nextHandle;
        internal readonly int handle = ++nextHandle;
        internal string name;
        internal int buildIndex;
        internal bool isLoaded;
        internal readonly List<GameObject> roots = new List<GameObject>();
    }

    public struct Scene
    {
        internal readonly SceneData data;
        internal Scene(SceneData d) { data = d; }
        public string name => data?.name;
        public int buildIndex => data?.buildIndex ?? -1;
        public bool isLoaded => data != null && data.isLoaded;
        public bool IsValid() => data != null;
        /// <summary>
        /// The path is always built as "Assets/Scenes/" plus the scene name plus ".unity", whether
        /// or not such a file exists; Unity returns the scene's real asset path.
        /// </summary>
        public string path => data == null ? null : "Assets/Scenes/" + data.name + ".unity";
        public int handle => data?.handle ?? 0;
        public int rootCount => data?.roots.Count ?? 0;
        public GameObject[] GetRootGameObjects() => data == null ? new GameObject[0] : data.roots.Where(g => g).ToArray();
        public void GetRootGameObjects(List<GameObject> list) { list.Clear(); list.AddRange(GetRootGameObjects()); }
        public static bool operator ==(Scene a, Scene b) => a.data == b.data;
        public static bool operator !=(Scene a, Scene b) => a.data != b.data;
        public override bool Equals(object o) => o is Scene s && s.data == data;
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        static readonly List<SceneData> scenes = new List<SceneData>();
        static SceneData active, ddol;
        static readonly List<(string name, int index, LoadSceneMode mode, AsyncOperation op)> pending = new List<(string, int, LoadSceneMode, AsyncOperation)>();

        // Build settings order; index → name for LoadScene(int). The game's start code may fill it.
        public static readonly List<string> ScenesInBuild = new List<string>();

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        internal static SceneData ActiveData { get { EnsureInitial(); return active; } }
        internal static SceneData DontDestroyScene { get { EnsureInitial(); return ddol; } }
        internal static void EnsureInitial()
        {
            if (active != null) return;
            ddol = new SceneData { name = "DontDestroyOnLoad", buildIndex = -1, isLoaded = true };
            active = new SceneData { name = ScenesInBuild.Count > 0 ? ScenesInBuild[0] : "", buildIndex = 0, isLoaded = true };
            scenes.Add(active);
        }
        internal static IEnumerable<GameObject> AllRoots()
        {
            EnsureInitial();
            foreach (var s in scenes.ToList()) foreach (var r in s.roots.ToList()) if (r) yield return r;
            foreach (var r in ddol.roots.ToList()) if (r) yield return r;
        }
        internal static void ResetAll()
        {
            scenes.Clear(); pending.Clear(); active = null; ddol = null;
            EnsureInitial();
        }

        public static int sceneCount { get { EnsureInitial(); return scenes.Count; } }
        public static int sceneCountInBuildSettings => ScenesInBuild.Count;
        public static Scene GetActiveScene() => new Scene(ActiveData);
        public static bool SetActiveScene(Scene s)
        {
            if (s.data == null || !s.data.isLoaded) return false;
            var old = ActiveData; active = s.data;
            if (old != active) activeSceneChanged?.Invoke(new Scene(old), s);
            return true;
        }
        public static Scene GetSceneAt(int i) { EnsureInitial(); return new Scene(scenes[i]); }
        public static Scene GetSceneByName(string name) { EnsureInitial(); return new Scene(scenes.FirstOrDefault(s => s.name == name)); }
        public static Scene GetSceneByBuildIndex(int i) { EnsureInitial(); return new Scene(scenes.FirstOrDefault(s => s.buildIndex == i)); }

        static int IndexOf(string name) { int i = ScenesInBuild.IndexOf(name); return i; }
        /// <summary>
        /// A build index outside ScenesInBuild becomes the made-up name "Scene" plus the index, and
        /// that scene is still loaded; Unity reports an error for an invalid build index and loads
        /// nothing.
        /// </summary>
        static string NameOf(int index) => index >= 0 && index < ScenesInBuild.Count ? ScenesInBuild[index] : "Scene" + index;

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex) => LoadScene(NameOf(sceneBuildIndex), LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => LoadScene(NameOf(sceneBuildIndex), mode);
        /// <summary>
        /// Any name is accepted and queued for the next ProcessPending; a name not in ScenesInBuild
        /// gets buildIndex -1, whereas Unity logs an error for a scene missing from the build and
        /// loads nothing.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode) => pending.Add((sceneName, IndexOf(sceneName), mode, null));

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(NameOf(sceneBuildIndex), LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) => LoadSceneAsync(NameOf(sceneBuildIndex), mode);
        /// <summary>
        /// Progress rises by a fixed 0.45 per tick (0, 0.45, 0.9), and the load is queued on the
        /// third tick at the earliest, once allowSceneActivation is true; in Unity progress follows
        /// the actual loading work.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            int frames = 0;
            op.Tick = o =>
            {
                frames++;
                if (o.progress < 0.9f) { o.progress = Math.Min(0.9f, o.progress + 0.45f); return; }
                if (o.allowSceneActivation && frames > 2 && !pending.Any(p => p.op == o)) pending.Add((sceneName, IndexOf(sceneName), mode, o));
            };
            EngineLoop.Ticking.Add(op);
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));
        public static AsyncOperation UnloadSceneAsync(int index) => UnloadSceneAsync(GetSceneByBuildIndex(index));
        /// <summary>
        /// The scene is unloaded at once and the operation is already done when returned, unlike
        /// Unity, which unloads over later frames; unloading the last scene here puts an empty
        /// unnamed scene in its place, where Unity refuses to unload the last loaded scene.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            var op = new AsyncOperation();
            if (scene.data != null) Unload(scene.data);
            op.isDone = true;
            return op;
        }
        public static bool UnloadScene(string sceneName) { var s = GetSceneByName(sceneName); if (s.data == null) return false; Unload(s.data); return true; }

        public static void MoveGameObjectToScene(GameObject go, Scene scene) { if (go && scene.data != null && go.transform.parent == null) go.MoveToScene(scene.data); }

        static void Unload(SceneData s)
        {
            foreach (var r in s.roots.ToList()) if (r) Lifecycle.DestroyGameObject(r);
            s.roots.Clear();
            s.isLoaded = false;
            scenes.Remove(s);
            if (active == s) active = scenes.FirstOrDefault() ?? new SceneData { name = "", isLoaded = true };
            if (!scenes.Contains(active)) scenes.Add(active);
            sceneUnloaded?.Invoke(new Scene(s));
        }

        // Called by the loop at the start of a frame: performs requested loads.
        internal static void ProcessPending()
        {
            while (pending.Count > 0)
            {
                var (name, index, mode, op) = pending[0];
                pending.RemoveAt(0);
                EnsureInitial();
                var old = active;
                var s = new SceneData { name = name, buildIndex = index, isLoaded = true };
                if (mode == LoadSceneMode.Single)
                {
                    foreach (var sc in scenes.ToList()) Unload(sc);
                    scenes.Clear();
                    scenes.Add(s);
                    active = s;
                    Time.LevelLoaded();
                }
                else scenes.Add(s);
                if (op != null) op.isDone = true;
                if (active != old) activeSceneChanged?.Invoke(new Scene(old), new Scene(active));
                sceneLoaded?.Invoke(new Scene(s), mode);
            }
        }
    }
}
