/*
 * Hosts the task pane's top bar and content area and relays events between its child controls and
 * whatever owns the pane. The constructor subscribes to events of the search, recommendation,
 * quick-access, notification-panel and metadata-attachment children. Most handlers re-raise a
 * matching public event, with either this control or the child's sender as sender, so the owner
 * can react without reaching into the children. Folder-opening and navigate handlers wrap their
 * data in MultipleMailUploadEventArgs and add the unlogged mail ids when the unlogged-mail grid is
 * visible. Other methods switch panels on and off, load the metadata editor for a single logged
 * mail, build a location tree when a folder is clicked, and pin or unpin folders, with two static
 * semaphores keeping those async handlers from overlapping.
 */
using Cytefen.Connect.Lormenex.Tools;
using Cytefen.Connect.Context;
using Cytefen.Connect.Controllers;
using Cytefen.Connect.DataProvider.Base;
using Cytefen.Connect.LoggerHelp;
using Cytefen.Connect.Outlook.VSTOAddIn.Common;
using Cytefen.Connect.Outlook.VSTOAddIn.Controller;
using Cytefen.Connect.Outlook.VSTOAddIn.EventArguments;
using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel;
using Cytefen.Connect.Outlook.VSTOAddIn.WPFUserControls;
using Cytefen.Connect.Resources.Resources;
using Cytefen.Connect.ViewModel;
using Cytefen.Connect.WpfControls;
using Cytefen.Connect.WpfControls.Common;
using Cytefen.Connect.WpfControls.EditMetadata;
using Cytefen.Connect.WpfControls.EditMetadata.Objects;
using Cytefen.Connect.WpfControls.ImageButton;
using Cytefen.Connect.WpfControls.MailStatusText;
using Cytefen.Connect.WpfControls.Recommendations;
using Cytefen.Connect.WpfControls.Utilities;
using Cytefen.ServiceModel.Emails;

using JetBrains.Annotations;

using Microsoft.Extensions.Logging;

using Newtonsoft.Json;

using Serilog;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using TextBlock = System.Windows.Controls.TextBlock;
using UserControl = System.Windows.Controls.UserControl;

namespace Cytefen.Connect.Outlook.VSTOAddIn
{
    public partial class TopBarAndContainer : UserControl
    {
        /// <summary>
        /// One-slot gate that serializes tree building in
        /// LoggedEmailDetails_OnFolderMouseLeftButtonDown. Because it is static, every instance of
        /// this control shares it.
        /// </summary>
        private static readonly SemaphoreSlim SemaphoreSlim = new SemaphoreSlim(1, 1);
        /// <summary>
        /// A separate one-slot gate for Folder_Pinned_Click, so a pin or unpin never waits on tree
        /// building and tree building never waits on it.
        /// </summary>
        private static readonly SemaphoreSlim SemaphoreSlimPin = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Read once from the context singleton when the control is built, so a later change to the
        /// context's tenant URL does not reach this field.
        /// </summary>
        private readonly string _tenantUrl = CytefenConnectContext.Instance.TenantUrl;
        /// <summary>
        /// Static, yet the constructor assigns it, so all instances log through the logger created
        /// by the most recently constructed one.
        /// </summary>
        private static Microsoft.Extensions.Logging.ILogger _logger;
        public Point StartPoint;
        public UnloggedEmailsViewModel UnloggedEmailsViewModel { get; } = new UnloggedEmailsViewModel();
        /// <summary>
        /// Holds the header, description and icon that ShowLogEmailView, ShowMultipleLogEmailView
        /// and ShowLogNoNotificationView swap between.
        /// </summary>
        public EmailStatusTextViewModel EmailStatusTextViewModel { get; } = new EmailStatusTextViewModel();

        /// <summary>
        /// Registered as a dependency property so XAML bindings see it when it is replaced. It
        /// defaults to null until the constructor assigns the notification panel's collection.
        /// </summary>
        [NotNull]
        public static readonly DependencyProperty LoggedEmailViewModelProperty
            = DependencyProperty.Register("LoggedEmailViewModel",
                typeof(ObservableCollection<LoggedEmailViewModel>), typeof(TopBarAndContainer),
                new PropertyMetadata(null));

        [NotNull]
        public static readonly DependencyProperty LoggedSuccessEmailViewModelProperty
            = DependencyProperty.Register("LoggedSuccessEmailViewModel",
                typeof(ObservableCollection<LoggedEmailViewModel>), typeof(TopBarAndContainer),
                new PropertyMetadata(null));

        /// <summary>
        /// Defaults to null; the constructor puts a fresh view model here before anything reads
        /// HeaderInfoVisibility from it.
        /// </summary>
        [NotNull]
        public static readonly DependencyProperty ConversationHeaderViewModelProperty
            = DependencyProperty.Register("ConversationHeaderViewModel",
                typeof(ConversationHeaderViewModel), typeof(TopBarAndContainer),
                new PropertyMetadata(null));

        /// <summary>
        /// Reads and writes go through GetValue and SetValue, so assigning a new collection
        /// notifies bindings. Changes inside the collection are signalled by ObservableCollection
        /// itself.
        /// </summary>
        public ObservableCollection<LoggedEmailViewModel> LoggedEmailViewModel
        {
            get => (ObservableCollection<LoggedEmailViewModel>)GetValue(LoggedEmailViewModelProperty);
            set => SetValue(LoggedEmailViewModelProperty, value);
        }

        public ObservableCollection<LoggedEmailViewModel> LoggedSuccessEmailViewModel
        {
            get => (ObservableCollection<LoggedEmailViewModel>)GetValue(LoggedSuccessEmailViewModelProperty);
            set => SetValue(LoggedSuccessEmailViewModelProperty, value);
        }

        /// <summary>
        /// Same dependency-property wrapper pattern; HideConversationHistory and
        /// EditConversationMetadata_OnClick set HeaderInfoVisibility on the instance stored here.
        /// </summary>
        public ConversationHeaderViewModel ConversationHeaderViewModel
        {
            get => (ConversationHeaderViewModel)GetValue(ConversationHeaderViewModelProperty);
            set => SetValue(ConversationHeaderViewModelProperty, value);
        }

        private Dictionary<string, int> _unloggedItemColor = new Dictionary<string, int>();

        public List<IUploadStatus> UploadResults { get; set; } = new List<IUploadStatus>();

