/*
 * Holds the UI logic for an explorer panel: the constructor fixes the thread culture, creates the
 * collections that bindings need before InitializeComponent, and starts a half-second timer and
 * drag-drop hooks. A loading flag is shown and hidden around work, and a dispatcher timer clears
 * it after a limit taken from the retry settings. Clicking a quick-access tab registers the
 * SharePoint data source on first use, highlights the tab and refills the recent or pinned folder
 * collection from EmailController. Files dropped on a folder entry get a target web and folder URL
 * from the entry's data context, are stored in GlobalVar.SelectedFiles and are passed to the
 * multi-file upload. CreateFolderRecursive copies a local directory tree to the server and
 * collects each upload status in a shared list.
 */
using DragDropEffects = System.Windows.DragDropEffects;
using ListBox = System.Windows.Controls.ListBox;
using MessageBox = System.Windows.MessageBox;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using System.Threading.Tasks;
using Cytefen.LocationData.Abstraction.HandlerFunctions;

namespace Cytefen.Connect.Explorer.Modal
{
    using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel;
    using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel.MultipleFileUpload;
    using Microsoft.Extensions.Logging;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Xml.Linq;
    using Cytefen.Connect.WpfControls;
    using Cytefen.Connect.WpfControls.LoadingPanel;
    using Cytefen.Connect.WpfControls.NavigateControls;
    using Telerik.Windows;
    using Telerik.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Diagnostics;
    using Cytefen.Connect.ViewModel;
    using System.Windows.Interop;
    using Cytefen.Connect.Controllers;
    using System.Collections.Generic;
    using Cytefen.Connect.Controllers.Authentication;
    using Cytefen.Connect.Context;
    using System.Linq;
    using System.Configuration;
    using Cytefen.Connect.WpfControls.SearchExplorer;
    using Cytefen.Connect.WpfControls.Settings.CompanyLinks;
    using Cytefen.Connect.WpfControls.Settings.MyLinks;
    using System.Threading;
    using Cytefen.Connect.Resources.Resources;
    using Cytefen.Connect.DataProvider.Base;
    using Cytefen.LocationData.Abstraction.Search;
    using Cytefen.Connect.Controllers.DataSource;
    using Cytefen.LocationData.Abstraction.Location;
    using Cytefen.Connect.LoggerHelp;

    /// <summary>
    /// Interaction logic for AddInCytefenExplorer.xaml
    /// </summary>
    public partial class CytefenExplorerModal : UserControl
    {
        /// <summary>
        /// Order matters here: the culture is set first, then the bound collections are created,
        /// then XAML loads, then view models, timers and drag-drop handlers are set up.
        /// </summary>
        public CytefenExplorerModal()
        {
            // The culture falls back to "no" when the context holds a null or empty culture name.
            string temp = "no";

            if (!string.IsNullOrEmpty(CytefenConnectContext.Instance.CurrentCulture))
            {
                temp = CytefenConnectContext.Instance.CurrentCulture;
            }

            // An unknown culture name makes the CultureInfo constructor throw, so the control is
            // not created.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(temp);
            System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(temp);
            // Setting the process-wide defaults as well gives threads created later the same
            // culture, not only the current UI thread.
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture;

            // The recent and pinned lists bind to these collections while the XAML loads, and
            // NavigateViewModel raises no change, so they exist first.
            this.ObjNavigateViewModel.RecentFolders = new ObservableCollection<FolderViewModel>();
            this.ObjNavigateViewModel.PinnedFolders = new ObservableCollection<PinnedViewModel>();
            // InitializeComponent creates the named elements, so the visibility assignments that
            // follow must run after it.
            this.InitializeComponent();
            this.LoaderViewModel = new LoaderViewModel();
            this.LoaderLocalViewModel = new LoaderViewModel();
            this.NavigateActionsViewModel = new NavigateActionsViewModel();
            this.grdSearchExplorerResult.Visibility = Visibility.Visible;
            this.openFolderPart.Visibility = Visibility.Collapsed;
            // Convert.ToInt32 returns 0 when the app setting is missing, and throws
            // FormatException when the setting is not a number.
            _showHideDefaultCount = Convert.ToInt32(ConfigurationManager.AppSettings["ShowHideDefaultCount"]);
            // The logger is static, so each new instance replaces the one shared by all instances.
            _loggerOld = SerilogLogger.CreateLogger<CytefenExplorerModal>();

            this.IsNavigateFromSearch = false;

            // From construction on, UpdateUploadFileWindow runs on the dispatcher thread every 500
            // ms. UploadFileAsync also calls it directly.
            this._filesWindowTimer.Interval = TimeSpan.FromMilliseconds(500);
            this._filesWindowTimer.Tick += this.UpdateUploadFileWindow;
            this._filesWindowTimer.Start();

            // Drag operations started through Telerik's DragDropManager default to Copy, not Move.
            Telerik.Windows.DragDrop.DragDropManager.DefaultDragDropEffects = System.Windows.DragDropEffects.Copy;
            // These are DragDropBehavior events, so this instance's handlers are attached to them
            // at construction.
            DragDropBehavior.DragLeaveEvent += this.TelerikSearchGrid_DragLeave;
            DragDropBehavior.DragInitEvent += this.OnGridViewRowDragInitialize;
            DragDropBehavior.DragFeedBackEvent += this.TelerikSearchGrid_GiveFeedback;

            // This is assigned through the dependency property, so bindings see the new
            // collection.
            this.RefinerDataCollection = new ObservableCollection<RefinerDataViewModel>();
        }


