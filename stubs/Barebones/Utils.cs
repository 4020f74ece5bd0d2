// Stand-in for the master-server library's helpers (Barebones.Utils): GenericUIList<T>, the list view of the rooms browser (the game
// only declares a field of it and never fills it, so it carries nothing), and Logs, the library's static log, which the game's client
// code calls with only the master-server and utility namespaces in scope (in this modified library it lives here): messages at or
// above GlobalLogLevel go to UnityEngine.Debug.
using Barebones.Logging;

namespace Barebones.Utils
{
    public class GenericUIList<T>
    {
    }

    public static class Logs
    {
        public static LogLevel GlobalLogLevel = LogLevel.Info;

        public static void Info(object message) { if (LogLevel.Info >= GlobalLogLevel) Write(LogLevel.Info, message); }
        public static void Warn(object message) { if (LogLevel.Warn >= GlobalLogLevel) Write(LogLevel.Warn, message); }
        public static void Error(object message) { if (LogLevel.Error >= GlobalLogLevel) Write(LogLevel.Error, message); }

        internal static void Write(LogLevel level, object message)
        {
            if (level >= LogLevel.Error) UnityEngine.Debug.LogError(message);
            else if (level == LogLevel.Warn) UnityEngine.Debug.LogWarning(message);
            else UnityEngine.Debug.Log(message);
        }
    }
}