        /// <summary>
        /// InitializeComponent has to run first because it creates the named children (ucSearch,
        /// ucRecommendation, ucQuickAccess, ucNotificatonPanel, UcMetadataAttachment) that the
        /// subscriptions below dereference.
        /// </summary>
        public TopBarAndContainer()
        {
            InitializeComponent();
            ConversationHeaderViewModel = new ConversationHeaderViewModel();
            // The conversation and logged-mail lists are the notification panel's, which the pane fills.
            LoggedEmailViewModel = ucNotificatonPanel.LoggedEmailViewModel;
            LoggedSuccessEmailViewModel = ucNotificatonPanel.LoggedSuccessEmailViewModel;
            // Assigns the shared static logger that the catch blocks of the async handlers use.
            _logger = SerilogLogger.CreateLogger<TopBarAndContainer>();
            // Search events. Collapse, show or hide of results, the loader, and refresh are each
            // mapped to the local handler that either re-raises them or changes visibility here.
            ucSearch.CollapseTaskPaneEvent += CollapsedTaskPane;
            ucSearch.ShowHideSearchControls += ShowOrHideSearchResult;
            ucSearch.ShowProgressbarEvent += UcSearch_ShowProgressbarEvent;
            ucSearch.HideProgressbarEvent += UcSearch_HideProgressbarEvent;
            ucSearch.RefreshHomeScreenEvent += RefreshHomeScreen;
            // Success and failure messages from recommendation, search and quick access all go to
            // the same two handlers, so the owner cannot tell which child produced a message.
            ucRecommendation.SuccessMessageEvent += ShowLoggedMessage;
            ucRecommendation.FailureMessageEvent += ShowFailureLoggedMessage;
            ucRecommendation.RefreshHomeScreenEvent += RefreshHomeScreen;
            ucRecommendation.RequiresMetadataEvent += ShowMetadataPanel;
            // Recommendation's pinned and recommended-folder events reuse the quick-access
            // handlers. Pinned and recent clicks therefore arrive at the owner on the same events
            // whichever child raised them.
            ucRecommendation.HideAllAndShowOpenFolderViewEvent += UcHideAllAndShowOpenFolderViewFromPinned;
            ucRecommendation.HideAllAndShowOpenFolderViewEventRecommendations += UcHideAllAndShowOpenFolderViewFromRecent;
            ucRecommendation.HideAllAndShowOpenFolderViewEventDoubleClick += UcHideAllAndShowOpenFolderViewFromPinnedDoubleClick;
            ucRecommendation.HideAllAndShowOpenFolderViewEventRecommendationsDoubleClick += UcHideAllAndShowOpenFolderViewFromRecentDoubleClick;
            ucSearch.SuccessMessageEvent += ShowLoggedMessage;
            ucSearch.FailureMessageEvent += ShowFailureLoggedMessage;
            ucSearch.HideAllAndShowOpenFolderViewEvent += UcHideAllAndShowOpenFolderView;
            ucSearch.NavigateFromHomeSearchEvent += UcNavigateFromHomeSearch;
            // The search box's navigate button is handled here rather than in the search control,
            // so the current search term and, when relevant, the unlogged mail ids can go into the
            // payload.
            ucSearch.grdSearchBox.ButtonNavigateClick += ucSearch_ButtonNavigateClick;
            ucQuickAccess.HideAllAndShowOpenFolderViewEvent += UcHideAllAndShowOpenFolderViewFromPinned;
            ucQuickAccess.HideAllAndShowOpenFolderViewEventRecent += UcHideAllAndShowOpenFolderViewFromRecent;
            ucQuickAccess.HideAllAndShowOpenFolderViewEventDoubleClick += UcHideAllAndShowOpenFolderViewFromPinnedDoubleClick;
            ucQuickAccess.HideAllAndShowOpenFolderViewEventRecentDoubleClick += UcHideAllAndShowOpenFolderViewFromRecentDoubleClick;
            ucQuickAccess.HideAllAndShowOpenFolderViewEventCompanyLinksDoubleClick += UcHideAllAndShowOpenFolderViewFromCompanyLinksDoubleClick;
            ucQuickAccess.HideAllAndShowOpenFolderViewEventMyLinksDoubleClick += UcHideAllAndShowOpenFolderViewFromMyLinksDoubleClick;
            ucQuickAccess.HideAllAndShowOpenFolderViewEventTeamsClick += UcHideAllAndShowOpenFolderViewFromTeamsClick;
            ucSearch.HideAllAndShowOpenFolderViewEventFromStackPanel += UcHideAllAndShowOpenFolderViewFromStackPanel;
            ucSearch.HideAllAndShowOpenLibraryViewEvent += UcHideAllAndShowOpenLibraryView;
            ucSearch.HideAllAndShowOpenSiteViewEvent += UcHideAllAndShowOpenSiteView;
            // When the metadata editor reports success or failure, the handler also raises
            // EditMetadataBackButtonEvent so the owner leaves the editor.
            UcMetadataAttachment.SuccessMessageEvent += ShowMetadataUpdateSuccessMessage;
            UcMetadataAttachment.FailureMessageEvent += ShowMetadataUpdateFailureMessage;
            UcMetadataAttachment.ShowHomeButtonBorderEvent += ShowHomeButtonBorderMethod;
            ucQuickAccess.SuccessMessageEvent += ShowLoggedMessage;
            ucQuickAccess.FailureMessageEvent += ShowFailureLoggedMessage;
            ucQuickAccess.RefreshHomeScreenEvent += RefreshHomeScreen;
            ucQuickAccess.RecentFolderDropEvent += UcQuickAccess_RecentFolderDropEvent;
            ucQuickAccess.MostUsedFolderDropEvent += UcQuickAccess_MostUsedFolderDropEvent;
            ucQuickAccess.PinnedFolderDropEvent += UcQuickAccess_PinnedFolderDropEvent;
            ucSearch.LogHistoryCacheClearEvent += UcHistory_LogHistoryCacheClearEvent;
            ucSearch.QuickAccessCacheClearEvent += UcQuickAccess_QuickAccessCacheClearEvent;
            // The recommendation, search and quick-access controls share a single handler that
            // asks the owner to highlight the notification icon.
            ucRecommendation.SelectNotificationBottomBarEvent += SelectNotificationBottomBar;
            ucSearch.SelectNotificationBottomBarEvent += SelectNotificationBottomBar;
            ucQuickAccess.SelectNotificationBottomBarEvent += SelectNotificationBottomBar;
            ucSearch.MultipleMailUploadEvent += UcSearch_MultipleMailUploadEvent;
            ucRecommendation.MultipleMailUploadEvent += UcRecommendation_MultipleMailUploadEvent;
            // Context-menu and tree actions raised inside the recommendation control reuse the
            // handlers that serve this control's own folder menus and tree view.
            ucRecommendation.PinnedOrUnpinnedEvent += Folder_Pinned_Click;
            ucRecommendation.TreeViewDrop += TrvItem_Drop;
            ucRecommendation.TreeViewUploadButtonClick += BtnTreeViewSync_Click;
            ucRecommendation.CopyFolderPathClick += Folder_Copy_Click;
            ucRecommendation.FolderOpenInBrowserClick += Folder_OpenInBrowser_Click;
            // The notification panel's show and hide requests switch the recommendation view, the
            // log-email prompt and the success banner inside this control.
            ucNotificatonPanel.HideRecommmendationEvent += UcNotificatonPanel_HideRecommmendationEvent;
            ucNotificatonPanel.ShowRecommendationEvent += UcNotificatonPanel_ShowRecommendationEvent;
            ucNotificatonPanel.ShowLogEmailEvent += UcNotificatonPanel_ShowLogEmailEvent;
            ucNotificatonPanel.ShowMultipleLogEmailEvent += UcNotificatonPanel_ShowMultipleLogEmailEvent;
            ucNotificatonPanel.EmaiLogSuccessEvent += UcNotificatonPanel_EmaiLogSuccessEvent;
            ucNotificatonPanel.NotificationEmailClickEvent += NotificationClick;
            // The edit button of the shown logged mail: the pane lays out the metadata view, then the editor is loaded.
            var editMetadataButton = (System.Windows.Controls.Button)EditMetadataButton.Content;
            // The cast to EventArgs selects the GetMetadata_Click(object, EventArgs) overload,
            // which raises MetadataClickEvent, instead of the RoutedEventArgs overload. Click
            // handlers run in the order they were added, so the owner is notified before
            // EditMetadata_OnClick starts.
            editMetadataButton.Click += (sender, e) => GetMetadata_Click(sender, (EventArgs)e);
            editMetadataButton.Click += EditMetadata_OnClick;
        }

        /// <summary>
        /// Re-raises a notification-panel mail click with this control as the sender.
        /// </summary>
        private void NotificationClick(object sender, EventArgs e)
        {
            NotificationEmailClickEvent?.Invoke(this, e);
        }

        /// <summary>
        /// The search control's loader requests are turned into show and hide calls on the add-in's
        /// TpControl loader.
        /// </summary>
        private void UcSearch_HideProgressbarEvent(object sender, EventArgs e)
        {
            HideProgressBar();
        }