        public event EventHandler CloseEvent;

        public event EventHandler UploadFileEvent;

        public event EventHandler TitleUpdateEvent;

        public NavigateActionsViewModel NavigateActionsViewModel { get; set; }

        public string CurrentFileUrl { get; set; }

        public string ParentWebUrl { get; set; }

        public string ParentFolderUrl { get; set; }

        public string CurrentWebUrl { get; set; }

        public string CurrentFolderUrl { get; set; }

        private object CurrentViewId { get; set; }

        public LoaderViewModel LoaderViewModel { get; set; }

        public LoaderViewModel LoaderLocalViewModel { get; set; }

        public event EventHandler QuickAccessCacheClearEvent;

        public string FileAssociationsXml { get; set; }

        public List<FileAssociation> FileAssociations { get; set; }

        public string DefaultValuesXml { get; set; }

        public event EventHandler DownloadActionEvent;

        public event EventHandler CopyActionEvent;

        public event EventHandler FilesAddedEvent;

        public List<string> TempSelectedFiles { get; set; }

        public ObservableCollection<RefinerDataViewModel> RefinerDataCollection
        {
            // Backed by a dependency property, so replacing the whole collection (not just its
            // items) updates bound controls.
            get { return (ObservableCollection<RefinerDataViewModel>)GetValue(RefinerDataCollectionProperty); }
            set { SetValue(RefinerDataCollectionProperty, value); }
        }

        public SearchGridViewModel DataGridRowViewModel { get; set; } = new SearchGridViewModel();

        /// <summary>
        /// The navigate view model
        /// </summary>
        public NavigateViewModel ObjNavigateViewModel { get; set; } = new NavigateViewModel();

        /// <summary>
        /// Shared singleton HTTP client provider, taken once when the instance is created.
        /// </summary>
        private readonly CytefenConnectHttpClientsProvider _authHandler = CytefenConnectHttpClientsProvider.Instance;
        private readonly System.Windows.Forms.SaveFileDialog _saveFileDialog = new System.Windows.Forms.SaveFileDialog();
        private List<RefinerAuthor> _refinerAuthorItems = new List<RefinerAuthor>();
        private List<RefinerFileType> _refinerFileTypeItems = new List<RefinerFileType>();
        private List<RefinerCreated> _refinerCreatedItems = new List<RefinerCreated>();
        private List<RefinerType> _refinerTypeItems = new List<RefinerType>();
        /// <summary>
        /// Separate timers per purpose: the hide-loader timer is started by StartTimerToHideLoader,
        /// and the files-window timer by the constructor.
        /// </summary>
        private readonly System.Windows.Threading.DispatcherTimer _timer = new System.Windows.Threading.DispatcherTimer();
        private readonly System.Windows.Threading.DispatcherTimer _filesWindowTimer = new System.Windows.Threading.DispatcherTimer();
        private readonly System.Windows.Threading.DispatcherTimer _hideLoaderTimer = new System.Windows.Threading.DispatcherTimer();

