using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using Cytefen.Connect.Lormenex.Exceptions;
using Cytefen.Connect.Context;
using Cytefen.Connect.Controllers.Utility;
using Cytefen.Connect.LoggerHelp;
using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel;
using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel.MultipleFileUpload;
using Cytefen.Connect.Resources;
using Cytefen.Connect.ViewModel;
using Cytefen.Connect.WpfControls;
using Cytefen.Connect.WpfControls.LoadingPanel;
using Cytefen.Connect.WpfControls.SearchExplorer;
using Cytefen.LocationData.Abstraction.Fields;
using Cytefen.LocationData.Abstraction.HandlerFunctions;
using Cytefen.LocationData.Abstraction.Location;
using Cytefen.LocationData.Abstraction.Search;
using Cytefen.LocationData.SharePoint.LocationInfo;
using Cytefen.SharePoint.Abstractions;
using Cytefen.UrlUtilities;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;
using Telerik.Windows.DragDrop;

namespace Cytefen.Connect.Outlook.VSTOAddIn
{
    /// <summary>
    /// Interaction logic for OpenFolder.xaml
    /// </summary>
    public partial class OpenFolder
    {

        private static int _showHideDefaultCount;
        private readonly Cytefen.Connect.ViewModel.NavigateQuickAccessViewModel _navigateQuickAccessViewModel = new Cytefen.Connect.ViewModel.NavigateQuickAccessViewModel();

        public string ParentWebUrl { get; set; }

        public string ParentFolderUrl { get; set; }

        public string CurrentWebUrl { get; set; }

        public string CurrentFolderUrl { get; set; }

        public Cytefen.Connect.ViewModel.NavigateQuickAccessViewModel NavigateQuickAccessViewModel
        {
            get => (Cytefen.Connect.ViewModel.NavigateQuickAccessViewModel)GetValue(NavigateQuickAccessViewModelProperty);
            set => SetValue(NavigateQuickAccessViewModelProperty, value);
        }

        public event EventHandler BackButtonClickEvent;
        public event EventHandler HomeSinglePaneEvent;
        public event EventHandler SearchSinglePaneEvent;
        public event EventHandler LogHistoryCacheClearEvent;
        public event EventHandler NavigateQuickAccessEvent;
        public event EventHandler FavouritesEvent;
        public event EventHandler RecentAndMostUsedEvent;
        public event EventHandler CompanyLinkEvent;
        public event EventHandler TeamsEvent;
        public event EventHandler ShowFolderOpenDoubleClickEvent;
        public event EventHandler ShowFolderOpenCompanyLinkDoubleClickEvent;
        public event EventHandler ShowFolderOpenMyLinkDoubleClickEvent;
        public event EventHandler ShowFolderOpenTeamsDoubleClickEvent;
        public event EventHandler ShowFavFolderOpenDoubleClickEvent;
        public event EventHandler NavigateFolderViewButtonBackClickEvent;
        public event EventHandler SuccessMessageEvent;
        public event EventHandler FailureMessageEvent;
        public event EventHandler QuickAccessFolderDropEvent;
        private object CurrentViewId { get; set; }
        public event EventHandler QuickAccessCacheClearEvent;
        public event EventHandler CopyActionEvent;
        public event EventHandler DownloadActionEvent;
        public event EventHandler OpenActionEvent;
        public event EventHandler SelectNotificationBottomBarEvent;
        public ObservableCollection<Cytefen.Connect.ViewModel.Location> PinnedFolders { get; set; } = new ObservableCollection<Cytefen.Connect.ViewModel.Location>();
        public ObservableCollection<FolderViewModel> RecentFolders { get; set; } = new ObservableCollection<FolderViewModel>();
        public ObservableCollection<OpenFolder.SiteNode> QuickAccessSiteNodes { get; set; } = new ObservableCollection<OpenFolder.SiteNode>();
        public bool IsSite = true;
        public NavigateActionsViewModel NavigateActionsViewModel { get; set; } = new NavigateActionsViewModel();
        public SearchGridViewModel DataGridRowViewModel { get; set; } = new SearchGridViewModel();
        private string[] SelectedAttachmentFiles { get; set; }

