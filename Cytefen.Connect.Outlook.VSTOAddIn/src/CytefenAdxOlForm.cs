using System;
using System.ComponentModel;
using System.Windows.Threading;
using AddinExpress.OL;
using Cytefen.Connect.ViewModel;
using System.Windows.Forms.Integration;
using System.Windows.Forms;
using System.Drawing;
using Cytefen.Connect.Common;
using System.Threading;
using System.Threading.Tasks;
using Cytefen.Connect.Outlook.VSTOAddIn.Controller;
using Cytefen.Connect.Outlook.VSTOAddIn.Common;
using Cytefen.Connect.Controllers;
using System.Xml.XPath;
using Microsoft.VisualStudio.Threading;
using Cytefen.Connect.Outlook.VSTOAddIn.ADXTools;
using Cytefen.UrlUtilities;
using Microsoft.Extensions.Logging;
using Cytefen.Connect.WpfControls;
using System.Xml.Linq;
using Microsoft.Toolkit.Diagnostics;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Windows;
using Cytefen.Connect.OutlookEmailParser;
using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel;
using Cytefen.Connect.WpfControls.Settings.Case;
using Cytefen.Connect.WpfControls.Settings.CompanyLinks;
using Cytefen.Connect.WpfControls.Settings.MyLinks;
using JetBrains.Annotations;
using Telerik.Windows.Controls.GridView;
using Cytefen.Connect.Context;
using ViewModel = Cytefen.Connect.ViewModel;
using WpfWindow = System.Windows.Window;
using Microsoft.Extensions.Logging.Abstractions;

namespace Cytefen.Connect.Outlook.VSTOAddIn
{
    public partial class CytefenAdxOlForm : ADXOlForm
    {
        #region Private Variables

        private bool _isLoggedIn;

        private readonly Microsoft.Extensions.Logging.ILogger _logger;

        private readonly double _initialScalingErrorOffset;

        private CancellationTokenSource _selectedEmailTokenSource;

        private static Microsoft.Extensions.Logging.ILogger _localFileLogger;

        private bool _isFormActivated;

        private bool _isSuperLoading;

        #endregion

        #region Private Components

        private System.ComponentModel.IContainer components;

        private ElementHost mainWindowElementHost;

        private MainWindow mainWindow;

        private SideBar sidebar;

        private BottomBar bottombar;

        #endregion

        #region Public Properties

        public MainWindow ObjMainWindow { get; private set; }

        private SideBar ObjSideBar { get; }

        private BottomBar ObjBottomBar { get; set; }

        public string ExpandEventSourceProperty { get; set; }

        public List<string> ListUnloggedMaildIds { get; set; }

        
        /// <summary>
        /// Throws instead of returning null, so callers can rely on a non-null view model.
        /// </summary>
        [NotNull]
        public SyncErrorNotificationViewModel SyncErrorNotificationViewModel => 
            ObjMainWindow.ucContainer.ucNotificatonPanel.SyncErrorNotificationViewModel 
            ?? throw new ArgumentNullException(nameof(SyncErrorNotificationViewModel));

        public System.Collections.ObjectModel.ObservableCollection<LoggedEmailViewModel> LoggedEmailViewModel => 
            ObjMainWindow.ucContainer.ucNotificatonPanel.LoggedEmailViewModel;

        public System.Collections.ObjectModel.ObservableCollection<LoggedEmailViewModel> LoggedSuccessEmailViewModel
        {
            get => ObjMainWindow.ucContainer.ucNotificatonPanel.LoggedSuccessEmailViewModel;
            set => ObjMainWindow.ucContainer.ucNotificatonPanel.LoggedSuccessEmailViewModel = value;
        }

        public ConversationHeaderViewModel ConversationHeaderViewModel => ObjMainWindow.ucContainer.ConversationHeaderViewModel;

        [NotNull] private NavigateQuickAccessViewModel NavigateQuickAccessViewModel { get; }

        /// <summary>
        /// Throws instead of returning null, so callers can rely on a non-null view model.
        /// </summary>
        [NotNull] public SyncErrorNotificationViewModel LogNotificationViewModel =>
            ObjMainWindow.ucContainer.ucNotificatonPanel.LogSyncErrorNotificationViewModel ?? 
            throw new ArgumentNullException(nameof(LogNotificationViewModel));

        /// <summary>
        /// Throws instead of returning null, so callers can rely on a non-null view model.
        /// </summary>
        [NotNull]
        public SettingsToolTipViewModel SettingsToolTipViewModel => 
            ObjMainWindow.ucSetting.SettingsToolTipViewModel ?? 
            throw new ArgumentNullException(nameof(SettingsToolTipViewModel));

        public LoaderViewModel LoaderViewModel { get; set; }

        public Cytefen.Connect.Outlook.VSTOAddIn.ViewModel.CompanyLinks.CompanyLinksSettingsObject CompanyLinksSettingsObject => ObjMainWindow.ucSetting.CompanyLinksSettingsObject;
        private QuickAccessSettingsObject QuickAccessSettingsObject => ObjMainWindow.ucSetting.QuckAccessSettingsObject;
        /// <summary>
        /// Read through the global task pane instance, not through this form's own settings
        /// control.
        /// </summary>
        private IMyLinkList MyLinks => Globals.ThisAddIn.TpControl.QuickAccessSettingsObject.MyLinks;
        public ICaseBucketList CaseBucketListObject
        {
            get => Globals.ThisAddIn.CaseBucketListObject;
            set => Globals.ThisAddIn.CaseBucketListObject = value;
        }

