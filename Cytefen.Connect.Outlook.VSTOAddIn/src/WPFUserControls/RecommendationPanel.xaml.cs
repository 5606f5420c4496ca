using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Cytefen.Connect.LoggerHelp;
using Cytefen.Connect.Outlook.VSTOAddIn.Controller;
using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel;
using Microsoft.Office.Interop.Outlook;

namespace Cytefen.Connect.Outlook.VSTOAddIn.WPFUserControls
{
    /// <summary>
    /// The home screen's location-suggestions panel (TopBarAndContainer.ucRecommendation). Its view is not in the
    /// first commit: written from the container's and the pane's calls. Each suggested folder is listed as a
    /// FolderViewModel (EmailController.GenerateRecommendationsFolderViewDataAsync, with its pinned state) through
    /// 013's TreeView. A click or double click on a suggestion raises
    /// HideAllAndShowOpenFolderViewEventRecommendations(DoubleClick) with the mouse args, whose OriginalSource
    /// carries the TreeView, and so the folder, as DataContext (the pane opens its folder); a drop on a suggestion
    /// and its upload button are handed on as TreeViewDrop / TreeViewUploadButtonClick, its menu's items as
    /// PinnedOrUnpinnedEvent, CopyFolderPathClick, FolderOpenInBrowserClick and the open-folder event, to the
    /// container's handlers. The panel holds no pinned list, so HideAllAndShowOpenFolderViewEvent(DoubleClick)
    /// and its other events have no trigger here and stay declared.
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
        public event DragEventHandler TreeViewDrop;
        public event RoutedEventHandler TreeViewUploadButtonClick;
        public event RoutedEventHandler CopyFolderPathClick;
        public event RoutedEventHandler FolderOpenInBrowserClick;

        public RecommendationPanel()
        {
            InitializeComponent();
        }

        public PanelHeaderViewModel PanelHeaderViewModel { get; } = new PanelHeaderViewModel();

        /// <summary>
        /// Loads the location suggestions for the mail with this entry id (the mail selected in the current
        /// explorer when none is given) and shows them in the panel's list.
        /// </summary>
        public void TriggerLoadSuggestions(string mailId = null) => _ = LoadSuggestionsAsync(mailId, CancellationToken.None);

        /// <summary>As above for the selected mail; a cancelled token (a newer selection) drops the result.</summary>
        public void TriggerLoadSuggestions(CancellationToken cancellationToken) => _ = LoadSuggestionsAsync(null, cancellationToken);

        /// <summary>Settings changed: the suggestions for the selected mail are loaded again.</summary>
        public Task RefreshRecommendationsSettingsAsync() => LoadSuggestionsAsync(null, CancellationToken.None);

        private async Task LoadSuggestionsAsync(string mailId, CancellationToken cancellationToken)
        {
            try
            {
                var application = Globals.ThisAddIn.Application;
                var selection = application.ActiveExplorer()?.Selection;
                MailItem mail = string.IsNullOrEmpty(mailId)
                    ? (selection != null && selection.Count > 0 ? selection[1] as MailItem : null)
                    : application.Session.GetItemFromID(mailId, Type.Missing) as MailItem;

                var suggestions = await EmailController.MapEmailToAutoSuggestedResultsAsync(mail).ConfigureAwait(false);
                // Each suggested folder as a FolderViewModel, under the suggestion's root folder.
                var folders = await Task.WhenAll(suggestions.OfType<LogSuggestionData>().Select(suggestion =>
                    EmailController.GenerateRecommendationsFolderViewDataAsync(new Cytefen.Connect.ViewModel.Location
                    {
                        Url = suggestion.LoglocationPath,
                        DisplayName = suggestion.LoglocationName,
                        ParentSite = new Cytefen.Connect.ViewModel.Location { Url = suggestion.RootFolderPath, DisplayName = suggestion.RootFolderName }
                    }))).ConfigureAwait(false);
                if (cancellationToken.IsCancellationRequested)
                    return;

                await Dispatcher.InvokeAsync(() => lstSuggestions.ItemsSource = folders);
            }
            catch (System.Exception ex)
            {
                LoggerHelpSingleton.Instance.LogError(ex, "Something went wrong in {methodName}", LoggerHelpSingleton.Instance.GetCallingMemberDetails());
            }
        }

        private void LstSuggestions_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A single click only: the second release of a double click leaves it to the double-click event.
            if (e.ClickCount == 1)
            {
                RaiseOnSuggestion(HideAllAndShowOpenFolderViewEventRecommendations, e);
            }
        }

        private void LstSuggestions_MouseDoubleClick(object sender, MouseButtonEventArgs e) => RaiseOnSuggestion(HideAllAndShowOpenFolderViewEventRecommendationsDoubleClick, e);

        /// <summary>
        /// Raises the event only when the mouse is on a suggestion (not the scroll bar or empty space) and not on its
        /// upload button or in its menu, which do only what they do themselves.
        /// </summary>
        private void RaiseOnSuggestion(EventHandler handler, MouseButtonEventArgs e)
        {
            if (e.OriginalSource is DependencyObject source && ItemsControl.ContainerFromElement(lstSuggestions, source) != null && !OnButtonOrMenu(source))
            {
                handler?.Invoke(this, e);
            }
        }

        private static bool OnButtonOrMenu(DependencyObject element)
        {
            for (; element != null && !(element is ListBoxItem); element = element is ContentElement ? LogicalTreeHelper.GetParent(element) : VisualTreeHelper.GetParent(element))
            {
                if (element is ButtonBase || element is ContextMenu)
                    return true;
            }
            return false;
        }

        /// <summary>A drop on a suggestion: the sender handed on is its TreeView, whose DataContext is the folder.</summary>
        private void Suggestion_Drop(object sender, DragEventArgs e) => TreeViewDrop?.Invoke(((FrameworkElement)sender).DataContext, e);

        private void Suggestion_UploadButtonClick(object sender, RoutedEventArgs e) => TreeViewUploadButtonClick?.Invoke(sender, e);

        private void Suggestion_OpenClick(object sender, RoutedEventArgs e) => HideAllAndShowOpenFolderViewEventRecommendations?.Invoke(this, e);

        private void Suggestion_CopyFolderPathClick(object sender, RoutedEventArgs e) => CopyFolderPathClick?.Invoke(sender, e);

        private void Suggestion_OpenInBrowserClick(object sender, RoutedEventArgs e) => FolderOpenInBrowserClick?.Invoke(sender, e);

        private void Suggestion_PinnedClick(object sender, RoutedEventArgs e) => PinnedOrUnpinnedEvent?.Invoke(sender, e);

        /// <summary>Opens or closes the popup with a suggestion's location tree.</summary>
        public void SetLocationTreeViewPopupVisibility(bool visible)
        {
            LocationTreeViewPopup.IsOpen = visible;
        }
    }
}
