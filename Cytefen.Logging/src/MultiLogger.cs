/*
 * Fans each log call and each disposal out to a fixed set of child loggers. The children are built
 * either from the settings element's child elements through the factory or from loggers passed in
 * directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Cytefen.Logging.Extensions;

namespace Cytefen.Logging
{
    public class MultiLogger : BaseLogger
    {
        private readonly IEnumerable<ILogger> _loggers;

        public MultiLogger(LoggerFactory factory, System.Xml.Linq.XElement settings) 
            : base(factory, settings)
        {
            if (settings == null)
            {
                _loggers = new ILogger[0];
                return;
            }
            // Each child element becomes one logger, in order; CreateLogger returns a NullLogger
            // for any that fails, so the count matches the child elements.
            _loggers = settings.Elements().Select(factory.CreateLogger).ToList();
        }

        public MultiLogger(params ILogger[] loggers) : base()
        {
            var loggersParam = loggers.AsEnumerable();
            // A null params array becomes an empty list; otherwise the array is copied, so later
            // changes to the caller's array have no effect.
            _loggers = new List<ILogger>(loggersParam ?? Enumerable.Empty<ILogger>());
        }

        public override void Log(
            string message,
            Severity severity = Severity.Information,
            [CallerMemberName] string memberName = "",
            [CallerFilePath] string sourceFilePath = "",
            [CallerLineNumber] int sourceLineNumber = 0,
            DateTime? overrideTimestamp = null)
        {
            foreach(var logger in _loggers)
            {
                // Caller info is forwarded unchanged, so every child reports the original call
                // site.
                logger.Log(message, severity, memberName, sourceFilePath, sourceLineNumber, overrideTimestamp);
            }
        }

        public override void Dispose()
        {
            foreach(var logger in _loggers)
            {
                logger?.Dispose();
            }
            // Set only after every child has been disposed.
            IsDisposed = true;
        }
    }
}
