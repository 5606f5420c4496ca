using System;
using System.Windows;
using System.Windows.Controls;

namespace Cytefen.Connect.Outlook.VSTOAddIn.WPFUserControls
{
    /// <summary>
    /// The home screen's location-suggestions panel (TopBarAndContainer.ucRecommendation). Its view is not in the
    /// first commit: written from the container's and the pane's calls; its events have no trigger of their own
    /// here and stay declared.
    /// </summary>
    public partial class RecommendationPanel : UserControl
    {
        public event EventHandler FailureMessageEvent;
        public event EventHandler HideAllAndShowOpenFolderViewEvent;
        public event EventHandler HideAllAndShowOpenFolderViewEventDoubleClick;
        public event EventHandler HideAllAndShowOpenFolderViewEventRecommendations;
        public event EventHandler HideAllAndShowOpenFolderViewEventRecommendationsDoubleClick;
        public event EventHandler MultipleMailUploadEvent;
        public event RoutedEventHandler PinnedOrUnpinnedEvent;
        public event EventHandler RefreshHomeScreenEvent;
        public event EventHandler RequiresMetadataEvent;
        public event EventHandler SelectNotificationBottomBarEvent;
        public event EventHandler SuccessMessageEvent;

        public RecommendationPanel()
        {
            InitializeComponent();
        }

        public PanelHeaderViewModel PanelHeaderViewModel { get; } = new PanelHeaderViewModel();

        /// <summary>Opens or closes the popup with a suggestion's location tree.</summary>
        public void SetLocationTreeViewPopupVisibility(bool visible)
        {
            LocationTreeViewPopup.IsOpen = visible;
        }
    }
}
