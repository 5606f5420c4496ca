using System;
using System.Collections.Concurrent;
using System.IO;
using Microsoft.Extensions.Logging;
using Serilog;

namespace Cytefen.Connect.LoggerHelp
{
    /// <summary>
    /// Creates error-only file loggers under the user's roaming application data folder, set up as
    /// 005's FileLoggerCreator sets up its loggers.
    /// </summary>
    public static class SerilogLogger
    {
        public static readonly string LogFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Cytefen AS", "Cytefen Connect", "Log");

        /// <summary>
        /// One Serilog logger per file, so loggers that share a file name share one open file.
        /// </summary>
        private static readonly ConcurrentDictionary<string, Serilog.ILogger> FileLoggers = new ConcurrentDictionary<string, Serilog.ILogger>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Logger named after T, writing to Log\&lt;fileName or T's name&gt;.log.
        /// </summary>
        public static ILogger<T> CreateLogger<T>(string? fileName = null)
        {
            var loggerFactory = new LoggerFactory();
            loggerFactory.AddSerilog(FileLoggers.GetOrAdd(fileName ?? typeof(T).Name, CreateFileLogger), dispose: false);
            return loggerFactory.CreateLogger<T>();
        }

        private static Serilog.ILogger CreateFileLogger(string fileName)
        {
            var logger = new LoggerConfiguration()
                .MinimumLevel.Error()
                .Enrich.FromLogContext()
                .WriteTo.Async(a => a.File(Path.Combine(LogFolder, fileName + ".log"),
                    Serilog.Events.LogEventLevel.Error,
                    outputTemplate:
                    "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}",
                    fileSizeLimitBytes: 1_073_741_824, buffered: true, retainedFileCountLimit: 17,
                    flushToDiskInterval: TimeSpan.FromSeconds(10)), 10000, true)
                .CreateLogger();

            // Disposing flushes the buffered events.
            AppDomain.CurrentDomain.ProcessExit += (s, e) => logger.Dispose();
            return logger;
        }
    }
}
