/*
 * Describes an attachment by its name alone.
 */
using Microsoft.Office.Interop.Outlook;

namespace Cytefen.Connect.WpfControls.SearchExplorer
{
    public interface IUploadAttachment
    {
        string Name { get; set; }
    }
}
