/*
 * A logger that discards every message and has nothing to release; other classes here return it
 * instead of null and check for it by type to skip work.
 */
using System;
using System.Runtime.CompilerServices;

namespace Cytefen.Logging
{
    public sealed class NullLogger : ILogger
    {
        public void Log(
            string message,
            Severity severity = Severity.Information,
            [CallerMemberName] string memberName = "",
            [CallerFilePath] string sourceFilePath = "",
            [CallerLineNumber] int sourceLineNumber = 0,
            DateTime? overrideTimestamp = null)
        {
        }

        public void Dispose()
        {
        }
    }
}