        public ObservableCollection<RefinerDataViewModel> RefinerDataCollection
        {
            get => (ObservableCollection<RefinerDataViewModel>)GetValue(RefinerDataCollectionProperty);
            set => SetValue(RefinerDataCollectionProperty, value);
        }

        // Store all the search records that will be used to bind next level in the context menu
        public ObservableCollection<DataGridRowRecord> SearchRecords = new ObservableCollection<DataGridRowRecord>();
        // Store all the tree records that will be used to bind next level in the tree
        public ObservableCollection<DataGridRowRecord> TreeViewRecords = new ObservableCollection<DataGridRowRecord>();
        public List<string> FileLocationPathList = new List<string>();
        public List<string> FolderLocationPathList = new List<string>();
        public List<string> FileFolderLocationPathList = new List<string>();

        private Stopwatch _renderWatch = new Stopwatch();
        private NavigateStateHandler _formStateHandler = new NavigateStateHandler();
        private readonly NavigateStateHandler _formStateHandlerTemp = new NavigateStateHandler();
        private readonly RefinerHandler _refinerHandler = new RefinerHandler();
        private readonly ConcurrentDictionary<string, string> _columnFieldsMapping = new ConcurrentDictionary<string, string>();
        private readonly List<FilterData> _filters = new List<FilterData>();
        private bool _requestingData;
        private bool _isInitializeState = true; // the first container opened sets the state up (OpenContainer)
        private readonly ConcurrentDictionary<string, string> _selectedRefiners = new ConcurrentDictionary<string, string>();
        public bool IsNavigateFromSearch;
        private long _lastLoadedTreeViewTime = int.MinValue;
        private bool _isAuthorShowMoreClicked = false;
        private bool _isFileTypeShowMoreClicked = false;
        private Cytefen.LocationData.Abstraction.Location.IPagedResult _currentPage;

        public IMultipleFilesUpload MultipleFileUploadViewModel { get; set; } = new MultipleFilesUploadData();

        public ObservableCollection<IUploadMail> SelectedEmails { get; set; } = new ObservableCollection<IUploadMail>();

        private readonly bool _multipleEmailUploadPanelCollapsed;
        private bool _showChildSites = false;
        private IFieldValuesItem _selectedLinkListItem;
        private readonly DispatcherTimer _timer = new DispatcherTimer();
        private readonly DispatcherTimer _timerToast = new DispatcherTimer();

        private Func<Task> _getNextPageFunction;
        public bool IsScrollSubscribed;

        public bool AttachmentDrop = false;
        private readonly char _splitChar = '|';

        private ILocationInformation _locationInformation;

        private ApplicationSettings _applicationSettings;
        private ViewModel.IContainerSelection _currentContainerLocation;
        private Cytefen.LocationData.Abstraction.Search.IPagedSearchResult _currentSearchPage;
        public List<Task<string>> DownloadTaskDragDrop;
        private string _lastLoadedTreeViewUrl;
        private bool _fromSinglePanView;
        private string _teamslocationUrl = string.Empty;
        private string _caseLocationUrl = string.Empty;
        private bool _isFromTeams;
        private bool _isFromCase;

        public OpenFolder()
        {
            InitializeComponent();
            grdSearchExplorerResult.Visibility = Visibility.Visible;
            this.openFolderPart.Visibility = Visibility.Collapsed;
            _showHideDefaultCount = Convert.ToInt32(ConfigurationManager.AppSettings["ShowHideDefaultCount"]);
            IsNavigateFromSearch = false;

            if (!DragDropBehavior.CheckIfDragInitEventIsPresent())
            {
                DragDropBehavior.DragCompletedEvent += TelerikSearchGrid_DragDropCompleted;
                DragDropBehavior.DragInitEvent += OnGridViewRowDragInitialize;
                DragDropBehavior.DragFeedBackEvent += TelerikSearchGrid_GiveFeedback;
            }
            this.RefinerDataCollection = new ObservableCollection<RefinerDataViewModel>();
            this.NavigateQuickAccessViewModel = _navigateQuickAccessViewModel;
            this.NavigateQuickAccessViewModel.QuickAccessTeam = new QuickAccessTeam();
            this.NavigateQuickAccessViewModel.QuickAccessCase = new QuickAccessCase();




            this.LoaderViewModel = new LoaderViewModel();
        }

