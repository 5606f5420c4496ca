using System;
using System.Runtime.CompilerServices;
using CommunityToolkit.Diagnostics;
using JetBrains.Annotations;
using Cytefen.Logging;
using Microsoft.Extensions.Logging;

namespace Cytefen.Restful.Shenanigans.Logging;

/// <summary>
/// An Cytefen <see cref="Cytefen.Logging.ILogger"/> that wraps an existing Microsoft <see cref="Microsoft.Extensions.Logging.ILogger"/>.
/// </summary>
[PublicAPI]
public sealed class WrappedMicrosoftLoggerCytefenLogger : Cytefen.Logging.ILogger
{
	[NotNull]
	private readonly Microsoft.Extensions.Logging.ILogger _logger;

	/// <summary>
	/// Initializes an instance of <see cref="WrappedMicrosoftLoggerCytefenLogger" />.
	/// </summary>
	/// <param name="logger">The logger instance that log events will be pushed to.</param>
	public WrappedMicrosoftLoggerCytefenLogger([NotNull] Microsoft.Extensions.Logging.ILogger logger)
	{
		Guard.IsNotNull(logger);
		_logger = logger;
	}

	/// <inheritdoc />
	[StringFormatMethod("message")]
	public void Log([CanBeNull] string message, Severity severity = Severity.Information,
		[CallerMemberName] string memberName = "",
		[CallerFilePath] string sourceFilePath = "",
		[CallerLineNumber] int sourceLineNumber = 0,
		DateTime? overrideTimestamp = default)
	{
		// Null, empty or whitespace messages are dropped before the severity is checked, so an
		// unknown severity only throws when there is text to log.
		if(!string.IsNullOrWhiteSpace(message))
		{
			switch(severity)
			{
				case Severity.Debug:
					// The message is passed as the format string, so braces in it are read as
					// placeholders by the Microsoft logger.
					_logger.LogDebug(message);
					break;
				case Severity.Information:
					_logger.LogInformation(message);
					break;
				case Severity.Warning:
					_logger.LogWarning(message);
					break;
				case Severity.Error:
					_logger.LogError(message);
					break;
				case Severity.Fatality:
					_logger.LogCritical(message);
					break;
				default:
					// Thrown for any Severity value with no matching Microsoft log level here.
					throw new ArgumentOutOfRangeException(nameof(severity), severity, null);
			}
		}
	}

	/// <inheritdoc />
	public void Dispose()
	{
		// nothing to do here, lifecycle is handled by host for M.E. ILogger
	}
}
