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

        public void LogVerbose(string messageTemplate, params object[] propertyValues) => _logger.LogTrace(messageTemplate, propertyValues);

        public void LogDebug(string messageTemplate, params object[] propertyValues) => _logger.LogDebug(messageTemplate, propertyValues);

        public void LogInformation(string messageTemplate, params object[] propertyValues) => _logger.LogInformation(messageTemplate, propertyValues);

        public void LogWarning(string messageTemplate, params object[] propertyValues) => _logger.LogWarning(messageTemplate, propertyValues);

        public void LogError(string messageTemplate, params object[] propertyValues) => _logger.LogError(messageTemplate, propertyValues);

        public void LogError(Exception exception, string messageTemplate, params object[] propertyValues) => _logger.LogError(exception, messageTemplate, propertyValues);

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
