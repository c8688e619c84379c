// Stand-in for the Stylet MVVM framework (not served here): its logging hook (Stylet.Logging). No WPF.
using System;

namespace Stylet.Logging
{
    public interface ILogger
    {
        void Info(string format, params object[] args);

        void Warn(string format, params object[] args);

        void Error(Exception exception, string message = null);
    }

    public static class LogManager
    {
        public static Func<string, ILogger> LoggerFactory { get; set; }

        public static bool Enabled { get; set; }

        // Never null: a logger that drops everything while logging is off or no factory is set.
        public static ILogger GetLogger(Type type)
        {
            Func<string, ILogger> factory = LoggerFactory;
            ILogger logger = Enabled && factory != null ? factory(type.FullName) : null;
            return logger ?? new NullLogger();
        }

        private class NullLogger : ILogger
        {
            public void Info(string format, params object[] args)
            {
            }

            public void Warn(string format, params object[] args)
            {
            }

            public void Error(Exception exception, string message = null)
            {
            }
        }
    }
}