        #region This is for Notifaction Bar purpose
        private readonly System.Windows.Threading.DispatcherTimer _timerToast = new System.Windows.Threading.DispatcherTimer();
        #endregion

        public List<string> FileLocationPathList = new List<string>();
        public List<string> Selpaths = new List<string>();

        public List<string> FolderLocationPathList = new List<string>();
        public List<string> FileFolderLocationPathList = new List<string>();



        public ObservableCollection<SiteNode> QuickAccessSiteNodes { get; set; } = new ObservableCollection<SiteNode>();

        private Stopwatch _renderWatch = new Stopwatch();
        private NavigateStateHandler _formStateHandler = new NavigateStateHandler();
        private readonly NavigateStateHandler _formStateHandlerTemp = new NavigateStateHandler();

        /// <summary>
        /// Starts with the window's static provider at construction time. RegisterDataSourcesAsync
        /// later replaces both this field and the static.
        /// </summary>
        public DataSourceProvider DataSourceProvider = CytefenExplorerWindow.DataSourceProvider;
        
        private readonly RefinerHandler _refinerHandler = new RefinerHandler();
        
        public bool IsSite = true;

        private readonly ConcurrentDictionary<string, string> _columnFieldsMapping = new ConcurrentDictionary<string, string>();
        
        private readonly List<FilterData> _filters = new List<FilterData>();

        public NavigateQuickAccessViewModel NavigateQuickAccessViewModel { get; set; } = new NavigateQuickAccessViewModel();

        public ObservableCollection<Cytefen.Connect.ViewModel.DataGridRowRecord> SearchRecords = new ObservableCollection<Cytefen.Connect.ViewModel.DataGridRowRecord>();
        public ObservableCollection<Cytefen.Connect.ViewModel.DataGridRowRecord> TreeViewRecords = new ObservableCollection<Cytefen.Connect.ViewModel.DataGridRowRecord>();
        public IMultipleFilesUpload MultipleFileUploadViewModel { get; set; } = new MultipleFilesUploadData();



        #region Members

        private string _currentUserEMail;

        private static int _showHideDefaultCount;
        private static ILogger _loggerOld;
        private readonly ConcurrentDictionary<string, string> _selectedRefiners = new ConcurrentDictionary<string, string>();

        private readonly System.Windows.Threading.DispatcherTimer _teamsTimer = new System.Windows.Threading.DispatcherTimer();
        /// <summary>
        /// StartTimerToHideLoader-style reuse does not apply here: CreateFolderRecursive adds a
        /// status for every upload that returns, across all recursion levels, and nothing in it
        /// clears the list.
        /// </summary>
        private List<IUploadStatus> listOfUploadedStatusesFromCreateFolderRecursive = new List<IUploadStatus>();
        public List<Task<string>> DownloadTaskDragDrop;
        public List<string> SelectedRefinerDocumentType;
        public List<string> SelectedRefinerAuthor;
        public List<string> SelectedRefinerCreated;
        public List<string> SelectedRefinerType;
        private IContainerSelection _currentContainerLocation;
        /// <summary>
        /// An int constant stored in a long, so the starting value is -2147483648, not
        /// long.MinValue.
        /// </summary>
        private long _lastLoadedTreeViewTime = int.MinValue;
        private readonly char _splitChar = '|';
        private ILocationInformation _locationInformation;
        private IFieldValuesItem _selectedLinkListItem;
        private IPagedResult _currentPage;
        private Func<Task> _getNextPageFunction;
        public bool IsScrollSubscribed;
        private ApplicationSettings _applicationSettings;
        private string _teamslocationUrl = string.Empty;
        private string _caseLocationUrl = string.Empty;
        private IPagedSearchResult _currentSearchPage;
        private bool _requestingData;
        private bool _isInitializeState;
        public bool IsNavigateFromSearch;
        private bool _isAuthorShowMoreClicked;
        private bool _isFileTypeShowMoreClicked;
        private bool _showChildSites;
        private readonly bool _multipleEmailUploadPanelCollapsed;
        private bool _fromDoc;
        private bool _fromEmailCompose;
        private Point _start;
        private string _lastLoadedTreeViewUrl = null;
        private bool _isFromTeams;
        private bool _isFromCase;