        private void UcSearch_ShowProgressbarEvent(object sender, EventArgs e)
        {
            ShowProgressBar();
        }

        /// <summary>
        /// Outward events for the owner. The wrappers below raise most of them with this control as
        /// sender; the drop, upload, cache-clear and notification-highlight relays pass the child's
        /// sender through unchanged.
        /// </summary>
        public event EventHandler CollapseTaskPaneEvent;
        public event EventHandler LoggedNotificationMessageEvent;
        public event EventHandler LoggedFailureNotificationMessageEvent;
        public event EventHandler MetadataClickEvent;
        public event EventHandler ShowHomeButtonBorderEvent;
        public event EventHandler EditMetadataBackButtonEvent;
        public event EventHandler NotificationEmailClickEvent;
        public event EventHandler NotificationIconHighlightEvent;
        public event EventHandler NotificationEmailDeselectedEvent;
        public event EventHandler UcHideAllAndShowOpenFolderViewEvent;
        public event EventHandler UcNavigateFromHomeSearchEvent;
        public event EventHandler UcHideAllAndShowOpenFolderViewEventFromPinned;
        public event EventHandler UcHideAllAndShowOpenFolderViewEventFromRecent;
        public event EventHandler UcHideAllAndShowOpenFolderViewEventFromPinnedDoubleClick;
        public event EventHandler UcHideAllAndShowOpenFolderViewEventFromRecentDoubleClick;
        public event EventHandler UcHideAllAndShowOpenFolderViewFromCompanyLinkDoubleClick;
        public event EventHandler UcHideAllAndShowOpenFolderViewFromMyLinkDoubleClick;
        public event EventHandler UcHideAllAndShowOpenFolderViewEventFromTeamsClick;
        public event EventHandler LoadUnloggedEmailEvent;
        public event EventHandler MetadataUpdateSuccessEvent;
        public event EventHandler MetadataUpdateFailureEvent;
        public event EventHandler QuickAccessRecentFolderDropEvent;
        public event EventHandler QuickAccessMostUseFolderDropEvent;
        public event EventHandler NavigateEvent;
        public event EventHandler QuickAccessPinnedFolderDropEvent;
        public event EventHandler UcHideAllAndShowOpenFolderViewEventFromStackPanel;
        public event EventHandler UcHideAllAndShowOpenLibraryViewEvent;
        public event EventHandler UcHideAllAndShowOpenSiteViewEvent;
        public event EventHandler LogHistoryCacheClearEvent;
        public event EventHandler QuickAccessCacheClearEvent;
        public event EventHandler MultipleMailUploadEvent;
        public event EventHandler MultipleMailUploadEventFromSearch;
        public event EventHandler PinnedOrUnpinnedEvent;
        public event EventHandler RefreshHomeScreenEvent;
        public event DragEventHandler FolderDrop;
        public event RoutedEventHandler TreeViewUploadButtonClick;
        public event DragEventHandler TreeViewDrop;
        public event EventHandler HideAllAndShowOpenFolderViewEvent;

        /// <summary>
        /// Protected virtual so that a derived control can intercept the collapse before the event
        /// is raised.
        /// </summary>
        protected virtual void CollapseTaskPane(EventArgs e)
        {
            CollapseTaskPaneEvent?.Invoke(this, e);
        }

        private void CollapsedTaskPane(object sender, EventArgs e)
        {
            CollapseTaskPane(e);
        }

        /// <summary>
        /// Plain relay from search, raised with this control as sender and the original event args.
        /// </summary>
        protected void UcHideAllAndShowOpenFolderView(object sender, EventArgs e)
        {
            UcHideAllAndShowOpenFolderViewEvent?.Invoke(this, e);
        }

        protected void UcNavigateFromHomeSearch(object sender, EventArgs e)
        {
            UcNavigateFromHomeSearchEvent?.Invoke(this, e);
        }

        protected void UcHideAllAndShowOpenFolderViewFromStackPanel(object sender, EventArgs e)
        {
            UcHideAllAndShowOpenFolderViewEventFromStackPanel?.Invoke(this, e);
        }

        protected void UcHideAllAndShowOpenLibraryView(object sender, EventArgs e)
        {
            UcHideAllAndShowOpenLibraryViewEvent?.Invoke(this, e);
        }

        protected void UcHideAllAndShowOpenSiteView(object sender, EventArgs e)
        {
            UcHideAllAndShowOpenSiteViewEvent?.Invoke(this, e);
        }

        protected void UcHideAllAndShowOpenFolderViewFromPinned(object sender, EventArgs e)
        {
            UcHideAllAndShowOpenFolderViewEventFromPinned?.Invoke(this, e);
        }

        protected void UcHideAllAndShowOpenFolderViewFromRecent(object sender, EventArgs e)
        {
            UcHideAllAndShowOpenFolderViewEventFromRecent?.Invoke(this, e);
        }

        protected void UcHideAllAndShowOpenFolderViewFromPinnedDoubleClick(object sender, EventArgs e)
        {
            UcHideAllAndShowOpenFolderViewEventFromPinnedDoubleClick?.Invoke(this, e);
        }

        /// <summary>
        /// When the unlogged-mail grid, reached through the add-in's global TpControl, is visible,
        /// the payload carries ListUnloggedMaildIds so the receiver can act on the listed mails. In
        /// both branches FolderUrl and WebUrl are empty and the child's args travel in
        /// OriginalEventArgs.
        /// </summary>
        protected void UcHideAllAndShowOpenFolderViewFromRecentDoubleClick(object sender, EventArgs e)
        {
            if (Globals.ThisAddIn.TpControl
                .ObjMainWindow.ucContainer.ucNotificatonPanel.grdUnloggedEmail.Visibility == Visibility.Visible)
            {
                UcHideAllAndShowOpenFolderViewEventFromRecentDoubleClick?.Invoke(this,
                    new MultipleMailUploadEventArgs
                    {
                        FolderUrl = "",
                        WebUrl = "",
                        MailIds = Globals.ThisAddIn.TpControl.ListUnloggedMaildIds,
                        OriginalEventArgs = e
                    });
            }
            else
            {
                UcHideAllAndShowOpenFolderViewEventFromRecentDoubleClick?.Invoke(this,
                    new MultipleMailUploadEventArgs { FolderUrl = "", WebUrl = "", OriginalEventArgs = e });
            }
        }

        /// <summary>
        /// Same visibility test and payload shape as the recent-folder double click, but raised on
        /// the company-link event.
        /// </summary>
        protected void UcHideAllAndShowOpenFolderViewFromCompanyLinksDoubleClick(object sender, EventArgs e)
        {
            if (Globals.ThisAddIn.TpControl.ObjMainWindow.ucContainer.ucNotificatonPanel.grdUnloggedEmail
                    .Visibility == Visibility.Visible)
            {
                UcHideAllAndShowOpenFolderViewFromCompanyLinkDoubleClick?.Invoke(this,
                    new MultipleMailUploadEventArgs
                    {
                        FolderUrl = "",
                        WebUrl = "",
                        MailIds = Globals.ThisAddIn.TpControl.ListUnloggedMaildIds,
                        OriginalEventArgs = e
                    });
            }
            else
            {
                UcHideAllAndShowOpenFolderViewFromCompanyLinkDoubleClick?.Invoke(this,
                    new MultipleMailUploadEventArgs { FolderUrl = "", WebUrl = "", OriginalEventArgs = e });
            }
        }

