/*
 * Adapts a pair of delegates to ILogger: each Log call folds the caller info into the text, passes
 * only the text and severity to the log delegate, and drops any timestamp override. Dispose runs
 * the optional dispose delegate.
 */
using System;
using System.Runtime.CompilerServices;

namespace Cytefen.Logging
{
    public class LoggerWrapper : ILogger
    {
        private readonly Action<string, Severity> _logAction;
        private readonly Action _disposeAction;

        public LoggerWrapper(Action<string, Severity> logAction, Action disposeAction = null)
        {
            // A null log delegate is replaced by a no-op, so Log needs no null check.
            _logAction = logAction ?? NullAction;
            _disposeAction = disposeAction;
        }

        private static void NullAction(string s, Severity severity)
        {
            
        }
        
        public void Log(
            string message,
            Severity severity = Severity.Information,
            [CallerMemberName] string memberName = "",
            [CallerFilePath] string sourceFilePath = "",
            [CallerLineNumber] int sourceLineNumber = 0,
            DateTime? overrideTimestamp = null)
        {
            sourceFilePath = BaseLogger.FormatCodeFilePath(sourceFilePath);
            message = $"{memberName} | {message} | {sourceFilePath}:{sourceLineNumber}";
            
            _logAction(message, severity);
        }

        public void Dispose()
        {
            _disposeAction?.Invoke();
        }
    }
}
