/*
 * Implements ILoggingProvider by forwarding each call unchanged to the matching static method of
 * Logging. Callers can then depend on an instance instead of the static class. No state is kept
 * here.
 */
using LibData.Tools;
using System;

namespace LibData.classes.Providers
{
    public class LoggingProvider : ILoggingProvider
    {
        public void Critical(string message)
        {
            Logging.Critical(message);
        }

        public void Debug(string message)
        {
            Logging.Debug(message);
        }

        public void Error(string message)
        {
            Logging.Error(message);
        }

        public void Info(string message)
        {
            Logging.Info(message);
        }

        public void Warn(string message)
        {
            Logging.Warn(message);
        }

        /// <summary>
        /// The printStacktrace default of true is passed straight through, so callers that omit it
        /// get a stack trace.
        /// </summary>
        public void LogException(string msg, Logging.LogLevel level, Exception ex, bool printStacktrace = true)
        {
            Logging.LogException(msg, level, ex, printStacktrace);
        }
    }
}