        private readonly DispatcherTimer _timer,
            _unloggedMailNotificationtimer,
            _mailStatusTextTimer,
            _showExpiryBarTimer,
            _hideLoaderTimer;

        private readonly System.Windows.Forms.SaveFileDialog _saveFileDialog;

        private string _previouslySelectedMailId;

        private readonly char _splitChar;
        #endregion

        # region Private Methods

        private void CytefenAdxOlForm_Activated(object sender, EventArgs e)
        {
            // Runs once per form instance: the first activation collapses the pane, and later
            // activations keep whatever width the user chose.
            if (_isFormActivated)
            {
                return;
            }

            Invoke(new Action(() =>
            {
                Width = SizeController.GeCollapsedTaskPaneWidth();
            }));

            _isFormActivated = true;
        }

        private void UcContainer_PinnedOrUnpinnedEvent(object sender, EventArgs e)
        {
        }

        private async void ExpandTaskPane(object sender, EventArgs e)
        {
            try
            {
#if OLDER_VERSION // left out of the build: the inspector-window branch; this pane lives only in explorers, and ImpliedFormKeyType, ThisAddIn.Context, LogAppointmentController, IsInspector and EmailController.EmailSentAsync exist nowhere
                if (IsInspector())
                {
                    ShowProgressBar();

                    ImpliedFormKeyType type = Globals.ThisAddIn.Context.ActiveFormKeyType;

                    // A read form with no e-mail, or with an unread one, stops here without
                    // parsing. The progress bar shown above is not hidden on this path.
                    if (type == ImpliedFormKeyType.WindowFormRead && (Globals.ThisAddIn.Context.ActiveFormEmail == null || Globals.ThisAddIn.Context.ActiveFormEmail.IsMarkedAsUnRead))
                    {
                        return;
                    }

                    if (type == ImpliedFormKeyType.WindowFormOpen || type == ImpliedFormKeyType.WindowFormRead)
                    {
                        // Cancels work for the previously selected e-mail so its results do not
                        // land on the newly opened item. Null on the first call, hence the
                        // conditional access.
                        _selectedEmailTokenSource?.Cancel();

                        // Parsing starts before any earlier result is stored; the token source is
                        // assigned later from a pool thread, so _selectedEmailTokenSource can
                        // still hold the cancelled source until that task finishes.
                        var tokenSourceTask = Globals.ThisAddIn.LogAppointmentController.RecognizeAndParseEmailAsync(Globals.ThisAddIn.Context.ActiveFormItem);
                        
                        // ReSharper disable once CSharpWarnings::CS4014
                        Task.Run(async () => _selectedEmailTokenSource = await tokenSourceTask.ConfigureAwait(false));
                        
                        if (type == ImpliedFormKeyType.WindowFormOpen)
                        {
                            // Fire-and-forget: the sent notification runs on a pool thread and its
                            // failures are not observed here.
                            Task.Run(async () => await EmailController.EmailSentAsync(Globals.ThisAddIn.Context.ActiveFormEmail).ConfigureAwait(false)).Forget();
                        }
                    }
                    else
                    {
                        HideHomeControlsRegion();
                    }
                }
                else
#endif
                {
                    Trace.Instance.InitialiseTrace();

                    Properties.Settings properties = Properties.Settings.Default;
                    Guard.IsNotNull(properties, nameof(Properties.Settings.Default));

                    // Zero means no width was ever saved, so the small preset is used; any other
                    // value restores the pane to its saved width.
                    int width = properties.PreviousTaskPaneWidth;

                    if (width == 0)
                    {
                        SizeController.ChangeTaskpaneSize(SizeController.Size.Small);
                    }
                    else
                    {
                        Globals.ThisAddIn.TpControl.Width = width;
                    }
                }
            }
            catch (Exception exception)
            {
                _logger.LogError(exception, $"Error occured when expanding task pane for user {CytefenConnectContext.Instance.UserEmailId}");
            }
        }

        private void SelectPreviousSelectedBottomBarButton()
        {
            // Clears first so only the restored button ends up highlighted.
            BottomBarClearSelection();

            switch (Globals.ThisAddIn.PreviousBottomBarButtonSelection)
            {
                case "home":
                    BottomBarSelectHome();
                    ShowHomeScreen();
                    break;

                case "notification":
                    BottomBarSelectNotification();
                    break;

                case "history":
                    BottomBarSelectHistory();
                    break;

                case "contact":
                    BottomBarSelectContact();
                    break;

                case "setting":
                    BottomBarSelectSettings();
                    break;

                // Search and navigate restore only the Home button highlight without switching
                // screens; Home and unknown values also show the home screen.
                case "search":
                    BottomBarSelectHome();
                    break;

                case "navigate":
                    BottomBarSelectHome();
                    break;

                default:
                    BottomBarSelectHome();
                    ShowHomeScreen();
                    break;
            }
        }

