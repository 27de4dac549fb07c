// Plain stand-in for the engine's (Unity's) logging: Debug's calls go through
// Debug.unityLogger.logHandler, which at first writes to the console.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unity's LogType also has Assert and Exception values, which this stub lacks.
    /// </summary>
    public enum LogType { Error, Warning, Log }

    public interface ILogHandler
    {
        void LogFormat(LogType logType, Object context, string format, params object[] args);
        void LogException(Exception exception, Object context);
    }

    public class Logger
    {
        public ILogHandler logHandler;
    }

    public static class Debug
    {
        public static Logger unityLogger { get; } = new Logger { logHandler = new ConsoleLogHandler() };

        /// <summary>
        /// These calls go straight to the handler, skipping the logEnabled and filterLogType checks
        /// that Unity's logger makes first.
        /// </summary>
        public static void Log(object message) => unityLogger.logHandler.LogFormat(LogType.Log, null, "{0}", message);
        public static void LogWarning(object message) => unityLogger.logHandler.LogFormat(LogType.Warning, null, "{0}", message);
        public static void LogError(object message) => unityLogger.logHandler.LogFormat(LogType.Error, null, "{0}", message);
        public static void LogException(Exception exception) => unityLogger.logHandler.LogException(exception, null);

        class ConsoleLogHandler : ILogHandler
        {
            public void LogFormat(LogType logType, Object context, string format, params object[] args) =>
                Console.WriteLine($"{logType}: {string.Format(format, args)}");

            public void LogException(Exception exception, Object context) => Console.WriteLine(exception);
        }
    }
}
