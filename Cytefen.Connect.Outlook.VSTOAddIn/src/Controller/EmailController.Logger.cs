/*
 * Gives the static EmailController class one logger, created once when the type initializes.
 */
#region Imports
using Microsoft.Extensions.Logging;
#endregion
namespace Cytefen.Connect.Outlook.VSTOAddIn.Controller;

public static partial class EmailController
{
    /// <summary>
    /// The logger's category comes from LogHistory, not EmailController, so entries are grouped
    /// under that type.
    /// </summary>
    private static readonly ILogger Logger = Cytefen.Connect.LoggerHelp.SerilogLogger.CreateLogger<Cytefen.Connect.Controllers.Utility.LogHistory>();
}
