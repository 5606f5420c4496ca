/*
 * Backs a WPF dialog that lists mail recipients missing from contacts and lets the user search a
 * contacts API for a match to merge, or add them as new. Each change to the search text restarts a
 * 400 ms DispatcherTimer. Its tick runs one search at a time, queues text typed meanwhile, and
 * afterwards re-runs only the last queued text. Selecting a recipient flagged IsDeletedData starts
 * an email lookup, cached per address, that fills the same ContactSearchData grid. Both paths turn
 * JSON arrays into ExpandoObjects with Name, Email, Id and UId, and drop entries marked as
 * companies.
 */
using Cytefen.Connect.Context;
using Cytefen.Connect.Controllers;
using Cytefen.Connect.Controllers.Authentication;
using Cytefen.Connect.ViewModel;
using Cytefen.Connect.WpfControls.ModalPopUpUserControl;
using JetBrains.Annotations;
using Microsoft.Office.Interop.Outlook;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Dynamic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Cytefen.Connect.Outlook.VSTOAddIn
{
    public class DialogNotInContactViewModel : BaseViewModel, INotifyDataErrorInfo
    {
        #region Instance Variables

        [NotNull] private static readonly Cytefen.Connect.LoggerHelp.LoggerHelpSingleton Logger = Cytefen.Connect.LoggerHelp.LoggerHelpSingleton.Instance;
        [CanBeNull] private List<INotInContactPopUp> _contactNotExist;
        private bool _isSearching;
        private readonly bool _isUpdated;
        private bool _isMergeEnabled;
        private bool _isAddNewEnabled;
        private string _searchText;
        private IReadOnlyList<object> _contactSearchData;
        private object _contactSearchSelectedData;
        private INotInContactPopUp _contactNotExistSelected;
        /// <summary>
        /// Debounce timer for SearchText; it fires only after 400 ms with no further keystrokes.
        /// </summary>
        private readonly DispatcherTimer _timer = new DispatcherTimer();
        /// <summary>
        /// Its token is passed to the email requests in GetResultsAsync, where a cancellation
        /// yields an empty string rather than an exception.
        /// </summary>
        private readonly CancellationTokenSource _source = new CancellationTokenSource();
        /// <summary>
        /// Holds texts that arrived while a search was running; only the last entry is ever
        /// searched, and the whole list is then cleared.
        /// </summary>
        private readonly List<string> _searchTextCollection = new List<string>();
        /// <summary>
        /// Caches email lookup results by exact address, so reselecting a recipient with the same
        /// address reuses the earlier result without another request.
        /// </summary>
        private readonly Dictionary<string, List<object>> _searchEmail = new Dictionary<string, List<object>>();
        private Dictionary<string, List<string>> _validationErrors = new Dictionary<string, List<string>>();
        #endregion

        /// <summary>
        /// Stores the recipient list and mail and wires the timer; the timer does not run until
        /// SearchText is first set.
        /// </summary>
        public DialogNotInContactViewModel([NotNull] List<INotInContactPopUp> notInContactPopUp, MailItem mailItem)
        {
            _contactNotExist = notInContactPopUp;
            Mail = mailItem;
            _timer.Interval = TimeSpan.FromMilliseconds(400);
            _timer.Tick += Timer_Tick;
        }

        public bool IsSearching
        {
            get => _isSearching;
            set
            {
                _isSearching = value;
                SignalPropertyChanged(nameof(IsSearching));
            }
        }
        
        public bool IsUpdated
        {
            get => _isUpdated;
            set
            {
                if (!value || NotExistContactCollection == null) return;
                // inside the below loop NotExistContactCollection is not having any value, so copying to temp variable already having selected value
                var temp = new System.Collections.ObjectModel.ObservableCollection<INotInContactPopUp>();
                NotExistContactCollection.ForEach(x =>
                {
                    temp.Add(x);
                });
                // The original list can be cleared safely because temp already holds its items;
                // assigning a new list through the setter raises change notification with a fresh
                // reference, so bound views reload.
                NotExistContactCollection.Clear();
                NotExistContactCollection = temp.ToList();
            }
        }

        public bool IsMergeEnabled
        {
            get
            {
                // The property pattern is false for a null selection, so merge needs both a chosen
                // search result and a selected recipient that has not been added yet.
                if (ContactSearchSelectedData != null && ContactNotExistSelected is { IsAdded: false })
                    _isMergeEnabled = true;
                else
                    _isMergeEnabled = false;
                return _isMergeEnabled;
            }
        }

        public bool IsAddNewEnabled
        {
            get
            {
                // Enabled only for a non-null selected recipient whose IsAdded is false; the value
                // is recomputed on every read.
                if (ContactNotExistSelected is { IsAdded: false })
                    _isAddNewEnabled = true;
                else
                    _isAddNewEnabled = false;
                return _isAddNewEnabled;
            }
        }

        public string SearchText
        {
            get => _searchText;
            set
            {
                // Stopping and then starting resets the countdown: typing "j", "jo" and "joh" 100
                // ms apart produces a single tick 400 ms after "joh". No property change is
                // signalled here.
                _timer.Stop();
                _searchText = value;
                _timer.Start();
            }
        }

        public MailItem Mail { get; set; }

        public IReadOnlyList<object> ContactSearchData
        {
            get => _contactSearchData;
            set
            {
                _contactSearchData = value;
                SignalPropertyChanged(nameof(ContactSearchData));
            }
        }

        public object ContactSearchSelectedData
        {
            get => _contactSearchSelectedData;
            set
            {
                _contactSearchSelectedData = value;
                SignalPropertyChanged(nameof(ContactSearchSelectedData));
                // IsMergeEnabled depends on this selection, so bindings must be told to re-read
                // it.
                SignalPropertyChanged(nameof(IsMergeEnabled));
            }
        }

        public List<INotInContactPopUp> NotExistContactCollection
        {
            get => _contactNotExist;
            set
            {
                _contactNotExist = value;
                SignalPropertyChanged(nameof(this.NotExistContactCollection));
            }
        }

        public INotInContactPopUp ContactNotExistSelected
        {
            get => _contactNotExistSelected;
            set
            {
                // A null value is ignored entirely: the previous selection stays and no
                // notifications are raised.
                if (value != null)
                {
                    if (value.IsDeletedData)
                    {
                        if (!string.IsNullOrEmpty(value.AddContact.Email)) { 
                            // The lookup runs only when the address differs from the current
                            // selection's address, and it is not awaited. It finishes later and
                            // fills the grid only if that address is still selected.
                            if(_contactNotExistSelected is null || !string.Equals(_contactNotExistSelected.AddContact.Email , value.AddContact.Email))
                            SearchAndLoadGridByEmailAsync(value.AddContact.Email);

                        }
                    }
                _contactNotExistSelected = value;
                SignalPropertyChanged(nameof(ContactNotExistSelected));
                SignalPropertyChanged(nameof(IsAddNewEnabled));
                SignalPropertyChanged(nameof(IsMergeEnabled));
                }
            }
        }
        #region SearchContacts
        /// <summary>
        /// Stopping the timer makes each pause produce one tick. If a search is already running,
        /// the text is queued instead of starting a parallel request.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            _timer.Stop();
            if (!IsSearching)
            {
                IsSearching = true;
                // This call is not awaited; IsSearching is reset by SearchAndLoadGridAsync once
                // its chain of searches ends.
                SearchAndLoadGridAsync(SearchText);
            }
            else
            {
                _searchTextCollection.Add(SearchText);
            }
        }

        /// <summary>
        /// ConfigureAwait(true) resumes on the dispatcher, so the property setters run on the UI
        /// thread. For example, if "jo" and then "john" are queued while "j" runs, the "j" results
        /// are shown first, then only "john" is searched. IsSearching stays true throughout.
        /// </summary>
        private async Task SearchAndLoadGridAsync(string strSearchText)
        {
            try
            {
                var searchedData = await SearchAndLoadGridInnerAsync(strSearchText).ConfigureAwait(true);
                ContactSearchData = searchedData;
                if (_searchTextCollection.Count > 0)
                {
                    var lastSearchedText = _searchTextCollection[_searchTextCollection.Count - 1];
                    _searchTextCollection.Clear();
                    await SearchAndLoadGridAsync(lastSearchedText).ConfigureAwait(true);
                }

                IsSearching = false;
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// The request headers are fetched before the call. Any failure is logged and an empty list
        /// is returned, so the grid shows no results instead of an error.
        /// </summary>
        private async Task<IReadOnlyList<object>> SearchAndLoadGridInnerAsync(string searchText)
        {
            var contactObjectCollection = new List<object>();
            try
            {
                var restUrl = $"api/contact/findcontacts/{searchText}";
                var requestHeaders = await ContactsController.Instance.GetHeadersForContactsApiAsync().ConfigureAwait(false);
                var httpResponseUtilities =
                    new HttpResponseUtilities(Cytefen.Connect.Common.Constants.CytefenCommonConstants.ApiName.BauContactsApi, restUrl,
                        CytefenConnectContext.Instance.ConnectedCompanyId);
                var results = await httpResponseUtilities.GetResponseAsStringAsync(requestHeaders);
                CreateDynamicObject(contactObjectCollection, results);
            }
            catch (System.Exception ex)
            {
                Logger.LogError(ex, "Something went wrong in {methodName}", Logger.GetCallingMemberDetailsWithFilePath());
            }

            return contactObjectCollection;
        }

        /// <summary>
        /// Expects a JSON array in jsonRoleData; null or empty text adds nothing. Missing fields
        /// become empty strings, and each element is reparsed as a JObject.
        /// </summary>
        private static void CreateDynamicObject(ICollection<object> contactObjectCollection, string jsonRoleData)
        {
            if (string.IsNullOrEmpty(jsonRoleData)) return;
            var deserializedProduct = JsonConvert.DeserializeObject<List<object>>(jsonRoleData);
            foreach (var result in deserializedProduct)
            {
                if (result != null)
                {
                    var parsedJObject = JObject.Parse(result.ToString());
                    // The token's text goes through bool.TryParse, so "True" or "true" skips the
                    // entry. A value that is missing or not boolean keeps the entry.
                    if (parsedJObject.ContainsKey("isCompany")
                        && bool.TryParse(parsedJObject["isCompany"].ToString(), out var isCompany) && isCompany)
                    {
                        continue;
                    }

                    dynamic expandoObject = new ExpandoObject();
                    expandoObject.FirstName =
                        parsedJObject.ContainsKey("firstName") ? Convert.ToString(parsedJObject["firstName"]) : string.Empty;
                    expandoObject.LastName =
                        parsedJObject.ContainsKey("lastName") ? Convert.ToString(parsedJObject["lastName"]) : string.Empty;
                    expandoObject.EmailId = parsedJObject.ContainsKey("primaryEmail")
                        ? Convert.ToString(parsedJObject["primaryEmail"])
                        : string.Empty;
                    expandoObject.Id =
                        parsedJObject.ContainsKey("id") ? Convert.ToString(parsedJObject["id"]) : string.Empty;
                    expandoObject.UId = parsedJObject.ContainsKey("uid")
                        ? Convert.ToString(parsedJObject["uid"])
                        : string.Empty;
                    dynamic displayableName = new ExpandoObject();
                    // Trim removes the joining space when one part is empty: a first name "Ann"
                    // with an empty last name gives "Ann".
                    displayableName.Name = string.Concat(expandoObject.FirstName, " ", expandoObject.LastName).Trim();
                    displayableName.Email = expandoObject.EmailId;
                    if (string.IsNullOrEmpty(displayableName.Email))
                    {
                        // This is a fallback when primaryEmail is empty: a last name such as "x@y"
                        // that contains "@" is used as the email.
                        if (!string.IsNullOrEmpty(expandoObject.LastName) && expandoObject.LastName.Contains("@"))
                        {
                            displayableName.Email = expandoObject.LastName;
                        }
                    }

                    displayableName.Id = expandoObject.Id;
                    displayableName.UId = expandoObject.UId;
                    contactObjectCollection.Add(displayableName);
                }
            }
        }

        private async Task SearchAndLoadGridByEmailAsync(string searchText)
        {
            // A cache hit updates the grid at once; on a miss, the fetch and JSON parsing run on
            // the thread pool.
            if (_searchEmail.ContainsKey(searchText))
            {
                ContactSearchData = _searchEmail[searchText];
            }
            else
            {
                var contactObject = await Task.Run(async () =>
                {
                    var contactObjectCollection = new List<object>();
                    try
                    {
                        var restUrl = $"api/contact/getdetailsbyemail/{searchText}";

                        var results = await GetResultsAsync(restUrl).ConfigureAwait(false);
                        CreateDynamicObject(contactObjectCollection, results);
                    }
                    catch (System.Exception ex)
                    {
                        Logger.LogError(ex, "Something went wrong in {methodName}", Logger.GetCallingMemberDetailsWithFilePath());
                    }

                    return contactObjectCollection;
                });
                // The check is repeated because overlapping lookups for the same address can both
                // miss the cache; the first to finish stores its list. The grid changes only if
                // this address is still the selected one, so a late reply cannot replace a newer
                // selection's results.
                if (!_searchEmail.ContainsKey(searchText))
                {
                    _searchEmail.Add(searchText, contactObject);
                    if (string.Equals(_contactNotExistSelected?.AddContact?.Email, searchText))
                        ContactSearchData = contactObject;
                }
            }
        }

        /// <summary>
        /// Builds a GET request for JSON, copies every contacts header onto it, and sends it on the
        /// authenticated client with the shared token.
        /// </summary>
        private async Task<string> GetResultsAsync(string restUrl)
        {
            try
            {
                var token = _source.Token;
                var client = CytefenConnectHttpClientsProvider.Instance.GetAuthenticatedHttpClient(Cytefen.Connect.Common.Constants.CytefenCommonConstants.ApiName.BauContactsApi);
                var requestMessage =
                    new HttpRequestMessage(HttpMethod.Get, restUrl);
                requestMessage.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                var headers = await ContactsController.Instance.GetHeadersForContactsApiAsync().ConfigureAwait(false);
                foreach (var key in headers)
                {
                    requestMessage.Headers.Add(key.Key, key.Value);
                }

                var responseMessage = await client.SendAsync(requestMessage, token);
                // A non-success status throws here and reaches the general catch, which logs it
                // and returns the exception message as the result text.
                responseMessage.EnsureSuccessStatusCode();
                return await responseMessage.Content.ReadAsStringAsync();
            }
            catch (OperationCanceledException)
            {
                return string.Empty;
            }
            catch (System.Exception ex)
            {
                Logger.LogError(ex, "Something went wrong in {methodName}", nameof(GetResultsAsync));
                return ex.Message;
            }
        }

        #endregion
        #region INotifyDataError

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;
        /// <summary>
        /// True as soon as any property has an entry in _validationErrors.
        /// </summary>
        public bool HasErrors => _validationErrors.Count > 0;

        /// <summary>
        /// Returns null for an empty name or for a property with no entry; otherwise it returns
        /// that property's error list.
        /// </summary>
        public System.Collections.IEnumerable GetErrors(string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName) || !_validationErrors.ContainsKey(propertyName))
                return null;
            return _validationErrors[propertyName];
        }

        /// <summary>
        /// Tells WPF bindings to call GetErrors again for the named property.
        /// </summary>
        private void RaiseErrorsChanged(string propertyName)
        {
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        }
        #endregion
    }
}