        /// <summary>
        /// Same pattern, raised on the my-link double-click event.
        /// </summary>
        protected void UcHideAllAndShowOpenFolderViewFromMyLinksDoubleClick(object sender, EventArgs e)
        {
            if (Globals.ThisAddIn.TpControl.ObjMainWindow.ucContainer.ucNotificatonPanel.grdUnloggedEmail
                    .Visibility == Visibility.Visible)
            {
                UcHideAllAndShowOpenFolderViewFromMyLinkDoubleClick?.Invoke(this,
                    new MultipleMailUploadEventArgs
                    {
                        FolderUrl = "",
                        WebUrl = "",
                        MailIds = Globals.ThisAddIn.TpControl.ListUnloggedMaildIds,
                        OriginalEventArgs = e
                    });
            }
            else
            {
                UcHideAllAndShowOpenFolderViewFromMyLinkDoubleClick?.Invoke(this,
                    new MultipleMailUploadEventArgs { FolderUrl = "", WebUrl = "", OriginalEventArgs = e });
            }
        }

        /// <summary>
        /// Same pattern, raised on the Teams event for a single click.
        /// </summary>
        protected void UcHideAllAndShowOpenFolderViewFromTeamsClick(object sender, EventArgs e)
        {
            if (Globals.ThisAddIn.TpControl.ObjMainWindow.ucContainer.ucNotificatonPanel.grdUnloggedEmail
                    .Visibility == Visibility.Visible)
            {
                UcHideAllAndShowOpenFolderViewEventFromTeamsClick?.Invoke(this,
                    new MultipleMailUploadEventArgs
                    {
                        FolderUrl = "",
                        WebUrl = "",
                        MailIds = Globals.ThisAddIn.TpControl.ListUnloggedMaildIds,
                        OriginalEventArgs = e
                    });
            }
            else
            {
                UcHideAllAndShowOpenFolderViewEventFromTeamsClick?.Invoke(this,
                    new MultipleMailUploadEventArgs { FolderUrl = "", WebUrl = "", OriginalEventArgs = e });
            }
        }

        /// <summary>
        /// The global DoYouWantToShowSearchResult flag, set outside this control, decides which of
        /// the two mirrored layouts is applied.
        /// </summary>
        private void ShowOrHideSearchResult(object sender, EventArgs e)
        {
            if (Globals.ThisAddIn.DoYouWantToShowSearchResult)
            {
                ShowSearchResultHideOthers();
            }
            else
            {
                HideSearchResultShowOthers();
            }
        }

        /// <summary>
        /// Protected virtual hook; the private handler below funnels the success messages of all
        /// three children through it.
        /// </summary>
        protected virtual void ShowLoggedNotificationMessage(EventArgs e)
        {
            LoggedNotificationMessageEvent?.Invoke(this, e);
        }

        private void ShowLoggedMessage(object sender, EventArgs e)
        {
            ShowLoggedNotificationMessage(e);
        }

        protected virtual void ShowLoggedFailureNotificationMessage(EventArgs e)
        {
            LoggedFailureNotificationMessageEvent?.Invoke(this, e);
        }

        /// <summary>
        /// The refresh requests of search, recommendation and quick access all come out as a single
        /// RefreshHomeScreenEvent.
        /// </summary>
        private void RefreshHomeScreen(object sender, EventArgs e)
        {
            RefreshHomeScreenEvent?.Invoke(this, e);
        }

        private void ShowFailureLoggedMessage(object sender, EventArgs e)
        {
            ShowLoggedFailureNotificationMessage(e);
        }

        /// <summary>
        /// Quick-access drop relays keep the child's sender, so the receiver can still see which
        /// list the drop landed on.
        /// </summary>
        private void UcQuickAccess_MostUsedFolderDropEvent(object sender, EventArgs e)
        {
            QuickAccessMostUseFolderDropEvent?.Invoke(sender, e);
        }

        private void UcQuickAccess_RecentFolderDropEvent(object sender, EventArgs e)
        {
            QuickAccessRecentFolderDropEvent?.Invoke(sender, e);
        }

        private void UcQuickAccess_PinnedFolderDropEvent(object sender, EventArgs e)
        {
            QuickAccessPinnedFolderDropEvent?.Invoke(sender, e);
        }

        /// <summary>
        /// Uploads from recommendation and from search are raised on different events so the owner
        /// can tell the two sources apart.
        /// </summary>
        private void UcRecommendation_MultipleMailUploadEvent(object sender, EventArgs e)
        {
            MultipleMailUploadEvent?.Invoke(sender, e);
        }

        private void UcSearch_MultipleMailUploadEvent(object sender, EventArgs e)
        {
            MultipleMailUploadEventFromSearch?.Invoke(sender, e);
        }

        private void UcHistory_LogHistoryCacheClearEvent(object sender, EventArgs e)
        {
            LogHistoryCacheClearEvent?.Invoke(sender, e);
        }

        private void UcQuickAccess_QuickAccessCacheClearEvent(object sender, EventArgs e)
        {
            QuickAccessCacheClearEvent?.Invoke(sender, e);
        }

        /// <summary>
        /// A recommendation that needs metadata only switches this control to the search-result
        /// layout; it does not open the metadata editor here.
        /// </summary>
        private void ShowMetadataPanel(object sender, EventArgs e)
        {
            ShowSearchResultHideOthers();
        }

        private void SelectNotificationBottomBar(object sender, EventArgs e)
        {
            NotificationIconHighlightEvent?.Invoke(sender, e);
        }

        /// <summary>
        /// Success is reported first, then EditMetadataBackButtonEvent, so the owner can show the
        /// message before it navigates back from the editor.
        /// </summary>
        private void ShowMetadataUpdateSuccessMessage(object sender, EventArgs e)
        {
            MetadataUpdateSuccessEvent?.Invoke(sender, e);
            EditMetadataBackButtonEvent?.Invoke(sender, e);
        }

        private void ShowHomeButtonBorderMethod(object sender, EventArgs e)
        {
            ShowHomeButtonBorderEvent?.Invoke(sender, e);
        }

        /// <summary>
        /// Same two-step order as the success path: report the failure, then leave the editor.
        /// </summary>
        private void ShowMetadataUpdateFailureMessage(object sender, EventArgs e)
        {
            MetadataUpdateFailureEvent?.Invoke(sender, e);
            EditMetadataBackButtonEvent?.Invoke(sender, e);
        }

