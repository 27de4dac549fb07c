using UnityEngine;

namespace Legent
{
    /// <summary>
    /// A custom logger implementation that mutes plain log messages and exceptions in Unity.
    /// </summary>
    public class MyLogHandler : ILogHandler
    {
        public void LogFormat(LogType logType, Object context, string format, params object[] args)
        {
            // Completely mute all LogType.Log.
            if (logType == LogType.Log)
                return;
            
            defaultLogHandler.LogFormat(logType, context, format, args);
        }

        /// <summary>
        /// Empty body: every exception reported here is discarded.
        /// </summary>
        public void LogException(System.Exception exception, Object context)
        {
        }
    
        /// <summary>
        /// Captured when the instance is created, so construct this before installing it as the
        /// logger's handler; otherwise it would forward to itself.
        /// </summary>
        private ILogHandler defaultLogHandler = Debug.unityLogger.logHandler;
    }
}
