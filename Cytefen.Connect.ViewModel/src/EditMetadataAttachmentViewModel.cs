/*
 * Represents one attachment row of a metadata editing view. It holds the upload item the row
 * describes, display text for name, size and creation time, the editable metadata fields, and the
 * row's error styling. Most properties store their value and raise PropertyChanged so the row
 * refreshes. Icon and Selected are plain auto-properties that raise nothing, so they need to be
 * set before the row is shown. CreatedTime is text while CreatedDateTime holds the value, and
 * nothing here keeps the two in step.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Cytefen.Connect.DataProvider.Base;
using Cytefen.Connect.WpfControls.EditMetadata.Objects;
using Cytefen.Connect.WpfControls.Settings;

namespace Cytefen.Connect.ViewModel
{
    /// <summary>
    /// Edit metadata attachment view model
    /// </summary>
    public class EditMetadataAttachmentViewModel : BaseViewModel, IEditMetadataAttachment
    {
        #region Field
        /// <summary>
        /// The upload item this row stands for; the name, size and time shown are not derived from
        /// it here.
        /// </summary>
        private IUploadStatus _attachmentObject;
        private string _attachmentFileName;
        /// <summary>
        /// Already formatted for display; no size or unit is computed in this class.
        /// </summary>
        private string _attachmentSizeValue;
        private string _createdTime;
        /// <summary>
        /// Replacing the list notifies the view, but adding items to or removing them from the same
        /// List does not.
        /// </summary>
        private List<IField> _fields;
        /// <summary>
        /// Defaults to Visible, the zero value of Visibility, until an error state is assigned.
        /// </summary>
        private Visibility _errorIconVisibility;
        /// <summary>
        /// Null until assigned.
        /// </summary>
        private SolidColorBrush _background;
        /// <summary>
        /// Defaults to DateTime.MinValue until set; it is not parsed from or formatted into
        /// CreatedTime here.
        /// </summary>
        private DateTime _createdDateTime;
        #endregion

        #region Public Properties

        /// <summary>
        /// Attachment Object Passed
        /// </summary>
        public IUploadStatus AttachmentObject
        {
            get => _attachmentObject;
            set
            {
                _attachmentObject = value;
                SignalPropertyChanged(nameof(AttachmentObject));
            }
        }

        /// <summary>
        /// File name
        /// </summary>
        public string AttachmentFileName
        {
            get => _attachmentFileName;
            set
            {
                _attachmentFileName = value;
                SignalPropertyChanged(nameof(AttachmentFileName));
            }
        }
        /// <summary>
        /// Attach size
        /// </summary>
        public string AttachmentSizeValue
        {
            get => _attachmentSizeValue;
            set
            {
                _attachmentSizeValue = value;
                SignalPropertyChanged(nameof(AttachmentSizeValue));
            }
        }
        /// <summary>
        /// Created time
        /// </summary>
        public string CreatedTime
        {
            get => _createdTime;
            set
            {
                _createdTime = value;
                SignalPropertyChanged(nameof(CreatedTime));
            }
        }
        /// <summary>
        /// Attahcment Custom control
        /// </summary>
        public List<IField> Fields
        {
            get => _fields;
            set
            {
                _fields = value;
                SignalPropertyChanged(nameof(Fields));
            }
        }
        /// <summary>
        /// Icon image to be bind to the UI
        /// </summary>
        public ImageSource Icon { get; set; }
        /// <summary>
        /// Error indicator visibility
        /// </summary>
        public Visibility ErrorIconVisibility
        {
            get => _errorIconVisibility;
            set
            {
                _errorIconVisibility = value;
                SignalPropertyChanged(nameof(ErrorIconVisibility));
            }
        }
        /// <summary>
        /// Adding a background of the row in errors metadata
        /// </summary>
        public SolidColorBrush Background
        {
            get => _background;
            set
            {
                _background = value;
                SignalPropertyChanged(nameof(Background));
            }
        }
        /// <summary>
        /// Left click override functionality
        /// </summary>
        public MouseButtonEventHandler Selected { get; set; }
        /// <summary>
        /// Created Date Time
        /// </summary>
        public DateTime CreatedDateTime
        {
            get => _createdDateTime;
            set
            {
                _createdDateTime = value;
                SignalPropertyChanged(nameof(CreatedDateTime));
            }
        }
        #endregion
    }
}
