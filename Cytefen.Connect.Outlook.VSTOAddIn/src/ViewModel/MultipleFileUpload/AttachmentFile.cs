using Cytefen.Connect.WpfControls.SearchExplorer;
using Microsoft.Office.Interop.Outlook;

namespace Cytefen.Connect.Outlook.VSTOAddIn.ViewModel.MultipleFileUpload
{
    /// <summary>
    /// An attachment chosen in the multiple-file upload panel, handed to
    /// EmailController.UploadMailAndAttachmentAsync as one of its selectedAttachments.
    /// </summary>
    public class AttachmentFile : IAttachmentFile
    {
        public Attachment AttachmentItem { get; set; }
        public MailItem MailItem { get; set; }
        public string FileName { get; set; }
    }
}