        #endregion //Members

        #region Control Events
        /// <summary>
        /// Shows the loader.
        /// </summary>
        public void ShowLoader()
        {
            // Besides setting the flag, a safety timer is started so the loader is turned off
            // after the limit even if HideLoader is never called.
            this.LoaderViewModel.IsLoading = true;
            StartTimerToHideLoader();
        }

        /// <summary>
        /// Hides the loader.
        /// </summary>
        public void HideLoader()
        {
            // Only clears the flag. A pending hide-loader timer keeps running and clears the flag
            // again when it ticks.
            this.LoaderViewModel.IsLoading = false;
        }

        /// <summary>
        /// Starts the timer that hides the loader.
        /// </summary>
        private void StartTimerToHideLoader()
        {
            // The 120-second default is used when the computed limit is zero or less, or when
            // reading the settings throws.
            int timeLimit = 120;     // 2 Minutes
            try
            {
                int retryCount = CytefenConnectSettings.Instance.SettingContactFolderRetryCounter;
                int retryTimeOut = CytefenConnectSettings.Instance.SettingContactFolderRetryTimeOut;
                // Milliseconds are converted to whole seconds by integer division. Example: 3
                // retries × 20000 ms = 60000, giving 60 s. With 2 × 400 = 800 the result is 0, so
                // the 120 s default is used.
                timeLimit = (retryCount * retryTimeOut) / 1000;
                timeLimit = timeLimit > 0 ? timeLimit : 120;
            }
            catch { }

            this._hideLoaderTimer.Interval = TimeSpan.FromSeconds(timeLimit);
            // A handler is attached on every start. HideLoaderAndStopTimer detaches it on the
            // tick, so the timer fires once per start.
            this._hideLoaderTimer.Tick += this.HideLoaderAndStopTimer;
            this._hideLoaderTimer.Start();
        }

        /// <summary>
        /// To hide the loader and stop the timer after a fixed time limit
        /// </summary>
        /// <param name="sender">Sender - Timer</param>
        /// <param name="e">Empty Event Args</param>
        private void HideLoaderAndStopTimer(object sender, EventArgs e)
        {
            // Runs once, on the first tick after ShowLoader. It hides the loader, then detaches
            // itself and stops the timer so it does not fire again.
            this.HideLoader();
            this._hideLoaderTimer.Tick -= this.HideLoaderAndStopTimer;
            this._hideLoaderTimer.Stop();
        }

        /// <summary>
        /// Shows the loader local when the other button is clicked on UI
        /// </summary>
        public void ShowLocalLoader()
        {
            // Uses a separate LoaderViewModel from the main loader and has no timeout timer.
            this.LoaderLocalViewModel.IsLoading = true;
        }

        /// <summary>
        /// Hides the loader when the other button is triggered.
        /// </summary>
        public void HideLocalLoader()
        {
            this.LoaderLocalViewModel.IsLoading = false;
        }

        

        private async Task RegisterDataSourcesAsync()
        {
            try
            {
                // ConfigureAwait(false) lets the assignments below continue off the UI thread.
                DataSourceProvider sharePointProvider = await GlobalDataSourceProvider.SharePointProviderObjectAsync().ConfigureAwait(false);

                // Any failure while getting the provider is swallowed, so DataSourceProvider keeps
                // its earlier value, which may be null.
                DataSourceProvider = sharePointProvider;
                // FileController and QuickAccessExplorerController read the window's provider.
                CytefenExplorerWindow.DataSourceProvider = sharePointProvider;
            }
            catch
            {

            }
        }

        #region Navigate Quick Access Event