        public LoaderViewModel LoaderViewModel
        {
            get => (LoaderViewModel)GetValue(LoaderViewModelProperty);
            set => SetValue(LoaderViewModelProperty, value);
        }

        private List<string> PrepareDragfiles(ObservableCollection<object> gridItems)
        {
            Logger.LogVerbose("[OpenFolderxaml][PrepareDragfiles]Method entered");
            var fileCollection = new List<string>();

            foreach (var item in gridItems.Select(x => (DataGridRowRecord)x).ToArray())
            {
                var dictionary = item.DictionaryValue;

                if (dictionary.FieldValueItem is IHandlerItem fieldValueItem)
                {
                    _locationInformation = fieldValueItem.LocationInformation;
                }
                else if (dictionary.FieldValueItem is ISearchContainer searchContainer)
                {
                    _locationInformation = searchContainer.LocationInformation;
                }
                else if (dictionary.FieldValueItem is ISearchItem searchItem)
                {
                    _locationInformation = searchItem.LocationInformation;
                }

                if (_locationInformation != null)
                {
                    var clientRelativeUrl = new[] { "/sites" };
                    var sharePointLocation = (SharePointLocationInformation)_locationInformation;

                    if (sharePointLocation.LocationType != SharePointLocationType.Web)
                    {
                        var fileLocation = string.Empty;
                        if (sharePointLocation.LocationType == SharePointLocationType.RemoteLibrary)
                        {
                            dictionary.FieldValueItem.FieldValues.TryGetValue("Path", out IFieldValue pathUri);
                            string path = "";
                            if (pathUri != null)
                            {
                                path = pathUri.GetDisplayValue().Result as string ?? "";
                            }
                            if (string.IsNullOrEmpty(path))
                            {
                                path = sharePointLocation.LocationUrl;
                            }

                            string url = path;
                            Uri uri = new Uri(path);

                            string hostPath = uri.GetLeftPart(UriPartial.Authority).TrimEnd('/');
                            fileLocation = $"{url.Replace(hostPath, "")}{_splitChar}{sharePointLocation.WebUrl}";
                        }
                        else if (sharePointLocation.LocationUrl.Contains(clientRelativeUrl[0]))
                        {
                            var relativeUrl = sharePointLocation.LocationUrl.Split(clientRelativeUrl, 2, StringSplitOptions.RemoveEmptyEntries);
                            fileLocation = $"/sites{relativeUrl[1]}{_splitChar}{sharePointLocation.WebUrl}";
                        }
                        else
                        {
                            fileLocation = $"{sharePointLocation.LocationUrl.Replace(sharePointLocation.WebUrl, string.Empty)}{_splitChar}{sharePointLocation.WebUrl}";
                        }

                        fileCollection.Add(fileLocation);
                    }
                }
            }
            Logger.LogVerbose("[OpenFolderxaml][PrepareDragfiles]Method exited");
            return fileCollection;
        }

