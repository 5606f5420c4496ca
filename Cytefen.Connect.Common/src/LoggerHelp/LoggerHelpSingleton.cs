using System;
using System.IO;
using System.Runtime.CompilerServices;
using Microsoft.Extensions.Logging;

namespace Cytefen.Connect.LoggerHelp
{
    /// <summary>
    /// The add-in's shared logger. Message templates and their values are handed on as they are,
    /// so "{Name}" and "{@Object}" placeholders work as in any structured log call.
    /// </summary>
    public sealed class LoggerHelpSingleton
    {
        private static readonly Lazy<LoggerHelpSingleton> LazyInstance = new Lazy<LoggerHelpSingleton>(() => new LoggerHelpSingleton(SerilogLogger.CreateLogger<LoggerHelpSingleton>("CytefenConnect")));

        private readonly ILogger _logger;

        private LoggerHelpSingleton(ILogger logger)
        {
            _logger = logger;
        }

        public static LoggerHelpSingleton Instance => LazyInstance.Value;

        public void LogVerbose(string message, params object[] args) => _logger.LogTrace(message, args);

        public void LogDebug(string message, params object[] args) => _logger.LogDebug(message, args);

        public void LogInformation(string message, params object[] args) => _logger.LogInformation(message, args);

        public void LogWarning(string message, params object[] args) => _logger.LogWarning(message, args);

        public void LogError(string message, params object[] args) => _logger.LogError(message, args);

        public void LogError(Exception exception, string message, params object[] args) => _logger.LogError(exception, message, args);

        /// <summary>
        /// "Member (File.cs:line)" of the caller, or of the member, line and file handed in.
        /// </summary>
        public string GetCallingMemberDetailsWithFilePath(string? memberName = null, int? lineNo = null, string? filePath = null, [CallerMemberName] string callerMemberName = "", [CallerLineNumber] int sourceLineNumber = 0, [CallerFilePath] string sourceFilePath = "")
        {
            return $"{memberName ?? callerMemberName} ({Path.GetFileName(filePath ?? sourceFilePath)}:{lineNo ?? sourceLineNumber})";
        }

        /// <summary>
        /// "Member:line" of the caller, or of the member name and line handed in.
        /// </summary>
        public string GetCallingMemberDetails(string? memberName = null, int? lineNo = null, [CallerMemberName] string callerMemberName = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            return $"{memberName ?? callerMemberName}:{lineNo ?? sourceLineNumber}";
        }
    }
}
