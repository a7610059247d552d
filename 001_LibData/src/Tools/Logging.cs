/*
 * Appends timestamped lines to winrich.log in the configured directory, filtered by a static
 * minimum level. Each Write opens the file in append mode, writes and closes it under one lock, so
 * entries from concurrent callers do not interleave; nothing is written while LogPath is null. The
 * level helpers add a timestamp and tag before calling Write, and LogException walks an
 * exception's inner-exception chain at one level.
 */
using System;
using System.IO;

namespace LibData.Tools
{
    public class Logging
    {
        /// <summary>
        /// Used only inside the lock in Write, where a new writer is opened and closed for each
        /// entry.
        /// </summary>
        private static StreamWriter StreamWriter;
        private static Object LogLock = new Object();


        /// <summary>
        /// Filtering relies on declaration order: a message is written when Level is at or below
        /// its own level, so Debug lets everything through and Error passes only errors. Level
        /// starts as Debug, the first member, until SetLevel runs.
        /// </summary>
        public enum LogLevel
        {
            Debug,
            Warn,
            Error,
            Critical,
            Info
        }

        public static LogLevel Level { get; set; }

        private static string _LogPath = null;
        public static string LogPath
        {
            get
            {
                return _LogPath;
            }
            // Creates the directory if needed; if that fails LogPath becomes null and every later
            // write is skipped.
            set
            {
                _LogPath = value;
                try
                {
                    DirectoryInfo di = new DirectoryInfo(_LogPath);
                    if (!di.Exists)
                        di.Create();
                }
                catch (Exception)
                {
                    _LogPath = null;
                }
            }
        }

        private static System.Text.Encoding CurrentEncoding = System.Text.Encoding.UTF8;

        /// <summary>
        /// Only the listed spellings are recognised; anything else, including 'WARNING' or null,
        /// sets Warn.
        /// </summary>
        public static void SetLevel(string level)
        {
            switch (level)
            {
                case "Error":
                case "error":
                    Level = LogLevel.Error;
                    break;
                case "Warning":
                case "warning":
                    Level = LogLevel.Warn;
                    break;
                case "Debug":
                case "debug":
                    Level = LogLevel.Debug;
                    break;
                default:
                    Level = LogLevel.Warn;
                    break;
            }
        }

        /// <summary>
        /// write text in the log
        /// </summary>
        /// <param name="text">the text</param>
        /// <param name="newline">with or without a newline after the text</param>
        public static bool Write(string text, bool newline)
        {
            // Returns false without writing when no usable log directory is set.
            if (LogPath == null)
                return false;

            lock (LogLock)
            {
                string filename = "winrich.log";
                StreamWriter = new StreamWriter(Path.Combine(LogPath, filename), true, CurrentEncoding);
                if (newline)
                {
                    StreamWriter.WriteLine(text);
                }
                else
                {
                    StreamWriter.Write(text);
                }
                StreamWriter.Close();
            }

            return true;
        }

        /// <summary>
        /// writes a newline
        /// </summary>
        public static bool WriteLine()
        {
            // These helpers return false whether or not the text was written; only Write reports
            // that.
            Write("", true);
            return false;
        }

        /// <summary>
        /// writes a text line in the log
        /// </summary>
        /// <param name="text">the text</param>
        public static bool WriteLine(string text)
        {
            Write(text, true);
            return false;
        }

        /// <summary>
        /// writes a debug log entry
        /// </summary>
        /// <param name="msg">the message</param>
        public static bool Debug(string msg)
        {
            // With Level at Warn or higher, debug messages are dropped.
            if (Level <= LogLevel.Debug)
            {
                Write(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " - [DEBUG]: " + msg, true);
            }
            return false;
        }

        public static void Warn(string msg)
        {
            if (Level <= LogLevel.Warn)
                Write(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " - [WARNING]: " + msg, true);
        }

        public static void Error(string msg)
        {
            if (Level <= LogLevel.Error)
                Write(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " - [ERROR]: " + msg, true);
        }

        public static void Critical(string msg)
        {
            // No level check here or in Info: critical and info entries are written at every
            // level.
            Write(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " - [CRITICAL]: " + msg, true);
        }

        public static void Info(string msg)
        {
            Write(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " - [INFO]: " + msg, true);
        }

        /// <summary>
        /// Writes one entry per exception in the InnerException chain, each later one with 'Inner
        /// Exception' as its text.
        /// </summary>
        public static void LogException(string msg, LogLevel level, Exception ex, bool printStacktrace = true)
        {
            Log(msg, level, ex, printStacktrace);
            if (ex.InnerException != null)
            {
                LogException("Inner Exception", level, ex.InnerException, printStacktrace);
            }
        }

        private static void Log(string msg, LogLevel level, Exception ex, bool printStacktrace = true)
        {
            // Info hits the default and writes nothing, so LogException with LogLevel.Info logs
            // nothing; the stack trace follows the message with no separator.
            switch (level)
            {
                case LogLevel.Debug:
                    Debug(msg + ": " + ex.Message + (printStacktrace ? ex.StackTrace : ""));
                    break;
                case LogLevel.Warn:
                    Warn(msg + ": " + ex.Message + (printStacktrace ? ex.StackTrace : ""));
                    break;
                case LogLevel.Error:
                    Error(msg + ": " + ex.Message + (printStacktrace ? ex.StackTrace : ""));
                    break;
                case LogLevel.Critical:
                    Critical(msg + ": " + ex.Message + (printStacktrace ? ex.StackTrace : ""));
                    break;
                default:
                    break;

            }
        }
    }
}
