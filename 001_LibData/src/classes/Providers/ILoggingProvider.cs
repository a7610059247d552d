/*
 * Instance interface for levelled logging: one message method per level, plus LogException, which
 * takes a level, the exception and whether to print its stack trace.
 */
using LibData.Tools;
using System;

namespace LibData.classes.Providers
{
    public interface ILoggingProvider
    {
        void Debug(string message);

        void Warn(string message);

        void Error(string message);

        void Critical(string message);

        void Info(string message);

        void LogException(string msg, Logging.LogLevel level, Exception ex, bool printStacktrace = true);
    }
}
