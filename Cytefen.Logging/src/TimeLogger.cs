/*
 * Decorates one child logger by prefixing each message with the total time since construction or
 * the last RestartTimer, plus the seconds since the previous Log call. The settings constructor
 * builds the child from the first child element; the other constructor takes a logger and disposes
 * it only when asked to.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Cytefen.Logging
{
    public class TimeLogger : BaseLogger
    {
        private readonly Stopwatch _stopWatch;
        private readonly ILogger _logger;
        private readonly bool _disposeChildren;
        private TimeSpan _previousElapsed;
        /// <summary>
        /// A custom TimeSpan format with quoted literal separators: 1 h 2 min 3.456 s renders as
        /// 01:02:03.456, and whole days are not shown.
        /// </summary>
        private readonly string _timeSpanFormat = @"hh"":""mm"":""ss"".""fff""""";

        public TimeLogger(LoggerFactory factory, System.Xml.Linq.XElement settings)
            : base(factory, settings)
        {
            if (settings == null)
            {
                _logger = new NullLogger();
            }
            else
            {
                var childSettings = settings.Elements().FirstOrDefault();
                // A missing child element gives null settings, which CreateLogger turns into a
                // NullLogger.
                var childLogger = factory.CreateLogger(childSettings);
                _logger = childLogger ?? new NullLogger();
                _disposeChildren = true;
            }
            _stopWatch = new Stopwatch();
            _stopWatch.Start();
            // This is the baseline for the first delta, so the first Log reports time since
            // construction.
            _previousElapsed = _stopWatch.Elapsed;
        }

        public TimeLogger(ILogger logger, bool disposeChildren = false) : base()
        {
            // A null logger is accepted, because Log and Dispose use null-conditional calls.
            _logger = logger;
            _disposeChildren = disposeChildren;
            _stopWatch = new Stopwatch();
            _stopWatch.Start();
            _previousElapsed = _stopWatch.Elapsed;
        }

        public void RestartTimer()
        {
            _stopWatch.Restart();
            // After a restart, both the total and the next delta count from zero.
            _previousElapsed = _stopWatch.Elapsed;
        }

        public override void Log(
            string message,
            Severity severity = Severity.Information,
            [CallerMemberName] string memberName = "",
            [CallerFilePath] string sourceFilePath = "",
            [CallerLineNumber] int sourceLineNumber = 0,
            DateTime? overrideTimestamp = null)
        {
            // For example, a previous reading of 1.200 s and a current one of 3.450 s give a delta
            // of 2.250; Elapsed is read again for the total, so the total can be slightly later.
            var secondsSincePrevious = _stopWatch.Elapsed.TotalSeconds - _previousElapsed.TotalSeconds;
            _previousElapsed = _stopWatch.Elapsed;
            // Produces text such as "Time Elapsed/Delta: 00:00:03.450/2.250s || message".
            message = $"Time Elapsed/Delta: {_stopWatch.Elapsed.ToString(_timeSpanFormat)}/{secondsSincePrevious:F3}s || {message}";
            _logger?.Log(message, severity, memberName, sourceFilePath, sourceLineNumber, overrideTimestamp);
        }

        public override void Dispose()
        {
            // Loggers built from settings set this true, since they own the child they created.
            if (_disposeChildren)
                _logger?.Dispose();

            IsDisposed = true;
        }
    }
}
