/*
 * Represents one Outlook mail in an upload list for binding: the mail item, sender, subject,
 * attachments, direction icon and upload status. Most setters store and signal without an equality
 * check. The attachment count, visibilities, status text and status icon are computed on each read
 * from Attachments and UploadStatus, not stored.
 */
using System.Windows;
using Cytefen.Connect.WpfControls.SearchExplorer;
using System.Collections.Generic;
using Microsoft.Office.Interop.Outlook;
using System.Windows.Media;
using Cytefen.Connect.ViewModel;

namespace Cytefen.Connect.Outlook.VSTOAddIn.ViewModel
{
    public class UploadMailsViewModel : BaseViewModel, IUploadMail
    {
        private MailItem _mailItem;
        private string _senderName;
        private string _subject;
        private List<IUploadAttachment> _attachments;
        private UploadStatus _uploadStatus;
        private ImageSource _emailDirectionIcon;

        public string EntryId
        {
            get
            {
                // Read through MailItem on each access, so MailItem must be set before EntryId is
                // read.
                return MailItem.EntryID;
            }
        }

        public MailItem MailItem
        {
            get { return _mailItem; }
            set
            {
                _mailItem = value;
                SignalPropertyChanged(nameof(MailItem));
            }
        }

        public string SenderName
        {
            get { return _senderName; }
            set
            {
                _senderName = value;
                SignalPropertyChanged(nameof(SenderName));
            }
        }

        public string Subject
        {
            get { return _subject; }
            set
            {
                _subject = value;
                SignalPropertyChanged(nameof(Subject));
            }
        }

        /// <summary>
        /// Minimal attachment entry carrying only a display name.
        /// </summary>
        public class UploadAttachmentsViewModel : IUploadAttachment
        {
            public string Name { get; set; }
        }

        public List<IUploadAttachment> Attachments
        {
            get { return _attachments; }
            set
            {
                _attachments = value;
                SignalPropertyChanged(nameof(Attachments));
            }
        }

        public int AttachmentsCount
        {
            get
            {
                // Requires Attachments to be set; a null list throws here and in
                // AttachmentVisibility.
                return Attachments.Count;
            }
        }

        public Visibility AttachmentVisibility
        {
            get
            {
                // Example: zero attachments gives Collapsed, so the attachment area takes no
                // space; one or more gives Visible.
                return AttachmentsCount > 0 ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public UploadStatus UploadStatus
        {
            get
            {
                return _uploadStatus;
            }
            set
            {
                _uploadStatus = value;
                // Only UploadStatusIcon is signaled; UploadStatusText and the two image
                // visibilities are recomputed whenever a binding reads them.
                SignalPropertyChanged(nameof(UploadStatusIcon));
            }
        }

        public string UploadStatusText
        {
            get
            {
                return UploadStatus.ToString();
            }
        }

        public Visibility UploadStartedImageVisibility
        {
            get
            {
                return UploadStatus == UploadStatus.Uploading ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public Visibility UploadedImageVisibility
        {
            get
            {
                return UploadStatus == UploadStatus.Uploaded ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public ImageSource UploadStatusIcon
        {
            get
            {
                // Looks up the spinner or tick image by resource key in the application's
                // resources; TryFindResource returns null when the key is not found, and the as
                // cast gives null for a resource that is not an image. Any other status shows no
                // icon.
                if (UploadStatus == UploadStatus.Uploading)
                {
                    return System.Windows.Application.Current.TryFindResource("Image-Spinner") as ImageSource;
                }
                else if (UploadStatus == UploadStatus.Uploaded)
                {
                    return System.Windows.Application.Current.TryFindResource("Image-Tick") as ImageSource;
                }

                return null;
            }
        }

        public ImageSource EmailDirectionIcon
        {
            get { return _emailDirectionIcon; }
            set
            {
                _emailDirectionIcon = value;
                SignalPropertyChanged(nameof(EmailDirectionIcon));
            }
        }
    }
}
