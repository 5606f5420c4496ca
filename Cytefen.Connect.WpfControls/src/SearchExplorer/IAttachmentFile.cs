/*
 * Pairs an Outlook Attachment and MailItem with a file name.
 */
using Microsoft.Office.Interop.Outlook;

namespace Cytefen.Connect.WpfControls.SearchExplorer
{
    public interface IAttachmentFile
    {
        Attachment AttachmentItem { get; set; }
        MailItem MailItem { get; set; }
        string FileName { get; set; }
    }
}
