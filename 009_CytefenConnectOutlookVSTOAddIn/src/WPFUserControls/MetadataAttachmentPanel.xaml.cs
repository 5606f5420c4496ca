using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Cytefen.Connect.ViewModel;
using Cytefen.Connect.WpfControls.EditMetadata.Objects;

namespace Cytefen.Connect.Outlook.VSTOAddIn.WPFUserControls
{
    /// <summary>
    /// The panel that edits the metadata of a logged mail and its attachments (TopBarAndContainer.UcMetadataAttachment).
    /// Its view is not in the first commit: written from the container's calls. The container hands it the logged
    /// items, their location and web; LoadMetadataView puts the items into its view model (012's EditMetadataViewModel).
    /// Its events have no trigger of their own here and stay declared.
    /// </summary>
    public partial class MetadataAttachmentPanel : UserControl
    {
        public event EventHandler FailureMessageEvent;
        public event EventHandler ShowHomeButtonBorderEvent;
        public event EventHandler SuccessMessageEvent;

        public MetadataAttachmentPanel()
        {
            InitializeComponent();
        }

        public List<IEmailStatusDataContainer> EmailStatusDataContainers { get; set; }

        /// <summary>Location (URL) the logged items are in.</summary>
        public string Location { get; set; }

        public string ParentWebUrl { get; set; }

        public EditMetadataViewModel EditMetadataViewModel { get; } = new EditMetadataViewModel();

        public void LoadMetadataView(object sender, RoutedEventArgs e)
        {
            EditMetadataViewModel.EmailStatusDataContainers =
                new ObservableCollection<IEmailStatusDataContainer>(EmailStatusDataContainers ?? new List<IEmailStatusDataContainer>());
            DataContext = EditMetadataViewModel;
        }
    }
}
