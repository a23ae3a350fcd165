// Stand-in for UnityEngine.Application: paths under GAME_DATA_PATH (or ./.player/data), player settings, quit flag, log event.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17, WSAPlayerX86 = 18, WSAPlayerX64 = 19, WSAPlayerARM = 20
    }
    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
        Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
        Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
        Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18
    }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        public static void RegisterLogCallback(LogCallback handler) { if (handler != null) logMessageReceived += handler; }
        public static event Action quitting;
        public static event Action<bool> focusChanged;
        public static event Action lowMemory;

        internal static void RaiseLog(string condition, string stack, LogType type)
        {
            try { logMessageReceivedThreaded?.Invoke(condition, stack, type); } catch (Exception) { }
            if (logMessageReceived == null) return;
            if (EngineLoop.OnLoopThread) { try { logMessageReceived?.Invoke(condition, stack, type); } catch (Exception) { } }
            else EngineLoop.Post(() => logMessageReceived?.Invoke(condition, stack, type));
        }

        static string Dir(string env, string fallback)
        {
            var p = Environment.GetEnvironmentVariable(env);
            if (string.IsNullOrEmpty(p)) p = fallback;
            p = Path.GetFullPath(p);
            Directory.CreateDirectory(p);
            return p;
        }
        public static string persistentDataPath => Dir("GAME_DATA_PATH", Path.Combine(".player", "data"));
        public static string temporaryCachePath => Dir("GAME_CACHE_PATH", Path.Combine(".player", "cache"));
        public static string dataPath => Path.GetFullPath(Path.Combine(".player", "Data"));
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
        public static string consoleLogPath => "";

        /// <summary>
        /// Settable here and Android by default, and isMobilePlatform follows whatever is set; in
        /// Unity it is read-only and reports the platform the player actually runs on.
        /// </summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;
        public static bool isConsolePlatform => false;
        /// <summary>
        /// Always true here; Unity reports whether the player window currently has focus.
        /// </summary>
        public static bool isFocused => true;
        public static string version { get; set; } = "1.0.0";
        public static string identifier { get; set; } = "com.game.player";
        public static string bundleIdentifier => identifier;
        public static string productName { get; set; } = "Game";
        public static string companyName { get; set; } = "Company";
        public static string unityVersion => "2019.4.40f1";
        public static string installerName => "com.android.vending";
        public static string absoluteURL => "";
        public static string cloudProjectId => "";
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static int backgroundLoadingPriorityValue { get; set; }
        /// <summary>
        /// A settable fixed value here; Unity's is read-only and reflects the device's current
        /// connection.
        /// </summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static bool genuine => true;
        public static bool genuineCheckAvailable => false;

        public static void Quit()
        {
            if (EngineLoop.QuitRequested) return;
            EngineLoop.QuitRequested = true;
            EngineLoop.Broadcast("OnApplicationQuit");
            quitting?.Invoke();
        }
        /// <summary>
        /// The exit code is dropped here; Unity passes it to the process as its exit status on
        /// desktop players.
        /// </summary>
        public static void Quit(int exitCode) => Quit();
        /// <summary>
        /// Only logs the URL; Unity opens it in the system browser or the app that handles it.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
        public static void CancelQuit() => EngineLoop.QuitRequested = false;

        public static int loadedLevel => SceneManagement.SceneManager.GetActiveScene().buildIndex;
        public static string loadedLevelName => SceneManagement.SceneManager.GetActiveScene().name;
        public static int levelCount => SceneManagement.SceneManager.sceneCountInBuildSettings;
        public static void LoadLevel(string name) => SceneManagement.SceneManager.LoadScene(name);
        public static void LoadLevel(int index) => SceneManagement.SceneManager.LoadScene(index);
        public static AsyncOperation LoadLevelAsync(string name) => SceneManagement.SceneManager.LoadSceneAsync(name);
        public static AsyncOperation LoadLevelAsync(int index) => SceneManagement.SceneManager.LoadSceneAsync(index);
        public static void LoadLevelAdditive(string name) => SceneManagement.SceneManager.LoadScene(name, SceneManagement.LoadSceneMode.Additive);
        public static AsyncOperation LoadLevelAdditiveAsync(string name) => SceneManagement.SceneManager.LoadSceneAsync(name, SceneManagement.LoadSceneMode.Additive);
        public static bool CanStreamedLevelBeLoaded(string name) => true;
    }
}