        private List<Task<string>> DownloadFileFromSharePoint(List<string> fileCollectionLocation)
        {
            Logger.LogVerbose("[OpenFolderxaml][downloadFileFromSharePoint]Method entered");
            try
            {
                if (fileCollectionLocation != null && fileCollectionLocation.Count > 0)
                {
                    Logger.LogVerbose("[OpenFolderxaml][downloadFileFromSharePoint] {filecount}", fileCollectionLocation.Count);
                    var uniqueTempFolderPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
                    Directory.CreateDirectory(uniqueTempFolderPath);

                    var allDownloadTask = new List<Task<string>>();

                    foreach (var file in fileCollectionLocation)
                    {
                        // split file path
                        var filePathElements = file.Split(_splitChar);
                        var fileLocationPath = filePathElements[0];
                        var relativePath = filePathElements[1];

                        var fileName = GetTheFileName(fileLocationPath);
                        var extension = GetTheExtension(fileLocationPath);

                        var fileFolderPath = Path.Combine(uniqueTempFolderPath, Guid.NewGuid().ToString());
                        Directory.CreateDirectory(fileFolderPath);
                        var downloadLocation = fileFolderPath + "\\" + fileName;

                        var aTask = CreateDownloadTask(file, downloadLocation);
                        allDownloadTask.Add(aTask);
                    }

                    Logger.LogVerbose("[OpenFolderxaml][downloadFileFromSharePoint]returning tasklist");
                    return allDownloadTask;
                }
            }
            catch
            {
                throw;
            }
            Logger.LogVerbose("[OpenFolderxaml][downloadFileFromSharePoint]Method exited");
            return null;
        }

        private async Task<string> CreateDownloadTask(string fileUrl, string filePath)
        {
            Logger.LogVerbose("[OpenFolderxaml][CreateDownloadTask]Method entered");
            try
            {
                Logger.LogVerbose("[OpenFolderxaml][CreateDownloadTask] downloading file {file}", fileUrl);
                // split file path
                var filePathElements = fileUrl.Split(_splitChar);
                var relativeUrl = filePathElements[0];
                var baseUrl = filePathElements[1];

                var httpWebRequest = await FileOperations.GetFileContentAsync(new Uri(baseUrl).GetLeftPart(UriPartial.Authority) + relativeUrl).ConfigureAwait(true);
                File.WriteAllBytes(filePath, httpWebRequest);
                
                Logger.LogVerbose("[OpenFolderxaml][CreateDownloadTask]returning file location {file}", filePath);
                return filePath;
            }
            catch
            {
                throw;
            }
        }

        private string GetTheFileName(string fileDetails)
        {
            return fileDetails.Split('/').Last();
        }
#if false // repeat of TelerikSearchGrid_DragDropCompleted: the one built is OpenFolder.SearchDataAndDrops.cs (the fuller one: drags the downloaded files out)
        private async void TelerikSearchGrid_DragDropCompleted(object sender, DragDropCompletedEventArgs args)
        {
            if (DownloadTaskDragDrop == null)
            {
                return;
            }

            IEnumerable<CytefenConnectFileDownloadException> allTheDownloadExceptions = new List<CytefenConnectFileDownloadException>();

            var allDoneTasks = DownloadTaskDragDrop.Select(ProcessDownloadFileCompletionTask);
            var whoToAwait = Task.WhenAll(allDoneTasks);

            try
            {
                await whoToAwait;
            }
            catch (AggregateException ex)
            {
                Logger.LogError(ex, "[OpenFolderxaml][TelerikSearchGrid_DragDropCompleted] Something went wrong in {file}", Logger.GetCallingMemberDetailsWithFilePath("TelerikSearchGrid_DragDropCompleted", 708, "C:\\actions-runner\\_work\\Cytefen.Connect.ClientSide\\Cytefen.Connect.ClientSide\\Cytefen.Connect.Outlook.VSTOAddIn\\WPFUserControls\\OpenFolder.xaml.cs"));
            }

            allTheDownloadExceptions = from aDoneTask in allDoneTasks
                                       where (aDoneTask.Result.Item1 is CytefenConnectFileDownloadException)
                                       select ((CytefenConnectFileDownloadException)aDoneTask.Result.Item1);

            var errorMessage = GetErrorMessagesIfAny(allTheDownloadExceptions);

            if (!string.IsNullOrEmpty(errorMessage))
            {
                Logger.LogWarning("[OpenFolderxaml][TelerikSearchGrid_DragDropCompleted] Exceptions");
                DispatcherHelper.UIDispatcher.BeginInvoke(new Action(() =>
                {
                    ModalPopUpHelper.ShowMessage(errorMessage, Cytefen.Connect.Resources.Resources.CytefenResource.MessageTypeError, Globals.ThisAddIn.TpControl.CurrentOutlookWindowHandle);
                }));
            }
            else
            {
                Logger.LogInformation("[OpenFolderxaml][TelerikSearchGrid_DragDropCompleted] No Exceptions");
            }
        }
#endif

