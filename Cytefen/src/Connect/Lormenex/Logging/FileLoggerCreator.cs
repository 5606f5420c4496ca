/*
 * Builds an ILogger<T> backed by Serilog that writes Error and above, asynchronously, to a log
 * file under the roaming application data folder. The file is named after T unless fileName is
 * given. Any failure during setup is swallowed, and NullLogger<T> is returned instead.
 */
using System;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Serilog;
using Serilog.Sinks.File;

namespace Cytefen.Connect.Lormenex.Logging
{
    public static class FileLoggerCreator
    {
        public static ILogger<T> CreateFileLogger<T>(string? fileName = null)
        {
            var loggerFactory = new LoggerFactory();
            try
            {
                var logFolder = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Cytefen AS", "Cytefen Connect", "Log");

                fileName ??= typeof(T).Name;

                var logger = new LoggerConfiguration()
                .MinimumLevel.Error()
                .Enrich.FromLogContext()
                .WriteTo.Async(a => a.File(logFolder + "\\" + fileName + ".log",
                    Serilog.Events.LogEventLevel.Error,
                    outputTemplate:
                    "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}",
                    fileSizeLimitBytes: 1_073_741_824, buffered: true, retainedFileCountLimit: 17,
                    flushToDiskInterval: TimeSpan.FromSeconds(10)), 10000, true)
                .CreateLogger();

                loggerFactory.AddSerilog(logger, dispose: false);
                // Disposing at exit flushes the async queue and the file buffer, since the factory
                // was told not to dispose the logger.
                AppDomain.CurrentDomain.ProcessExit += (s, e) => logger.Dispose();

                return loggerFactory.CreateLogger<T>();
            }
            catch
            {
                // ignored
            }

            return NullLogger<T>.Instance;
        }
    }
}
