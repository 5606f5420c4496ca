using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Cytefen.Connect.DataProvider.Base;
using Cytefen.Connect.LoggerHelp;
using Cytefen.Connect.Outlook.VSTOAddIn.Controller;
using Cytefen.Connect.ViewModel;
using Cytefen.Connect.WpfControls.EditMetadata.Objects;
using Microsoft.Extensions.Logging;

namespace Cytefen.Connect.Outlook.VSTOAddIn.WPFUserControls
{
    /// <summary>
    /// The panel that edits the metadata of a logged mail and its attachments (TopBarAndContainer.UcMetadataAttachment).
    /// Its view is not in the first commit: written from the container's calls. The container hands it the logged
    /// items, their location and web; LoadMetadataView puts the items into its view model (012's EditMetadataViewModel)
    /// and shows the fields of each item's edit view. Save writes the changed fields to each item's file
    /// (MetadataController.UpdateEmailAsync) and raises SuccessMessageEvent, or FailureMessageEvent when a write fails.
    /// ShowHomeButtonBorderEvent has no trigger of its own here and stays declared.
    /// </summary>
    public partial class MetadataAttachmentPanel : UserControl
    {
        private static readonly ILogger Logger = SerilogLogger.CreateLogger<MetadataAttachmentPanel>();

        /// <summary>
        /// The value each shown field had when the items were loaded; Save writes only the fields whose value differs.
        /// </summary>
        private readonly Dictionary<IField, string> _loadedValues = new Dictionary<IField, string>();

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

        /// <summary>
        /// Called by the container after an await that may have left the UI thread: the view is filled through the
        /// panel's dispatcher.
        /// </summary>
        public void LoadMetadataView(object sender, RoutedEventArgs e)
        {
            Dispatcher.Invoke(() =>
            {
                EditMetadataViewModel.EmailStatusDataContainers =
                    new ObservableCollection<IEmailStatusDataContainer>(EmailStatusDataContainers ?? new List<IEmailStatusDataContainer>());
                _loadedValues.Clear();
                foreach (var field in EditedItems().SelectMany(item => item.Fields ?? new List<IField>()))
                {
                    _loadedValues[field] = field.Value;
                }
                DataContext = EditMetadataViewModel;
            });
        }

        private IEnumerable<IUploadStatus> EditedItems()
        {
            return (EditMetadataViewModel.EmailStatusDataContainers ?? new ObservableCollection<IEmailStatusDataContainer>())
                .SelectMany(container => container.MetadataResults ?? new List<IUploadStatus>());
        }

        private async void Save_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                foreach (var item in EditedItems())
                {
                    var changedValues = (item.Fields ?? new List<IField>())
                        .Where(field => !_loadedValues.TryGetValue(field, out var loadedValue) || loadedValue != field.Value)
                        .ToDictionary(field => field.Name, field => (object)field.Value);
                    if (changedValues.Count > 0)
                    {
                        await MetadataController.UpdateEmailAsync(changedValues, item.FullUrlToFile).ConfigureAwait(true);
                    }
                }

                SuccessMessageEvent?.Invoke(this, e);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "[{ClassName}][{MethodName}] saving the metadata failed", nameof(MetadataAttachmentPanel), nameof(Save_Click));
                FailureMessageEvent?.Invoke(this, e);
            }
        }
    }
}