        private async void ShowSearchTaskPane(object sender, EventArgs e)
        {
            ShowProgressBar();

            try
            {
                // Leaving settings makes the main container visible again; otherwise the search
                // view would open with no host visible.
                if (mainWindow.ucSetting.Visibility == System.Windows.Visibility.Visible)
                {
                    HideSettingPane();
                    mainWindow.ucContainer.Visibility = System.Windows.Visibility.Visible;
                }

                mainWindow.ucContactContainer.Visibility = System.Windows.Visibility.Collapsed;
                mainWindow.ucHistory.Visibility = System.Windows.Visibility.Collapsed;
                
                BottomBarClearSelection();

                // The search term is read before HideAllScreens and written back afterwards, so
                // hiding and showing screens does not lose what was typed.
                string searchString = Globals.ThisAddIn.TpControl.mainWindow.ucOpenFolder.SearchTermTextBox.Text;

                HideAllScreens();
                ShowBottomBar();
                mainWindow.ucOpenFolder.Visibility = System.Windows.Visibility.Visible;

                mainWindow.ucOpenFolder.SearchTermTextBox.Text = searchString;

                // With a term present the search runs at once; an empty term only widens the pane
                // to double width for browsing.
                if (!string.IsNullOrEmpty(searchString))
                {
                    await mainWindow.ucOpenFolder.Instance_DisplaySearchResultAsync(this, EventArgs.Empty).ConfigureAwait(false);
                }
                else
                {
                    Invoke(new Action(() =>
                    {
                        Globals.ThisAddIn.TpControl.Width = SizeController.GetDoubleTaskPaneWidth();
                    }));
                }
            }
            finally
            {
                HideProgressBar();
            }
        }

        private void ShowContactTaskPane(object sender, EventArgs e)
        {
            Invoke(new Action(() =>
            {
                Globals.ThisAddIn.TpControl.Width = SizeController.GetCompletelyExpandedTaskPaneWidth();
            }));

            mainWindow.MainContent.Visibility = System.Windows.Visibility.Visible;
            mainWindow.ucContainer.Visibility = System.Windows.Visibility.Collapsed;
            mainWindow.ucContactContainer.Visibility = System.Windows.Visibility.Visible;

            ShowBottomBar();
            HideBottomBarMessages();
            HideSideBar();
        }

        private void CollapseTaskPane(object sender, EventArgs e)
        {
            mainWindow.MainContent.Visibility = System.Windows.Visibility.Collapsed;
            mainWindow.ucContainer.Visibility = System.Windows.Visibility.Collapsed;
            HideBottomBar();
            ShowSideBar();
        }

        private void HomeSingleTaskPane(object sender, EventArgs e)
        {
            ShowHomeScreen();
        }

        private void SearchSingleTaskPane(object sender, EventArgs e)
        {
            Invoke(new Action(() =>
            {
                Globals.ThisAddIn.TpControl.Width = SizeController.GetExpandedTaskPaneWidth();
            }));

            BottomBarClearSelection();

            string searchString = Globals.ThisAddIn.TpControl.mainWindow.ucOpenFolder.SearchTermTextBox.Text;

            HideAllScreens();
            ShowBottomBar();
            // Called without awaiting (async void); the grid search text is set while the search
            // may still be running.
            ShowSearchTaskPane(sender, e);
#if OLDER_VERSION // left out of the build: the search grid panel of an older home screen (ucRGVSearch) exists nowhere
            Globals.ThisAddIn.TpControl.mainWindow.ucContainer.ucRGVSearch.grdSearchBox.SearchTermText = searchString;
#endif
            HideBottomBarMessages();
        }

        private async void UcSetting_SettingsChangedEvent(object sender, EventArgs e)
        {
            await mainWindow.ucContainer.ucRecommendation.RefreshRecommendationsSettingsAsync().ConfigureAwait(false);
        }

        private async void UcHistory_LogHistoryCacheClearEvent(object sender, EventArgs e)
        {
            await EmailController.RefreshLogHistoryAsync().ConfigureAwait(false);
        }

        private async void UcQuickAccess_QuickAccessCacheClearEvent(object sender, EventArgs e)
        {
            await mainWindow.ucContainer.ucQuickAccess.ClearPinnedCacheAndReload();
        }

        /// <summary>
        /// sender must be ThisAddIn, or the cast throws.
        /// </summary>
        private void thisAddIn_InternetConnectedEvent(object sender, EventArgs e)
        {
            ((ThisAddIn)sender).IsOfflineTriggered = false;
            mainWindow.ucSetting.OfflineCtr.OnLineMode();
            mainWindow.ucContactContainer.OfflineCtr.OnLineMode();
            mainWindow.ucContainer.OfflineCtr.OnLineMode();
            mainWindow.ucHistory.OfflineCtr.OnLineMode();
            mainWindow.ucOpenFolder.OfflineCtr.OnLineMode();
        }

        private void thisAddIn_InternetDisConnectedEvent(object sender, EventArgs e)
        {
            SetValidLicenseMode(sender);
        }

        /// <summary>
        /// Despite the name, this puts every view into offline mode and marks the add-in offline;
        /// sender must be ThisAddIn.
        /// </summary>
        private void SetValidLicenseMode(object sender)
        {
            ((ThisAddIn)sender).IsOfflineTriggered = true;
            mainWindow.ucSetting.OfflineCtr.OffLineMode();
            mainWindow.ucContactContainer.OfflineCtr.OffLineMode();
            mainWindow.ucContainer.OfflineCtr.OffLineMode();
            mainWindow.ucHistory.OfflineCtr.OffLineMode();
            mainWindow.ucOpenFolder.OfflineCtr.OffLineMode();
        }

        private void thisAddIn_InvalidLicenseEvent(object sender, InvalidLicenseEventArgs e)
        {
            SetToInvalidLicenseMode(e.Message1, e.Message2);
        }

        /// <summary>
        /// Every view shows the two licence messages, and the navigate button is disabled on the
        /// WPF dispatcher until a valid-licence event enables it again.
        /// </summary>
        private void SetToInvalidLicenseMode(string message1, string message2)
        {
            mainWindow.ucSetting.OfflineCtr.InvalidLicenseMode(message1, message2);
            mainWindow.ucContactContainer.OfflineCtr.InvalidLicenseMode(message1, message2);
            mainWindow.ucContainer.OfflineCtr.InvalidLicenseMode(message1, message2);
            mainWindow.ucHistory.OfflineCtr.InvalidLicenseMode(message1, message2);
            mainWindow.ucOpenFolder.OfflineCtr.InvalidLicenseMode(message1, message2);

            // With no current dispatcher the button state is not changed.
            ConnectWpfAppTools.GetCurrentDispatcher()?.Invoke(() =>
            {
                mainWindow.ucSideBar.btnSideBarNavigate.IsEnabled = false;
            });
        }

