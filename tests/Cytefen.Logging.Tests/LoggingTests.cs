/*
 * Checks the logging library from the outside: LoggerFactory building logger trees from XML
 * element names and Assembly attributes, LogManager keeping one logger per URL host, and
 * TimeoutLogger writing only when a using block outlasts its limit. RecordingLogger is the sink
 * for the XML-built loggers. The factory creates those instances itself, so the test holds no
 * reference to them and reads what they received from a static queue, which it drains before
 * logging.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Cytefen.Logging;
using Cytefen.Logging.Manager;
using Cytefen.Logging.Timeout;
using Xunit;

namespace Cytefen.Logging.Tests
{
    /// <summary>A logger that LoggerFactory can build from XML; it remembers what it was given.</summary>
    public class RecordingLogger : BaseLogger
    {
        /// <summary>
        /// Static because the factory builds its own instances from XML and the test never holds
        /// them; every RecordingLogger in the process writes here.
        /// </summary>
        public static readonly ConcurrentQueue<string> Messages = new ConcurrentQueue<string>();

        public RecordingLogger(LoggerFactory factory, XElement settings) : base(factory, settings) { }

        public RecordingLogger() { }

        public override void Log(string message, Severity severity = Severity.Information, string memberName = "",
            string sourceFilePath = "", int sourceLineNumber = 0, DateTime? overrideTimestamp = null)
        {
            // Records severity and the message exactly as it arrives, so a prefix added by a
            // wrapping TimeLogger shows up in the stored string.
            Messages.Enqueue($"{severity}:{message}");
        }

        public override void Dispose() => IsDisposed = true;
    }

    public class LoggingTests
    {
        [Fact]
        public void FactoryBuildsNestedLoggersFromXmlAndFansOut()
        {
            var settings = XElement.Parse(
                "<Cytefen.Logging.MultiLogger Assembly='Cytefen.Logging'>" +
                "  <Cytefen.Logging.TimeLogger Assembly='Cytefen.Logging'>" +
                "    <Cytefen.Logging.Tests.RecordingLogger Assembly='Cytefen.Logging.Tests' />" +
                "  </Cytefen.Logging.TimeLogger>" +
                "  <Cytefen.Logging.Tests.RecordingLogger Assembly='Cytefen.Logging.Tests.dll' />" +
                "</Cytefen.Logging.MultiLogger>");
            // Empties the shared queue first; anything left from another run would break the count
            // of two below.
            while (RecordingLogger.Messages.TryDequeue(out _)) { }

            // The second RecordingLogger element names its assembly with a .dll suffix and is
            // still expected to load, as the count of two shows.
            var logger = new LoggerFactory("test").CreateLogger(settings);
            // One call to the root MultiLogger reaches both leaves: through TimeLogger, which
            // prefixes the elapsed time and keeps the text after "|| ", and directly, unchanged.
            logger.Log("hello", Severity.Warning);

            var messages = RecordingLogger.Messages.ToArray();
            Assert.IsType<MultiLogger>(logger);
            Assert.Equal(2, messages.Length);
            Assert.Contains(messages, m => m.StartsWith("Warning:Time Elapsed/Delta:") && m.EndsWith("|| hello"));
            Assert.Contains("Warning:hello", messages);
        }

        [Fact]
        public void FactoryGivesNullLoggerForUnknownTypeOrAssembly()
        {
            var factory = new LoggerFactory("test");

            // An unknown type name or a missing assembly gives a NullLogger rather than an
            // exception.
            Assert.IsType<NullLogger>(factory.CreateLogger(XElement.Parse("<No.Such.Logger Assembly='Cytefen.Logging' />")));
            Assert.IsType<NullLogger>(factory.CreateLogger(XElement.Parse("<Cytefen.Logging.MultiLogger Assembly='Missing' />")));
            // A blank string, unlike bad XML content, gives null and not a NullLogger.
            Assert.Null(factory.CreateLogger(" "));
        }

        [Fact]
        public void LogManagerKeepsOneLoggerPerHost()
        {
            var first = new RecordingLogger();
            var second = new RecordingLogger();

            // Loggers are keyed by host alone, so the second Add, with another scheme, port and
            // path, keeps and returns the first logger.
            Assert.Same(first, LogManager.Add("https://logs.example/sites/a", first));
            Assert.Same(first, LogManager.Add("http://logs.example:8080/other", second));
            // Only overwrite: true replaces the logger for a host that is already registered.
            Assert.Same(second, LogManager.Add("https://logs.example", second, overwrite: true));
            // Host matching ignores case; an unparsable URL or an unregistered host gives a
            // NullLogger.
            Assert.Same(second, LogManager.Get("https://LOGS.example/x"));
            Assert.IsType<NullLogger>(LogManager.Get("not a url"));
            Assert.IsType<NullLogger>(LogManager.Get("https://unknown.example"));
        }

        [Fact]
        public void TimeoutLoggerLogsOnlyWhenTheBlockOverruns()
        {
            var messages = new ConcurrentQueue<string>();
            // The delegate receives message and severity; only the message is kept.
            var logger = new LoggerWrapper((m, s) => messages.Enqueue(m));

            // Disposed long before 5 seconds pass, so this block must log nothing.
            using (new TimeoutLogger(logger, TimeSpan.FromSeconds(5), "fast")) { }
            using (new TimeoutLogger(logger, TimeSpan.FromMilliseconds(20), "slow"))
            {
                // Sleeps 500 ms, far past the 20 ms limit; Single below shows the overrun is
                // logged once, not once per interval.
                Thread.Sleep(500);
            }

            Assert.Single(messages);
            Assert.Contains("Timeout: slow", messages.Single());
        }
    }
}