        /// <summary>
        /// Navigate Quick Access Event
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The event args
        /// </param>
        private async Task NavigateQuickAccessEventAsync(object sender, EventArgs e)
        {
            #region Close Search Result when coming back from search
            // The search view is reset and the quick-access part shown before loading, so the
            // lists never appear over old search results.
            SearchTermTextBox.Text = string.Empty;
          
            StackSearchRefiner.Visibility = Visibility.Collapsed;
            grdSearchExplorerResult.Visibility = Visibility.Collapsed;
            openFolderPart.Visibility = Visibility.Visible;
            StackLocation.Visibility = Visibility.Collapsed;
            trvFolderView.Visibility = Visibility.Collapsed;
            CurrentFolderUrl = string.Empty;
            TelerikSearchGrid.Visibility = Visibility.Collapsed;
            #endregion //Close Search Result when coming back from search

            _currentUserEMail = CytefenConnectContext.Instance.UserEmailId;

            // e must be a RoutedEventArgs whose Source is a Button, otherwise the casts throw.
            // Recent and Most Used load the same recent-folder data, capped at 5 entries.
            if (((Button)((RoutedEventArgs)e).Source).Content.ToString() == CytefenResource.Recent || ((Button)((RoutedEventArgs)e).Source).Content.ToString() == CytefenResource.MostUsed)
            {
                this.ObjNavigateViewModel.RecentFolders.Clear();
                var recentFolderList = await EmailController.GetRecentFoldersDataAsync(_currentUserEMail, 5);
                foreach (var recentAndMostUsedViewModel in recentFolderList)
                {
                    // The display name is the location path with the root removed. Example: path
                    // "/sites/a/Shared/Reports" with root "/sites/a" gives "/Shared/Reports".
                    recentAndMostUsedViewModel.LogLocationName = recentAndMostUsedViewModel.LogLocationPath.Replace(recentAndMostUsedViewModel.RootFolderPath, string.Empty);
                    this.ObjNavigateViewModel.RecentFolders.Add(recentAndMostUsedViewModel);
                }

                // When the list is empty, only the no-item text is made visible. The item borders
                // keep their earlier visibility.
                if (ObjNavigateViewModel.RecentFolders.Count <= 0)
                {
                    txtBlockNoItem.Visibility = Visibility.Visible;
                }
                else
                {
                    auickAcessItemSourceBorder.Visibility = Visibility.Visible;
                    pinnedItemSourceBorder.Visibility = Visibility.Collapsed;
                }

            }

            if (((Button)((RoutedEventArgs)e).Source).Content.ToString() == CytefenResource.Pinned)
            {
                // Pinned folders are fetched before the collection is cleared, so the old items
                // stay visible while the call runs.
                var pinnedFolders = await EmailController.GetPinnedFoldersAsync(_currentUserEMail, CytefenConnectContext.Instance.CustomerId);
                this.ObjNavigateViewModel.PinnedFolders.Clear();
                foreach (PinnedViewModel pinnedViewModel in pinnedFolders)
                {
                    // The item's Url is overwritten with its path relative to WebUrl. Later code
                    // that reads this Url sees the shortened form.
                    pinnedViewModel.Url = pinnedViewModel.Url.Replace(pinnedViewModel.WebUrl, string.Empty);
                    this.ObjNavigateViewModel.PinnedFolders.Add(pinnedViewModel);
                }

                if (ObjNavigateViewModel.PinnedFolders.Count <= 0)
                {
                    txtBlockNoItem.Visibility = Visibility.Visible;
                }
                else
                {
                    auickAcessItemSourceBorder.Visibility = Visibility.Collapsed;
                    pinnedItemSourceBorder.Visibility = Visibility.Visible;
                }


            }
            GrdMessageNotification.Visibility = Visibility.Collapsed;
        }

        private void Folder_OnDrop(object sender, DragEventArgs e)
        {
            // Dropping on a recent or pinned entry goes through the "Recent" branch, which reads a
            // FolderViewModel from the entry's DataContext.
            this.UploadFileAsync(sender, e, "Recent");
        }

        private void AuickAccessFolder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // ShowDoubleClickRecent runs synchronously, so the loader is set and cleared within
            // one handler call.
            this.ShowLoader();
            this.ShowDoubleClickRecent(e);
            this.HideLoader();
        }

