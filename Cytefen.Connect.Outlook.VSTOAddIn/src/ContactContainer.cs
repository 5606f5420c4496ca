/*
 * Runs the contacts pane of the Outlook task pane. It loads a paged, filtered and sorted list of
 * contacts and companies from the REST service, shows the details of the row the user picks, opens
 * the add and edit dialogs, and exports the whole directory to CSV. Every request goes through
 * GetresultsAsync against the base URL read in the constructor, and Json.NET deserializes each
 * reply. LoadResult resets the paging state (ReturnResult, PageNumber and both continuation
 * tokens). LoadNextPageResult, also called by the scroll handler, appends each page to
 * ReturnResult and then puts a sorted copy into the view model. Picking a row stores its id in
 * hidden text blocks, which the dialogs' Closed handler reads back to reload the same details.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Text;
using System.Threading.Tasks;
using Cytefen.Connect.Controllers.UtilityFunctions;
using Cytefen.Connect.LoggerHelp;
using Cytefen.Connect.WpfControls.Contacts;
using Cytefen.Connect.WpfControls.Common;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Application = System.Windows.Application;
using Binding = System.Windows.Data.Binding;
using Window = System.Windows.Window;
using System.Web;
using Cytefen.Connect.Controllers.Authentication;
using Cytefen.Connect.ViewModel;
using Cytefen.Connect.Context;
using Cytefen.Connect.Resources.Resources;
using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel;
using Cytefen.Connect.Outlook.VSTOAddIn.WPFUserControls;
using Cytefen.Restful.Shenanigans;
using JetBrains.Annotations;
using Company = Cytefen.Connect.ViewModel.Company;

namespace Cytefen.Connect.Outlook.VSTOAddIn
{
    /// <summary>
    ///     Interaction logic for ContactContainer.xaml
    /// </summary>
    public partial class ContactContainer
    {

        /// <summary>
        /// Raised by Button_Click, through CollapseTaskPane, after the task pane width has been
        /// narrowed. The click's event args are passed on unchanged.
        /// </summary>
        public event EventHandler CollapseContactTaskPaneEvent;
        /// <summary>
        /// Raised by every dialog outcome handler near the end of the class, each time after it has
        /// put its message into txtContactNotification. A subscriber that reads that text therefore
        /// sees the message for the outcome that just happened.
        /// </summary>
        public event EventHandler ContactToastNotificationEvent;

        #region Public Properties

        /// <summary>
        /// Property Contact Listing Collection View Model
        /// </summary>
        [NotNull]
        public ObservableCollection<ContactListing> ContactListingCollectionViewModel { get; set; }
        

        #endregion

        #region Private Variables

        /// <summary>
        /// Static, so every instance and the static GetresultsAsync callers share one base URL.
        /// Each run of the constructor assigns it again from the ApiServiceHostUrl app setting.
        /// </summary>
        private static string _serviceApiUrl = String.Empty;
        /// <summary>
        /// The current sort direction, set by the two sort buttons. Every reload, search and scroll
        /// page receives it, so newly loaded items keep the order the user chose.
        /// </summary>
        private bool _isDesc = false;
        private bool _onSearch = false;
        /// <summary>
        /// Static because the static GetresultsAsync logs through it. Each run of the constructor
        /// replaces it.
        /// </summary>
        private static ILogger _logger;
        /// <summary>
        /// True while a scroll-triggered page load is being awaited. ScrollChanged events that
        /// arrive during that load return at once, so a single bottom-of-list scroll requests only
        /// one page.
        /// </summary>
        private bool _requestingData;
        #endregion
        public event EventHandler DownloadContactFileActionEvent;

        /// <summary>
        /// Continuation token for the next page of contacts, sent URL-encoded in the listing query.
        /// LoadResult sets it to null to start from the first page, and each reply sets it again.
        /// </summary>
        public string TokenContact { get; set; }
        /// <summary>
        /// Continuation token for the next page of companies. It is cleared by LoadResult and
        /// refilled from each reply, like TokenContact.
        /// </summary>
        public string TokenCompany { get; set; }

        /// <summary>
        /// Page counter. LoadResult resets it to 1 and the scroll handler raises it before each
        /// further page. With the Azure datastore it is also sent as both tokens.
        /// </summary>
        public int PageNumber { get; set; }

        /// <summary>
        /// Id of the row the user last clicked. MouseLeave compares each row against it, so that
        /// row keeps its highlight while the pointer moves away.
        /// </summary>
        public string SelectedContact { get; set; }

        /// <summary>
        /// The listing binds to its ContactListingResultItems collection. Each load, search or sort
        /// replaces that collection whole, so the list is never edited item by item.
        /// </summary>
        public ContactListingViewModel ContactListingViewModel { get; } = new ContactListingViewModel();

        /// <summary>
        /// Backs the primary details panel. LoadContactDetails blanks its fields before each fetch,
        /// and the two detail overloads fill them.
        /// </summary>
        public ContactPrimaryDetailsViewModel ObjContactPrimaryDetailsViewModel { get; set; } = new ContactPrimaryDetailsViewModel();

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public ContactContainer()
        {
            // Must come first, because the lines below use named elements that exist only after
            // the XAML has been loaded.
            InitializeComponent();
            PageNumber = 1;
            _logger = SerilogLogger.CreateLogger<ContactContainer>();
            // Read once here. The listing, search, details, company and export URLs are all built
            // on this base.
            _serviceApiUrl = ConfigurationManager.AppSettings["ApiServiceHostUrl"];
            GrdFilterSearchResult.Visibility = Visibility.Visible;
            GrdContactSearchResults.Visibility = Visibility.Visible;
            ScrollSearchResults.Visibility = Visibility.Visible;
            SearchContactTextBox.Focus();
            // The export button appears only when the ShowExportValue setting is on.
            ExportContactButton.Visibility = CytefenConnectSettings.Instance.ShowExportValue ? Visibility.Visible : Visibility.Collapsed;
        }

        #endregion


        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Stored before the next line changes the width, so the earlier width stays available
            // in PreviousTaskPaneWidth after the pane collapses.
            Globals.ThisAddIn.PreviousTaskPaneWidth = Globals.ThisAddIn.TpControl.Width;

            this.Dispatcher.Invoke(() => { Globals.ThisAddIn.TpControl.Width = SizeController.GeCollapsedTaskPaneWidth(); });
            CollapseTaskPane(e);
        }

        protected virtual void CollapseTaskPane(EventArgs e)
        {
            CollapseContactTaskPaneEvent?.Invoke(this, e);
        }

        private void ObjAddContactWindow_Closed(object sender, EventArgs e)
        {
            // SelectedDetailsId and SelectedIsCompany are text blocks that LoadContactDetails
            // fills. They still hold the item that was shown when the dialog was opened.
            var detailsId = SelectedDetailsId.Text;
            var selectedIsCompany = SelectedIsCompany.Text;

            // The new-item buttons set ContactCompanyId to 0, and the edit button sets it to the
            // edited id. A positive value therefore means an edit: the same details reload with
            // isEdited true, which leaves the current panels visible, and the list is rebuilt.
            // After a create, only the list is rebuilt.
            if (Globals.ThisAddIn.ContactCompanyId > 0)
            {
                LoadContactDetails(detailsId, selectedIsCompany, true);
                LoadResult(_filter, _isDesc);

               
            }
            else
            {

                LoadResult(_filter, _isDesc);

            }
            // LoadContactDetails and LoadResult are async void and return at their first await, so
            // this block runs before their replies arrive. The loader shown here stays up until
            // one of those loads hides it.
            this.Dispatcher.Invoke(() =>
            {
                Globals.ThisAddIn.TpControl.ShowLoader();
                CompanyTabContainerControl.CompanyFilesResults.Items.Refresh();
            });


        }

        private void ContactListing_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The loader stays visible until LoadContactDetails hides it at its end, after the
            // detail requests.
            Globals.ThisAddIn.TpControl.ShowLoader();
            // Every row first goes back to the normal fill brush, so only the clicked row ends up
            // highlighted.
            foreach (var item in contactListingResultItems.Items)
            {

                Grid itemsControl = this.FindItemControl(this.contactListingResultItems, "gridContactListing", item) as Grid;

                ((Grid)itemsControl.Parent).Background = Application.Current.TryFindResource("AddInFill") as SolidColorBrush;
                ((TextBlock)itemsControl.FindName("textBlockContactName")).Background = Application.Current.TryFindResource("AddInFill") as SolidColorBrush;
                ((Grid)itemsControl.FindName("gridContactName")).Background = Application.Current.TryFindResource("AddInFill") as SolidColorBrush;
            }

            // The sender is the row grid. Its parent and its named parts carry the row background,
            // so all three are painted with the selection brush.
            var gridContactItem = sender as Grid;

            ((Grid)gridContactItem.Parent).Background = Application.Current.TryFindResource("AddInMouseOverElement") as SolidColorBrush;
            ((TextBlock)gridContactItem.FindName("textBlockContactName")).Background = Application.Current.TryFindResource("AddInMouseOverElement") as SolidColorBrush;
            ((Grid)gridContactItem.FindName("gridContactName")).Background = Application.Current.TryFindResource("AddInMouseOverElement") as SolidColorBrush;

            // Hidden ContactListID and IsCompany text blocks in the row give the id and the
            // company flag text. LoadContactDetails compares that text with "True" and "False".
            var selectdContactId = ((TextBlock)gridContactItem.FindName("ContactListID")).Text;
            // Remembered so that gridContactListing_MouseLeave does not clear this row's
            // highlight.
            SelectedContact = selectdContactId;
            var selectedIsCompany = ((TextBlock)gridContactItem.FindName("IsCompany")).Text;
            LoadContactDetails(selectdContactId, selectedIsCompany, false);
        }

        /// <summary>
        /// Returns the element with the given name from the data template generated for item. It
        /// returns null when no container has been generated for that item yet.
        /// </summary>
        public object FindItemControl(ItemsControl itemsControl, string controlName, object item)
        {
            var presenter = itemsControl.ItemContainerGenerator.ContainerFromItem(item) as ContentPresenter;
            if (presenter == null) return null;
            // Builds the template if it has not been applied, so FindName can reach the template
            // parts of a container that has not been rendered yet.
            presenter.ApplyTemplate();
            return presenter.ContentTemplate.FindName(controlName, presenter);
        }

        private void SearchContactTextBox_KeyUp(object sender, KeyEventArgs e)
        {
            // Searching starts at three characters. "ab" does nothing, "abc" calls the search
            // endpoint, and an empty box reloads the normal listing with the current filter and
            // sort.
            string searchText = SearchContactTextBox.Text.Trim();
            if (String.IsNullOrEmpty(searchText))
            {
                LoadResult(_filter, _isDesc);
            }
            else if (searchText.Length >= 3)
            {
                // Not awaited, so the key handler returns at once. SearchContacts catches and logs
                // its own errors.
                SearchContacts(_isDesc);
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {


            var result = ContactContainer._serviceApiUrl + "/api/contact/getContactListing/1/false";


        }

        private void BtnDescSort_Click(object sender, RoutedEventArgs e)
        {
            // Swaps the buttons, so the one shown always offers the opposite order to the current
            // one.
            btnDescSort.Visibility = Visibility.Hidden;
            btnAscSort.Visibility = Visibility.Visible;
            _isDesc = true;
            // Re-sorts only the items already shown, with no request. Setting _isDesc first makes
            // later pages and reloads use the same order.
            var result = new ObservableCollection<ContactListing>(ContactListingViewModel.ContactListingResultItems.OrderByDescending(x => x.Name));
            ContactListingViewModel.ContactListingResultItems = result;
        }

        private void BtnAscSort_Click(object sender, RoutedEventArgs e)
        {
            btnAscSort.Visibility = Visibility.Hidden;
            btnDescSort.Visibility = Visibility.Visible;
            _isDesc = false;
            var result = new ObservableCollection<ContactListing>(ContactListingViewModel.ContactListingResultItems.OrderBy(x => x.Name));
            ContactListingViewModel.ContactListingResultItems = result;
        }

        private void CombolistingFilter_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Globals.ThisAddIn.TpControl?.ShowLoader();

            // The content text of each newly selected ListBoxItem becomes the filter.
            // LoadNextPageResult compares it with the localized All, Contact and Company strings.
            foreach (var addedItem in e.AddedItems)
            {
                _filter = ((ListBoxItem)addedItem).Content.ToString();
                LoadResult(_filter, _isDesc);
            }
        }


        private async void Filter_OnClick(object sender, RoutedEventArgs e)
        {
            // Only a ComboBox sender is handled. Its SelectedValue text becomes the filter for a
            // full reload with the current sort.
            if (!(sender is ComboBox filterContactView)) return;
            _filter = filterContactView.SelectedValue.ToString();
            LoadResult(_filter, _isDesc);
        }

        /// <summary>
        /// GET with a JSON Accept header through the shared authenticated client. On any failure it
        /// logs and returns an empty body, which deserializes to null, so callers always receive a string.
        /// </summary>
        public static async Task<string> GetresultsAsync(string restUrl)
        {
            try
            {
                // Taken from the shared provider for the CytefenIntelligentApi name, so no new
                // HttpClient is created per call.
                var client = CytefenConnectHttpClientsProvider.Instance.GetAuthenticatedHttpClient(Connect.Common.Constants.CytefenCommonConstants.ApiName.CytefenIntelligentApi);


                var request = new HttpRequestMessage(HttpMethod.Get, restUrl);
                request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                // The OR adds TLS 1.1 and 1.2 to the process-wide ServicePointManager setting and
                // keeps any protocols that were already enabled. It runs on every call, before the
                // request is sent.
                ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

                var response = await client.SendAsync(request);
                // A non-success status throws here and lands in the catch. An HTTP error therefore
                // returns the same empty string as a network failure, and callers cannot tell the
                // two apart.
                response.EnsureSuccessStatusCode();

                var responseContent = await response.Content.ReadAsStringAsync();
                return responseContent;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Something went wrong in {methodName}", "PopulateMailMetadata");


                return string.Empty;
            }
        }

        /// <summary>
        /// Shows the filter bar, result grid and scroll area. The constructor sets this same state
        /// at start-up.
        /// </summary>
        private void ShowSearchResultHideLogEmail()
        {
            GrdFilterSearchResult.Visibility = Visibility.Visible;
            GrdContactSearchResults.Visibility = Visibility.Visible;
            ScrollSearchResults.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Collapses the same three areas that ShowSearchResultHideLogEmail shows.
        /// </summary>
        private void HideSearchResultShowLogEmail()
        {
            GrdFilterSearchResult.Visibility = Visibility.Collapsed;
            GrdContactSearchResults.Visibility = Visibility.Collapsed;
            ScrollSearchResults.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Shows the loader and redraws the company files list from its current items, without a
        /// new request.
        /// </summary>
        private void RefreshCompanyFiles()
        {
            Globals.ThisAddIn.TpControl.ShowLoader();
            CompanyTabContainerControl.CompanyFilesResults.Items.Refresh();
        }

        /// <summary>
        /// Holds the listing gathered across pages. LoadResult and SearchContacts clear it.
        /// LoadNextPageResult appends each page to it and may replace it with a copy filtered by
        /// the search text.
        /// </summary>
        private List<Cytefen.Connect.ViewModel.ContactListing> ReturnResult { get; set; } = new List<ContactListing>();

        /// <summary>
        /// Starts as the literal "All". LoadNextPageResult compares it with CytefenResource.All,
        /// and if the two differ, the default URL with showAllOptions=1 is used, which asks for the
        /// same thing.
        /// </summary>
        private string _filter = "All";

        /// <summary>
        /// Starts the listing over. It clears the gathered items, resets the page number and both
        /// tokens, and scrolls to the top before loading the first page. Because it is async void,
        /// callers carry on while the request runs.
        /// </summary>
        public async void LoadResult(string loadMode, bool isDesc)
        {
            ReturnResult.Clear();
            PageNumber = 1;
            TokenContact = null;
            TokenCompany = null;
            // At offset 0 the scroll handler's VerticalOffset > 0 test fails, so this reset does
            // not itself trigger a second page load.
            ScrollSearchResults.ScrollToVerticalOffset(0);
            await LoadNextPageResult(loadMode, isDesc);

        }
        private async Task LoadNextPageResult(string loadMode, bool isDesc, bool fromScroll = false)
        {
            // For the Azure datastore the page number is sent as both tokens: after two scroll
            // loads PageNumber is 3 and both tokens are "3". Other datastores keep the tokens
            // taken from the previous reply.
            if (CytefenConnectSettings.Instance.SettingContactDatastore == "Azure")
            {
                TokenCompany = PageNumber.ToString();
                TokenContact = PageNumber.ToString();
            }
            try
            {
                var searchText = SearchContactTextBox.Text.Trim();
                Globals.ThisAddIn.TpControl?.ShowLoader();

                var resource = string.Empty;
                // Default URL, used when loadMode matches none of the three resource strings. It
                // is identical to the All request, showAllOptions=1.
                resource = ContactContainer._serviceApiUrl +
                           "/api/contact/getContactListing?showAllOptions=1&" + string.Format(
                               "orderDesc={0}&continuationTokenContact={1}&continuationTokenCompany={2}&fromScroll={3}", isDesc,
                               HttpUtility.UrlEncode(TokenContact), TokenCompany, fromScroll);

                // loadMode is compared with localized resource strings, so the filter values must
                // match CytefenResource.All, Contact and Company exactly.
                if (loadMode == CytefenResource.All)
                {
                    resource = ContactContainer._serviceApiUrl + "/api/contact/getContactListing?showAllOptions=1&" +
                               string.Format(
                                   "orderDesc={0}&continuationTokenContact={1}&continuationTokenCompany={2}&fromScroll={3}", isDesc,
                                   HttpUtility.UrlEncode(TokenContact), TokenCompany, fromScroll);
                }
                else if (loadMode == CytefenResource.Contact)
                {
                    // The contacts-only filter sends showAllOptions=2. The sort, token and
                    // fromScroll parameters are the same as for All.
                    resource = ContactContainer._serviceApiUrl + "/api/contact/getContactListing?showAllOptions=2&" +
                               string.Format(
                                   "orderDesc={0}&continuationTokenContact={1}&continuationTokenCompany={2}&fromScroll={3}", isDesc,
                                   HttpUtility.UrlEncode(TokenContact), TokenCompany, fromScroll);
                }
                else if (loadMode == CytefenResource.Company)
                {
                    // The companies-only filter sends showAllOptions=3, with the other parameters
                    // unchanged.
                    resource = ContactContainer._serviceApiUrl + "/api/contact/getContactListing?showAllOptions=3&" +
                               string.Format(
                                   "orderDesc={0}&continuationTokenContact={1}&continuationTokenCompany={2}&fromScroll={3}", isDesc,
                                   HttpUtility.UrlEncode(TokenContact), TokenCompany, fromScroll);
                }

                var resultString = await GetresultsAsync(resource);

                // The whole reply is deserialized as a list; GetresultsAsync returns an empty body
                // on failure, which gives null, and the loop below throws into the catch.
                var singlePageContacts = JsonConvert.DeserializeObject<List<ContactListing>>(resultString);

                // Names lose leading and trailing commas and spaces in three passes. For example,
                // ", Lee, " becomes " Lee, " after the first pass, "Lee," after the second and
                // "Lee" after the third.
                foreach (var item in singlePageContacts)
                {
                    if (item.Name != null)
                    {
                        item.Name = item.Name.Trim(',');
                        item.Name = item.Name.Trim(' ');
                        item.Name = item.Name.Trim(',');
                        // Default icon, replaced below for companies. Items with a null Name keep
                        // whatever IconPath arrived in the reply.
                        item.IconPath = "../Images/contacts.png";

                        if (item.IsCompany)
                        {
                            item.IconPath = "../Images/company.png";
                        }
                    }

                    // Contains uses ContactListing's Equals, so an item equal to one already
                    // gathered from an earlier page is not added a second time.
                    if (!ReturnResult.Contains(item))
                    {
                        ReturnResult.Add(item);
                    }
                }

                // The tokens for the next page come from the first contact and the first company
                // in this reply. A reply with no contacts sets TokenContact to null, and a reply
                // with no companies does the same to TokenCompany.
                TokenContact = singlePageContacts.Where(x => x.IsCompany == false).FirstOrDefault()?.ContinuationToken;
                TokenCompany = singlePageContacts.Where(x => x.IsCompany == true).FirstOrDefault()?.ContinuationToken;

                // Keeps only names that contain the search text, ignoring case, so "ann" keeps
                // "Hannah". The filtered list replaces ReturnResult, so later pages append to the
                // narrowed list.
                if (searchText.Length > 0)
                {
                    ReturnResult = ReturnResult.Where(x => x.Name.ToLower().Contains(searchText.ToLower())).ToList();
                }

                // All view changes for this page go through the control's dispatcher.
                Dispatcher.Invoke(() =>
                {
                    var result = new ObservableCollection<ContactListing>(ReturnResult);
                    if (isDesc)
                    {
                        result = new ObservableCollection<ContactListing>(ReturnResult.OrderByDescending(x => x.Name));
                    }
                    else
                    {
                        result = new ObservableCollection<ContactListing>(ReturnResult.OrderBy(x => x.Name));
                    }

                    // Replacing the collection, instead of adding to it, gives the bound list its
                    // new sorted contents in one change.
                    ContactListingViewModel.ContactListingResultItems = result;

                    ShowSearchResultHideLogEmail();

                    NoResults.Visibility = Visibility.Collapsed;


                    // The details of any earlier selection are hidden, because the new list starts
                    // with no chosen row.
                    btnEditContactCompany.Visibility = Visibility.Hidden;
                    GridCompanyPrimaryDetail.Visibility = Visibility.Hidden;
                    GridContactPrimaryDetail.Visibility = Visibility.Hidden;
                    GridCompanyIcon.Visibility = Visibility.Hidden;
                    GridContactIcon.Visibility = Visibility.Hidden;
                    grdCompanyTabControl.Visibility = Visibility.Collapsed;
                    grdContactTabControl.Visibility = Visibility.Collapsed;

                    if (ReturnResult != null && ReturnResult.Count > 0)
                    {
                        // Items[0] is the first row of the newly sorted list. Its template parts
                        // can be found only if WPF has already generated a container for it;
                        // otherwise the else branch runs.
                        if (this.FindItemControl(contactListingResultItems, "gridContactListing", contactListingResultItems.Items[0]) is Grid itemsControl)
                        {
                            ((Grid)itemsControl.Parent).Background = Application.Current.TryFindResource("AddInActiveElement") as SolidColorBrush;
                            ((TextBlock)itemsControl.FindName("textBlockContactName")).Background = Application.Current.TryFindResource("AddInActiveElement") as SolidColorBrush;
                            ((Grid)itemsControl.FindName("gridContactName")).Background = Application.Current.TryFindResource("AddInActiveElement") as SolidColorBrush;
                            var selectdContactId = ((TextBlock)itemsControl.FindName("ContactListID")).Text;
                            SelectedContact = selectdContactId;
                            var selectedIsCompany = ((TextBlock)itemsControl.FindName("IsCompany")).Text;
                            // An empty id sends LoadContactDetails to its prompt branch. It shows
                            // TextSelectContact and hides the loader with no request, so the first
                            // row is highlighted but no details load.
                            LoadContactDetails(String.Empty, "false", false);
                        }
                        else
                        {
                            Globals.ThisAddIn.TpControl.HideLoader();
                        }

                    }
                    else
                    {
                        // The loader is hidden here for an empty result; in the other branch it is
                        // hidden by LoadContactDetails, or directly when no row container exists yet.
                        Globals.ThisAddIn.TpControl.HideLoader();
                        NoResults.Visibility = Visibility.Visible;
                        GrdFilterSearchResult.Visibility = Visibility.Collapsed;
                    }
                });
            }
            catch (Exception ex)
            {
                // Any failure, including a null reply from a failed request, is logged here, and
                // the shown collection is not replaced.
                _logger.LogError(ex, "Something went wrong in {methodName}", "loadResult");
            }


        }

        /// <summary>
        /// Guards the clear-and-refill of ReturnResult in SearchContacts.
        /// </summary>
        private readonly object _searchContactsLock = new object();

        /// <summary>
        /// Replaces the list with the server's matches for the search box text. It sends neither
        /// the filter nor the paging tokens, and sorts the matches locally by name in the given
        /// direction.
        /// </summary>
        private async Task SearchContacts(bool isDesc)
        {
            try
            {
                var searchText = SearchContactTextBox.Text.Trim();
                Globals.ThisAddIn.TpControl?.ShowLoader();
                // The trimmed text is appended as the last path segment of the findcontacts URL.
                var resultString =
                    await GetresultsAsync(ContactContainer._serviceApiUrl + "/api/contact/findcontacts/" + searchText);
                var response = JsonConvert.DeserializeObject<List<ContactListing>>(resultString);
                lock (_searchContactsLock)
                {
                    // Unlike a page load, the matches replace all gathered items instead of being
                    // appended to them.
                    ReturnResult.Clear();
                    foreach (var item in response)
                    {
                        if (item.Name != null)
                        {
                            item.Name = item.Name.Trim(',');
                            item.Name = item.Name.Trim(' ');
                            item.Name = item.Name.Trim(',');
                            item.IconPath = "../Images/contacts.png";

                            if (item.IsCompany)
                            {
                                item.IconPath = "../Images/company.png";
                            }
                        }

                        if (!ReturnResult.Contains(item))
                        {
                            ReturnResult.Add(item);
                        }
                    }
                }

                Dispatcher.Invoke(() =>
                {
                    var result = new ObservableCollection<ContactListing>(ReturnResult);
                    if (isDesc)
                    {
                        result = new ObservableCollection<ContactListing>(ReturnResult.OrderByDescending(x => x.Name));
                    }
                    else
                    {
                        result = new ObservableCollection<ContactListing>(ReturnResult.OrderBy(x => x.Name));
                    }

                    ContactListingViewModel.ContactListingResultItems = result;

                    ShowSearchResultHideLogEmail();

                    NoResults.Visibility = Visibility.Collapsed;

                    btnEditContactCompany.Visibility = Visibility.Hidden;
                    GridCompanyPrimaryDetail.Visibility = Visibility.Hidden;
                    GridContactPrimaryDetail.Visibility = Visibility.Hidden;
                    GridCompanyIcon.Visibility = Visibility.Hidden;
                    GridContactIcon.Visibility = Visibility.Hidden;
                    grdCompanyTabControl.Visibility = Visibility.Collapsed;
                    grdContactTabControl.Visibility = Visibility.Collapsed;

                    if (ReturnResult != null && ReturnResult.Count > 0)
                    {

                        // The first match gets the hover brush, and SelectedContact is left
                        // unchanged. The empty-id call below only shows the select prompt and
                        // hides the loader.
                        if (this.FindItemControl(contactListingResultItems, "gridContactListing", contactListingResultItems.Items[0]) is Grid itemsControl)
                        {
                            ((Grid)itemsControl.Parent).Background = Application.Current.TryFindResource("AddInMouseOverElement") as SolidColorBrush;
                            ((TextBlock)itemsControl.FindName("textBlockContactName")).Background = Application.Current.TryFindResource("AddInMouseOverElement") as SolidColorBrush;
                            ((Grid)itemsControl.FindName("gridContactName")).Background = Application.Current.TryFindResource("AddInMouseOverElement") as SolidColorBrush;
                            var selectdContactId = ((TextBlock)itemsControl.FindName("ContactListID")).Text;
                            var selectedIsCompany = ((TextBlock)itemsControl.FindName("IsCompany")).Text;

                            LoadContactDetails(String.Empty, "false", false);


                        }
                    }
                    else
                    {
                        Globals.ThisAddIn.TpControl.HideLoader();

                        NoResults.Visibility = Visibility.Visible;
                        GrdFilterSearchResult.Visibility = Visibility.Collapsed;
                    }
                });
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Something went wrong in {methodName}", "loadResult");
            }
        }

        /// <summary>
        /// Fetches and shows one contact or company. An empty id or "0" only shows the
        /// TextSelectContact prompt. With isEdited true the panels keep their current visibility,
        /// as needed for a reload after an edit. The loader is hidden at the end on every path,
        /// after all awaited requests have finished.
        /// </summary>
        public async void LoadContactDetails(string selectdContactId, string selectedIsCompany, bool isEdited)
        {
            if (!string.IsNullOrEmpty(selectdContactId) && !string.Equals(selectdContactId, "0"))
            {
                TextSelectContact.Visibility = Visibility.Collapsed;
                Globals.ThisAddIn.TpControl.ShowLoader();

                var ContactDataStoreSetting = CytefenConnectSettings.Instance.SettingContactDatastore;

                // Fields are blanked first, so a failed fetch leaves an empty panel instead of the
                // previous item's values.
                ObjContactPrimaryDetailsViewModel.AddressCity = string.Empty;
                ObjContactPrimaryDetailsViewModel.AddressCount = 0;
                ObjContactPrimaryDetailsViewModel.CompanyCount = 0;
                ObjContactPrimaryDetailsViewModel.CompanyName = string.Empty;
                ObjContactPrimaryDetailsViewModel.ContactName = string.Empty;
                ObjContactPrimaryDetailsViewModel.EmailCount = 0;
                ObjContactPrimaryDetailsViewModel.EmailId = string.Empty;
                ObjContactPrimaryDetailsViewModel.PhoneNumber = string.Empty;
                ObjContactPrimaryDetailsViewModel.PhoneNumberCount = 0;



                if (!isEdited)
                {
                    GridCompanyPrimaryDetail.Visibility = Visibility.Hidden;
                    GridContactPrimaryDetail.Visibility = Visibility.Hidden;
                    GridCompanyIcon.Visibility = Visibility.Hidden;
                    GridContactIcon.Visibility = Visibility.Hidden;
                    grdCompanyTabControl.Visibility = Visibility.Hidden;
                    grdContactTabControl.Visibility = Visibility.Hidden;
                }

                // Remembered in the hidden text blocks for the edit button and the dialog Closed
                // handler.
                SelectedDetailsId.Text = selectdContactId;
                SelectedIsCompany.Text = selectedIsCompany;

                // The comparison is case-sensitive. Only "False" and "True" load anything; any
                // other text skips both fetches, and the loader is simply hidden below.
                if (selectedIsCompany == "False")
                {
                    var resultString = await GetresultsAsync(ContactContainer._serviceApiUrl + "/api/contact/getdetails/" + selectdContactId);
                    Contact contactDetailResults = JsonConvert.DeserializeObject<Contact>(resultString);
                    // The files and cases tabs load before the main details are shown, so the
                    // loader covers all these requests. A failed request (null) shows no details.
                    if (contactDetailResults != null)
                    {
                        await ContactTabContainerControl.LoadFileTabAsync(selectdContactId);
                        await ContactTabContainerControl.LoadCasesTabAsync(contactDetailResults.ContactUid);
                        // The Contact overload fills the panel and switches to the contact layout
                        // on the dispatcher.
                        LoadContactDetails(contactDetailResults, isEdited);
                    }
                }
                else if (selectedIsCompany == "True")
                {
                    var resultString = await GetresultsAsync(ContactContainer._serviceApiUrl + "/api/company/getdetails/" + selectdContactId);
                    Company contactDetailResults = JsonConvert.DeserializeObject<Company>(resultString);
                    if (contactDetailResults != null)
                    {
                        // A company has only a files tab to load before its details are shown.
                        await CompanyTabContainerControl.LoadFileTabAsync(selectdContactId);
                        LoadCompanyDetails(contactDetailResults, isEdited);
                    }
                }
            }
            else
            {
                TextSelectContact.Visibility = Visibility.Visible;
            }
            Globals.ThisAddIn.TpControl.HideLoader();
        }

        /// <summary>
        /// Switches the panel to the company layout unless isEdited is set, then fills the name,
        /// the first city and the first email from the given company.
        /// </summary>
        public void LoadCompanyDetails(Company companyObj, bool isEdited)
        {
            this.Dispatcher.Invoke(() =>
            {
                if (!isEdited)
                {
                    btnEditContactCompany.Visibility = Visibility.Visible;
                    GridCompanyPrimaryDetail.Visibility = Visibility.Visible;
                    GridContactPrimaryDetail.Visibility = Visibility.Hidden;
                    GridCompanyIcon.Visibility = Visibility.Visible;
                    GridContactIcon.Visibility = Visibility.Hidden;
                    grdContactTabControl.Visibility = Visibility.Hidden;
                    grdCompanyTabControl.Visibility = Visibility.Visible;

                }

                // A positive ParentCompanyId means the company sits under another one, so the
                // plain name is shown. Otherwise " (Parent)" is appended, so a top-level company
                // named N shows as "N (Parent)".
                if (companyObj.ParentCompanyId > 0)
                {
                    ObjContactPrimaryDetailsViewModel.CompanyName = companyObj.CompanyName;
                }
                else
                {
                    ObjContactPrimaryDetailsViewModel.CompanyName = companyObj.CompanyName + " (Parent)";
                }



                // Load Company Adrresses

                if (companyObj.CompanyAddressesMapping.Count > 0)
                {
                    // Only the city of the first address is shown.
                    ObjContactPrimaryDetailsViewModel.AddressCity = companyObj.CompanyAddressesMapping[0].Addresses.City;
                }


                // Load Company Emails

                var emailCount = 0;
                var email = String.Empty;
                // The first non-blank email, trimmed, becomes EmailId. Blank entries are neither
                // shown nor counted.
                foreach (var item in companyObj.CompanyEmailsMapping)
                {
                    if (item.Emails.Email.Trim().Length > 0)
                    {
                        if (string.IsNullOrEmpty(email))
                        {
                            email = item.Emails.Email.Trim();
                        }
                        emailCount++;
                    }

                }

                ObjContactPrimaryDetailsViewModel.EmailId = email;
                // EmailCount is the number of emails beyond the one shown: three non-blank emails
                // give 2, one gives 0 and none gives -1.
                ObjContactPrimaryDetailsViewModel.EmailCount = emailCount - 1;

            });
        }

        /// <summary>
        /// Switches the panel to the contact layout unless isEdited is set, then fills the name,
        /// the first phone number and the first email, and starts the lookup of the linked company
        /// name.
        /// </summary>
        public void LoadContactDetails(Contact contactObj, bool isEdited)
        {
            this.Dispatcher.Invoke(() =>
            {
                if (!isEdited)
                {
                    btnEditContactCompany.Visibility = Visibility.Visible;
                    GridCompanyPrimaryDetail.Visibility = Visibility.Hidden;
                    GridContactPrimaryDetail.Visibility = Visibility.Visible;
                    GridCompanyIcon.Visibility = Visibility.Hidden;
                    GridContactIcon.Visibility = Visibility.Visible;
                    grdContactTabControl.Visibility = Visibility.Visible;
                    grdCompanyTabControl.Visibility = Visibility.Hidden;
                }

                // When both names are non-blank the display is "Last, First". Otherwise the names
                // are joined with a space, so last name "Lee" with a blank first name gives "Lee
                // ".
                if (contactObj.LastName.Trim() != String.Empty && contactObj.FirstName.Trim() != String.Empty)
                {
                    ObjContactPrimaryDetailsViewModel.ContactName = contactObj.LastName + ", " + contactObj.FirstName;
                }

                else
                {
                    ObjContactPrimaryDetailsViewModel.ContactName = contactObj.LastName + " " + contactObj.FirstName;
                }


                // Load Phone Numbers

                var phoneNumberCount = 0;
                var phoneNumber = String.Empty;
                // The same first-shown, count-the-rest scheme as for emails: the first non-blank
                // number is shown and PhoneNumberCount counts the others, giving -1 when there is
                // no number.
                foreach (var item in contactObj.ContactPhoneNumbersMapping)
                {
                    if (item.PhoneNumbers.PhoneNumber.Trim().Length > 0)
                    {
                        if (string.IsNullOrEmpty(phoneNumber))
                        {
                            phoneNumber = item.PhoneNumbers.PhoneNumber.Trim();
                        }
                        phoneNumberCount++;
                    }

                }

                ObjContactPrimaryDetailsViewModel.PhoneNumber = phoneNumber;
                ObjContactPrimaryDetailsViewModel.PhoneNumberCount = phoneNumberCount - 1;

                // Load Emails

                var emailCount = 0;
                var email = String.Empty;
                foreach (var item in contactObj.ContactEmailsMapping)
                {
                    if (item.Emails.Email.Trim().Length > 0)
                    {
                        if (string.IsNullOrEmpty(email))
                        {
                            email = item.Emails.Email.Trim();
                        }
                        emailCount++;
                    }

                }

                ObjContactPrimaryDetailsViewModel.EmailId = email;
                ObjContactPrimaryDetailsViewModel.EmailCount = emailCount - 1;


                // Only the first linked company is looked up. Its name arrives later through
                // LoadContactCompanyDetails, which is not awaited inside this dispatcher call.
                if (contactObj.CompanyContactMapping.Count > 0)
                {
                    int companyContactId = contactObj.CompanyContactMapping[0].CompanyId;
                    LoadContactCompanyDetails(companyContactId);

                }

            });


        }

        /// <summary>
        /// Fetches one company and sets only CompanyName on the details view model. A failed
        /// request leaves the name blank, as LoadContactDetails left it.
        /// </summary>
        public async void LoadContactCompanyDetails(int companyContactId)
        {
            var resultString = await GetresultsAsync(ContactContainer._serviceApiUrl + "/api/company/getdetails/" + companyContactId.ToString());
            Company companyObj = JsonConvert.DeserializeObject<Company>(resultString);

            if (companyObj != null)
            {
                ObjContactPrimaryDetailsViewModel.CompanyName = companyObj.CompanyName;
            }
        }

        /// <summary>
        /// Fetches the whole directory in a single request for the export, then hands it to
        /// GenerateCsv. A null reply ends the export with no save dialog.
        /// </summary>
        public async void LoadContactItemDetails()
        {


            var resultString = String.Empty;
            
                resultString = await GetresultsAsync(ContactContainer._serviceApiUrl + "/api/contact/GetAllContactDetails");


            ExportContact contactItems = JsonConvert.DeserializeObject<ExportContact>(resultString);
            // A failed request (null) exports nothing.
            if (contactItems != null)
            {
                GenerateCsv(contactItems);
            }
        }

        /// <summary>
        /// Writes the whole directory as CSV: one line per contact per address, then company lines.
        /// Values are joined with commas; a value holding a comma, quote or line break is quoted.
        /// </summary>
        public void GenerateCsv(ExportContact contactItems)
        {
            // Cancelling the dialog returns before any table is built, so nothing is written.
            var saveFileDialog = new System.Windows.Forms.SaveFileDialog {FileName = "ExportContact", DefaultExt = "csv", Filter = "(*.csv) | *.csv" };
            string fileName = "";
            if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                fileName = saveFileDialog.FileName;
            }
            else
            {
                return;
            }
            StringBuilder sb = new StringBuilder();

            //---------Contact Details Table
            DataTable dtContact = new DataTable();
            // Rows.Add below fills columns in order and passes only the id and the name.
            // CompanyName and OrganizationNumber therefore stay empty for every contact row.
            dtContact.Columns.Add("Id", typeof(string));
            dtContact.Columns.Add("ContactName");
            dtContact.Columns.Add("CompanyName");
            dtContact.Columns.Add("OrganizationNumber");

            //---------Contact Address Detail Table
            DataTable dtContactAdd = new DataTable();
            dtContactAdd.Columns.Add("ContactId");
            dtContactAdd.Columns.Add("Address");
            dtContactAdd.Columns.Add("PostalCode");
            dtContactAdd.Columns.Add("City");
            dtContactAdd.Columns.Add("StateProvince");
            dtContactAdd.Columns.Add("CountryRegion");

            //---------Contact Email Table
            DataTable dtContactEmail = new DataTable();
            dtContactEmail.Columns.Add("ContactId");
            dtContactEmail.Columns.Add("Email");


            //---create pivot table for email
            DataTable dtContactEmail1 = new DataTable();
            // Pivot table with one row per contact id and up to three emails side by side, so each
            // contact line in the file can carry them.
            dtContactEmail1.Columns.Add("ContactId", typeof(string));
            dtContactEmail1.Columns.Add("Email1", typeof(string));
            dtContactEmail1.Columns.Add("Email2", typeof(string));
            dtContactEmail1.Columns.Add("Email3", typeof(string));




            foreach (Contact item in contactItems.ListContact)
            {
                var id = item.Id;
                // Null name parts join as empty, so first name "Ann" with no middle name and last
                // name "Lee" gives "Ann  Lee" with two spaces.
                var name = item.FirstName + " " + item.MiddleName + " " + item.LastName;

                dtContact.Rows.Add(id, name);

                //Contact Address contactAddressesMapping
                foreach (var conAdd in item.ContactAddressesMapping)
                {
                    // Address and email rows are keyed by the mapping's ContactId. The joins below
                    // match that value against the contact's Id, both compared as strings.
                    var conId = conAdd.ContactId;
                    var conAddress = conAdd.Addresses.Address;
                    var conPostalCode = conAdd.Addresses.PostalCode;
                    var conCity = conAdd.Addresses.City;
                    var conStateProvince = conAdd.Addresses.StateProvince;
                    var conCountryRegion = conAdd.Addresses.CountryRegion;

                    dtContactAdd.Rows.Add(conId, conAddress, conPostalCode, conCity, conStateProvince, conCountryRegion);
                }
                //Contact Address contactEmailsMapping
                foreach (var conEmail in item.ContactEmailsMapping)
                {
                    var conId = conEmail.ContactId;
                    var conEmailAdd = conEmail.Emails.Email;

                    dtContactEmail.Rows.Add(conId, conEmailAdd);
                }

            }
            //get distinct number of row id from email table
            string[] tempEmail = dtContactEmail.AsEnumerable().Select(x => x.Field<string>("ContactId")).Distinct().ToArray();

            foreach (string item in tempEmail)
            {
                // All emails of this id, in the order they were added to the table.
                string[] res = dtContactEmail.AsEnumerable()
                 .Where(x => x.Field<string>("ContactId").ToString() == item)
                 .Select(m => m.Field<string>("Email").ToString())
                 .ToArray();

                // An id with more than three emails keeps its first three in the pivot row.
                if (res.Count() >= 3)
                {
                    dtContactEmail1.Rows.Add(item, res[0], res[1], res[2]);
                }
                else if (res.Count() == 2)
                {
                    dtContactEmail1.Rows.Add(item, res[0], res[1]);

                }
                else if (res.Count() == 1)
                {
                    // With one email, Email2 and Email3 stay null in the pivot row. With two, only
                    // Email3 stays null.
                    dtContactEmail1.Rows.Add(item, res[0]);

                }

            }
            // The contact export uses left joins, so a contact with no address or email still
            // gets one line with blank fields; two addresses give two lines.
            var contactJoin = dtContact.AsEnumerable().GroupJoin(dtContactAdd.AsEnumerable(),
                        contactT => contactT["Id"].ToString(), contactAddT => contactAddT["ContactId"].ToString(),
                (contactT, tempJoin) => new { contactT, tempJoin })
                .SelectMany(t => t.tempJoin.DefaultIfEmpty(), (t, contactAddT) => new { t.contactT, contactAddT })
                .GroupJoin(dtContactEmail1.AsEnumerable(), a => a.contactT["Id"].ToString(), contactEmail => contactEmail["ContactId"].ToString(),
                (a, tempEmailJoin) => new { a, tempEmailJoin })
                .SelectMany(t => t.tempEmailJoin.DefaultIfEmpty(), (t, contactEmail) => new {
                    Id = t.a.contactT["Id"],
                    Name = t.a.contactT["ContactName"],
                    CompanyName = t.a.contactT["CompanyName"],
                    OrganizationNumber = t.a.contactT["OrganizationNumber"],
                    Address = t.a.contactAddT?["Address"],
                    PostalCode = t.a.contactAddT?["PostalCode"],
                    City = t.a.contactAddT?["City"],
                    StateProvince = t.a.contactAddT?["StateProvince"],
                    CountryRegion = t.a.contactAddT?["CountryRegion"],
                    Email1 = contactEmail?["Email1"],
                    Email2 = contactEmail?["Email2"],
                    Email3 = contactEmail?["Email3"]
                });

            //--------Company Details Table
            DataTable dtCompany = new DataTable();
            // Same layout as the contact table. Rows.Add below puts the company name into the
            // ContactName column, which is why company lines take the name from the Name field.
            dtCompany.Columns.Add("Id", typeof(string));
            dtCompany.Columns.Add("ContactName");
            dtCompany.Columns.Add("CompanyName");
            dtCompany.Columns.Add("OrganizationNumber");

            //---------Company Address Detail Table
            DataTable dtCompanyAdd = new DataTable();
            dtCompanyAdd.Columns.Add("CompanyId");
            dtCompanyAdd.Columns.Add("Address");
            dtCompanyAdd.Columns.Add("PostalCode");
            dtCompanyAdd.Columns.Add("City");
            dtCompanyAdd.Columns.Add("StateProvince");
            dtCompanyAdd.Columns.Add("CountryRegion");

            //---------Company Email Table
            DataTable dtCompanyEmail = new DataTable();
            dtCompanyEmail.Columns.Add("CompanyId");
            dtCompanyEmail.Columns.Add("Email");


            //---create pivot table for email
            DataTable dtCompanyEmail1 = new DataTable();
            dtCompanyEmail1.Columns.Add("CompanyId", typeof(string));
            dtCompanyEmail1.Columns.Add("Email1", typeof(string));
            dtCompanyEmail1.Columns.Add("Email2", typeof(string));
            dtCompanyEmail1.Columns.Add("Email3", typeof(string));

            // Fills the company tables the same way as the contact tables, keyed by each mapping's
            // CompanyId.
            foreach (Company item in contactItems.ListCompany)
            {
                var id = item.Id;
                var name = item.CompanyName;

                dtCompany.Rows.Add(id, name);


                //Company Address companyAddressesMapping
                foreach (var conAdd in item.CompanyAddressesMapping)
                {
                    var conId = conAdd.CompanyId;
                    var conAddress = conAdd.Addresses.Address;
                    var conPostalCode = conAdd.Addresses.PostalCode;
                    var conCity = conAdd.Addresses.City;
                    var conStateProvince = conAdd.Addresses.StateProvince;
                    var conCountryRegion = conAdd.Addresses.CountryRegion;

                    dtCompanyAdd.Rows.Add(conId, conAddress, conPostalCode, conCity, conStateProvince, conCountryRegion);
                }

                //Company Email
                foreach (var conEmail in item.CompanyEmailsMapping)
                {
                    var conId = conEmail.CompanyId;
                    var conEmailAdd = conEmail.Emails.Email;

                    dtCompanyEmail.Rows.Add(conId, conEmailAdd);
                }


            }

            //get distinct number of row id from email table
            string[] tempEmailCompany = dtCompanyEmail.AsEnumerable().Select(x => x.Field<string>("CompanyId")).Distinct().ToArray();
            // Builds one pivot row per company id. Companies with more than three emails keep
            // their first three.
            foreach (string item in tempEmailCompany)
            {
                string[] res = dtCompanyEmail.AsEnumerable()
                 .Where(x => x.Field<string>("CompanyId").ToString() == item)
                 .Select(m => m.Field<string>("Email").ToString())
                 .ToArray();


                if (res.Count() >= 3)
                {
                    dtCompanyEmail1.Rows.Add(item, res[0], res[1], res[2]);
                }
                else if (res.Count() == 2)
                {
                    dtCompanyEmail1.Rows.Add(item, res[0], res[1]);

                }
                else if (res.Count() == 1)
                {
                    dtCompanyEmail1.Rows.Add(item, res[0]);

                }

            }


            // The same two left joins as for contacts. Here a missing address or email becomes an
            // empty string, while on the contact side it stays null; CsvValue writes both as empty
            // fields.
            var companyJoin = dtCompany.AsEnumerable().GroupJoin(dtCompanyAdd.AsEnumerable(),
                            companyT => companyT["Id"].ToString(), companyAddT => companyAddT["CompanyId"].ToString(),
                    (companyT, tempJoin) => new { companyT, tempJoin })
                    .SelectMany(a => a.tempJoin.DefaultIfEmpty(), (a, leftJoin) => new { a, leftJoin })
                
                .GroupJoin(dtCompanyEmail1.AsEnumerable(), a => a.a.companyT["Id"].ToString(), companyEmail => companyEmail["CompanyId"].ToString(),
                    (a, tempEmailJoin) => new { a, tempEmailJoin }
                ).SelectMany(a => a.tempEmailJoin.DefaultIfEmpty(), (a, leftEmailJoin) =>
                       new
                       {
                           Id = a.a.a.companyT["Id"],
                           Name = a.a.a.companyT["ContactName"],
                           CompanyName = a.a.a.companyT["CompanyName"],
                           OrganizationNumber = a.a.a.companyT["OrganizationNumber"],
                           Address = (a.a.leftJoin == null) ? "" : a.a.leftJoin.Field<string>("Address"),
                           PostalCode = (a.a.leftJoin == null) ? "" : a.a.leftJoin.Field<string>("PostalCode"),
                           City = (a.a.leftJoin == null) ? "" : a.a.leftJoin.Field<string>("City"),
                           StateProvince = (a.a.leftJoin == null) ? "" : a.a.leftJoin.Field<string>("StateProvince"),
                           CountryRegion = (a.a.leftJoin == null) ? "" : a.a.leftJoin.Field<string>("CountryRegion"),
                           Email1 = (leftEmailJoin == null) ? "" : leftEmailJoin.Field<string>("Email1"),
                           Email2 = (leftEmailJoin == null) ? "" : leftEmailJoin.Field<string>("Email2"),
                           Email3 = (leftEmailJoin == null) ? "" : leftEmailJoin.Field<string>("Email3")
                       });

            // Twelve header fields. Each data line writes the type and then eleven values in the
            // same order.
            var fileContent = "Type,Name,CompanyName,OrganizationNumber,Address,PostalCode,City,StateProvince,CountryRegion,Email1, Email2, Email3";
            sb.AppendLine(fileContent);

            //Contact
            foreach (var item in contactJoin)
            {
                // The CompanyName and OrganizationNumber columns of a contact row were never
                // filled and hold DBNull. Its ToString is empty, so CsvValue writes those fields
                // blank.
                var content = "Contact," + CsvValue(item.Name) +  "," +
                              CsvValue(item.CompanyName) + "," +
                              CsvValue(item.OrganizationNumber) + "," + CsvValue(item.Address) + "," + CsvValue(item.PostalCode) + "," + CsvValue(item.City) + "," + CsvValue(item.StateProvince) + "," + CsvValue(item.CountryRegion) + "," + CsvValue(item.Email1) + "," + CsvValue(item.Email2) + "," + CsvValue(item.Email3);
                sb.AppendLine(content);
            }

            //Company
            foreach (var item in companyJoin)
            {
                // The company name comes from the Name field, and the empty ",," leaves the
                // CompanyName field blank.
                var content = "Company," +  CsvValue(item.Name) + ",," +  CsvValue(item.OrganizationNumber) + "," + CsvValue(item.Address) + "," + CsvValue(item.PostalCode) + "," + CsvValue(item.City) + "," + CsvValue(item.StateProvince) + "," + CsvValue(item.CountryRegion) + "," + CsvValue(item.Email1) + "," + CsvValue(item.Email2) + "," + CsvValue(item.Email3);
                sb.AppendLine(content);
            }


            // The whole text is written in one call, once all lines have been built.
            LocalFileAccessor.WriteTextFileIgnoreExceptions(fileName, sb.ToString());

        }

        /// <summary>
        /// Leaves plain text unchanged and null as empty. Text with a comma, quote or line break is
        /// wrapped in quotes with inner quotes doubled, so a,"b" becomes "a,""b""".
        /// </summary>
        private static string CsvValue(object value)
        {
            var text = value?.ToString() ?? string.Empty;
            if (text.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0)
            {
                return text;
            }
            return "\"" + text.Replace("\"", "\"\"") + "\"";
        }

        private void BtnNewContact_Click(object sender, RoutedEventArgs e)
        {
            // 0 tells ObjAddContactWindow_Closed that this was a create, so after the dialog
            // closes it only reloads the list.
            Globals.ThisAddIn.ContactCompanyId = 0;
            var addContactWindow = new AddContact(){ Title = CytefenResource.NewContact, TxtTitle = { Text = CytefenResource.NewContact }
            };
            // Each dialog outcome goes to a handler that sets the matching toast text and raises
            // ContactToastNotificationEvent.
            addContactWindow.ContactCreatedNotificationMessageEvent += ContactCreatedNotificationEvent; 
            addContactWindow.ContactCreatedNotificationFailureEvent += ContactCreatedNotificationFailureEvent;
            addContactWindow.ContactExistsNotificationMessageEvent += ContactExistsNotificationMessageEvent;
            addContactWindow.ContactActivatedNotificationMessageEvent += ContactActivatedNotificationMessageEvent;
            addContactWindow.Closed += ObjAddContactWindow_Closed;
            WpfDialogHelper.CenterDialogOnProcessWindow(addContactWindow, sender as FrameworkElement);
            // Modal, so this handler waits here until the dialog closes.
            addContactWindow.ShowDialog();
        }

        private async void BtnEditContactCompany_Click(object sender, RoutedEventArgs e)
        {

            var detailsId = SelectedDetailsId.Text;
            var selectedIsCompany = SelectedIsCompany.Text;

            // The selected id reaches the dialog through ContactCompanyId. A positive value also
            // makes the Closed handler reload these details with isEdited true.
            Globals.ThisAddIn.ContactCompanyId = Convert.ToInt32(detailsId);

            // The SelectedIsCompany text picks the dialog: "False" opens the contact editor, and
            // any other text opens the company editor.
            if (selectedIsCompany == "False")
            {
                var addContactWindow = new AddContact()
                {
                    Title = CytefenResource.EditContact,
                    TxtTitle = { Text = CytefenResource.EditContact }
                };
                addContactWindow.ContactDeletedNotificationMessageEvent += ContactDeletedToastEvent;
                addContactWindow.ContactUpdatedNotificationMessageEvent += ContactUpdatedToastEvent;
                addContactWindow.ContactDeletedNotificationFailureEvent += ContactDeletedToastFailureEvent;
                addContactWindow.ContactUpdatedNotificationFailureEvent += ContactUpdatedToastFailureEvent;
                addContactWindow.Closed += ObjAddContactWindow_Closed;
                WpfDialogHelper.CenterDialogOnProcessWindow(addContactWindow, sender as FrameworkElement);
                addContactWindow.ShowDialog();
            }
            else
            {

                var addContactWindow = new AddCompany()
                {
                    Title = CytefenResource.EditCompany,
                    TxtTitle = { Text = CytefenResource.EditCompany }
                };
                addContactWindow.CompanyDeletedNotificationMessageEvent += CompanyDeletedToastEvent;
                addContactWindow.CompanyUpdatedNotificationMessageEvent += CompanyUpdatedToastEvent;
                addContactWindow.CompanyDeletedNotificationFailureEvent += CompanyDeletedToastFailureEvent;
                addContactWindow.CompanyUpdatedNotificationFailureEvent += CompanyUpdatedToastFailureEvent;
                addContactWindow.Closed += ObjAddContactWindow_Closed;
                WpfDialogHelper.CenterDialogOnProcessWindow(addContactWindow, sender as FrameworkElement);
                addContactWindow.ShowDialog();
            }
        }

        /// <summary>
        /// Same create flow as BtnNewContact_Click, but with the company dialog and the company
        /// outcome handlers.
        /// </summary>
        private void BtnNewCompany_Click(object sender, RoutedEventArgs e)
        {
            Globals.ThisAddIn.ContactCompanyId = 0;
            var addContactWindow = new AddCompany()
            {

                Title = CytefenResource.NewCompany,
                TxtTitle = { Text = CytefenResource.NewCompany }
            };
            addContactWindow.CompanyCreatedNotificationMessageEvent += CompanyCreatedNotificationEvent;
            addContactWindow.CompanyCreatedNotificationFailureEvent += CompanyCreatedNotificationFailureEvent;
            addContactWindow.CompanyExistsNotificationMessageEvent += CompanyExistsNotificationMessageEvent;
            addContactWindow.CompanyActivatedNotificationMessageEvent += CompanyActivatedNotificationMessageEvent;
            addContactWindow.Closed += ObjAddContactWindow_Closed;
            WpfDialogHelper.CenterDialogOnProcessWindow(addContactWindow, sender as FrameworkElement);
            addContactWindow.ShowDialog();
        }

        private void BtnExportContact_Click(object sender, RoutedEventArgs e)
        {
            // Not awaited. The save dialog and the file write happen after the directory request
            // completes.
            LoadContactItemDetails();
        }

        /// <summary>
        /// Each handler from here to the end of this group sets txtContactNotification to one
        /// localized message, then raises ContactToastNotificationEvent with the dialog's event
        /// args.
        /// </summary>
        private void CompanyDeletedToastEvent(object sender, EventArgs e)
        {
            txtContactNotification.Text = CytefenResource.DeleteCompanyToast;
            ContactToastNotificationEvent?.Invoke(this, e);
        }
        private void ContactDeletedToastEvent(object sender, EventArgs e)
        {
            txtContactNotification.Text = CytefenResource.DeleteContactToast;
            ContactToastNotificationEvent?.Invoke(this, e);
        }
        private void CompanyUpdatedToastEvent(object sender, EventArgs e)
        {
            txtContactNotification.Text = CytefenResource.UpdateCompanyToast;
            ContactToastNotificationEvent?.Invoke(this, e);
        }
        private void ContactUpdatedToastEvent(object sender, EventArgs e)
        {
            txtContactNotification.Text = CytefenResource.UpdateContactToast;
            ContactToastNotificationEvent?.Invoke(this, e);
        }
        private void ContactCreatedNotificationEvent(object sender, EventArgs e)
        {
            txtContactNotification.Text = CytefenResource.CreateContactToast;
            ContactToastNotificationEvent?.Invoke(this, e);
        }
        private void CompanyCreatedNotificationEvent(object sender, EventArgs e)
        {
            txtContactNotification.Text = CytefenResource.CreateCompanyToast;
            ContactToastNotificationEvent?.Invoke(this, e);
        }
        /// <summary>
        /// The failure handlers follow the same pattern, with the failure message for their action.
        /// </summary>
        private void CompanyDeletedToastFailureEvent(object sender, EventArgs e)
        {
            txtContactNotification.Text = CytefenResource.DeleteCompanyFailureToast;
            ContactToastNotificationEvent?.Invoke(this, e);
        }
        private void ContactDeletedToastFailureEvent(object sender, EventArgs e)
        {
            txtContactNotification.Text = CytefenResource.DeleteContactFailureToast;
            ContactToastNotificationEvent?.Invoke(this, e);
        }
        private void CompanyUpdatedToastFailureEvent(object sender, EventArgs e)
        {
            txtContactNotification.Text = CytefenResource.UpdateCompanyFailureToast;
            ContactToastNotificationEvent?.Invoke(this, e);
        }
        private void ContactUpdatedToastFailureEvent(object sender, EventArgs e)
        {
            txtContactNotification.Text = CytefenResource.UpdateContactFailureToast;
            ContactToastNotificationEvent?.Invoke(this, e);
        }
        private void ContactCreatedNotificationFailureEvent(object sender, EventArgs e)
        {
            txtContactNotification.Text = CytefenResource.CreateContactFailureToast;
            ContactToastNotificationEvent?.Invoke(this, e);
        }
        private void ContactExistsNotificationMessageEvent(object sender, EventArgs e)
        {
            txtContactNotification.Text = CytefenResource.ContactAlreadyExistsToast;
            ContactToastNotificationEvent?.Invoke(this, e);
        }
        private void CompanyCreatedNotificationFailureEvent(object sender, EventArgs e)
        {
            txtContactNotification.Text = CytefenResource.CreateCompanyFailureToast;
            ContactToastNotificationEvent?.Invoke(this, e);
        }
        private void CompanyExistsNotificationMessageEvent(object sender, EventArgs e)
        {
            txtContactNotification.Text = CytefenResource.CompanyAlreadyExistsToast;
            ContactToastNotificationEvent?.Invoke(this, e);
        }
        private void CompanyActivatedNotificationMessageEvent(object sender, EventArgs e)
        {
            txtContactNotification.Text = CytefenResource.CompanyActivated;
            ContactToastNotificationEvent?.Invoke(this, e);
        }
        private void ContactActivatedNotificationMessageEvent(object sender, EventArgs e)
        {
            txtContactNotification.Text = CytefenResource.ContactActivated;
            ContactToastNotificationEvent?.Invoke(this, e);
        }

        /// <summary>
        /// Loads the next page when the user scrolls to the bottom, using the current filter and
        /// sort, and sends fromScroll as true.
        /// </summary>
        private async void ScrollSearchResults_OnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (_requestingData)
            {
                return;
            }

            // Only a list that has actually been scrolled can load more: an offset of 0 never
            // triggers, and an offset at or past ScrollableHeight means the end has been reached.
            if (Math.Abs(((ScrollViewer)sender).VerticalOffset) > 0 && ((ScrollViewer)sender).VerticalOffset >= ((ScrollViewer)sender).ScrollableHeight)
            {
                _requestingData = true;

                // Raised before the request, so with the Azure datastore the new page number is
                // the one sent as both tokens.
                PageNumber = PageNumber + 1;
                // After the increment PageNumber is at least 2 when it started at 1, so the test
                // passes even when both tokens are empty.
                if (!String.IsNullOrEmpty(TokenContact) || !String.IsNullOrEmpty(TokenCompany) || PageNumber > 1)
                {
                    await LoadNextPageResult(_filter, _isDesc, true);
                }

                // Cleared after the await, so the next scroll to the bottom can load another page.
                // LoadNextPageResult catches its own exceptions, so this line is reached.
                _requestingData = false;
            }
        }

        /// <summary>
        /// Hovering paints the row with the same brush that marks a clicked row.
        /// </summary>
        private void gridContactListing_MouseEnter(object sender, MouseEventArgs e)
        {
            var gridContactItem = sender as Grid;

            ((Grid)gridContactItem.Parent).Background = Application.Current.TryFindResource("AddInMouseOverElement") as SolidColorBrush;
            ((TextBlock)gridContactItem.FindName("textBlockContactName")).Background = Application.Current.TryFindResource("AddInMouseOverElement") as SolidColorBrush;
            ((Grid)gridContactItem.FindName("gridContactName")).Background = Application.Current.TryFindResource("AddInMouseOverElement") as SolidColorBrush;

           
        }

        private void gridContactListing_MouseLeave(object sender, MouseEventArgs e)
        {
            
            var gridContactItem = sender as Grid;
            var itemsControl = gridContactItem.Parent as Grid;
            var selectdContactId = ((TextBlock)gridContactItem.FindName("ContactListID")).Text;
            // The clicked row, remembered in SelectedContact, keeps its highlight. Any other row
            // goes back to the normal fill.
            if (SelectedContact != selectdContactId)
            {

                itemsControl.Background = Application.Current.TryFindResource("AddInFill") as SolidColorBrush;
                ((TextBlock)gridContactItem.FindName("textBlockContactName")).Background = Application.Current.TryFindResource("AddInFill") as SolidColorBrush;
                ((Grid)gridContactItem.FindName("gridContactName")).Background = Application.Current.TryFindResource("AddInFill") as SolidColorBrush;
            }
        }
    }
}