        private void thisAddIn_ValidLicenseEvent(object sender, EventArgs e)
        {
            mainWindow.ucSetting.OfflineCtr.ValidLicenseMode();
            mainWindow.ucContactContainer.OfflineCtr.ValidLicenseMode();
            mainWindow.ucContainer.OfflineCtr.ValidLicenseMode();
            mainWindow.ucHistory.OfflineCtr.ValidLicenseMode();
            mainWindow.ucOpenFolder.OfflineCtr.ValidLicenseMode();

            ConnectWpfAppTools.GetCurrentDispatcher()?.Invoke(() =>
            {
                mainWindow.ucSideBar.btnSideBarNavigate.IsEnabled = true;
            });
        }

        private void CollapseContactTaskPane(object sender, EventArgs e)
        {
            mainWindow.MainContent.Visibility = System.Windows.Visibility.Collapsed;
            mainWindow.ucContactContainer.Visibility = System.Windows.Visibility.Collapsed;
            HideBottomBar();
            ShowSideBar();
        }
        
        private void CollapseLogHistoryTaskPane(object sender, EventArgs e)
        {
            mainWindow.MainContent.Visibility = System.Windows.Visibility.Collapsed;
            HideLogHistoryView();
            HideBottomBar();
            ShowSideBar();
        }
        
        private void CollapseSettingsTaskPane(object sender, EventArgs e)
        {
            mainWindow.MainContent.Visibility = System.Windows.Visibility.Collapsed;
            mainWindow.ucSetting.Visibility = System.Windows.Visibility.Collapsed;
            HideBottomBar();
            ShowSideBar();
        }

        private void HideSideBar()
        {
            Invoke(new Action(() =>
            {
                sidebar.Visibility = System.Windows.Visibility.Collapsed;
                sidebar.grdSideBar.Visibility = System.Windows.Visibility.Collapsed;
            }));
        }

        private void ShowSideBar()
        {
            Invoke(new Action(() =>
            {
                Globals.ThisAddIn.TpControl.ShowFormThreadSafe();
                mainWindow.MainContent.Visibility = System.Windows.Visibility.Visible;
                sidebar.Visibility = System.Windows.Visibility.Visible;
                sidebar.grdSideBar.Visibility = System.Windows.Visibility.Visible;
            }));

            // Details are reloaded only once an e-mail parse has produced a token source; before
            // that the side bar shows without them.
            if (_selectedEmailTokenSource != null)
            {
                LoadSelectedEmailDetails(_selectedEmailTokenSource.Token);
            }
        }

