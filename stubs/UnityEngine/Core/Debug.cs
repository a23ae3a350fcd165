// Stand-in for UnityEngine.Debug: log lines to stdout, raising Application.logMessageReceived; drawing is a no-op.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Writes each log line to standard output with a prefix by type and passes it to
    /// Application.RaiseLog; Logger routes into the same Write, and drawing calls do nothing.
    /// </summary>
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public interface ILogger
    {
        bool logEnabled { get; set; }
        LogType filterLogType { get; set; }
        void Log(object message);
        void Log(LogType logType, object message);
        void LogWarning(string tag, object message);
        void LogError(string tag, object message);
        void LogException(Exception exception);
    }

    public class Logger : ILogger
    {
        public bool logEnabled { get; set; } = true;
        /// <summary>
        /// Stored only: Write checks logEnabled but never this filter, while Unity drops messages
        /// below it.
        /// </summary>
        public LogType filterLogType { get; set; } = LogType.Log;
        public void Log(object message) => Debug.Write(LogType.Log, message);
        public void Log(LogType logType, object message) => Debug.Write(logType, message);
        public void LogWarning(string tag, object message) => Debug.Write(LogType.Warning, tag + ": " + message);
        public void LogError(string tag, object message) => Debug.Write(LogType.Error, tag + ": " + message);
        public void LogException(Exception exception) => Debug.LogException(exception);
    }

    public static class Debug
    {
        public static ILogger unityLogger { get; } = new Logger();
        public static ILogger logger => unityLogger;
        /// <summary>
        /// Fixed at true here; Unity gives true only in the editor and development builds.
        /// </summary>
        public static bool isDebugBuild => true;
        public static bool developerConsoleVisible { get; set; }
        static readonly object gate = new object();

        internal static void Write(LogType type, object message, string stack = "")
        {
            if (!unityLogger.logEnabled) return;
            string text = message == null ? "Null" : message.ToString();
            string prefix = type == LogType.Log ? "" : type == LogType.Warning ? "Warning: " : type == LogType.Exception ? "Exception: " : type == LogType.Assert ? "Assert: " : "Error: ";
            lock (gate) Console.Out.WriteLine(prefix + text);
            Application.RaiseLog(text, stack ?? "", type);
        }

        public static void Log(object message) => Write(LogType.Log, message);
        public static void Log(object message, Object context) => Write(LogType.Log, message);
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        public static void LogFormat(Object context, string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
        public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, string.Format(format, args));
        public static void LogWarningFormat(Object context, string format, params object[] args) => Write(LogType.Warning, string.Format(format, args));
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogError(object message, Object context) => Write(LogType.Error, message);
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args));
        public static void LogErrorFormat(Object context, string format, params object[] args) => Write(LogType.Error, string.Format(format, args));
        public static void LogException(Exception exception) => Write(LogType.Exception, exception?.ToString(), exception?.StackTrace);
        public static void LogException(Exception exception, Object context) => LogException(exception);
        public static void LogAssertion(object message) => Write(LogType.Assert, message);
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message); }
        public static void Assert(bool condition, string message) { if (!condition) Write(LogType.Assert, message); }
        public static void Assert(bool condition, object message, Object context) { if (!condition) Write(LogType.Assert, message); }
        public static void AssertFormat(bool condition, string format, params object[] args) { if (!condition) Write(LogType.Assert, string.Format(format, args)); }
        /// <summary>
        /// Draw and Break calls do nothing here; Unity draws lines in the Scene view and pauses the
        /// editor.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
        public static void Break() { }
        public static void ClearDeveloperConsole() { }
    }
}