        /// <summary>
        /// Mirror of HideSearchResultShowOthers. The search box's sort, navigate and filter
        /// controls appear along with the result area, and ScrollOthers is the only element
        /// collapsed.
        /// </summary>
        private void ShowSearchResultHideOthers()
        {
            ucSearch.grdSearchBox.ButtonSortVisibility = Visibility.Visible;
            ucSearch.grdSearchBox.ButtonNavigateVisibility = Visibility.Visible;
            ucSearch.grdSearchBox.MenuSearchFilterVisibility = Visibility.Visible;
            ucSearch.grdScrollSearchResults.Visibility = Visibility.Visible;
            ucSearch.ScrollSearchResults.Visibility = Visibility.Visible;
            ScrollOthers.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Reverses every setting of ShowSearchResultHideOthers, so calling the two in turn always
        /// brings back the same layout.
        /// </summary>
        private void HideSearchResultShowOthers()
        {
            ucSearch.grdSearchBox.ButtonSortVisibility = Visibility.Collapsed;
            ucSearch.grdSearchBox.ButtonNavigateVisibility = Visibility.Collapsed;
            ucSearch.grdSearchBox.MenuSearchFilterVisibility = Visibility.Collapsed;
            ucSearch.grdScrollSearchResults.Visibility = Visibility.Collapsed;
            ucSearch.ScrollSearchResults.Visibility = Visibility.Collapsed;
            ScrollOthers.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Only reached through the constructor's lambda on the edit button, where it raises
        /// MetadataClickEvent ahead of the editor load.
        /// </summary>
        private void GetMetadata_Click(object sender, EventArgs e)
        {
            MetadataClickEvent(sender, e);
        }

        /// <summary>
        /// Adds the row at rowIndex to the grid's selection without clearing what is already
        /// selected. rowIndex is expected to be a valid index into Items. A null or empty grid
        /// returns before any indexing takes place.
        /// </summary>
        public void SelectDataGridRow(int rowIndex)
        {
            if (ucNotificatonPanel?.UnloggedMailResult?.Items == null ||
                ucNotificatonPanel.UnloggedMailResult.Items.Count <= 0)
            {
                return;
            }
            var items =
                ucNotificatonPanel.UnloggedMailResult.Items[rowIndex];
            ucNotificatonPanel.UnloggedMailResult.SelectedItems.Add(items);
            var container =
                ucNotificatonPanel.UnloggedMailResult.ItemContainerGenerator.ContainerFromIndex(rowIndex) as Telerik
                    .Windows.Controls.GridView.GridViewRow;

            // A non-null container means the row is already realized on screen, so no scrolling is
            // needed.
            if (container != null)
            {
                return;
            }

            // Dispatcher.Invoke blocks until the UI thread has run the delegate. ScrollIntoView
            // makes the virtualized grid create the row's container before it is looked up again.
            Dispatcher.Invoke(() => ucNotificatonPanel.UnloggedMailResult.ScrollIntoView(items));

            // required to generate the container for the row
            Dispatcher.Invoke(() => { container = ucNotificatonPanel.UnloggedMailResult.ItemContainerGenerator.ContainerFromIndex(rowIndex) as Telerik.Windows.Controls.GridView.GridViewRow; });
        }

        /// <summary>
        /// Runs only when exactly one unlogged mail id is held. With zero, several or a null list
        /// it does nothing. For example, a list of one id raises NotificationEmailClickEvent with
        /// EmailLogEventArgs(id, true) and then shows the recommendation view and the log-email
        /// prompt.
        /// </summary>
        public void ProcessFirstItemUnoggedMail()
        {
            var data = Globals.ThisAddIn.TpControl.ListUnloggedMaildIds;
            if (data == null || data.Count != 1)
            {
                return;
            }

            var emailLogEventArgs = new EmailLogEventArgs(Globals.ThisAddIn.TpControl.ListUnloggedMaildIds[0], true);

            // Each step is marshalled to the UI thread in turn, so the owner processes the mail
            // details before the recommendation and log views are shown.
            Dispatcher.Invoke(() => ShowSelectedMailDetails(emailLogEventArgs));
            Dispatcher.Invoke(ShowRecommendationView);
            Dispatcher.Invoke(ShowLogEmailView);
            Dispatcher.Invoke(ShowExpiryNotification);
        }

        /// <summary>
        /// Raises NavigateEvent with the plain routed args. It adds no mail ids or URLs, unlike
        /// BtnNavigate_Click.
        /// </summary>
        private void BtnImageSelectedtAll_ClicktnNavigate_Click(object sender, RoutedEventArgs e)
        {
            NavigateEvent?.Invoke(sender, e);
        }

        protected virtual void ShowSelectedMailDetails(EventArgs e)
        {
            NotificationEmailClickEvent?.Invoke(this, e);
        }

        protected virtual void ShowHomeControls(EventArgs e)
        {
            NotificationEmailDeselectedEvent?.Invoke(this, e);
        }

        /// <summary>
        /// Reuses the single-mail grid and status view model and only swaps in the
        /// multiple-selection text. TryFindResource returns null for a missing key, which leaves
        /// the icon empty.
        /// </summary>
        private void ShowMultipleLogEmailView()
        {
            grdLogEmail.Visibility = Visibility.Visible;
            EmailStatusTextViewModel.Header = CytefenResource.MultipleMailsSelected;
            EmailStatusTextViewModel.Description = CytefenResource.MultipleMailChoose;
            EmailStatusTextViewModel.MailIcon = Application.Current.TryFindResource("Image-EmailStatusText-MultipleMails") as ImageSource;
        }

        private void HideMultipleLogEmailView()
        {
        }

        /// <summary>
        /// Collapses the conversation grid, its body and the header's info area together, so none
        /// of them remains on screen by itself.
        /// </summary>
        public void HideConversationHistory()
        {
            GrdConversation.Visibility = Visibility.Collapsed;
            GrdConversationBody.Visibility = Visibility.Collapsed;
            ConversationHeaderViewModel.HeaderInfoVisibility = Visibility.Collapsed;

        }

        /// <summary>
        /// Sets the "not logged yet" wording and the unlogged icon on the shared status view model,
        /// then shows the grid.
        /// </summary>
        private void ShowLogEmailView()
        {
            grdLogEmail.Visibility = Visibility.Visible;
            EmailStatusTextViewModel.Header = CytefenResource.WantToLog;
            EmailStatusTextViewModel.Description = CytefenResource.NotLoggedYet;
            EmailStatusTextViewModel.MailIcon = Application.Current.TryFindResource("Image-EmailStatusText-Unlogged") as ImageSource;
        }

        /// <summary>
        /// Uses the same unlogged icon as ShowLogEmailView but the no-notification text. It also
        /// collapses the success banner and hides the recommendation view, so the prompt is the
        /// only one of these left visible.
        /// </summary>
        public void ShowLogNoNotificationView()
        {
            EmailStatusTextViewModel.Header = CytefenResource.NoNotificationLogHeader;
            EmailStatusTextViewModel.Description = CytefenResource.NoNotificationLogDescription;
            EmailStatusTextViewModel.MailIcon = Application.Current.TryFindResource("Image-EmailStatusText-Unlogged") as ImageSource;
            grdEmaiLogSuccess.Visibility = Visibility.Collapsed;
            grdLogEmail.Visibility = Visibility.Visible;
            HideRecommmendationView();
        }

        private void ShowExpiryNotification()
        {
        }

        /// <summary>
        /// The URL comes from the LicenseWebUrl app setting and is encoded before Process.Start
        /// hands it to the shell.
        /// </summary>
        private void txtAboutToExpireNotificationLogClickHere_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var licenseUrl = ConfigurationManager.AppSettings["LicenseWebUrl"];
            Process.Start(licenseUrl?.EncodeUrlForSpecialChars());
        }

        private void HideLogEmailView()
        {
            grdLogEmail.Visibility = Visibility.Collapsed;
        }

        private void ShowRecommendationView()
        {
            ucRecommendation.Visibility = Visibility.Visible;
        }

        private void HideEmaiLogSuccessView()
        {
            grdEmaiLogSuccess.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Wrapped in Dispatcher.Invoke so it can be called from code running after
        /// ConfigureAwait(false) continuations, off the UI thread.
        /// </summary>
        private void HideRecommmendationView()
        {
            Dispatcher.Invoke(() => ucRecommendation.Visibility = Visibility.Collapsed);
        }

        /// <summary>
        /// The only thing hidden is the recommendation control's location popup; the logged-mail
        /// tree views are left as they are.
        /// </summary>
        private void HideAllTreeViews()
        {
            HideRecommmendationsTreeView();
        }

        /// <summary>
        /// Collapses the tree of every item in the successfully logged list. The loop runs on the
        /// UI thread because the collection and its view models are bound to the UI.
        /// </summary>
        private void HideEmailStatusTreeView()
        {
            Dispatcher.Invoke((() =>
            {
                foreach (var item in LoggedSuccessEmailViewModel)
                {
                    item.TreeViewModel.Visible = Visibility.Collapsed;
                }
            }));
        }

        /// <summary>
        /// Collapses the tree of every logged-mail entry. It is called at the start of a folder
        /// click so that only the newly built tree ends up visible.
        /// </summary>
        private void HideConversationTreeView()
        {
            Dispatcher.Invoke((() =>
            {
                foreach (var item in LoggedEmailViewModel)
                {
                    item.TreeViewModel.Visible = Visibility.Collapsed;
                }
            }));
        }

        private void HideRecommmendationsTreeView()
        {
            ucRecommendation.SetLocationTreeViewPopupVisibility(false);
        }

        private void EditMetadataBackButton_OnClick(object sender, RoutedEventArgs e)
        {
            EditMetadataBackButtonEvent?.Invoke(sender, e);
        }

        /// <summary>
        /// Same payload rules as the folder double-click relays, with no OriginalEventArgs and no
        /// search text.
        /// </summary>
        private void BtnNavigate_Click(object sender, RoutedEventArgs e)
        {
            if (Globals.ThisAddIn.TpControl
                .ObjMainWindow.ucContainer.ucNotificatonPanel.grdUnloggedEmail.Visibility == Visibility.Visible)
            {
                NavigateEvent?.Invoke(sender,
                    new MultipleMailUploadEventArgs
                    {
                        FolderUrl = "",
                        WebUrl = "",
                        MailIds = Globals.ThisAddIn.TpControl.ListUnloggedMaildIds
                    });
            }
            else
            {
                NavigateEvent?.Invoke(sender, new MultipleMailUploadEventArgs { FolderUrl = "", WebUrl = "" });
            }
        }

        /// <summary>
        /// SearchTermText is read at click time, so the receiver gets whatever is in the search box
        /// at that moment, together with the unlogged ids when that grid is visible.
        /// </summary>
        private void ucSearch_ButtonNavigateClick(object sender, RoutedEventArgs e)
        {
            if (Globals.ThisAddIn.TpControl
                .ObjMainWindow.ucContainer.ucNotificatonPanel.grdUnloggedEmail.Visibility == Visibility.Visible)
            {
                NavigateEvent?.Invoke(sender, new MultipleMailUploadEventArgs
                {
                    FolderUrl = "",
                    WebUrl = "",
                    MailIds = Globals.ThisAddIn.TpControl.ListUnloggedMaildIds,
                    SearchText = ucSearch.grdSearchBox.SearchTermText
                });
            }
            else
            {
                NavigateEvent?.Invoke(sender, new MultipleMailUploadEventArgs
                {
                    FolderUrl = "",
                    WebUrl = "",
                    SearchText = ucSearch.grdSearchBox.SearchTermText
                });
            }
        }

        /// <summary>
        /// Walks the DataContext chain from the button to EditMetaDataButton, then
        /// LoggedEmailDetails, LoggedEmailViewModel and finally its EmailDataContainer. If no
        /// container is found the handler only flashes the loader. Exceptions are logged rather
        /// than rethrown, and the finally block hides the loader whatever the outcome.
        /// </summary>
        private async void EditMetadata_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                ShowProgressBar();
                var editMetaDataButton = (sender as System.Windows.Controls.Button)?.DataContext as EditMetaDataButton;
                var loggedEmailDetails = (editMetaDataButton?.DataContext
                    as LoggedEmailDetails);

                IEmailStatusDataContainer emailStatusDataContainer =
                    (loggedEmailDetails.LoggedEmailViewModel as LoggedEmailViewModel)?.EmailDataContainer;

                if (emailStatusDataContainer != null)
                {
                    // Metadata results are processed before the attachment control is given the
                    // container, so the editor opens with the processed data.
                    await EmailController.ProcessEmailMetadataResultsAsync(emailStatusDataContainer)
                        .ConfigureAwait(false);

                    UcMetadataAttachment.ParentWebUrl = emailStatusDataContainer.ParentWebUrl;
                    UcMetadataAttachment.Location = emailStatusDataContainer.Location;

                    // The editor takes a list; here it always holds exactly the one clicked mail's
                    // container.
                    List<IEmailStatusDataContainer> lstEmailStatusDataConainer = new List<IEmailStatusDataContainer>
                    {
                        emailStatusDataContainer
                    };

                    UcMetadataAttachment.EmailStatusDataContainers = lstEmailStatusDataConainer;

                    // Forwards the original sender and args, which LoadMetadata passes on to the
                    // editor's LoadMetadataView.
                    LoadMetadata(sender, e);
                }
            }
            catch (Exception exception)
            {
                _logger.LogError(exception.ToString(),
                    "Something went wrong in {methodName}",
                    LoggerHelpSingleton.Instance.GetCallingMemberDetails());
            }
            finally
            {
                HideProgressBar();
            }
        }

