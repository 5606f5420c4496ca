using System;
using System.Windows.Threading;
using AddinExpress.OL;
using Cytefen.Connect.LoggerHelp;
using Cytefen.Connect.Lormenex.Logging;
using Cytefen.Connect.ViewModel;
using Microsoft.Office.Interop.Outlook;

namespace Cytefen.Connect.Outlook.VSTOAddIn
{
    /// <summary>
    /// Construction of the task pane: the WinForms designer part (InitializeComponent), the WPF
    /// MainWindow hosted in an ElementHost (InitializePanels), the pane's own state, and the
    /// subscriptions that join the views, the add-in and the Outlook explorer to the pane's handlers.
    /// </summary>
    public partial class CytefenAdxOlForm
    {
        /// <summary>
        /// Created by the forms manager (ADXOlFormsCollectionItem of ThisAddIn) for each explorer.
        /// </summary>
        public CytefenAdxOlForm()
        {
            _logger = SerilogLogger.CreateLogger<CytefenAdxOlForm>();
            _localFileLogger ??= FileLoggerCreator.CreateFileLogger<CytefenAdxOlForm>();
            // The pane is laid out for 96 DPI; the DPI handler scales from there.
            _initialScalingErrorOffset = 1.0;
            // File entries of the open-folder lists are "relative path|absolute url".
            _splitChar = '|';
            _saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            _timer = new DispatcherTimer();
            _unloggedMailNotificationtimer = new DispatcherTimer();
            _mailStatusTextTimer = new DispatcherTimer();
            _showExpiryBarTimer = new DispatcherTimer();
            _hideLoaderTimer = new DispatcherTimer();
            NavigateQuickAccessViewModel = new NavigateQuickAccessViewModel();
            ListUnloggedMaildIds = new System.Collections.Generic.List<string>();

            InitializeComponent();
            InitializePanels();

            ObjMainWindow = mainWindow;
            ObjSideBar = sidebar;
            ObjBottomBar = bottombar;
            LoaderViewModel = new LoaderViewModel();
            mainWindow.LoaderViewModel = LoaderViewModel;
            // The side bar's and bottom bar's badges: unlogged mails and the log history's sync errors.
            sidebar.LogNotificationViewModel = bottombar.LogNotificationViewModel = LogNotificationViewModel;
            sidebar.SyncErrorNotificationViewModel = bottombar.SyncErrorNotificationViewModel = SyncErrorNotificationViewModel;

            AttachHandlers();
        }