        public void HideBrowserShowSideBar()
        {
            try
            {
                this.InvokeIfRequired(new Action(() =>
                {
                    try
                    {
                        // The current width is stored before collapsing so it can be restored
                        // later; a failure here leaves the pane width unchanged.
                        Globals.ThisAddIn.PreviousTaskPaneWidth = Globals.ThisAddIn.TpControl.Width;
                        Globals.ThisAddIn.TpControl.Width = SizeController.GeCollapsedTaskPaneWidth();
                    }
                    catch
                    {
                        // ignored
                    }
                }));

                // Queued at ApplicationIdle so the WPF visibility changes apply after pending
                // layout and input work, not during it.
                Cytefen.Connect.WpfControls.ConnectWpfAppTools.GetCurrentDispatcher().Invoke(new Action(() =>
                {
                    try
                    {
                        mainWindow.ucOpenFolder.Visibility = System.Windows.Visibility.Collapsed;
                        bottombar.Visibility = System.Windows.Visibility.Collapsed;
                        bottombar.grdBottomBar.Visibility = System.Windows.Visibility.Collapsed;
                        mainWindow.MainContent.Visibility = System.Windows.Visibility.Visible;
                        sidebar.Visibility = System.Windows.Visibility.Visible;
                        sidebar.grdSideBar.Visibility = System.Windows.Visibility.Visible;
                    }
                    catch
                    {
                        // ignored
                    }
                }), DispatcherPriority.ApplicationIdle);

                // Throws when no e-mail parse has completed yet, because the token source is still
                // null; the outer catch swallows it and the details are simply not loaded.
                LoadSelectedEmailDetails(_selectedEmailTokenSource.Token);
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Only the outer side-bar visibility is checked, not its inner grid.
        /// </summary>
        private bool IsSideBarVisible()
        {
            return sidebar.Visibility == System.Windows.Visibility.Visible;
        }

        private async void ShowHomeScreen(object sender, EventArgs e)
        {
            ShowProgressBar();
            BottomBarSelectHome();
            ShowHomeScreen();
            HideProgressBar();

            // Quick-access data loads after the progress bar is hidden, so the home screen appears
            // first and fills in later.
            await LoadQuickAccessData().ConfigureAwait(false);
        }

        /// <summary>
        /// Pending unlogged mail ids are cleared and multi-select is reset, so home does not keep a
        /// stale selection from the notification view.
        /// </summary>
        private void ShowHomeScreen()
        {
            Invoke(new Action(() =>
            {
                Globals.ThisAddIn.TpControl.Width = SizeController.GetExpandedTaskPaneWidth();
            }));

            List<string> unloggedMailIds = Globals.ThisAddIn.TpControl.ListUnloggedMaildIds;
            if (unloggedMailIds != null && unloggedMailIds.Count > 0)
            {
                Globals.ThisAddIn.TpControl.ListUnloggedMaildIds.Clear();
            }
            Globals.ThisAddIn.TpControl.ObjMainWindow.ucContainer.ucNotificatonPanel.IsMultipleSelected = false;
            HideAllScreens();
            mainWindow.MainContent.Visibility = System.Windows.Visibility.Visible;
            mainWindow.ucContainer.Visibility = System.Windows.Visibility.Visible;
            ShowHomeControlsAndHideSearchResult();
            HideSettingPane();
            
        }

        /// <summary>
        /// Unlike ShowHomeScreen, this keeps the unlogged mail ids and the multi-selection, and the
        /// width is not changed.
        /// </summary>
        private void ShowHomeScreenForSelectedMails()
        {
            HideAllScreens();
            Invoke(new Action(() =>
            {
                mainWindow.MainContent.Visibility = System.Windows.Visibility.Visible;
                mainWindow.ucContainer.Visibility = System.Windows.Visibility.Visible;
            }));

            ShowHomeControls();
            HideSettingPane();
        }

        /// <summary>
        /// Any failure is swallowed; the progress bar then stays visible because HideProgressBar is
        /// skipped.
        /// </summary>
        private void LoadUnloggedEmail(object sender, EventArgs e)
        {
            try
            {
                ShowProgressBar();
                HideAllScreens();
                ShowHomeControls();
                CytefenCommon.ReloadUnloggedMail(NotificationController.GetUnloggedMailsXmlToList(), true);
                BottomBarClearSelection();
                BottomBarClearHomeButtonSelection();
                HideSearchResult();
                HideMetaDataPanel();
                ShowScrollOthers();
                ShowBottomBar();
                HideBottomBarMessages();
                BottomBarSelectNotification();

                // The pane and the licence-exceeded message grid are both set to double width so
                // the message spans the widened pane.
                Invoke(new Action(() =>
                {
                    Globals.ThisAddIn.TpControl.Width = SizeController.GetDoubleTaskPaneWidth();
                }));

                Invoke(new Action(() =>
                {
                    mainWindow.ucContainer.OfflineCtr.GrdMessageLicensesExceed.Width = SizeController.GetDoubleTaskPaneWidth();
                }));

                HideProgressBar();
            }
            catch
            {
                // ignored
            }
        }

        private void LoadSettingPane(object sender, EventArgs e)
        {
            ShowProgressBar();
    
            HideSideBar();

            // Recorded so SelectPreviousSelectedBottomBarButton can restore the settings selection
            // later.
            Globals.ThisAddIn.PreviousBottomBarButtonSelection = "setting";

            BottomBarClearSelection();

            HideAllScreens();

            Invoke(new Action(() =>
            {
                Globals.ThisAddIn.TpControl.Width = SizeController.GetExpandedTaskPaneWidth();
            }));

            mainWindow.MainContent.Visibility = System.Windows.Visibility.Visible;
            mainWindow.ucSetting.Visibility = System.Windows.Visibility.Visible;
            mainWindow.ucSetting.GetSettings(CytefenConnectContext.Instance.UserEmailId);

            ShowBottomBar();
            BottomBarSelectSettings();

            HideProgressBar();
        }

        private async void NavigateQuickAccessClickedAsync(object sender, EventArgs e)
        {
            // All cached result collections are emptied before reloading so lists from the
            // previous selection do not show through.
            NavigateQuickAccessViewModel.RecentFolders.Clear();
            NavigateQuickAccessViewModel.MostUsedFolders.Clear();
            ResetQuickAccessButtonSelection();

            EnableQuickAccessControls();

            mainWindow.ucOpenFolder.StackNavigateExplorerList.Children.Clear();

#if OLDER_VERSION // left out of the build: the Telerik search view models of an older version exist nowhere
            Globals.ThisAddIn._telrikSearchViewModel.LogViewModelSearchCollection.Clear();
            Globals.ThisAddIn._telrikSearchFolderViewModel.FolderViewModelSearchCollection.Clear();
            Globals.ThisAddIn._telrikSearchFolderViewModel.FolderViewModelFolderTreeCollection.Clear();
            Globals.ThisAddIn._telrikSearchFolderViewModel.TeratoptrListTreeCollection.Clear();
#endif
            NavigateQuickAccessViewModel.BucketEmails.Clear();

            // The collections are bound again after clearing so the trees show the live instances
            // that the loaders refill.
            mainWindow.ucOpenFolder.tvMostUsed.ItemsSource = NavigateQuickAccessViewModel.MostUsedFolders;
            mainWindow.ucOpenFolder.tvRecentFolder.ItemsSource = NavigateQuickAccessViewModel.RecentFolders;

            // The Tag on the quick-access button records which list was shown last; an unknown tag
            // leaves the cleared lists empty.
            switch (mainWindow.ucOpenFolder.btnQuickAccess.Tag.ToString())
            {
                case "Pinned": await ShowPinned().ConfigureAwait(false); break;
                case "MostUsed": await ShowMostUsed().ConfigureAwait(false); break;
                case "RecentFolder": await ShowRecent().ConfigureAwait(false); break;
                case "CompanyLinks": ShowCompanylinks(); break;
                case "MyLinks": ShowMylinks(); break;
                case "Teams": await LoadTeams().ConfigureAwait(false); break;
            }
        }

        /// <summary>
        /// The border is disabled while loading so the list cannot be clicked while half filled.
        /// </summary>
        internal async Task ShowPinned()
        {
            mainWindow.ucOpenFolder.pinnedItemSourceBorder.IsEnabled = false;

            await LoadPinned();

            mainWindow.ucOpenFolder.pinnedItemSource.ItemsSource = NavigateQuickAccessViewModel.PinnedFolders;
            mainWindow.ucOpenFolder.pinnedItemSourceBorder.IsEnabled = true;
        }

        /// <summary>
        /// Each location is converted on its own; a failure is logged and only that folder is left
        /// out.
        /// </summary>
        internal async Task LoadPinned(bool refresh = false)
        {
            List<Cytefen.Connect.ViewModel.Location> pinned = await QuickAccessAddInController.Instance.GetPinnedFoldersAsync(refresh);
            NavigateQuickAccessViewModel.PinnedFolders.Clear();
            foreach (Cytefen.Connect.ViewModel.Location itemPinnedTree in pinned)
            {
                try
                {
                    FolderViewModel folders = new FolderViewModel
                    {
                        LogLocationName = itemPinnedTree.DisplayName,
                        LogLocationPath = itemPinnedTree.Url
                    };
                    // WebUrl is used as a regex pattern, not a literal, and matched
                    // case-insensitively. A null or empty WebUrl makes Replace throw, and the
                    // catch then drops this folder from the list.
                    folders.LogLocationPath = System.Text.RegularExpressions.Regex.Replace(folders.LogLocationPath, itemPinnedTree.WebUrl, string.Empty, System.Text.RegularExpressions.RegexOptions.IgnoreCase);

                    if (!string.IsNullOrEmpty(itemPinnedTree.WebUrl))
                    {
                        folders.RootFolderPath = itemPinnedTree.WebUrl;
                        folders.RootFolderName = itemPinnedTree.WebUrl.Substring(itemPinnedTree.WebUrl.LastIndexOf('/') + 1, itemPinnedTree.WebUrl.Length - (itemPinnedTree.WebUrl.LastIndexOf('/') + 1));
                    }

                    folders.PinnedFolderData = new PinnedFolderInfo
                    {
                        FolderName = itemPinnedTree.DisplayName,
                        Location = itemPinnedTree.Url,
                        ParentLocation = itemPinnedTree.ParentLocation != null ? itemPinnedTree.ParentLocation.DisplayName : string.Empty,
                        WebUrl = itemPinnedTree.WebUrl,
                        Rowkey = itemPinnedTree.RowKey,
                    };
                    // Everything in this list is pinned, so the menu always offers Unpin.
                    folders.PinnedOrUnpinnedMenu = Resources.Resources.CytefenResource.Unpin;

                    if (string.IsNullOrEmpty(itemPinnedTree.Icon))
                    {
                        folders.FolderIcon = "Svg-Folder-Big";
                    }
                    else
                    {
                        folders.FolderIcon = itemPinnedTree.Icon;
                    }

                    NavigateQuickAccessViewModel.PinnedFolders.Add(folders);
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex.ToString());
                }
            }

            // The false argument is passed to LoadPinnedTreeView.
            mainWindow.ucOpenFolder.LoadPinnedTreeView(NavigateQuickAccessViewModel.PinnedFolders, false);
        }

        private async Task ShowMostUsed()
        {
            mainWindow.ucOpenFolder.mostUsedItemSourceBorder.IsEnabled = false;
            await LoadMostUsed();
            mainWindow.ucOpenFolder.mostUsedItemSource.ItemsSource = NavigateQuickAccessViewModel.MostUsedFolders;

            mainWindow.ucOpenFolder.mostUsedItemSourceBorder.IsEnabled = true;
        }

        private async Task LoadMostUsed()
        {
            List<Cytefen.Connect.ViewModel.Location> mostUsedFolders = await QuickAccessAddInController.Instance.GetMostUsedFoldersAsync(false);

            NavigateQuickAccessViewModel.MostUsedFolders.Clear();
            foreach (Cytefen.Connect.ViewModel.Location itemMostUsed in mostUsedFolders)
            {
                try
                {
                    FolderViewModel folders = new FolderViewModel
                    {
                        LogLocationName = itemMostUsed.ObjectName,
                        LogLocationPath = itemMostUsed.Url,
                        PinnedFolderData = new PinnedFolderInfo
                        {
                            FolderName = itemMostUsed.DisplayName,
                            Location = itemMostUsed.Url,
                            ParentLocation = itemMostUsed.ParentLocation != null ? itemMostUsed.ParentLocation.DisplayName : string.Empty,
                            WebUrl = itemMostUsed.WebUrl,
                            Rowkey = itemMostUsed.RowKey,
                        }
                    };
                    folders.LogLocationPath = System.Text.RegularExpressions.Regex.Replace(folders.LogLocationPath, itemMostUsed.WebUrl, string.Empty, System.Text.RegularExpressions.RegexOptions.IgnoreCase);

                    if (!string.IsNullOrEmpty(itemMostUsed.WebUrl))
                    {
                        folders.RootFolderPath = itemMostUsed.WebUrl;
                        folders.RootFolderName = itemMostUsed.WebUrl.Substring(itemMostUsed.WebUrl.LastIndexOf('/') + 1, itemMostUsed.WebUrl.Length - (itemMostUsed.WebUrl.LastIndexOf('/') + 1));
                    }

                    // Most-used folders can be pinned or not, so the menu text follows the current
                    // pin state.
                    if (IsPinned(itemMostUsed))
                    {
                        folders.PinnedOrUnpinnedMenu = Resources.Resources.CytefenResource.Unpin;
                    }
                    else
                    {
                        folders.PinnedOrUnpinnedMenu = Resources.Resources.CytefenResource.Pin_this_folder;
                    }

                    if (string.IsNullOrEmpty(itemMostUsed.Icon))
                    {
                        folders.FolderIcon = "Svg-Folder-Big";
                    }
                    else
                    {
                        folders.FolderIcon = itemMostUsed.Icon;
                    }

                    NavigateQuickAccessViewModel.MostUsedFolders.Add(folders);
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex.ToString());
                }
            }

            mainWindow.ucOpenFolder.LoadMostUsedTreeView(NavigateQuickAccessViewModel.MostUsedFolders);
        }

