// Stand-in for UnityEngine.Debug and its logger: messages go to standard error only when the
// environment variable SOLITAIRE_LOG is 1 (and the logger is enabled); otherwise they are dropped.
using System;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public interface ILogger
    {
        bool logEnabled { get; set; }
        void Log(LogType logType, object message);
    }

    public class Logger : ILogger
    {
        public bool logEnabled { get; set; } = true;

        public void Log(LogType logType, object message)
        {
            // Unity writes whenever logEnabled is true. This stub also needs SOLITAIRE_LOG set to
            // 1, and every overload ignores its context argument.
            if (!logEnabled || Environment.GetEnvironmentVariable("SOLITAIRE_LOG") != "1")
            {
                return;
            }
            string text = message == null ? "Null" : message.ToString();
            string prefix = logType == LogType.Log ? string.Empty : logType + ": ";
            Console.Error.WriteLine(prefix + text);
        }
    }

    public static class Debug
    {
        private static readonly Logger s_Logger = new Logger();

        public static ILogger logger { get { return s_Logger; } }

        public static void Log(object message) { s_Logger.Log(LogType.Log, message); }
        public static void Log(object message, Object context) { s_Logger.Log(LogType.Log, message); }
        public static void LogWarning(object message) { s_Logger.Log(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { s_Logger.Log(LogType.Warning, message); }
        public static void LogError(object message) { s_Logger.Log(LogType.Error, message); }
        public static void LogError(object message, Object context) { s_Logger.Log(LogType.Error, message); }
        public static void LogException(Exception exception) { s_Logger.Log(LogType.Exception, exception); }
        public static void LogException(Exception exception, Object context) { s_Logger.Log(LogType.Exception, exception); }

        public static void LogFormat(string format, params object[] args)
        {
            s_Logger.Log(LogType.Log, string.Format(format, args));
        }

        internal static void ResetState()
        {
            s_Logger.logEnabled = true;
        }
    }
}
