/*
 * Checks MyLogHandler's filtering against a recording handler: plain logs and exceptions are
 * dropped, while warnings and errors arrive with Debug's "{0}" format and the message as the only
 * argument. The previous handler is restored in finally because Debug.unityLogger is static and
 * shared with every other test.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Legent.Tests
{
    public class LogTests
    {
        class Recorder : ILogHandler
        {
            public readonly List<string> calls = new List<string>();

            public void LogFormat(LogType logType, UnityEngine.Object context, string format, params object[] args) =>
                calls.Add($"{logType} {format} {string.Join(",", args)}");

            public void LogException(Exception exception, UnityEngine.Object context) => calls.Add(exception.Message);
        }

        [Fact]
        public void PlainLogsAndExceptionsAreMutedAndTheRestReachTheReplacedHandler()
        {
            var original = Debug.unityLogger.logHandler;
            var recorder = new Recorder();
            try
            {
                Debug.unityLogger.logHandler = recorder;
                // The recorder must be installed first, because MyLogHandler passes messages on to
                // the handler in place when it was created.
                Debug.unityLogger.logHandler = new MyLogHandler();
                Debug.Log("plain");
                Debug.LogException(new Exception("boom"));
                Debug.LogWarning("careful");
                Debug.LogError("broken");
                Assert.Equal(new[] { "Warning {0} careful", "Error {0} broken" }, recorder.calls);
            }
            finally
            {
                Debug.unityLogger.logHandler = original;
            }
        }
    }
}
