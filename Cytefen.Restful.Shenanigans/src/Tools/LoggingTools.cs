/*
 * Exposes one shared NullLogger instance for callers that need an ILogger but have none to supply.
 */
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Tools
{
    public static class LoggingTools
    {
        [NotNull]
        public static Cytefen.Logging.ILogger NullLoggerInstance { get; } = new Cytefen.Logging.NullLogger();
    }
}
