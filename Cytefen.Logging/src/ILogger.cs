/*
 * Defines the logging contract, whose caller-info parameters the compiler fills in at each call
 * site, and the severity levels.
 */
using System;
using System.Runtime.CompilerServices;

namespace Cytefen.Logging
{
    public interface ILogger : IDisposable
    {
        void Log(
            string message,
            Severity severity = Severity.Information,
            [CallerMemberName] string memberName = "",
            [CallerFilePath] string sourceFilePath = "",
            [CallerLineNumber] int sourceLineNumber = 0,
            DateTime? overrideTimestamp = null);
    }

    public enum Severity
    {
        Debug = 0,
        Information = 1,
        /// <summary>
        /// From Warning up the values are powers of two: 2, 4 and 8.
        /// </summary>
        Warning = 1 << 1,
        Error = 1 << 2,
        Critical = 1 << 3,
        /// <summary>
        /// Info and Fatality are aliases with the same values as Information and Critical, so they
        /// compare equal to them.
        /// </summary>
        Info = Information,
        Fatality = Critical
    }
}
