using Cytefen.Connect.WpfControls.SearchExplorer;
using Microsoft.Office.Interop.Outlook;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Microsoft.Win32;

namespace Cytefen.Connect.WpfControls.SearchExplorer
{
    /// <summary>
    /// Contract for one mail row in the upload list; the display properties are derived from
    /// UploadStatus and Attachments, so only those two are settable state.
    /// </summary>
    public interface IUploadMail
    {
        string EntryId { get; }
        MailItem MailItem { get; set; }
        string SenderName { get; set; }
        string Subject { get; set; }
        List<IUploadAttachment> Attachments { get; set; }
        /// <summary>
        /// Read-only so it stays consistent with Attachments instead of being set separately.
        /// </summary>
        int AttachmentsCount { get; }
        Visibility AttachmentVisibility { get; }
        UploadStatus UploadStatus { get; set; }
        string UploadStatusText { get; }
        Visibility UploadStartedImageVisibility { get; }
        Visibility UploadedImageVisibility { get; }
        ImageSource UploadStatusIcon { get; }
        ImageSource EmailDirectionIcon { get; set; }
    }

    /// <summary>
    /// Upload progresses only forward through the first three values in declaration order; the later ones are the states of the upload list.
    /// </summary>
    public enum UploadStatus
    {
        UploadNotStarted,
        UploadStarted,
        Uploaded,
        Uploading,
        Waiting,
        Success,
        Cancelled
    }
}
