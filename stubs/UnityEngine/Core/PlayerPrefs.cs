// Stand-in for UnityEngine.PlayerPrefs: typed keys kept in a JSON file under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public class PlayerPrefsException : Exception { public PlayerPrefsException(string error) : base(error) { } }

    public static class PlayerPrefs
    {
        static Dictionary<string, string[]> data;   // key -> [kind i|f|s, value]
        static string loadedFrom;

        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        static Dictionary<string, string[]> Data
        {
            get
            {
                var p = FilePath;
                if (data != null && loadedFrom == p) return data;
                loadedFrom = p;
                data = new Dictionary<string, string[]>();
                try { if (File.Exists(p)) data = JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(p)) ?? data; }
                catch (Exception e) { Debug.LogWarning("PlayerPrefs: unreadable file " + p + ": " + e.Message); }
                return data;
            }
        }

        internal static void Forget() { lock (typeof(PlayerPrefs)) { data = null; loadedFrom = null; } }

        static void Set(string key, string kind, string value) { lock (typeof(PlayerPrefs)) { Data[key] = new[] { kind, value }; Save(); } }
        static string Get(string key, string kind)
        {
            lock (typeof(PlayerPrefs)) return Data.TryGetValue(key, out var v) && v.Length == 2 && v[0] == kind ? v[1] : null;
        }

        public static void SetInt(string key, int value) => Set(key, "i", value.ToString(CultureInfo.InvariantCulture));
        public static void SetFloat(string key, float value) => Set(key, "f", value.ToString("R", CultureInfo.InvariantCulture));
        public static void SetString(string key, string value) => Set(key, "s", value ?? "");
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) { var v = Get(key, "i"); return v != null && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out var r) ? r : defaultValue; }
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) { var v = Get(key, "f"); return v != null && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out var r) ? r : defaultValue; }
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Get(key, "s") ?? defaultValue;
        public static bool HasKey(string key) { lock (typeof(PlayerPrefs)) return Data.ContainsKey(key); }
        public static void DeleteKey(string key) { lock (typeof(PlayerPrefs)) { if (Data.Remove(key)) Save(); } }
        public static void DeleteAll() { lock (typeof(PlayerPrefs)) { Data.Clear(); Save(); } }
        public static void Save()
        {
            lock (typeof(PlayerPrefs))
            {
                try { File.WriteAllText(FilePath, JsonSerializer.Serialize(Data)); }
                catch (Exception e) { Debug.LogWarning("PlayerPrefs: cannot save: " + e.Message); }
            }
        }
    }
}
