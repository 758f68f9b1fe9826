/*
 * Turns each log call into a text line with a timestamp, level name and message, plus the
 * exception's full text on following lines, and hands it to the shared FileLoggerProvider to
 * write. Every level except None is logged, and scopes add nothing to the output.
 */
using System.Text;
using Microsoft.Extensions.Logging;

namespace ZaltaRo.Agent.Logging
{
    internal sealed class FileLogger : ILogger
    {
        private readonly FileLoggerProvider _provider;

        public FileLogger(string categoryName, FileLoggerProvider provider)
        {
            _provider = provider;
        }

        /// <summary>
        /// Returning null means scope state never appears in written lines.
        /// </summary>
        public IDisposable? BeginScope<TState>(TState state) => null;

        public bool IsEnabled(LogLevel logLevel) => logLevel != LogLevel.None;

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception, Func<TState, Exception?, string> formatter)
        {
            // Checked again because callers may call Log without asking IsEnabled first.
            if (!IsEnabled(logLevel)) return;

            var message = formatter(state, exception);
            var line = FormatLine(logLevel, message, exception);
            _provider.Append(line);
        }

        private static string FormatLine(LogLevel level, string message, Exception? ex)
        {
            // Values outside the six named levels, such as an integer cast to LogLevel, get the
            // unknown label.
            var levelName = level switch
            {
                LogLevel.Trace => Strings.LogLevel_Trace,
                LogLevel.Debug => Strings.LogLevel_Debug,
                LogLevel.Information => Strings.LogLevel_Info,
                LogLevel.Warning => Strings.LogLevel_Warning,
                LogLevel.Error => Strings.LogLevel_Error,
                LogLevel.Critical => Strings.LogLevel_Critical,
                _ => Strings.LogLevel_Unknown
            };
            // DateTime.Now gives local time, so stamps follow the machine's time zone.
            var timestamp = DateTime.Now.ToString(Strings.FileLoggerTimestampFormat);
            var sb = new StringBuilder();
            sb.Append(timestamp).Append(Strings.LogFormat_Separator).Append(levelName).Append(Strings.LogFormat_Separator).Append(message);
            if (ex != null)
            {
                // Exception.ToString includes type, message and stack trace, so one entry can span
                // several lines.
                sb.AppendLine().Append(Strings.LogFormat_Exception).Append(ex.ToString());
            }
            return sb.ToString();
        }
    }
}