        internal async Task ShowRecent()
        {
            mainWindow.ucOpenFolder.auickAcessItemSource.IsEnabled = false;
            await LoadRecent();
            mainWindow.ucOpenFolder.auickAcessItemSource.ItemsSource = NavigateQuickAccessViewModel.RecentFolders;
            mainWindow.ucOpenFolder.auickAcessItemSource.IsEnabled = true;
        }

        private async Task LoadRecent()
        {
            List<FolderViewModel> recentFolders = await QuickAccessAddInController.Instance.GetRecentFoldersAsync();

            NavigateQuickAccessViewModel.RecentFolders.Clear();
            foreach (var loc in recentFolders)
            {
                try
                {
                    // RootFolderPath is removed as plain text, with case sensitivity. A null
                    // RootFolderPath or PinnedFolderData throws, and the item is logged and
                    // skipped.
                    loc.LogLocationPath = loc.LogLocationPath.Replace(loc.RootFolderPath, string.Empty);

                    if (string.IsNullOrEmpty(loc.PinnedFolderData.Icon))
                    {
                        loc.FolderIconBig = "Svg-Folder-Big";
                    }
                    else
                    {
                        loc.FolderIconBig = loc.PinnedFolderData.Icon;
                    }

                    NavigateQuickAccessViewModel.RecentFolders.Add(loc);
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex.ToString());
                }
            }

