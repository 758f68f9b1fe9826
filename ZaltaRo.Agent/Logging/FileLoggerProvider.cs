using Microsoft.Extensions.Logging;

namespace ZaltaRo.Agent.Logging
{
    /// <summary>
    /// Owns the day's log file in the given folder; every FileLogger appends its lines here, one
    /// writer at a time.
    /// </summary>
    public sealed class FileLoggerProvider : ILoggerProvider
    {
        private readonly string _directory;
        private readonly object _gate = new();

        public FileLoggerProvider(string directory)
        {
            _directory = directory;
            Directory.CreateDirectory(directory);
        }

        public ILogger CreateLogger(string categoryName) => new FileLogger(categoryName, this);

        internal void Append(string line)
        {
            var path = Path.Combine(_directory, $"agent-{DateTime.Now:yyyy-MM-dd}.log");
            lock (_gate)
            {
                try
                {
                    File.AppendAllText(path, line + Environment.NewLine);
                }
                catch (IOException)
                {
                    // A log line that cannot be written is dropped rather than failing the caller.
                }
            }
        }

        public void Dispose()
        {
        }
    }
}