        private void AttachHandlers()
        {
            // The form itself
            Activated += CytefenAdxOlForm_Activated;
            ADXDPIChanged += ADXPowerPointTaskPane1_ADXDPIChanged;

            // The add-in: connectivity and licence state
            ThisAddIn thisAddIn = Globals.ThisAddIn;
            if (thisAddIn != null)
            {
                thisAddIn.InternetConnectedEvent += thisAddIn_InternetConnectedEvent;
                thisAddIn.InternetDisConnectedEvent += thisAddIn_InternetDisConnectedEvent;
                thisAddIn.InValidLicenseEvent += thisAddIn_InvalidLicenseEvent;
                thisAddIn.ValidLicenseEvent += thisAddIn_ValidLicenseEvent;

                // The explorer: the selected mail's log status, suggestions and conversation
                if (thisAddIn.CurrentExplorer is ExplorerEvents_10_Event explorerEvents)
                {
                    explorerEvents.SelectionChange += CurrentExplorer_SelectionChangeEvent;
                }
            }

            // Side bar (collapsed pane)
            sidebar.ExpandTaskPaneEvent += ExpandTaskPane;
            // Every side bar button raises ExpandTaskPaneEvent; btnHome_Click opens the section it named in
            // ExpandEventSourceProperty (home, notifications, synced mail, sync error, history, settings, contacts, expand).
            sidebar.ExpandTaskPaneEvent += btnHome_Click;
            sidebar.ShowSearchPaneEvent += ShowSearchTaskPane;
            sidebar.LoadHistoryEvent += LoadHistoryPane;
            sidebar.LoadSettingsEvent += LoadSettingPane;
            sidebar.LoadContactsEvent += LoadContactPane;
            sidebar.ShowContactPaneEvent += ShowContactTaskPane;
            sidebar.NavigateEvent += Sidebar_NavigateEvent;

            // Bottom bar (expanded pane)
            bottombar.ShowHomeScreenEvent += ShowHomeScreen;
            bottombar.LoadUnloggedEmailEvent += LoadUnloggedEmail;
            bottombar.LoadSettingsEvent += LoadSettingPane;
            bottombar.LoadHistoryEvent += LoadHistoryPane;
            bottombar.LoadContactsEvent += LoadContactPane;

            // Home: selected mail, suggestions, notifications, quick access, metadata
            TopBarAndContainer container = mainWindow.ucContainer;
            container.CollapseTaskPaneEvent += CollapseTaskPane;
            container.LoggedNotificationMessageEvent += ShowLoggedNotification;
            container.ucNotificatonPanel.LoggedNotificationMessageEvent += ShowLoggedNotification;
            container.LoggedFailureNotificationMessageEvent += ShowFailureLoggedNotification;
            container.MetadataClickEvent += UcContainer_MetadataClickEvent;
            container.ShowHomeButtonBorderEvent += Invoke_ShowHomeButtonBorderEvent;
            container.EditMetadataBackButtonEvent += UcContainer_EditMetadataBackButtonEvent;
            container.NotificationEmailClickEvent += UcContainer_NotificationEmailClickEvent;
            container.NotificationIconHighlightEvent += NotificationIconHighlight;
            container.NotificationEmailDeselectedEvent += UcContainer_NotificationEmailDeselectedEvent;
            container.UcHideAllAndShowOpenFolderViewEvent += UcContainer_HideAllAndShowOpenFolderView;
            container.HideAllAndShowOpenFolderViewEvent += UcContainer_HideAllAndShowOpenFolderViewFromNavButton;
            container.UcNavigateFromHomeSearchEvent += UcContainer_NavigateFromHomeSearch;
            container.UcHideAllAndShowOpenFolderViewEventFromPinned += UcContainer_HideAllAndShowOpenFolderViewFromPinned;
            container.UcHideAllAndShowOpenFolderViewEventFromRecent += UcContainer_HideAllAndShowOpenFolderViewFromRecent;
            container.UcHideAllAndShowOpenFolderViewEventFromPinnedDoubleClick += UcContainer_HideAllAndShowOpenFolderViewFromPinnedDoubleClick;
            container.UcHideAllAndShowOpenFolderViewEventFromRecentDoubleClick += UcContainer_HideAllAndShowOpenFolderViewFromRecentDoubleClick;
            container.UcHideAllAndShowOpenFolderViewFromCompanyLinkDoubleClick += UcContainer_HideAllAndShowOpenFolderViewFromCompanyLinkDoubleClick;
            container.UcHideAllAndShowOpenFolderViewFromMyLinkDoubleClick += UcContainer_HideAllAndShowOpenFolderViewFromMyLinkDoubleClick;
            container.UcHideAllAndShowOpenFolderViewEventFromTeamsClick += UcContainer_HideAllAndShowOpenFolderViewFromTeamsClick;
            container.UcHideAllAndShowOpenFolderViewEventFromStackPanel += UcContainer_HideAllAndShowOpenFolderViewFromStackPanel;
            container.UcHideAllAndShowOpenLibraryViewEvent += UcContainer_HideAllAndShowOpenLibraryView;
            container.UcHideAllAndShowOpenSiteViewEvent += UcContainer_HideAllAndShowOpenSiteView;
            container.LoadUnloggedEmailEvent += LoadUnloggedEmail;
            container.MetadataUpdateSuccessEvent += UcContainer_MetadataUpdateSuccessEvent;
            container.MetadataUpdateFailureEvent += UcContainer_MetadataUpdateFailureEvent;
            container.QuickAccessRecentFolderDropEvent += UcContainer_QuickAccessRecentFolderDropEvent;
            container.QuickAccessMostUseFolderDropEvent += UcContainer_QuickAccessMostUseFolderDropEvent;
            container.QuickAccessPinnedFolderDropEvent += UcQuickAccess_QuickAccessFolderDropEvent;
            container.NavigateEvent += UcContainer_NavigateEvent;
            container.LogHistoryCacheClearEvent += UcHistory_LogHistoryCacheClearEvent;
            container.QuickAccessCacheClearEvent += UcQuickAccess_QuickAccessCacheClearEvent;
            container.MultipleMailUploadEvent += UcContainer_MultipleMailUploadEvent;
            container.MultipleMailUploadEventFromSearch += UcContainer_MultipleMailUploadEventFromSearch;
            container.PinnedOrUnpinnedEvent += UcContainer_PinnedOrUnpinnedEvent;
            container.RefreshHomeScreenEvent += UcContainer_RefreshHomeScreenEvent;
            // Drops of a mail on a logged mail's root folder (LoggedEmailDetails) ...
            container.FolderDrop += GrdRecommendedFolderDrop_OnDrop;
            // ... and on a suggested folder of the recommendations tree, or its upload button.
            container.TreeViewDrop += (sender, e) => GrdRecommendedFolderDrop_OnDrop(sender, (EventArgs)e);
            container.TreeViewUploadButtonClick += (sender, e) => GrdRecommendedFolderDrop_OnDrop(sender, (EventArgs)e);

            // Open folder / navigate view
            OpenFolder openFolder = mainWindow.ucOpenFolder;
            openFolder.BackButtonClickEvent += UcOpen_BackButtonClicked;
            openFolder.HomeSinglePaneEvent += HomeSingleTaskPane;
            openFolder.SearchSinglePaneEvent += SearchSingleTaskPane;
            openFolder.LogHistoryCacheClearEvent += UcHistory_LogHistoryCacheClearEvent;
            openFolder.NavigateQuickAccessEvent += NavigateQuickAccessClickedAsync;
            openFolder.FavouritesEvent += FavouritesClicked;
            openFolder.RecentAndMostUsedEvent += RecentAndMostUsedClicked;
            openFolder.CompanyLinkEvent += CompanyLinkEventClicked;
            openFolder.TeamsEvent += TeamsEventClicked;
            openFolder.ShowFolderOpenDoubleClickEvent += ShowOpenFolderViewFromNavigateFolderDoubleClick;
            openFolder.ShowFolderOpenCompanyLinkDoubleClickEvent += ShowOpenFolderViewCompanyLinkFromNavigateFolderDoubleClick;
            openFolder.ShowFolderOpenMyLinkDoubleClickEvent += ShowOpenFolderViewMyLinkFromNavigateFolderDoubleClick;
            openFolder.ShowFolderOpenTeamsDoubleClickEvent += ShowOpenFolderViewTeamsFromNavigateFolderDoubleClick;
            openFolder.ShowFavFolderOpenDoubleClickEvent += ShowOpenFolderViewFromNavigateFavFolderDoubleClick;
            openFolder.NavigateFolderViewButtonBackClickEvent += NavigateFolderViewButtonBackEventClick;
            openFolder.SuccessMessageEvent += UcOpenFolder_ShowLoggedMessage;
            openFolder.FailureMessageEvent += UcOpenFolder_FailureLoggedMessage;
            openFolder.QuickAccessFolderDropEvent += UcQuickAccess_QuickAccessFolderDropEvent;
            openFolder.QuickAccessCacheClearEvent += UcQuickAccess_QuickAccessCacheClearEvent;
            openFolder.CopyActionEvent += CopyActionClick;
            openFolder.DownloadActionEvent += DownloadActionClick;
            openFolder.OpenActionEvent += OpenActionClick;
            openFolder.SelectNotificationBottomBarEvent += NotificationIconHighlight;

            // Settings
            mainWindow.ucSetting.CollapseTaskPaneEvent += CollapseSettingsTaskPane;
            mainWindow.ucSetting.SettingsChangedEvent += UcSetting_SettingsChangedEvent;
            mainWindow.ucSetting.QuickAccessCacheClearEvent += UcQuickAccess_QuickAccessCacheClearEvent;

            // Contacts
            mainWindow.ucContactContainer.CollapseContactTaskPaneEvent += CollapseContactTaskPane;
            mainWindow.ucContactContainer.ContactToastNotificationEvent += UcContact_ToastNotificationEvent;
            mainWindow.ucContactContainer.DownloadContactFileActionEvent += DownloadAction;

            // Log history: its title bar collapses the pane; a logged mail opens the open-folder view.
            mainWindow.ucHistory.CollapseTaskPaneEvent += CollapseLogHistoryTaskPane;
            mainWindow.ucHistory.HideAllAndShowOpenFolderViewEvent += UcContainer_HideAllAndShowOpenFolderViewFromLogHistory;

            // Handlers of the pieces that no built view raises an event for, so they stay unattached:
            // - item templates that hand the clicked element a view model two DataContexts up (MainWindow_LinksOpenNav,
            //   MainWindow_UcOpenFolderNavButtonProcessClickFired, MainWindow_UcOpenFolderProcessClickShortcutFired,
            //   CytefenAdxOlForm_LoadEvent, CytefenAdxOlForm_OpenMemberTeamsFolder, SuggestedFolderTeamsImageclk): the
            //   open-folder view's lists have no such templates; its buttons raise NavigateQuickAccessEvent, TeamsEvent... above.
            // - views and elements found nowhere: the all-companies correspondence view, OpenNavButtonArgs/QuickAccessFolderEventArgs
            //   senders, TvSearchView, LstTeamsView, btnOpenFolderTasks, BtnChangeLocation, a home quick-access button, the category panel, the recent
            //   file-name link, the advanced company-link menu, the selected-files menus, the accordion (CytefenAccordion),
            //   the Lormenex import event, the search-view-model and FolderName item lists (ListBoxItem*_PreviewMouseUp),
            //   Location menus (CytefenAdxOlForm_HistoryClickEvent, OpenFolderLoadEvent), the unlogged-count event.
            // - the metadata editor opened from the log history (UcContainer_EditMetadataLogHistoryBackButtonEvent,
            //   UcContainer_MetadataUpdateLogHistorySuccessEvent): it is opened only from the home screen's logged mail.
            // - ShowContact*Notification(object, EventArgs): ContactContainer toasts the add-contact window's events itself and
            //   ContactsController calls the overloads without arguments.
        }
    }
}