        /// <summary>
        /// Conversation variant of EditMetadata_OnClick. It collapses the conversation header info
        /// first and takes the container from the item's ConversationItem. The null-conditional
        /// chain lets a missing link skip the load without throwing.
        /// </summary>
        private async void EditConversationMetadata_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                ShowProgressBar();
                ConversationHeaderViewModel.HeaderInfoVisibility = Visibility.Collapsed;
                var editMetaDataButton = (sender as System.Windows.Controls.Button)?.DataContext as EditMetaDataButton;
                var loggedEmailDetails = (editMetaDataButton?.DataContext
                    as LoggedEmailDetails);
                var conversationItem = (loggedEmailDetails?.LoggedEmailViewModel as LoggedEmailViewModel)?.ConversationItem;
                if (conversationItem != null)
                {
                    var emailStatusDataContainer = conversationItem.EmailDataContainer;
                    await EmailController.ProcessEmailMetadataResultsAsync(emailStatusDataContainer)
                        .ConfigureAwait(false);

                    UcMetadataAttachment.ParentWebUrl = conversationItem.EmailDataContainer.ParentWebUrl;
                    UcMetadataAttachment.Location = conversationItem.EmailDataContainer.Location;

                    List<IEmailStatusDataContainer> lstEmailStatusDataConainer = new List<IEmailStatusDataContainer>
                    {
                        conversationItem.EmailDataContainer
                    };

                    UcMetadataAttachment.EmailStatusDataContainers = lstEmailStatusDataConainer;

                    LoadMetadata(sender, e);
                }
            }
            catch (Exception exception)
            {
                _logger.LogError(exception.ToString(),
                    "Something went wrong in {methodName}",
                    LoggerHelpSingleton.Instance.GetCallingMemberDetails());
            }
            finally
            {
                HideProgressBar();
            }
        }

        /// <summary>
        /// The button's DataContext here is a LoggedEmailViewModel directly, with no intermediate
        /// EditMetaDataButton or LoggedEmailDetails as in the edit handlers.
        /// </summary>
        private async void GetMetadata_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ShowProgressBar();
                var loggedEmailViewModel = (sender as System.Windows.Controls.Button).DataContext as LoggedEmailViewModel;
                IEmailStatusDataContainer emailStatusDataContainer = loggedEmailViewModel?.EmailDataContainer;
                if (emailStatusDataContainer != null)
                {
                    await EmailController.ProcessEmailMetadataResultsAsync(emailStatusDataContainer)
                        .ConfigureAwait(false);

                    UcMetadataAttachment.ParentWebUrl = emailStatusDataContainer.ParentWebUrl;
                    UcMetadataAttachment.Location = emailStatusDataContainer.Location;
                    List<IEmailStatusDataContainer> lstEmailStatusDataConainer = new List<IEmailStatusDataContainer>
                    {
                        emailStatusDataContainer
                    };
                    UcMetadataAttachment.EmailStatusDataContainers = lstEmailStatusDataConainer;
                    LoadMetadata(sender, e);
                }
            }
            catch (Exception exception)
            {
                _logger.LogError(exception.ToString(),
                    "Something went wrong in {methodName}",
                    LoggerHelpSingleton.Instance.GetCallingMemberDetails());
            }
            finally
            {
                HideProgressBar();
            }
        }

        /// <summary>
        /// Switches the layout on the UI thread: the drop border and the other content are
        /// collapsed and the metadata grid and editor are shown. Only then does it ask the editor
        /// to load its view.
        /// </summary>
        private void LoadMetadata(object sender, RoutedEventArgs e)
        {
            Dispatcher.Invoke(() =>
            {
                BorderGridDrop.Visibility = Visibility.Collapsed;
                grdScrollOthersContainer.Visibility = Visibility.Collapsed;
                grdMetadataAttachment.Visibility = Visibility.Visible;
                UcMetadataAttachment.Visibility = Visibility.Visible;
            });
            UcMetadataAttachment.LoadMetadataView(sender, e);
        }

        /// <summary>
        /// The notification grid and its close area take the same hover brush, so the two highlight
        /// as one strip.
        /// </summary>
        private void GridNotification_MouseEnter(object sender, MouseEventArgs e)
        {
            GridNotification.Background =
                Application.Current.TryFindResource("AddInMouseOverElement") as SolidColorBrush;
            GridClose.Background = Application.Current.TryFindResource("AddInMouseOverElement") as SolidColorBrush;
        }

        /// <summary>
        /// Restores both areas to the notification background brush, undoing the hover.
        /// </summary>
        private void GridNotification_MouseLeave(object sender, MouseEventArgs e)
        {
            GridNotification.Background =
                Application.Current.TryFindResource("NotificationBoxBackground") as SolidColorBrush;
            GridClose.Background = Application.Current.TryFindResource("NotificationBoxBackground") as SolidColorBrush;
        }

        /// <summary>
        /// Hides the notification bar before asking the owner to load the unlogged emails, so the
        /// bar does not stay on screen over the list.
        /// </summary>
        private void GridNotification_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Globals.ThisAddIn.TpControl.HideNotificationBar();
            LoadUnloggedEmail(e);
        }

        protected virtual void LoadUnloggedEmail(EventArgs e)
        {
            LoadUnloggedEmailEvent?.Invoke(this, e);
        }

        private void BtnNotificationClose_Click(object sender, RoutedEventArgs e)
        {
            Globals.ThisAddIn.TpControl.HideNotificationBar();
        }

        /// <summary>
        /// Only the mail-status text bar is hidden; the other notification bars are not touched.
        /// </summary>
        private void BtnMailStatusTextClose_Click(object sender, RoutedEventArgs e)
        {
            Globals.ThisAddIn.TpControl.HideMailStatusTextBar();
        }

        private void ImageButton_OnClick(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// A mouse-up that reaches this handler closes the recommendation location popup.
        /// </summary>
        private void HideRecommendationTreeView_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            HideAllTreeViews();
        }

        /// <summary>
        /// Marks the mouse-up as handled so ancestor elements with mouse-up handlers do not react
        /// to clicks made inside the recommendation control.
        /// </summary>
        private void UcRecommendation_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        private void UcNotificatonPanel_ShowRecommendationEvent(object sender, EventArgs e)
        {
            ShowRecommendationView();
        }

        private void UcNotificatonPanel_HideRecommmendationEvent(object sender, EventArgs e)
        {
            HideRecommmendationView();
        }

        /// <summary>
        /// The panel's multiple-selection flag is set before the multiple-mail prompt is shown.
        /// </summary>
        private void UcNotificatonPanel_ShowMultipleLogEmailEvent(object sender, EventArgs e)
        {
            ucNotificatonPanel.IsMultipleSelected = true;
            ShowMultipleLogEmailView();
        }

        private void UcNotificatonPanel_ShowLogEmailEvent(object sender, EventArgs e)
        {
            ShowLogEmailView();
        }

        /// <summary>
        /// A logging success reported by the panel collapses the success banner here.
        /// </summary>
        private void UcNotificatonPanel_EmaiLogSuccessEvent(object sender, EventArgs e)
        {
            HideEmaiLogSuccessView();
        }

        /// <summary>
        /// Both loader methods delegate to the add-in's TpControl, so each ShowProgressBar needs a
        /// matching HideProgressBar; the async handlers put that call in finally.
        /// </summary>
        private void ShowProgressBar()
        {
            Globals.ThisAddIn.TpControl.ShowLoader();
        }

        private void HideProgressBar()
        {
            Globals.ThisAddIn.TpControl.HideLoader();
        }

        /// <summary>
        /// Relays the drop with the original sender and drag args, so the receiver can read the
        /// dropped data and the target element.
        /// </summary>
        private async void LoggedEmailDetails_OnFolderDrop(object sender, DragEventArgs e)
        {
            FolderDrop?.Invoke(sender, e);
        }

        /// <summary>
        /// Builds the location tree for a logged mail's root folder. A double click only collapses
        /// the open trees and returns. The locations come from the JSON in LocationPathsString, and
        /// the first entry provides the root's initials and name. semaphoreAcquired makes sure
        /// Release is called only after the wait has succeeded, so a failure earlier on (for
        /// instance an empty list) does not release a slot that was never taken.
        /// </summary>
        private async void LoggedEmailDetails_OnFolderMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            bool semaphoreAcquired = false;
            try
            {
                HideConversationTreeView();
                if (e.ClickCount > 1)
                {
                    return;
                }

                var logRecommendationViewModel = (LoggedEmailViewModel)((sender as RootFolder).DataContext as
                    LoggedEmailDetails).LoggedEmailViewModel;
                var recommendationItem = logRecommendationViewModel.LogSuggestionData;

                var webUrl = recommendationItem.RootFolderPath;
                var loglocationPath = recommendationItem.LoglocationPath;
                var locationPathsString = recommendationItem.LocationPathsString;
                var locations = JsonConvert.DeserializeObject<List<Cytefen.Connect.ViewModel.Location>>(locationPathsString);

                var recommendationsTreeViewModel = new RecommendationsTreeViewModel { Visible = Visibility.Visible };
                logRecommendationViewModel.TreeViewModel = recommendationsTreeViewModel;

                recommendationsTreeViewModel.RootFolderInitials = locations[0].Initials;
                recommendationsTreeViewModel.RootFolderName = locations[0].DisplayName;

                // The wait comes after the view model is attached and the root labels are set, so
                // only filling the folder collection is serialized.
                await SemaphoreSlim.WaitAsync().ConfigureAwait(false);
                semaphoreAcquired = true;

                recommendationsTreeViewModel.FolderCollection = new FolderCollectionViewModel();

                // Each row is 35 units high. For example, with three locations of which the first
                // is RootFolder, two remain after the filter and the height is 35 + 35 * 2 = 105.
                // A single location gives 35 * 2 = 70.
                int heightTreeView = 35;
                if (locations.Count > 1)
                {
                    int marginCount = 45;
                    // The second entry is always retyped as SiteToOpen, so it passes the non-root
                    // filter whatever type it had before.
                    locations[1].Type = LocationType.SiteToOpen;
                    var locationsSite = locations.Where(loc => loc.Type != LocationType.RootFolder).ToList();
                    // The first RootFolder-typed entry becomes every child's ParentSite, or null
                    // when no entry has that type.
                    var parentSite = locations.Where(loc => loc.Type == LocationType.RootFolder).FirstOrDefault();
                    recommendationsTreeViewModel.Height = heightTreeView + (35 * locationsSite.Count);
                    foreach (var loc in locationsSite)
                    {
                        loc.WebUrl = webUrl;
                        loc.ParentSite = parentSite;
                        // Each folder is awaited in turn, so rows are added in location order. The
                        // margin grows by 10 per row (45, 55, 65 and so on), which indents every
                        // level under the previous one.
                        var folderViewModel = await EmailController.GenerateRecommendationsFolderViewDataAsync(loc);
                        folderViewModel.Margin = new Thickness(marginCount, -2, 5, 0);

                        recommendationsTreeViewModel.FolderCollection.Add(folderViewModel);
                        marginCount += 10;
                    }
                }
                else
                {
                    recommendationsTreeViewModel.Height = heightTreeView * 2;
                }

                // Reached only after the tree has been built. Double clicks and failures leave the
                // event unhandled.
                e.Handled = true;
            }
            catch (Exception exception)
            {
                _logger.LogError(exception.ToString(),
                    "Something went wrong in {methodName}",
                    LoggerHelpSingleton.Instance.GetCallingMemberDetails());
            }
            finally
            {
                if (semaphoreAcquired)
                {
                    SemaphoreSlim.Release();
                }
            }
        }

        /// <summary>
        /// The sender's DataContext is itself an element whose DataContext is a TreeViewWindow, and
        /// that window's DataContext is the LoggedEmailViewModel whose tree is collapsed.
        /// </summary>
        private void BtnBackFolderExpanded_Click(object sender, RoutedEventArgs e)
        {
            var folderNameOnlyViewModel =
                (sender as FrameworkElement).DataContext as FrameworkElement;
            var folderEmailDetails = folderNameOnlyViewModel.DataContext as TreeViewWindow;
            var treeViewModel =
                (folderEmailDetails.DataContext as
                    LoggedEmailViewModel).TreeViewModel;
            Dispatcher.Invoke(() => treeViewModel.Visible = Visibility.Collapsed);
        }

        private void BtnTreeViewSync_Click(object sender, RoutedEventArgs e)
        {
            TreeViewUploadButtonClick?.Invoke(sender, e);
        }

        /// <summary>
        /// Two or more clicks go down the recent-folder double-click path, which attaches the
        /// unlogged mail ids when that grid is visible. A single click does nothing here.
        /// </summary>
        private void Folder_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount >= 2)
            {
                UcHideAllAndShowOpenFolderViewFromRecentDoubleClick(sender, e);
            }
        }

        private void TrvItem_Drop(object sender, DragEventArgs e)
        {
            TreeViewDrop?.Invoke(sender, e);
        }

        /// <summary>
        /// Opens the folder's LogLocationPath, encoded, through the shell. The event is marked
        /// handled even when the sender or its DataContext is not of the expected type.
        /// </summary>
        private void Folder_OpenInBrowser_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem menuItem)
            {
                if (menuItem.DataContext is FolderNameMenu folderNameMenu)
                {
                    string link = folderNameMenu.FolderNameDetails.LogLocationPath?.EncodeUrlForSpecialChars();
                    Process.Start(new ProcessStartInfo(link));
                }
            }

            e.Handled = true;
        }

        private void Folder_Open_Click(object sender, RoutedEventArgs e)
        {
            UcHideAllAndShowOpenFolderViewFromRecent(sender, e);
        }

        /// <summary>
        /// Places an HTML anchor on the clipboard whose href is the encoded path and whose text is
        /// the raw path, and passes the raw path as the second argument.
        /// </summary>
        private void Folder_Copy_Click(object sender, RoutedEventArgs e)
        {
            string link = (
                (sender as MenuItem).DataContext as FolderNameMenu).FolderNameDetails.LogLocationPath;

            string description = link;

            ClipboardHelper.CopyToClipboard(
                "<a href=\"" + link.EncodeUrlForSpecialChars() + "\">" + description + "</a>", link);
        }

        /// <summary>
        /// The pin state is read from the menu item's header text against the localized Pin and
        /// Unpin strings, so a header matching neither does nothing except raise
        /// PinnedOrUnpinnedEvent. The semaphore is taken as the first step in the try and released
        /// in finally.
        /// </summary>
        private async void Folder_Pinned_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                await SemaphoreSlimPin.WaitAsync().ConfigureAwait(false);
                MenuItem pinMenuItem = (MenuItem)sender;

                if (pinMenuItem.Header.ToString() == CytefenResource.Pin)
                {
                    // If header is PIN
                    var pinnedFolderData = (((FolderNameMenu)pinMenuItem.DataContext).FolderNameDetails.PinnedFolderData);

                    // A new PinnedFolderData with copied fields is passed, so changes made through
                    // the dialog do not reach the menu's own object. The header becomes Unpin only
                    // when the dialog runs the callback.
                    EmailController.ShowPinRenameDialog(new PinnedFolderData()
                    {
                        FolderName = pinnedFolderData.FolderName,
                        ClientId = pinnedFolderData.ClientId,
                        Location = pinnedFolderData.Location,
                        ParentLocation = pinnedFolderData.ParentLocation,
                        Rowkey = pinnedFolderData.Rowkey,
                        UserId = pinnedFolderData.UserId,
                        WebUrl = pinnedFolderData.WebUrl
                    }, true, false, () =>
                    {
                        pinMenuItem.Header = CytefenResource.Unpin;
                    });
                }
                else if (pinMenuItem.Header.ToString() == CytefenResource.Unpin)
                {
                    // If header is UNPIN
                    var pinnedFolderData = (((FolderNameMenu)pinMenuItem.DataContext).FolderNameDetails.PinnedFolderData);
                    // The folder is deleted by its Rowkey first, then the quick-access cache is
                    // cleared, and only after that is the header set back to Pin on the UI thread.
                    await RemovePinFolderAsync(pinnedFolderData.Rowkey).ConfigureAwait(false);
                    QuickAccessCacheClearEvent?.Invoke(this, e);
                    Dispatcher.Invoke(() => pinMenuItem.Header = CytefenResource.Pin);
                }

                PinnedOrUnpinnedEvent?.Invoke(sender, e);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.ToString(), "Something went wrong in {methodName}", LoggerHelpSingleton.Instance.GetCallingMemberDetails());
            }
            finally
            {
                SemaphoreSlimPin.Release();
            }
        }

        /// <summary>
        /// Saves the pinned folder and returns the RowKey taken from the response's Result.
        /// </summary>
        private async Task<string> PinFolderAsync(PinnedFolderData pinnedFolderData)
        {
            var response = await EmailController.SavePinnedFolderAsync(pinnedFolderData);
            return response.Result.RowKey;
        }

        private async Task RemovePinFolderAsync(string rowKey)
        {
            await EmailController.DeletePinnedFolderAsync(rowKey);
        }

        private void btnAboutToExpireNotificationClose_Click(object sender, RoutedEventArgs e)
        {
            Globals.ThisAddIn.TpControl.HideExpiryBar();
        }

        /// <summary>
        /// The pane is widened to its fully expanded width on the UI thread before the owner is
        /// asked to open the folder view, so that view opens into the wide pane.
        /// </summary>
        private void Open_Click(object sender, RoutedEventArgs e)
        {
            Dispatcher?.Invoke(() =>
            {
                Globals.ThisAddIn.TpControl.Width = SizeController.GetCompletelyExpandedTaskPaneWidth();
            });
            HideAllAndShowOpenFolderView(e);
        }

        /// <summary>
        /// Copies the logged mail's own container Location, not a folder menu's path, using the
        /// same anchor-plus-plain-text format as Folder_Copy_Click.
        /// </summary>
        private void CopyFolderPath_Click(object sender, RoutedEventArgs e)
        {
            string link = (
                (LoggedEmailViewModel)((sender as MenuItem).DataContext as LoggedEmailDetails).LoggedEmailViewModel).EmailDataContainer
                    .Location;
            string description = link;

            ClipboardHelper.CopyToClipboard(
                "<a href=\"" + link.EncodeUrlForSpecialChars() + "\">" + description + "</a>", link);
        }

        protected void HideAllAndShowOpenFolderView(EventArgs e)
        {
            HideAllAndShowOpenFolderViewEvent?.Invoke(this, e);
        }

        /// <summary>
        /// Collapses only the message notification grid; the other bars are left as they are.
        /// </summary>
        private void BtnMessageNotificationParentClose_Click(object sender, RoutedEventArgs e)
        {
            GrdMessageNotificationParent.Visibility = Visibility.Collapsed;
        }
    }
}