        /// <summary>
        /// Quick Access on click
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The event args
        /// </param>
        private async void QuickAccess_OnClick(object sender, RoutedEventArgs e)
        {
            // The loader stays on through initialization and the data load. It is cleared at the
            // end, or by its timeout if an await throws.
            this.ShowLoader();
            // First-time setup: the SharePoint provider is registered only when none is set yet,
            // then InitializeState runs.
            if (!this._isInitializeState)
            {
                if (DataSourceProvider == null)
                {
                    await RegisterDataSourcesAsync();
                }

                InitializeState();
            }


            trvFolderView.Visibility = Visibility.Collapsed;

            // The clicked tab gets a highlighted background and the other tabs are set back to
            // white. The tab is identified by comparing its content text with the resource
            // strings.
            if (((System.Windows.Controls.ContentControl)e.Source).Content.ToString() == CytefenResource.Pinned)
            {
                (sender as Button).Background = System.Windows.Media.Brushes.LightGray;
                fav.Background = new SolidColorBrush(Color.FromRgb(228, 228, 228));
                recent.Background = System.Windows.Media.Brushes.White;
                mostUsed.Background = System.Windows.Media.Brushes.White;
            }

            if (((System.Windows.Controls.ContentControl)e.Source).Content.ToString() == CytefenResource.Recent)
            {
                (sender as Button).Background = System.Windows.Media.Brushes.LightGray;
                recent.Background = new SolidColorBrush(Color.FromRgb(228, 228, 228));
                fav.Background = System.Windows.Media.Brushes.White;
                mostUsed.Background = System.Windows.Media.Brushes.White;
            }


            if (((System.Windows.Controls.ContentControl)e.Source).Content.ToString() == CytefenResource.MostUsed)
            {
                (sender as Button).Background = new SolidColorBrush(Color.FromRgb(228, 228, 228));
                recent.Background = System.Windows.Media.Brushes.White;
                fav.Background = System.Windows.Media.Brushes.White;
            }

            // The same event args are passed on, so NavigateQuickAccessEventAsync reads the same
            // button content to choose what to load.
            await this.NavigateQuickAccessEventAsync(sender, e);
            this.HideLoader();
        }

        #endregion

        private async void UploadFileAsync(object sender, DragEventArgs e, string from)
        {
            // When the drop carries no file list, GetData returns null and nothing is uploaded.
            string[] droppedFilePaths = (string[])e.Data.GetData(DataFormats.FileDrop, false);
            if (droppedFilePaths != null)
            {
                string websiteUrl = string.Empty;
                string folderUrl = string.Empty;

                // The source argument decides where the target URLs come from. Each named branch
                // requires sender to be a FolderNameAndPath whose DataContext has the matching
                // type.
                if (from == "Pinned" || from == "Recent")
                {
                    var selectedItem = (sender as FolderNameAndPath).DataContext as FolderViewModel;
                    websiteUrl = selectedItem.RootFolderPath;

                    // A path that already contains the root is used as is. Otherwise the root is
                    // prefixed. Example: root "/sites/a" and path "/Docs" give "/sites/a/Docs".
                    if (selectedItem.LogLocationPath.Contains(selectedItem.RootFolderPath))
                    {
                        folderUrl = selectedItem.LogLocationPath;
                    }
                    else
                        folderUrl = selectedItem.RootFolderPath + selectedItem.LogLocationPath;
                }
                else if (from == "Teams")
                {
                    var selectedItem = (sender as FolderNameAndPath).DataContext as Team;
                    websiteUrl = selectedItem.WebUrl;

                    if (selectedItem.LibraryUrl.Contains(selectedItem.WebUrl))
                    {
                        folderUrl = selectedItem.LibraryUrl;
                    }
                    else
                        folderUrl = selectedItem.WebUrl + selectedItem.LibraryUrl;
                }
                else if (from == "Company Links")
                {
                    var selectedItem = (sender as FolderNameAndPath).DataContext as ICompanyLink;
                    // Links with any other icon keep both URLs empty, and the upload below is
                    // still called with those empty values.
                    if (selectedItem.Icon == "sp_itdl" || selectedItem.Icon == "sp_folder")
                    {
                        // The web URL is read from the link's Location XML element named WebUrl.
                        // It is null when that element is absent.
                        websiteUrl = selectedItem.Location.Element("WebUrl")?.Value;
                        folderUrl = selectedItem.Url;
                    }
                }
                else if (from == "My Links")
                {
                    var selectedItem = (sender as FolderNameAndPath).DataContext as IMyLink;
                    if (selectedItem.Icon == "sp_itdl" || selectedItem.Icon == "sp_folder")
                    {
                        websiteUrl = selectedItem.Location.Element("WebUrl")?.Value;
                        folderUrl = selectedItem.Url;
                    }
                }
                else
                {
                    // Drops from any other source target the folder currently open in the
                    // explorer.
                    websiteUrl = CurrentWebUrl;
                    folderUrl = CurrentFolderUrl;
                }

                // The upload window reads the shared selection, so it is refreshed right away
                // instead of on the next 500 ms tick.
                GlobalVar.SelectedFiles = droppedFilePaths.ToList();
                UpdateUploadFileWindow(sender, e);
                // The current location is switched to the drop target before the upload, and it
                // stays there afterwards.
                this.CurrentFolderUrl = folderUrl;
                this.CurrentWebUrl = websiteUrl;
                await this.UploadMultipelFilesAsync(websiteUrl, folderUrl, sender, e);
            }
        }

