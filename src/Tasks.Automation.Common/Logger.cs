using System;
using System.IO;

namespace Tasks.Automation.Common
{
    public enum LoggingMode
    {
        Debug,
        Independent,
        Warning,
        WriteToEvent
    }

    /// <summary>
    /// Writes the flow log (set by SetLogFile) and, in console mode, echoes it to the console.
    /// </summary>
    public static class Logger
    {
        private static readonly object LockObject = new object();
        private static StreamWriter logWriter;

        /// <summary>
        /// Appends to the file and flushes after each line. A previous writer is closed first.
        /// </summary>
        public static void SetLogFile(string logFilePath)
        {
            lock (LockObject)
            {
                if (logWriter != null)
                {
                    logWriter.Dispose();
                    logWriter = null;
                }
                logWriter = new StreamWriter(logFilePath, true) { AutoFlush = true };
            }
        }

        public static void LogMessage(string message, LoggingMode mode)
        {
            lock (LockObject)
            {
                if (logWriter != null)
                {
                    logWriter.WriteLine(message);
                }
                // Without a log file, a message reaches only the console, and only in console mode
                // or as a Warning.
                if (ExecutionProperty.IsInConsoleMode || mode == LoggingMode.Warning)
                {
                    Console.WriteLine(message);
                }
            }
        }

        public static void LogMessage(string message)
        {
            LogMessage(message, LoggingMode.Debug);
        }

        public static void LogMessage(string message, params object[] args)
        {
            // A message containing "{0}" is formatted. Otherwise the arguments are appended with
            // spaces, so ("Count", 3, 4) gives "Count 3 4". A message that uses only "{1}" is not
            // formatted.
            string text = message.Contains("{0}") ? String.Format(message, args) : message + " " + String.Join(" ", args);
            LogMessage(text, LoggingMode.Debug);
        }

        /// <summary>
        /// Writes to the application's own log, outside any flow log.
        /// </summary>
        public static void LogMessageToMainLog(string message, LoggingMode mode)
        {
            lock (LockObject)
            {
                // The mode is ignored. The shared lock orders these writes with flow-log writes.
                StaticVariables.AppLogger.WriteLine(message);
            }
        }

        public static void Flush()
        {
            lock (LockObject)
            {
                if (logWriter != null)
                {
                    logWriter.Flush();
                }
            }
        }

        public static void Close()
        {
            lock (LockObject)
            {
                // After Close, messages go only to the console until SetLogFile is called again.
                if (logWriter != null)
                {
                    logWriter.Dispose();
                    logWriter = null;
                }
            }
        }
    }
}