        private string GetErrorMessagesIfAny(IEnumerable<CytefenConnectFileDownloadException> allTheDownloadExceptions)
        {

            var messages = string.Join("\n", allTheDownloadExceptions.Select(e => e.Filename));
            if (!string.IsNullOrEmpty(messages))
            {
                messages = Cytefen.Connect.Resources.Resources.CytefenResource.FileDownloadErrorMessageHead + ":\n\n" + messages;
            }

            return messages ?? "";
        }

        private static async Task<(Exception, T)> ProcessDownloadFileCompletionTask<T>(Task<T> task)
        {
            if (task == null)
                throw new ArgumentNullException("task");

            try
            {
                T result = await task;
                return (null, result);
            }
            catch (Exception e)
            {
                return (e, default(T));
            }
        }

        private void TelerikSearchGrid_GiveFeedback(object sender, Telerik.Windows.DragDrop.GiveFeedbackEventArgs e)
        {
            e.UseDefaultCursors = false;
            e.SetCursor(Cursors.Cross);
            e.Handled = true;
        }

        /// <summary>
        /// On row drag from grid
        /// </summary>
        /// <param name="sender">gridView</param>
        /// <param name="args">Event arguments</param>
        private void OnGridViewRowDragInitialize(object sender, DragInitializeEventArgs args)
        {
            args.AllowedEffects = DragDropEffects.Copy;
            try
            {
                var gridView = (GridViewDataControl)sender;
                var fileCount = CytefenConnectSettings.Instance.DragFileCount;
                if (gridView.SelectedItems.Count > 0 && gridView.SelectedItems.Count <= fileCount)
                {
                    var fileCollectionUrl = PrepareDragfiles(gridView.SelectedItems);
                    DownloadTaskDragDrop = DownloadFileFromSharePoint(fileCollectionUrl);
                    args.Handled = true;
                }
                else
                {
                    if (gridView.SelectedItems.Count > fileCount)
                    {
                        Logger.LogInformation("Files more than 10");
                        args.Data = null;
                        args.DragVisual = null;
                        args.Handled = false;
                        args.Cancel = true;
                        this.Dispatcher.Invoke(() =>
                        {
                            ModalPopUpHelper.ShowMessage(Cytefen.Connect.Resources.Resources.CytefenResource.ExceedingFileCountErrorMessageForDrag, Cytefen.Connect.Resources.Resources.CytefenResource.MessageTypeInformation, Globals.ThisAddIn.TpControl.CurrentOutlookWindowHandle);
                        });

                    }
                    else
                    {
                        Logger.LogInformation("No files to be drag and drop");
                    }
                }
            }
            catch
            {
                args.Data = null;
                args.DragVisual = null;
                args.Handled = false;
                throw;
            }
        }
        private async void OnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (_requestingData)
            {
                return;
            }

            if (((ScrollViewer)sender).VerticalOffset >= ((ScrollViewer)sender).ScrollableHeight)
            {
                _requestingData = true;
                if (_getNextPageFunction != null)
                {
                    await _getNextPageFunction.Invoke();
                }

                _requestingData = false;
            }
        }

        #region Search Explorer

