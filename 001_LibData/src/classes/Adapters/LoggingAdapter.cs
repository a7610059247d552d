/*
 * Forwards every ILoggingAdapter call unchanged to the static Tools.Logging class, so code can
 * depend on the interface instead of the static class. The adapter keeps no state of its own, so a
 * level or tenant set through one instance affects all logging.
 */
using System;
using LibData.classes.tools.models;
using LibData.Tools;

namespace LibData.classes.Adapters
{
    public class LoggingAdapter : ILoggingAdapter
    {
        public void Critical(string message)
        {
            Tools.Logging.Critical(message);
        }

        public void Debug(string message)
        {
            Tools.Logging.Debug(message);
        }

        public void Error(string message)
        {
            Tools.Logging.Error(message);
        }

        public void Info(string message)
        {
            Tools.Logging.Info(message);
        }

        public void Warn(string message)
        {
            Tools.Logging.Warn(message);
        }

        public void LogException(string msg, Tools.Logging.LogLevel level, Exception ex, bool printStacktrace = true)
        {
            Tools.Logging.LogException(msg, level, ex, printStacktrace);
        }

        public void SetLevel(string level)
        {
            Tools.Logging.SetLevel(level);
        }

        /// <summary>
        /// Assigns the static SelectedTenant, so the change is seen by every caller of Logging, not
        /// just by this adapter.
        /// </summary>
        public void SetSelectedTenant(TenantModel selectedTenant)
        {
            Tools.Logging.SelectedTenant = selectedTenant;
        }
    }
}
