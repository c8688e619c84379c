// Stand-in for the vendor log library ZallaVoGeneralLog (LogManagerExtension), which no registry serves.
// Written from the shell's calls: each entry is one line with its time, level and logger name, appended to
// Logs/<yyyy-MM-dd>.log under the program's folder. Never throws; safe from any thread.
using System;
using System.IO;

namespace ZallaVoGeneralLog.Extension
{
    public static class LogManagerExtension
    {
        private static readonly object sync = new object();

        public static void LogInfoWrite(this string message, string loggerName)
        {
            Write("INFO", loggerName, message);
        }

        public static void LogWarnWrite(this string message, string loggerName)
        {
            Write("WARN", loggerName, message);
        }

        public static void LogDebugWrite(this string message, string loggerName)
        {
            Write("DEBUG", loggerName, message);
        }

        public static void LogErrorWrite(this string message, string loggerName)
        {
            Write("ERROR", loggerName, message);
        }

        public static void LogErrorWrite(this Exception ex, string loggerName, string source, string s3, string message)
        {
            Write("ERROR", loggerName, string.Join(" ", source, s3, message, ex?.StackTrace));
        }

        private static void Write(string level, string loggerName, string message)
        {
            try
            {
                string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs");
                string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}: {3}{4}", DateTime.Now, level, loggerName, message, Environment.NewLine);
                lock (sync)
                {
                    Directory.CreateDirectory(folder);
                    File.AppendAllText(Path.Combine(folder, DateTime.Now.ToString("yyyy-MM-dd") + ".log"), line);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
