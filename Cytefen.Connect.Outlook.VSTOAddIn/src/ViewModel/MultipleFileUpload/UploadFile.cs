using System.Windows;
using System.Windows.Media;
using Cytefen.Connect.ViewModel;
using Cytefen.Connect.WpfControls.SearchExplorer;
using Microsoft.Office.Interop.Outlook;

namespace Cytefen.Connect.Outlook.VSTOAddIn.ViewModel.MultipleFileUpload
{
    /// <summary>
    /// One row of the multiple-file upload panel (OpenFolder.RefreshMultipleFileUploadView): a
    /// whole mail (IsEmail) or one of its attachments, tied to the mail by EntryId. A row starts
    /// ticked, so what is listed is uploaded unless the user unticks it; the status text, icon
    /// and image visibilities follow UploadStatus.
    /// </summary>
    public class UploadFile : BaseViewModel, IUploadFile
    {
        private bool _isEmail;
        private MailItem _mailItem;
        private Attachment _attachmentItem;
        private string _fileName;
        private string _fileNameWithoutExtension;
        private string _fileType;
        private ImageSource _icon;
        private bool _selected = true;
        private UploadStatus _uploadStatus;
        private Visibility _fileNameTextBlockVisibility = Visibility.Visible;
        private string _filepath;
        private bool _isFocused;
        private Visibility _editVisibility = Visibility.Collapsed;

        public bool IsEmail
        {
            get => _isEmail;
            set { _isEmail = value; SignalPropertyChanged(); }
        }

        /// <summary>
        /// The mail's entry ID, which an attachment row shares with its mail.
        /// </summary>
        public string EntryId => MailItem?.EntryID;

        public MailItem MailItem
        {
            get => _mailItem;
            set { _mailItem = value; SignalPropertyChanged(); SignalPropertyChanged(nameof(EntryId)); }
        }

        public Attachment AttachmentItem
        {
            get => _attachmentItem;
            set { _attachmentItem = value; SignalPropertyChanged(); }
        }

        public string FileName
        {
            get => _fileName;
            set { _fileName = value; SignalPropertyChanged(); }
        }

        public string FileNameWithoutExtension
        {
            get => _fileNameWithoutExtension;
            set { _fileNameWithoutExtension = value; SignalPropertyChanged(); }
        }

        public string FileType
        {
            get => _fileType;
            set { _fileType = value; SignalPropertyChanged(); }
        }

        public ImageSource Icon
        {
            get => _icon;
            set { _icon = value; SignalPropertyChanged(); }
        }

        public bool Selected
        {
            get => _selected;
            set { _selected = value; SignalPropertyChanged(); }
        }

        public UploadStatus UploadStatus
        {
            get => _uploadStatus;
            set
            {
                _uploadStatus = value;
                SignalPropertyChanged();
                SignalPropertyChanged(nameof(UploadStatusText));
                SignalPropertyChanged(nameof(UploadStartedImageVisibility));
                SignalPropertyChanged(nameof(UploadedImageVisibility));
                SignalPropertyChanged(nameof(UploadStatusIcon));
                SignalPropertyChanged(nameof(UploadStatusIconVisibility));
            }
        }

        /// <summary>
        /// Empty until the upload of the row has started.
        /// </summary>
        public string UploadStatusText => IsUploading || UploadStatus == UploadStatus.Success ? UploadStatus.ToString() : string.Empty;

        public Visibility UploadStartedImageVisibility => IsUploading ? Visibility.Visible : Visibility.Collapsed;

        public Visibility UploadedImageVisibility => UploadStatus == UploadStatus.Success ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// The spinner while the row waits or uploads, the tick once it is uploaded, else none.
        /// </summary>
        public ImageSource UploadStatusIcon =>
            IsUploading ? System.Windows.Application.Current?.TryFindResource("Image-Spinner") as ImageSource
            : UploadStatus == UploadStatus.Success ? System.Windows.Application.Current?.TryFindResource("Image-Tick") as ImageSource
            : null;

        public Visibility UploadStatusIconVisibility => UploadStatusIcon != null ? Visibility.Visible : Visibility.Collapsed;

        public Visibility FileNameTextBlockVisibility
        {
            get => _fileNameTextBlockVisibility;
            set { _fileNameTextBlockVisibility = value; SignalPropertyChanged(); SignalPropertyChanged(nameof(FileNameTextBoxVisibility)); }
        }

        /// <summary>
        /// The name is edited in a text box exactly while its text block is not shown.
        /// </summary>
        public Visibility FileNameTextBoxVisibility => FileNameTextBlockVisibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;

        public string Filepath
        {
            get => _filepath;
            set { _filepath = value; SignalPropertyChanged(); }
        }

        public bool IsFocused
        {
            get => _isFocused;
            set { _isFocused = value; SignalPropertyChanged(); }
        }

        public Visibility EditVisibility
        {
            get => _editVisibility;
            set { _editVisibility = value; SignalPropertyChanged(); }
        }

        private bool IsUploading => UploadStatus == UploadStatus.Waiting || UploadStatus == UploadStatus.Uploading;
    }
}
