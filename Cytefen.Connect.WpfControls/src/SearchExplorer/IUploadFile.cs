using Microsoft.Office.Interop.Outlook;
using System.Windows;
using System.Windows.Media;

namespace Cytefen.Connect.WpfControls.SearchExplorer
{
    /// <summary>
    /// Describes one file in an upload list, which may be an email, as flagged by IsEmail and held
    /// in MailItem, or an attachment, along with its names, icon, selection, upload status and edit
    /// state.
    /// </summary>
    public interface IUploadFile
    {
        bool IsEmail { get; set; }
        string EntryId { get; }
        MailItem MailItem { get; set; }
        Attachment AttachmentItem { get; set; }
        string FileName { get; set; }
        string FileNameWithoutExtension { get; set; }
        string FileType { get; set; }
        ImageSource Icon { get; set; }
        bool Selected { get; set; }
        UploadStatus UploadStatus { get; set; }
        /// <summary>
        /// Status text, icons and most visibilities have only getters, so the implementation
        /// computes them; FileNameTextBoxVisibility is read-only, while FileNameTextBlockVisibility
        /// can be set.
        /// </summary>
        string UploadStatusText { get; }
        Visibility UploadStartedImageVisibility { get; }
        Visibility UploadedImageVisibility { get; }
        ImageSource UploadStatusIcon { get; }
        Visibility UploadStatusIconVisibility { get; }
        Visibility FileNameTextBlockVisibility { get; set; }
        Visibility FileNameTextBoxVisibility { get; }
        string Filepath { get; set; }
        bool IsFocused { get; set; }
        Visibility EditVisibility { get; set; }
    }
}
