/*
 * Logging contract that mirrors the static Logging tool, so callers can log through an injected
 * object. It also sets the level from a string and records the selected tenant.
 */
using System;

using LibData.classes.tools.models;
using static LibData.Tools.Logging;

namespace LibData.classes.Adapters
{
    public interface ILoggingAdapter
    {
        void Debug(string message);

        void Warn(string message);

        void Error(string message);

        void Critical(string message);

        void Info(string message);

        void LogException(string msg, LogLevel level, Exception ex, bool printStacktrace = true);

        void SetLevel(string level);

        void SetSelectedTenant(TenantModel selectedTenant);
    }
}
