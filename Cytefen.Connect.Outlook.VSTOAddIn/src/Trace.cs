using System.Diagnostics;
using System.IO;
using Cytefen.Connect.LoggerHelp;

namespace Cytefen.Connect.Outlook.VSTOAddIn
{
    /// <summary>
    /// The add-in's System.Diagnostics trace output, written to "Trace.log" in the add-in's log folder. The pane
    /// starts it once when it is shown in an explorer.
    /// </summary>
    public sealed class Trace
    {
        public static Trace Instance { get; } = new Trace();

        private TextWriterTraceListener _listener;

        public void InitialiseTrace()
        {
            if (_listener != null)
            {
                return;
            }

            Directory.CreateDirectory(SerilogLogger.LogFolder);
            _listener = new TextWriterTraceListener(Path.Combine(SerilogLogger.LogFolder, "Trace.log"));
            System.Diagnostics.Trace.Listeners.Add(_listener);
            System.Diagnostics.Trace.AutoFlush = true;
        }
    }
}
