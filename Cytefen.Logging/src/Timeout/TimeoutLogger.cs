/*
 * Writes a "Timeout" entry if the object is still undisposed when the given time runs out, using
 * the caller info captured at construction so the entry points at the creating call site.
 * Construction starts a cancellable delay whose continuation writes the entry only when the delay
 * completes, and Dispose cancels it. A null logger, a NullLogger or a non-positive timeout starts
 * no timer, and Dispose then does nothing.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Cytefen.Logging.Extensions;

namespace Cytefen.Logging.Timeout
{
    public class TimeoutLogger : IDisposable
    {
        private readonly ILogger _logger;
        private readonly string _additionalMessage;
        private readonly Severity _severity;
        private readonly string _memberName;
        private readonly string _sourceFilePath;
        private readonly int _sourceLineNumber;
        private readonly CancellationTokenSource _cancellationTokenSource;
        private readonly Task _delayTask;

        public TimeoutLogger(
            ILogger logger,
            TimeSpan timeout,
            string additionalMessage = null,
            Severity severity = Severity.Error,
            [CallerMemberName] string memberName = "",
            [CallerFilePath] string sourceFilePath = "",
            [CallerLineNumber] int sourceLineNumber = 0)
        {
            _logger = logger;
            _additionalMessage = additionalMessage;
            _severity = severity;
            _memberName = memberName;
            _sourceFilePath = sourceFilePath;
            _sourceLineNumber = sourceLineNumber;
            
            // Ticks <= 0 covers zero and negative spans, including Timeout.InfiniteTimeSpan (-1
            // ms), so an infinite timeout never logs.
            if (_logger == null || _logger is NullLogger || timeout.Ticks <= 0)
                return;

            _cancellationTokenSource = new CancellationTokenSource();
            // OnlyOnRanToCompletion skips the continuation when the delay is cancelled; Task.Delay
            // throws for spans above int.MaxValue milliseconds.
            _delayTask = Task.Delay(timeout, _cancellationTokenSource.Token)
                             .ContinueWith(LogTimeout, TaskContinuationOptions.OnlyOnRanToCompletion);
        }

        private void CancelTimeoutTask()
        {
            // If the delay has already completed, the timeout entry may already be written or
            // still being written.
            _cancellationTokenSource?.Cancel(false);
            _cancellationTokenSource?.Dispose();
            _delayTask?.Dispose();
        }

        private void LogTimeout(Task delayTask)
        {
            // For example, the additional message "load config" gives "Timeout: load config"; a
            // blank one leaves just "Timeout".
            var message = "Timeout";
            if (!string.IsNullOrWhiteSpace(_additionalMessage))
            {
                message += ": " + _additionalMessage;
            }
            _logger.Log(
                message,
                _severity,
                memberName: _memberName,
                sourceFilePath: _sourceFilePath,
                sourceLineNumber: _sourceLineNumber
            );
        }

        public void Dispose()
        {
            try
            {
                // Task.Dispose throws if the continuation has not finished yet, for example while
                // the entry is being written; the catch keeps Dispose from throwing.
                CancelTimeoutTask();
            }
            catch (Exception)
            {
                // Ignored
            }
        }
    }
}
