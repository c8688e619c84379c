using System;
using Stylet.Logging;
using ZallaVoGeneralLog.Extension;

namespace MivaLia
{
    /// <summary>
    /// Adapts Stylet logging to the shared log writer and tags every entry "MivaLia".
    /// </summary>
    public class MWLogger : ILogger
    {
        /// <summary>
        /// The logger name is ignored, so all loggers write under the same tag.
        /// </summary>
        public MWLogger(string loggerName) { }

        /// <summary>
        /// string.Format throws FormatException when args do not match the placeholders.
        /// </summary>
        public void Info(string format, params object[] args)
        {
            LogManagerExtension.LogInfoWrite(string.Format(format, args), "MivaLia");
        }

        public void Warn(string format, params object[] args)
        {
            LogManagerExtension.LogWarnWrite(string.Format(format, args), "MivaLia");
        }

        /// <summary>
        /// Only the exception's Message (else the message) is written; the stack trace is not.
        /// </summary>
        public void Error(Exception exception, string message = null)
        {
            LogManagerExtension.LogErrorWrite(exception?.Message ?? message, "MivaLia");
        }
    }
}
