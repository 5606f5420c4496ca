using System;
using System.Runtime.CompilerServices;
using System.Xml.Linq;

namespace Cytefen.Logging
{
    /// <summary>
    /// Base of the loggers that <see cref="LoggerFactory"/> builds from XML settings: they take the
    /// factory and their settings element, or nothing when created in code.
    /// </summary>
    public abstract class BaseLogger : ILogger
    {
        protected BaseLogger()
        {
        }

        protected BaseLogger(LoggerFactory factory, XElement settings)
        {
            Factory = factory;
            Settings = settings;
        }

        protected LoggerFactory Factory { get; }

        protected XElement Settings { get; }

        public bool IsDisposed { get; protected set; }

        public abstract void Log(
            string message,
            Severity severity = Severity.Information,
            [CallerMemberName] string memberName = "",
            [CallerFilePath] string sourceFilePath = "",
            [CallerLineNumber] int sourceLineNumber = 0,
            DateTime? overrideTimestamp = null);

        public abstract void Dispose();

        /// <summary>
        /// Shortens a compiler-supplied source path to its folder and file name with forward slashes,
        /// e.g. "C:\src\App\Jobs\Runner.cs" gives "Jobs/Runner.cs".
        /// </summary>
        public static string FormatCodeFilePath(string sourceFilePath)
        {
            if (string.IsNullOrWhiteSpace(sourceFilePath))
                return sourceFilePath;

            var parts = sourceFilePath.Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
            return string.Join("/", parts, Math.Max(0, parts.Length - 2), Math.Min(2, parts.Length));
        }
    }
}
