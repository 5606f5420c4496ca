/*
 * A process-wide registry of loggers keyed by the host part of a URL, so all URLs on one host
 * share a logger. A missing or unparsable URL, or an unknown host, yields a new NullLogger rather
 * than null.
 */
using System;
using System.Collections.Concurrent;

namespace Cytefen.Logging.Manager
{
    public class LogManager
    {
        private static readonly ConcurrentDictionary<string, ILogger> _loggers = new ConcurrentDictionary<string, ILogger>();

        public static ILogger Get(string url)
        {
            if (string.IsNullOrEmpty(url) || !IsUri(url))
                return new NullLogger();

            // Two URLs that differ only in scheme, port or path map to the same key.
            var lookupHost = new Uri(url).Host;
            ILogger logger = null;

            var foundLogger = _loggers.TryGetValue(lookupHost, out logger);
            return foundLogger ? logger : new NullLogger();
        }

        private static bool IsUri(string url)
        {
            try
            {
                // Relative or malformed strings make the Uri constructor throw, which results in
                // false.
                new Uri(url);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static ILogger Add(string url, ILogger logger, bool overwrite = false)
        {
            // A NullLogger is never stored; it is handed straight back.
            if (logger is NullLogger)
                return logger;

            if (string.IsNullOrEmpty(url) || !IsUri(url))
                return new NullLogger();

            var addHost = new Uri(url).Host;
            // Returns the logger now stored for the host, which is the existing one unless
            // overwrite is set.
            return _loggers.AddOrUpdate(addHost, logger, (existingKey, existingVal) => overwrite ? logger : existingVal);
        }
    }
}
