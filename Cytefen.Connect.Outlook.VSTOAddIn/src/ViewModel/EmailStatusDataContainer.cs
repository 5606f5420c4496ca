/*
 * Bindable state for one email's upload: its status data, metadata results, attachments, sync
 * status, parent web URL, location and background brush. Every setter raises its property's change
 * notice even when the value is unchanged. SyncStatus drives three read-only Visibility
 * properties, and at most one of them is Visible for a given status. Because those three
 * properties have no setters of their own, the SyncStatus setter raises their names as well.
 */
using Cytefen.Connect.DataProvider.Base;
using Cytefen.Connect.WpfControls.EditMetadata.Objects;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Cytefen.Connect.ViewModel;

namespace Cytefen.Connect.Outlook.VSTOAddIn.ViewModel
{
    public class EmailStatusDataContainer : BaseViewModel, IEmailStatusDataContainer
    {
        private IEmailStatusData _emailStatusData;
        private List<IUploadStatus> _metadataResults;
        private List<IEditMetadataAttachment> _attachments;
        private EmailStatus _syncStatus;
        private string _parentWebUrl;
        private string _location;
        /// <summary>
        /// Background colour for the item's view, set by the caller.
        /// </summary>
        private SolidColorBrush _background;

        public IEmailStatusData EmailStatusData
        {
            get => _emailStatusData;
            set
            {
                _emailStatusData = value;
                SignalPropertyChanged("EmailStatusData");
            }
        }

        public List<IUploadStatus> MetadataResults
        {
            get => _metadataResults;
            set
            {
                _metadataResults = value;
                SignalPropertyChanged("MetadataResults");
            }
        }

        public List<IEditMetadataAttachment> Attachments
        {
            get => _attachments;
            set
            {
                _attachments = value;
                SignalPropertyChanged("Attachments");
            }
        }

        public EmailStatus SyncStatus
        {
            get => _syncStatus;
            set
            {
                _syncStatus = value;
                SignalPropertyChanged("SyncStatus");
                // Without these three extra notices, bound elements would keep showing the
                // visibility computed from the previous status.
                SignalPropertyChanged("NotSyncedVisibility");
                SignalPropertyChanged("SyncedVisibility");
                SignalPropertyChanged("SyncErrorVisibility");
            }
        }

        public string ParentWebUrl
        {
            get => _parentWebUrl;
            set
            {
                _parentWebUrl = value;
                SignalPropertyChanged("ParentWebUrl");
            }
        }

        public string Location
        {
            get => _location;
            set
            {
                _location = value;
                SignalPropertyChanged("Location");
            }
        }
        public SolidColorBrush Background
        {
            get => _background;
            set
            {
                _background = value;
                SignalPropertyChanged("Background");
            }
        }

        /// <summary>
        /// Example: SyncStatus = Synced makes SyncedVisibility Visible while this property and
        /// SyncErrorVisibility are Collapsed. Any other status value collapses all three.
        /// </summary>
        public Visibility NotSyncedVisibility => SyncStatus == EmailStatus.NotSynced ? Visibility.Visible : Visibility.Collapsed;

        public Visibility SyncedVisibility => SyncStatus == EmailStatus.Synced ? Visibility.Visible : Visibility.Collapsed;

        public Visibility SyncErrorVisibility => SyncStatus == EmailStatus.SyncError ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// Handler delegate that the view attaches for a mouse-button event on the item.
        /// </summary>
        public MouseButtonEventHandler Selected { get; set; }
    }
}