        private async Task CreateFolderRecursive(string parentFolder, string path, bool append)
        {
            try
            {
                // Only the subfolders of path are listed here. Its own files are read separately
                // below.
                string[] dirs = Directory.GetDirectories(path);
                bool filesUploaded = false;

                foreach (string folder in dirs)
                {
                    // The last backslash-separated part is the folder name. Example:
                    // "C:\Docs\Reports" gives "Reports".
                    string[] folderInfoList = folder.Split(Convert.ToChar(@"\"));
                    string folderName = folderInfoList[folderInfoList.Length - 1];

                    // If a server folder cannot be created, the loop ends and the remaining
                    // sibling folders are skipped.
                    bool isSuccess = await this.CreateFolder(parentFolder, folderName, false);
                    if (!isSuccess)
                    {
                        break;
                    }

                    // The files directly in path are uploaded only once, during the first loop
                    // pass that created its folder. Later passes get an empty array.
                    string[] files = filesUploaded ? new string[0] : Directory.GetFiles(path);
                    filesUploaded = true;
                    for (int i = 0; i < files.Length; i++)
                    {
                        string file = files[i];

                        string[] fileInfoList = file.Split(Convert.ToChar(@"\"));
                        string fileName = fileInfoList[fileInfoList.Length - 1];

                        if (fileName != string.Empty)
                        {
                            byte[] fileContent = null;

                            // The whole file is read into memory through a blocking
                            // Dispatcher.Invoke, so the read runs on the UI thread whatever thread
                            // this continuation is on.
                            this.Dispatcher.Invoke(() => fileContent = File.ReadAllBytes(file));

                            try
                            {
                                // A failed upload is swallowed and records no status. Later files
                                // continue.
                                var result = await EmailController.UploadFileFromExplorerAsync(parentFolder, fileName, fileContent, string.Empty, false).ConfigureAwait(false);

                                this.listOfUploadedStatusesFromCreateFolderRecursive.Add(result);
                            }
                            catch
                            {
                            }
                        }
                    }

                    // The server path is built with "/": parent "Docs" and folder "Reports" give
                    // "Docs/Reports".
                    string serverParentFolder = parentFolder + "/" + folderName;
                    // The recursive call has its own try/catch, so a failure inside a subtree is
                    // logged there and does not stop the remaining siblings here.
                    await this.CreateFolderRecursive(serverParentFolder, folder, true);
                }

                // A folder whose own files were not uploaded in the loop above (no subfolders, or
                // the first subfolder could not be created) has them uploaded here.
                if (!filesUploaded)
                {
                    string[] files = Directory.GetFiles(path);
                    {
                        for (int i = 0; i < files.Length; i++)
                        {
                            string file = files[i];

                            string[] fileInfoList = file.Split(Convert.ToChar(@"\"));
                            string fileName = fileInfoList[fileInfoList.Length - 1];

                            if (fileName != string.Empty)
                            {
                                byte[] fileContent = null;

                                this.Dispatcher.Invoke(() => fileContent = File.ReadAllBytes(file));

                                try
                                {
                                    var result = await EmailController.UploadFileFromExplorerAsync(parentFolder, fileName, fileContent, string.Empty, false).ConfigureAwait(false);

                                    this.listOfUploadedStatusesFromCreateFolderRecursive.Add(result);
                                }
                                catch
                                {
                                }
                            }
                        }

                    }
                }
            }
            catch (Exception exception)
            {
                // An exception from directory listing or folder creation ends this level only, and
                // only its message is logged.
                _loggerOld.LogError(exception.Message);
            }
        }


        #endregion //Control Events
    }
}
