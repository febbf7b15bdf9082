// Stand-in for Unity's Debug: writes to the console. Host hook: `errors` keeps what was logged as an error.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        /// <summary>Host hook: the errors and exceptions logged since the engine was reset.</summary>
        public static readonly List<string> errors = new List<string>();
        /// <summary>Host hook: set to false to keep plain logs and warnings off the console.</summary>
        public static bool verbose = true;

        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args));
        public static void LogErrorFormat(Object context, string format, params object[] args) => Write(LogType.Error, string.Format(format, args));
        public static void LogException(Exception exception) => Write(LogType.Exception, exception);

        static void Write(LogType type, object message)
        {
            string text = message?.ToString() ?? "Null";
            if (type == LogType.Error || type == LogType.Exception)
            {
                errors.Add(text);
                Console.Error.WriteLine(type + ": " + text);
            }
            else if (verbose) Console.WriteLine((type == LogType.Warning ? "Warning: " : "") + text);
        }
    }
}
