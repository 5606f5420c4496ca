namespace Cytefen.Connect.Controllers.Utility
{
    /// <summary>
    /// Log category of the mail-logging history entries (SerilogLogger.CreateLogger&lt;LogHistory&gt;()).
    /// </summary>
    public class LogHistory
    {
    }
}
