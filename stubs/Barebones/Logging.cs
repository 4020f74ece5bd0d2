// Stand-in for the master-server library's logging (Barebones.Logging): LogLevel and BmLogger, a named logger with its own level.
// Messages at or above the level go to UnityEngine.Debug (through Logs, Utils.cs), errors as errors and warnings as warnings.
using Barebones.Utils;

namespace Barebones.Logging
{
    public enum LogLevel { All, Trace, Debug, Info, Warn, Error, Fatal, Off }

    public class BmLogger
    {
        public readonly string Name;
        public LogLevel LogLevel = LogLevel.Info;

        public BmLogger(string name) { Name = name; }

        public bool IsLogging(LogLevel level) => level >= LogLevel && level != LogLevel.Off;

        public void Log(LogLevel level, object message)
        {
            if (!IsLogging(level)) return;
            Logs.Write(level, "[" + Name + "] " + message);
        }

        public void Trace(object message) => Log(LogLevel.Trace, message);
        public void Debug(object message) => Log(LogLevel.Debug, message);
        public void Info(object message) => Log(LogLevel.Info, message);
        public void Warn(object message) => Log(LogLevel.Warn, message);
        public void Error(object message) => Log(LogLevel.Error, message);
        public void Fatal(object message) => Log(LogLevel.Fatal, message);
    }
}
