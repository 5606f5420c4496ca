using Microsoft.Office.Tools.Outlook;

namespace Cytefen.Connect.Outlook.VSTOAddIn
{
    /// <summary>
    /// The form region Outlook shows for mails of the message class the add-in gives logged mails,
    /// IPM.Note.CytefenConnect; found per window through <see cref="WindowFormRegionCollection"/>.
    /// </summary>
    internal sealed class IpmNoteCytefenConnect : IFormRegion
    {
    }
}