            mainWindow.ucOpenFolder.LoadRecentTreeView(NavigateQuickAccessViewModel.RecentFolders);
        }

        internal async Task LoadTeams()
        {
            List<Cytefen.Connect.ViewModel.Team> teams = await QuickAccessAddInController.Instance.GetTeamsAsync();

            NavigateQuickAccessViewModel.Teams.Clear();
            foreach (Cytefen.Connect.ViewModel.Team itemTeam in teams)
            {
                try
                {
                    // The WebUrl prefix is stripped so teams show site-relative paths. A null Url
                    // or WebUrl throws, and that team is skipped.
                    itemTeam.Url = itemTeam.Url.Replace(itemTeam.WebUrl, string.Empty);

                    NavigateQuickAccessViewModel.Teams.Add(itemTeam);
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex.ToString());
                }
            }

            mainWindow.ucOpenFolder.LoadTeamsTreeView(NavigateQuickAccessViewModel.Teams);
        }

        internal void EnableQuickAccessControls()
        {
            mainWindow.ucOpenFolder.SearchTermTextBox.Text = string.Empty;
            mainWindow.ucOpenFolder.StackSearchRefiner.Visibility = System.Windows.Visibility.Collapsed;
            mainWindow.ucOpenFolder.grdSearchExplorerResult.Visibility = System.Windows.Visibility.Collapsed;
            mainWindow.ucOpenFolder.openFolderPart.Visibility = System.Windows.Visibility.Visible;
            mainWindow.ucOpenFolder.StackLocation.Visibility = System.Windows.Visibility.Collapsed;
            mainWindow.ucOpenFolder.trvFolderView.Visibility = System.Windows.Visibility.Collapsed;
            mainWindow.ucOpenFolder.CurrentFolderUrl = string.Empty;
            mainWindow.ucOpenFolder.TelerikSearchGrid.Visibility = System.Windows.Visibility.Collapsed;
            mainWindow.ucOpenFolder.SearchTermTextBox.Text = string.Empty;
        }

        internal void ShowCompanylinks()
        {
            mainWindow.ucOpenFolder.companylinksItemSource.IsEnabled = false;

            LoadCompanyLinksData();
            mainWindow.ucOpenFolder.companylinksItemSource.ItemsSource = NavigateQuickAccessViewModel.CompanyLinks;
            mainWindow.ucOpenFolder.companylinksBorder.Visibility = System.Windows.Visibility.Visible;
            mainWindow.ucOpenFolder.mylinksBorder.Visibility = System.Windows.Visibility.Collapsed;

            mainWindow.ucOpenFolder.auickAcessItemSourceBorder.Visibility = System.Windows.Visibility.Collapsed;
            mainWindow.ucOpenFolder.pinnedItemSourceBorder.Visibility = System.Windows.Visibility.Collapsed;
            mainWindow.ucOpenFolder.teamsBorder.Visibility = System.Windows.Visibility.Collapsed;
            mainWindow.ucOpenFolder.companylinksItemSource.IsEnabled = true;
        }

        public void ShowMylinks()
        {
            mainWindow.ucOpenFolder.mylinksItemSource.IsEnabled = false;

            LoadMyLinksData();
            mainWindow.ucOpenFolder.mylinksItemSource.ItemsSource = NavigateQuickAccessViewModel.MyLinks;
            mainWindow.ucOpenFolder.mylinksBorder.Visibility = System.Windows.Visibility.Visible;
            mainWindow.ucOpenFolder.companylinksBorder.Visibility = System.Windows.Visibility.Collapsed;

            mainWindow.ucOpenFolder.auickAcessItemSourceBorder.Visibility = System.Windows.Visibility.Collapsed;
            mainWindow.ucOpenFolder.pinnedItemSourceBorder.Visibility = System.Windows.Visibility.Collapsed;
            mainWindow.ucOpenFolder.teamsBorder.Visibility = System.Windows.Visibility.Collapsed;
            mainWindow.ucOpenFolder.mylinksItemSource.IsEnabled = true;
        }

        private void LoadCompanyLinksData()
        {
            // Blocks on the async call with .Result, so the calling thread waits until the links
            // arrive, and a failure surfaces as an AggregateException here.
            ICompanyLinkList companyLinks = QuickAccessController.Instance.GetCompanyLinksAsync().Result;

            NavigateQuickAccessViewModel.CompanyLinks.Clear();
            foreach (ICompanyLink itemTreeCompanyLinks in companyLinks)
            {
                try
                {
                    XElement location = itemTreeCompanyLinks.Location;
                    string webUrl = location.Element("WebUrl")?.Value;
                    string folderUrl = location.Element("FolderUrl")?.Value;

                    // Both steps depend on FolderUrl: with FolderUrl set and WebUrl present, the
                    // WebUrl prefix is removed, so "site/lib/a" with WebUrl "site" becomes
                    // "/lib/a". When WebUrl is set but FolderUrl is missing, the Replace call
                    // throws and the catch skips this link.
                    if (!string.IsNullOrEmpty(folderUrl))
                    {
                        itemTreeCompanyLinks.LogLocationPath = folderUrl;
                    }
                    if (!string.IsNullOrEmpty(webUrl))
                    {
                        itemTreeCompanyLinks.LogLocationPath = folderUrl.Replace(webUrl, string.Empty);
                    }
         
                    itemTreeCompanyLinks.FolderIconBig = itemTreeCompanyLinks.Icon;
                    NavigateQuickAccessViewModel.CompanyLinks.Add(itemTreeCompanyLinks);
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex.ToString());
                }
            }
            mainWindow.ucOpenFolder.LoadCompanyLinksTreeView(NavigateQuickAccessViewModel.CompanyLinks);
        }

        /// <summary>
        /// async void: callers return before the links are loaded, so ShowMylinks binds and
        /// re-enables the list while this method still awaits.
        /// </summary>
        private async void LoadMyLinksData()
        {
            IMyLinkList myLinks = await QuickAccessAddInController.Instance.LoadMyLinksAsync();
            NavigateQuickAccessViewModel.MyLinks.Clear();

            foreach (IMyLink itemTreeMyLinks in myLinks)
            {
                try
                {
                    XElement location = itemTreeMyLinks.Location;

                    // Links without a Location keep their existing LogLocationPath and are still
                    // added.
                    if (location != null)
                    {
                        string webUrl = location.Element("WebUrl")?.Value;
                        string folderUrl = location.Element("FolderUrl")?.Value;
                        if (!string.IsNullOrEmpty(folderUrl))
                        {
                            itemTreeMyLinks.LogLocationPath = folderUrl;
                        }

                        if (!string.IsNullOrEmpty(webUrl))
                        {
                            itemTreeMyLinks.LogLocationPath = folderUrl.Replace(webUrl, string.Empty);
                        }
                    }

                    itemTreeMyLinks.FolderIconBig = itemTreeMyLinks.Icon;
                    NavigateQuickAccessViewModel.MyLinks.Add(itemTreeMyLinks);

                }
                catch (Exception ex)
                {
                    _logger.LogError(ex.ToString());
                }

            }

            mainWindow.ucOpenFolder.LoadMyLinksTreeView(NavigateQuickAccessViewModel.MyLinks);
        }

        /// <summary>
        /// Recent folders load before most-used ones; the second load starts only after the first
        /// has finished.
        /// </summary>
        private async void RecentAndMostUsedClicked(object sender, EventArgs e)
        {
            ResetQuickAccessButtonSelection();
            QuickAccessButtonSelection(mainWindow.ucOpenFolder.btnRecentAndMostUsed);

            EnableQuickAccessControls();

            mainWindow.ucOpenFolder.RecentAndMostUsed();

          await LoadRecent();
          await LoadMostUsed();
        }

        /// <summary>
        /// Company links load synchronously here, so the UI waits on that blocking call.
        /// </summary>
        private async void CompanyLinkEventClicked(object sender, EventArgs e)
        {
            ResetQuickAccessButtonSelection();
            QuickAccessButtonSelection(mainWindow.ucOpenFolder.btnCompanylinks);

            EnableQuickAccessControls();

            LoadCompanyLinksData();

            mainWindow.ucOpenFolder.RecentAndMostUsed();
        }

        private async void TeamsEventClicked(object sender, EventArgs e)
        {
            ResetQuickAccessButtonSelection();
            QuickAccessButtonSelection(mainWindow.ucOpenFolder.btnTeams);

            EnableQuickAccessControls();

            await LoadTeams();

            mainWindow.ucOpenFolder.TeamsTreeView();
        }

        private async void FavouritesClicked(object sender, EventArgs e)
        {
            ResetQuickAccessButtonSelection();
            QuickAccessButtonSelection(mainWindow.ucOpenFolder.btnFavorites);

            EnableQuickAccessControls();
            mainWindow.ucOpenFolder.RecentTreeView();
        }

        private void ShowOpenFolderViewFromNavigateFolderDoubleClick(object sender, EventArgs e)
        {
            Globals.ThisAddIn.TpControl.ShowLoader();
            ShowOpenFolderViewFromNavigateFolder(e);
        }
        #endregion
    }
}
