/*
 * Appends timestamped lines to one log file per local day inside LogFolder, and lists those files.
 * Each Log method checks a level flag that SetLogLevel set, formats the message, and hands it to
 * write. write builds both the file name and the line from one timestamp and appends under a
 * shared lock. The static constructor starts at INFO, and nothing reaches disk while LogFolder is
 * null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Torvotor.Common.Logging.Dto;

namespace Torvotor.Common.Logging
{
    /// <summary>
    /// Writes one log file a day (yyyy-MM-dd.log) into the folder that the program sets. Nothing
    /// is written while no folder is set, and a message below the current level is dropped.
    /// </summary>
    public static class ApplicationLogging
    {
        /// <summary>
        /// These are the only names SetLogLevel accepts, after it trims and upper-cases its input.
        /// </summary>
        public const string Debug = "DEBUG";
        public const string Info = "INFO";
        public const string Warning = "WARNING";
        public const string Error = "ERROR";

        private static readonly object sync = new object();
        private static readonly LoggerLevelConfig levelConfig = new LoggerLevelConfig();
        private static string logLevel;

        static ApplicationLogging()
        {
            SetLogLevel(Info);
        }

        public static string LogFolder { get; set; }

        public static string GetLogLevel()
        {
            return logLevel;
        }

        /// <summary>
        /// Enables the given level and every level above it.
        /// </summary>
        public static void SetLogLevel(string level)
        {
            // Example: " warning " becomes WARNING, so Debug and Info go off and Warning stays on.
            // Null or any other name throws.
            string name = (level ?? string.Empty).Trim().ToUpperInvariant();
            if (name != Debug && name != Info && name != Warning && name != Error)
            {
                throw new ArgumentException("ApplicationLogging :: Unknown log level: " + level);
            }
            levelConfig.DebugEnable = name == Debug;
            // Each flag also takes the value of the one below it, so enabling a lower level
            // enables every level above it. Errors are never filtered.
            levelConfig.InfoEnable = levelConfig.DebugEnable || name == Info;
            levelConfig.WarningEnable = levelConfig.InfoEnable || name == Warning;
            levelConfig.ErrorEnable = true;
            logLevel = name;
        }

        /// <summary>
        /// Full paths of the log files, newest first.
        /// </summary>
        public static List<string> GetLoggerFiles()
        {
            if (LogFolder == null || !Directory.Exists(LogFolder))
            {
                return new List<string>();
            }
            // File names start with yyyy-MM-dd, so descending string order puts the newest date
            // first. Any other *.log file in the folder is listed too.
            return Directory.GetFiles(LogFolder, "*.log").OrderByDescending(f => f).ToList();
        }

        public static void LogDebug(string message, params object[] args)
        {
            if (levelConfig.DebugEnable)
            {
                write(Debug, format(message, args));
            }
        }

        public static void LogInfo(string message, params object[] args)
        {
            if (levelConfig.InfoEnable)
            {
                write(Info, format(message, args));
            }
        }

        public static void LogWarning(string message, Exception ex)
        {
            if (levelConfig.WarningEnable)
            {
                write(Warning, message + " " + ex);
            }
        }

        public static void LogError(string message)
        {
            write(Error, message);
        }

        public static void LogError(Exception ex)
        {
            write(Error, ex.ToString());
        }

        public static void LogError(string message, Exception ex)
        {
            write(Error, message + " " + ex);
        }

        private static string format(string message, object[] args)
        {
            // With no arguments the message is returned as is, so braces in it are never read as
            // placeholders.
            if (args == null || args.Length == 0)
            {
                return message;
            }
            try
            {
                return String.Format(message, args);
            }
            catch (FormatException)
            {
                // Example: "a {1}" with the single argument "x" fails to format and becomes "a {1}
                // x" instead of throwing.
                return message + " " + String.Join(", ", args);
            }
        }

        private static void write(string level, string message)
        {
            // LogFolder is read once, so the null check and the path always use the same value.
            string folder = LogFolder;
            if (folder == null)
            {
                return;
            }
            // One timestamp names the file and stamps the line, so a line written around midnight
            // lands in the file for its own date.
            DateTime now = DateTime.Now;
            lock (sync)
            {
                Directory.CreateDirectory(folder);
                File.AppendAllText(Path.Combine(folder, now.ToString("yyyy-MM-dd") + ".log"),
                    String.Format("{0:yyyy-MM-dd HH:mm:ss} {1} {2}{3}", now, level, message, System.Environment.NewLine));
            }
        }
    }
}
