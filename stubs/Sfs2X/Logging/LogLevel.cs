// Stand-in for the SmartFox client library (Sfs2X): the log levels of the client's own trace.
// SmartFox(true) traces connections and logins at DEBUG; SmartFox.LogLevel raises the threshold.
namespace Sfs2X.Logging
{
    public enum LogLevel
    {
        DEBUG = 100,
        INFO = 200,
        WARN = 300,
        ERROR = 400,
    }
}