        /// <summary>
        /// Perform the search when the user types text in the search box
        /// </summary>
        /// <param name="sender">the sender</param>
        /// <param name="e">the event arguments</param>
        private async void SearchTermTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            SearchOnTextChange();
        }

        private async void SearchOnTextChange()
        {
            var searchTerm = SearchTermTextBox.Text;

            StopSearch();

            if (!string.IsNullOrEmpty(searchTerm))
            {
                if (searchTerm.Length >= 3)
                {
                    _selectedRefiners.Clear();
                    _timer.Interval = TimeSpan.FromMilliseconds(500);
                    _timer.Tick += StartSearch;
                    _timer.Start();
                }
            }
            if (string.IsNullOrEmpty(searchTerm) && this._formStateHandler.Current.ContainerLocation is not null)
            {
                SharePointLocationInformation tempLocation = (SharePointLocationInformation)this._formStateHandler.Current.ContainerLocation.LocationInformation;
                await OpenContainer(tempLocation.LocationUrl, "fromsearch", this._formStateHandler.Current.SelectedFavorite, false, false, false, false);
            }
        }
        private async void StartSearch(object sender, EventArgs e)
        {
            try
            {
                this.StopSearch();
                this.txtBlockNoItem.Visibility = Visibility.Collapsed;
                this.openFolderPart.Visibility = Visibility.Collapsed;
                grdSearchExplorerResult.Visibility = Visibility.Visible;
                this.TelerikSearchGrid.SortDescriptors.Clear();
                _filters.Clear();
                this._formStateHandler.Current.SearchValue = SearchTermTextBox.Text;
                await SearchEverything();
                if (this._formStateHandler.Current.ContainerLocation is not null)
                {
                    SharePointLocationInformation currentLibInformation = (SharePointLocationInformation)this._formStateHandler.Current.ContainerLocation.LocationInformation;
                    if (currentLibInformation.LocationType == SharePointLocationType.Web || currentLibInformation.LocationType == SharePointLocationType.RemoteRoot)
                    {
                        this.grdNewFolderMenu.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        this.grdNewFolderMenu.Visibility = Visibility.Visible;
                    }
                }
                else
                {
                    this.grdNewFolderMenu.Visibility = Visibility.Collapsed;
                }
                if (this._formStateHandler.Current.ContainerLocation is not null && !string.IsNullOrEmpty(this._formStateHandler.Current.SearchValue))
                {
                    this.btnGlobalSearch.Visibility = Visibility.Visible;
                }
                else
                {
                    this.btnGlobalSearch.Visibility = Visibility.Collapsed;
                }
                this._isAuthorShowMoreClicked = false;
            }
            catch (Exception exception)
            {
                Logger.LogError(exception, "Something went wrong in {file}", Logger.GetCallingMemberDetailsWithFilePath("StartSearch", 545, "C:\\actions-runner\\_work\\Cytefen.Connect.ClientSide\\Cytefen.Connect.ClientSide\\Cytefen.Connect.Outlook.VSTOAddIn\\WPFUserControls\\OpenFolder.xaml.cs"));
            }

        }

        private void StopSearch()
        {
            _timer.Tick -= StartSearch;
            _timer.Stop();
        }
        #endregion

        public void InitializeState()
        {
            this._formStateHandler = new NavigateStateHandler();
            this._formStateHandler.History.Clear();

            this._applicationSettings = new ApplicationSettings(Globals.ThisAddIn.DataSourceProvider);
            this._applicationSettings.Load();

            DataBindSearchControls();
            this._isInitializeState = true;
            this.IsNavigateFromSearch = false;
            this.TxtSearchBlock.Text = Cytefen.Connect.Resources.Resources.CytefenResource.SearchInSharepoint;
        }

        public async Task OpenContainer(string locationUrl, string openfromfolder, Favorite favorite = null, bool isNavigateFromSearch = false, bool fromTree = false, bool isFromTeams = false, bool isFromCase = false, string teamLocationUrl = "")
        {
            var containerLocation = await this.GetContainerLocationOrNullAsync(locationUrl).ConfigureAwait(true);
            var locationInformation = containerLocation?.LocationInformation;
            if (locationInformation is null)
            {
                LogHistoryCacheClearEvent?.Invoke(null, null);
                return;
            }

            if (isNavigateFromSearch)
            {
                _isInitializeState = true;
            }

            this.IsNavigateFromSearch = _isInitializeState;
            if (_isInitializeState)
            {

                this._formStateHandler = new NavigateStateHandler();
                this._formStateHandler.Current = new NavigateState();

                this.SearchTermTextBox.Text = "";
                this.TxtSearchBlock.Text = Cytefen.Connect.Resources.Resources.CytefenResource.SearchInSharepoint;
                this._applicationSettings = new ApplicationSettings(Globals.ThisAddIn.DataSourceProvider);
                this._applicationSettings.Load();
                this.ClearDataForNewContainer();
                this.DataBindSearchControls();
                this.StackSearchRefiner.Visibility = Visibility.Collapsed;
                this._isInitializeState = false;
                this.btnSearchExplorerBack.Visibility = Visibility.Collapsed;
            }

            //if container from favorites then bind only favorites in the tree view
            if (favorite is not null)
            { this._formStateHandler.Current.SelectedFavorite = favorite.IsSharePointFavorite is false ? favorite : new Favorite(); }
            this.trvFolderView.Visibility = Visibility.Visible;
            // The folder tree of the location's web, opened down to the location (LoadTreeView).
            if (locationInformation is not null)
            { this.LoadTreeView(((SharePointLocationInformation)locationInformation).WebUrl); }

            //Check the containerLocation is Location or has the URLparent
            var sharePointLocationInformation = (SharePointLocationInformation)locationInformation;

#if OLDER_VERSION // left out of the build: an older classification of locations: the Remote* kinds (a library, list or root on another site) are never yielded by 018's location parsing, and a location has no DisplayName; the team and case breadcrumbs below are kept by the flags isFromTeams/isFromCase
            switch (sharePointLocationInformation.LocationType)
            {
                case SharePointLocationType.RemoteLibrary:

                    if (!string.IsNullOrEmpty(teamLocationUrl))
                    {
                        this._teamslocationUrl = teamLocationUrl;
                    }
                    this.NavigateQuickAccessViewModel = new Cytefen.Connect.ViewModel.NavigateQuickAccessViewModel
                    {
                        QuickAccessTeam = new QuickAccessTeam
                        {
                            Name = sharePointLocationInformation.DisplayName,
                            IsBreadCrumbVisible = Visibility.Visible
                        }
                    };
                    break;

                case SharePointLocationType.RemoteList:
                case SharePointLocationType.RemoteRoot:
                case SharePointLocationType.RemoteUnknown:

                    if (!string.IsNullOrEmpty(teamLocationUrl))
                    {
                        this._caseLocationUrl = teamLocationUrl;
                    }
                    this.NavigateQuickAccessViewModel.QuickAccessCase = new QuickAccessCase { Name = sharePointLocationInformation.DisplayName, IsBreadCrumbVisible = Visibility.Visible };

                    break;
            }
#endif
            this._isFromTeams = isFromTeams;
            this._isFromCase = isFromCase;

            this._formStateHandler.Current.ContainerLocation = containerLocation;

            if (isFromTeams)
            {
                this.NavigateQuickAccessViewModel.QuickAccessTeam.CurrentLocation = locationUrl;
            }
            if (isFromCase)
            {
                this.NavigateQuickAccessViewModel.QuickAccessCase.CurrentLocation = locationUrl;
            }

            this._refinerHandler.FieldFilter = sharePointLocationInformation;
            this._refinerHandler.Filters = new ObservableCollection<object>(this._filters);
            this._refinerHandler.RefinerDataCollection = new ObservableCollection<RefinerDataViewModel>(this.RefinerDataCollection);

            if (locationInformation is not null)
            {
                if (sharePointLocationInformation.LocationType != SharePointLocationType.Web)
                {
                    await BindListItems(locationInformation);
                }
                // A library, list or folder is listed by BindListItems (with a favourite's query);
                // searching after it would replace that listing, so only a site is searched.
                else
                {
                    await this.SearchEverything();
                }
            }
        }
    }
}
