/*
 * Drives the search boxes of the case-creation form: contact, company and project autocomplete
 * boxes, location-data people pickers, and the first load of case buckets. Contact, company and
 * project lookups are debounced by timers that each text change restarts, so a lookup runs 500 ms
 * after the last change once at least three characters are typed, and its results replace the
 * template's suggestion collection on the UI thread. People pickers instead queue a search task
 * and push back a one-shot timer, and PeopleSearchCallbackTimer dequeues and runs a task. A shared
 * _isDeleting flag, set by the key-down handlers on deleting keys, makes the text-changed handlers
 * populate with empty text instead of searching.
 */
using Cytefen.Connect.DataProvider.Base;
using Cytefen.Connect.LoggerHelp;
using Cytefen.Connect.WpfControls.Common;
using Cytefen.Connect.WpfControls.Common.Templates;
using Cytefen.Connect.WpfControls.Settings.Case;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using Microsoft.Office.Tools.Outlook;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Dynamic;
using System.Linq;
using System.Media;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Linq;
using Cytefen.Connect.Controllers.Utility;
using Cytefen.Connect.Controllers.UtilityFunctions;
using Cytefen.Connect.DataProvider.Base;
using Cytefen.Connect.Outlook.VSTOAddIn.Controller;
using Cytefen.Connect.Outlook.VSTOAddIn.DefaultValues;
using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel;
using Cytefen.Connect.ViewModel;
using Cytefen.LocationData.Abstraction;
using Cytefen.LocationData.Abstraction.Extensions;
using Cytefen.LocationData.Abstraction.Location;
using Cytefen.LocationData.Abstraction.Schema.Information;
using IField = Cytefen.LocationData.Abstraction.Schema.Information.IField;
using Cytefen.LocationData.Query;
using Cytefen.UrlUtilities;
using Telerik.Windows.Controls;

namespace Cytefen.Connect.Outlook.VSTOAddIn
{
    /// <summary>
    ///     Interaction logic for CreateCaseModal.xaml
    /// </summary>
    public partial class CreateCaseModal : UserControl
    
    {
        /// <summary>
        /// Remembers the sending box in _contactRadAutobox so StartContactSearch can read its
        /// latest text and template when the timer fires.
        /// </summary>
        private async void ContactSearch_SearchTextChanged(object sender, EventArgs e)
        {
            _contactRadAutobox = (RadAutoCompleteBox)sender;
            string searchText = _contactRadAutobox.SearchText;
            // Stopping first cancels any pending lookup, so each change restarts the 500 ms wait;
            // with text "ab" the timer stays stopped and the current suggestions are left as they
            // are.
            StopContactSearch();

            // While a deleting key is in effect, or the box is empty, the list is repopulated with
            // empty text and no lookup is scheduled.
            if (_isDeleting || string.IsNullOrEmpty(searchText))
            {
                _contactRadAutobox.Populate(string.Empty);
            }
            else if (!string.IsNullOrEmpty(searchText) && searchText.Length > 2)
            {
                {
                    // Three or more characters start the debounce: typing "abc" quickly to "abcd"
                    // runs one lookup, 500 ms after the "d".
                    _contactSearchTimer.Interval = TimeSpan.FromMilliseconds(500);
                    // StopContactSearch has just removed the handler, so this keeps exactly one
                    // Tick subscription; without the removal every keystroke would add another and
                    // one tick would run the search several times.
                    _contactSearchTimer.Tick += StartContactSearch;
                    _contactSearchTimer.Start();
                }
            }
        }

        /// <summary>
        /// Runs on the contact timer's tick, queries contacts for the box's current text and
        /// replaces the template's suggestions with the results.
        /// </summary>
        private async void StartContactSearch(object sender, EventArgs e)
        {
            // Stops the timer and detaches this handler so the tick produces a single lookup until
            // the next text change re-arms it.
            StopContactSearch();
            if (_contactRadAutobox != null)
            {
                var contactSearchTemplate = _contactRadAutobox.DataContext as ContactSearchTemplate;

                var contactSearchObject = contactSearchTemplate.ContactSearchObject;
                try
                {
                    // IsSearching is set through the Dispatcher so the busy state is shown on the
                    // UI thread before the lookup starts.
                    this.Dispatcher.Invoke(() => { contactSearchObject.IsSearching = true; });

                    // The text is read at tick time, so it is the text after the last keystroke,
                    // not when the timer was armed.
                    var searchText = _contactRadAutobox.SearchText;
                    var contactSuggestions = new List<ICytefenContact>();
                    // ConfigureAwait(true) resumes on the captured context, so the code after the
                    // await continues where the tick was raised.
                    var searchContactList = await FindContacts(searchText).ConfigureAwait(true);
                    if (searchContactList.Count > 0)
                    {
                        foreach (var searchcontact in searchContactList)
                        {
                            // Only name, id and company fields are copied into new CytefenContact
                            // objects that become the suggestion items.
                            var contactSuggestion = new CytefenContact
                            {
                                Name = searchcontact.Name,
                                Uid = searchcontact.Uid,
                                CompanyName = searchcontact.CompanyName,
                                CompanyUid = searchcontact.CompanyUid
                            };

                            contactSuggestions.Add(contactSuggestion);
                        }
                    }




                    // The collection is cleared and refilled inside one Dispatcher call, so an
                    // empty result set leaves an empty suggestion list rather than stale entries.
                    this.Dispatcher.Invoke(() =>
                    {
                        contactSearchObject.ContactSuggestions.Clear();
                        if (contactSuggestions.Count > 0)
                        {
                            foreach (var contact in contactSuggestions)
                            {
                                contactSearchObject.ContactSuggestions.Add(contact);
                            }
                        }
                    });
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex.ToString(), "Something went wrong in {methodName}", LoggerHelpSingleton.Instance.GetCallingMemberDetails());
                }
                finally
                {
                    // Runs whether the lookup succeeded or threw, so the busy state never stays on
                    // after a failed search.
                    this.Dispatcher.Invoke(() => { contactSearchObject.IsSearching = false; });
                }
            }
        }

        /// <summary>
        /// Project counterpart of StartContactSearch: same stop, busy flag, lookup and replace
        /// steps, against ProjectSearchTemplate and ProjectSuggestions, copying only name and id.
        /// </summary>
        private async void StartProjectSearch(object sender, EventArgs e)
        {
            StopProjectSearch();
            if (_projectRadAutobox != null)
            {
                var projectSearchTemplate = _projectRadAutobox.DataContext as ProjectSearchTemplate;

                var projectSearchObject = projectSearchTemplate.ProjectSearchObject;
                try
                {
                    this.Dispatcher.Invoke(() => { projectSearchObject.IsSearching = true; });

                    var searchText = _projectRadAutobox.SearchText;
                    var projectSuggestions = new List<ICytefenProject>();
                    // The second argument is the tick's sender.
                    var projectSearchList = await FindProjects(searchText, sender).ConfigureAwait(true);
                    if (projectSearchList.Count > 0)
                    {
                        foreach (var searchProject in projectSearchList)
                        {
                            var projectSuggestion = new CytefenProject
                            {
                                Name = searchProject.Name,
                                Id = searchProject.Id
                            };

                            projectSuggestions.Add(projectSuggestion);
                        }
                    }

                    this.Dispatcher.Invoke(() =>
                    {
                        projectSearchObject.ProjectSuggestions.Clear();
                        if (projectSuggestions.Count > 0)
                        {
                            foreach (var project in projectSuggestions)
                            {
                                projectSearchObject.ProjectSuggestions.Add(project);
                            }
                        }
                    });
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex.ToString(), "Something went wrong in {methodName}", LoggerHelpSingleton.Instance.GetCallingMemberDetails());
                }
                finally
                {
                    this.Dispatcher.Invoke(() => { projectSearchObject.IsSearching = false; });
                }
            }
        }
        /// <summary>
        /// Detaching before stopping keeps the subscribe and unsubscribe calls paired, so the timer
        /// never has the handler attached twice.
        /// </summary>
        private void StopContactSearch()
        {
            _contactSearchTimer.Tick -= StartContactSearch;
            _contactSearchTimer.Stop();
        }

        private void StopProjectSearch()
        {
            _projectSearchTimer.Tick -= StartProjectSearch;
            _projectSearchTimer.Stop();
        }

        /// <summary>
        /// Company counterpart of ContactSearch_SearchTextChanged, with its own box field, timer
        /// and 500 ms debounce, and the same three-character threshold.
        /// </summary>
        private async void CompanySearch_SearchTextChanged(object sender, EventArgs e)
        {
            _companyRadAutobox = (RadAutoCompleteBox)sender;
            string searchText = _companyRadAutobox.SearchText;
            StopCompanySearch();

            if (_isDeleting || string.IsNullOrEmpty(searchText))
            {
                _companyRadAutobox.Populate(string.Empty);
            }
            else if (!string.IsNullOrEmpty(searchText) && searchText.Length > 2)
            {
                {
                    _companySearchTimer.Interval = TimeSpan.FromMilliseconds(500);
                    _companySearchTimer.Tick += StartCompanySearch;
                    _companySearchTimer.Start();
                }
            }
        }

        /// <summary>
        /// Company lookups reuse the contact template, so results land in
        /// ContactSearchObject.ContactSuggestions of the company box's data context.
        /// </summary>
        private async void StartCompanySearch(object sender, EventArgs e)
        {
            StopCompanySearch();
            if (_companyRadAutobox != null)
            {
                var contactSearchTemplate = _companyRadAutobox.DataContext as ContactSearchTemplate;

                var contactSearchObject = contactSearchTemplate.ContactSearchObject;
                try
                {
                    this.Dispatcher.Invoke(() => { contactSearchObject.IsSearching = true; });

                    var searchText = _companyRadAutobox.SearchText;
                    var contactSuggestions = new List<ICytefenContact>();
                    var searchContactList = await FindCompanies(searchText).ConfigureAwait(true);
                    if (searchContactList.Count > 0)
                    {
                        foreach (var searchcontact in searchContactList)
                        {
                            // Each company becomes a contact suggestion whose Name is the company
                            // name and whose Uid is the result's Uid; company fields are left
                            // unset.
                            var contactSuggestion = new CytefenContact
                            {
                                Name = searchcontact.CompanyName,
                                Uid = searchcontact.Uid
                            };

                            contactSuggestions.Add(contactSuggestion);
                        }
                    }

                    this.Dispatcher.Invoke(() =>
                    {
                        contactSearchObject.ContactSuggestions.Clear();
                        if (contactSuggestions.Count > 0)
                        {
                            foreach (var contact in contactSuggestions)
                            {
                                contactSearchObject.ContactSuggestions.Add(contact);
                            }
                        }
                    });
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex.ToString(), "Something went wrong in {methodName}", LoggerHelpSingleton.Instance.GetCallingMemberDetails());
                }
                finally
                {
                    this.Dispatcher.Invoke(() => { contactSearchObject.IsSearching = false; });
                }
            }
        }

        private void StopCompanySearch()
        {
            _companySearchTimer.Tick -= StartCompanySearch;
            _companySearchTimer.Stop();
        }

        /// <summary>
        /// Tracks whether the user is deleting, which the text-changed handlers read to avoid
        /// searching on removed text.
        /// </summary>
        private async void ContactSearch_OnKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            var autobox = (RadAutoCompleteBox)sender;
            // Backspace, Delete, Escape and Ctrl+X count as deleting: the flag is set and the
            // drop-down closes.
            if (e.Key == System.Windows.Input.Key.Back || e.Key == System.Windows.Input.Key.Delete ||
                e.Key == System.Windows.Input.Key.Escape || (System.Windows.Input.Keyboard.Modifiers == System.Windows.Input.ModifierKeys.Control && e.Key == System.Windows.Input.Key.X))
            {
                _isDeleting = true;
                autobox.IsDropDownOpen = false;
            }
            else
            {
                // Up and Down are left alone so arrow keys can move through an open drop-down; any
                // other key closes it.
                if (e.Key != System.Windows.Input.Key.Up && e.Key != System.Windows.Input.Key.Down)
                {
                    autobox.IsDropDownOpen = false;
                    if (e.Key == System.Windows.Input.Key.Return)
                    {
                        // Pressing Enter right after deleting repopulates with the current text,
                        // because the text change during deletion populated with empty text.
                        if (_isDeleting)
                        {
                            autobox.Populate(autobox.SearchText);
                        }
                    }
                }
                // Any non-deleting key, arrow keys included, ends the deleting state so the next
                // text change searches again.
                _isDeleting = false;
            }
        }

        /// <summary>
        /// Switches the people picker to its editing look: larger black text and a neutral border.
        /// </summary>
        private void PeoplePicker_OnGotFocus(object sender, RoutedEventArgs e)
        {
            var autobox = (RadAutoCompleteBox)sender;
            var peoplePickerobject = (autobox.DataContext as PeoplePickerTemplate).PeoplePickerObject;
            peoplePickerobject.FontSize = 14;
            peoplePickerobject.Foreground = Brushes.Black;
            peoplePickerobject.BorderBrush = Brushes.WhiteSmoke;
        }

        /// <summary>
        /// Restores the placeholder look on leaving an empty picker and marks a required empty
        /// picker with an orange-red border.
        /// </summary>
        private void PeoplePicker_OnLostFocus(object sender, RoutedEventArgs e)
        {
            var autobox = (RadAutoCompleteBox)sender;
            var peoplePickerobject = (autobox.DataContext as PeoplePickerTemplate).PeoplePickerObject;
            // Red only when the picker is required and has no text; any text, or an optional
            // picker, gives the neutral border.
            peoplePickerobject.BorderBrush = string.IsNullOrEmpty(autobox.SearchText) && peoplePickerobject.Required
                ? Brushes.OrangeRed
                : Brushes.WhiteSmoke;

            // Only the empty string matches here, so a null SearchText can turn the border red but
            // skips clearing the selection and resetting the font.
            if (autobox.SearchText == string.Empty)
            {
                autobox.SelectedItem = null;
                peoplePickerobject.FontSize = 12;
                peoplePickerobject.Foreground = Brushes.LightGray;
            }
            // Marks the routed event handled so it stops bubbling to parent elements.
            e.Handled = true;
        }

        /// <summary>
        /// People-picker text handler: rather than using a per-box timer, it queues a search for
        /// the shared people search timer.
        /// </summary>
        private async void OnAutoCompleteBoxSearchTextChanged(object sender, EventArgs e)
        {
            var autobox = (RadAutoCompleteBox)sender;
            var searchText = autobox.SearchText;
            if (string.IsNullOrWhiteSpace(searchText))
            {
                // Blank or whitespace-only text drops every pending people search, so an old query
                // cannot fill the list after the box is cleared.
                _peoplePickerQueue.Clear();
            }

            // Same deleting rule as the contact box: no search while a deleting key is in effect.
            if (_isDeleting || string.IsNullOrEmpty(searchText))
            {
                autobox.Populate(string.Empty);
            }
            else
            {
                try
                {
                    if (autobox.DataContext is PeoplePickerTemplate peoplePickerTemplate)
                    {
                        var peoplePickerObject = peoplePickerTemplate.PeoplePickerObject;
                        var peopleField = peoplePickerObject.LocationDataField; 

                        if (!string.IsNullOrEmpty(searchText) && searchText.Length > 2)
                        {
                            // Dont search the location data until more than 2 characters are entered
                            EnqueueSearch(peoplePickerObject.UserSuggestions, peopleField, searchText);
                        }
                        else
                        {
                            // Text of one or two characters cancels pending searches, so results
                            // for a longer earlier query never appear under a shorter one.
                            _peoplePickerQueue.Clear();
                        }
                    }
                    else
                    {
                        _peoplePickerQueue.Clear();
                    }


                }
                catch (Exception ex)
                {
                    _logger.LogError(ex.ToString(), "Something went wrong in {methodName}", LoggerHelpSingleton.Instance.GetCallingMemberDetails());
                }
            }
        }
        /// <summary>
        /// Replaces the contents of a picker's suggestion collection with a search result; a null
        /// target does nothing.
        /// </summary>
        private void SetThePeoplePickerSearchResults(ObservableCollection<IUserSuggestion> targetCollection, IEnumerable<IUserSuggestion> searchResult)
        {
            if (targetCollection != null)
            {
                // A null result is treated as no matches, so the collection is still cleared.
                if (searchResult == null)
                {
                    searchResult = Enumerable.Empty<IUserSuggestion>();
                }
                // The Dispatcher call moves the update to the UI thread, since this can be reached
                // from the timer callback.
                this.Dispatcher.Invoke(() =>
                {
                    targetCollection.Clear();
                    foreach (var userSuggestion in searchResult)
                    {
                        targetCollection.Add(userSuggestion);
                    }
                });
            }
        }

        /// <summary>
        /// Queues a people search and re-arms the one-shot timer; null collection, null field or
        /// blank text queue nothing.
        /// </summary>
        private void EnqueueSearch(ObservableCollection<IUserSuggestion> targetCollection, IField peopleField, string searchString)
        {
            if (targetCollection != null && peopleField != null && !string.IsNullOrWhiteSpace(searchString))
            {
                var searchTask = new PeoplePickerSearchTask(targetCollection, peopleField, searchString);
                // Old suggestions are cleared at once so they are not shown while the new search
                // waits.
                targetCollection.Clear();
                _peoplePickerQueue.Enqueue(searchTask);
                // Due time 500 ms with an infinite period fires once; each call pushes the due
                // time back, so rapid typing delays the search until 500 ms after the last queued
                // text.
                _peopleSearchTimer.Change(500, Timeout.Infinite);
            }
        }

        /// <summary>
        /// Each timer firing takes at most one task from the queue, the first one queued, and
        /// starts it without awaiting.
        /// </summary>
        private void PeopleSearchCallbackTimer(object state)
        {
            if (_peoplePickerQueue.TryDequeue(out var searchTask))
            {
                RunPeoplePickerSearchAsync(searchTask);
            }
        }

        /// <summary>
        /// Runs one queued search and writes its results into the collection captured when the task
        /// was queued.
        /// </summary>
        private async Task RunPeoplePickerSearchAsync(PeoplePickerSearchTask searchTask)
        {
            var peopleField = searchTask.PeopleField;
            var searchString = searchTask.SearchString;
            var peoplePickerObject = searchTask.TargetCollection;

            var peopleResults = await DoThePeoplePickerSearchAsync(peopleField, searchString).ConfigureAwait(true);

            SetThePeoplePickerSearchResults(peoplePickerObject, peopleResults);
        }

        /// <summary>
        /// The result is declared non-null with non-null items; a search with no matches yields an
        /// empty list.
        /// </summary>
        [NotNull]
        [ItemNotNull]
        private async Task<IReadOnlyList<IUserSuggestion>> DoThePeoplePickerSearchAsync(IField locationDataField, string searchString)
        {
            // The field's lookup container is the location-data list that holds the selectable
            // people.
            var locationContainer = await locationDataField.GetLookupContainer();

            var query = new LocationDataQuery
            {
                FreeTextFilter = searchString,
            };
            // The free-text filter carries the typed text; only the items of the returned page
            // become suggestions.
            var pagedResult = await locationContainer.QueryPaged(query, null);
            var userSuggestions = new List<IUserSuggestion>();
            foreach (var userItem in pagedResult.Items)
            {
                var suggestion = new UserSuggestion
                {
                    Name = (string)await userItem.FieldValues["Title"].GetValue(),
                    LoginName = (string)await userItem.FieldValues["LoginName"].GetValue(),
                    Email = (string)await userItem.FieldValues["Email"].GetValue(),
                    UserItem = userItem
                };

                // When a user has no email the login name is used: Email "" and LoginName "user1"
                // give Email "user1".
                suggestion.Email = string.IsNullOrEmpty(suggestion.Email) ? suggestion.LoginName : suggestion.Email;

                userSuggestions.Add(suggestion);
            }

            return userSuggestions;
        }

        /// <summary>
        /// People-picker copy of ContactSearch_OnKeyDown, sharing the same _isDeleting flag with
        /// every search box on the form.
        /// </summary>
        private async void PeoplePicker_OnKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            var autobox = (RadAutoCompleteBox)sender;
            if (e.Key == System.Windows.Input.Key.Back || e.Key == System.Windows.Input.Key.Delete || e.Key == System.Windows.Input.Key.Escape || (System.Windows.Input.Keyboard.Modifiers == System.Windows.Input.ModifierKeys.Control && e.Key == System.Windows.Input.Key.X))
            {
                _isDeleting = true;
                autobox.IsDropDownOpen = false;
            }
            else
            {
                if (e.Key != System.Windows.Input.Key.Up && e.Key != System.Windows.Input.Key.Down)
                {
                    autobox.IsDropDownOpen = false;
                    if (e.Key == System.Windows.Input.Key.Return)
                    {
                        if (_isDeleting)
                        {
                            autobox.Populate(autobox.SearchText);
                        }
                    }
                }
                _isDeleting = false;
            }

        }

        #region Progress Bar Code

        /// <summary>
        /// Delegates to the add-in's task pane control, unlike ShowLoader, which drives this
        /// control's own LoadingPanel.
        /// </summary>
        private void ShowProgressBar()
        {
            Globals.ThisAddIn.TpControl.ShowLoader();
        }

        private void HideProgressBar()
        {
            Globals.ThisAddIn.TpControl.HideLoader();
        }
        #endregion

        #region Custom events
        /// <summary>
        /// Raises SuccessMessageEvent; with no subscribers the null-conditional call does nothing,
        /// and derived classes can override it.
        /// </summary>
        protected virtual void ShowSuccessMessage(EventArgs e)
        {
            SuccessMessageEvent?.Invoke(this, e);
        }

        protected virtual void ShowFailureMessage(EventArgs e)
        {
            FailureMessageEvent?.Invoke(this, e);
        }
        #endregion

        /// <summary>
        /// Picks the view named by the container's default-view setting, falling back to the view
        /// flagged IsDefaultView, or null if neither exists.
        /// </summary>
        private IView GetDefaultView(IReadOnlyList<IView> views, ICaseContainer caseContainer)
        {
            IView defaultView = null;

            // A view is matched by exact title, so with setting "All Cases" and views "all cases"
            // and "Open" flagged default, "Open" is chosen.
            if (caseContainer.DefaultView != null)
            {
                var viewName = caseContainer.DefaultView.DefaultView;
                defaultView = views.Where(v => v.Title == viewName).FirstOrDefault();
            }

            if (defaultView != null)
            {
                return defaultView;
            }
            else
            {
                return views.Where(v => v.IsDefaultView).FirstOrDefault();
            }
        }

        /// <summary>
        /// Can be called from any thread; the Dispatcher runs the change on the UI thread.
        /// </summary>
        private void ShowLoader()
        {
            this.Dispatcher.Invoke(() =>
            {
                LoadingPanel.IsLoading = true;
            });
        }
        private void HideLoader()
        {
            this.Dispatcher.Invoke(() =>
            {
                LoadingPanel.IsLoading = false;
                // The hosting dialog's Create button starts disabled (CytefenRibbon) and is enabled
                // once the form has loaded; without a dialog it is left as it was.
                if (Window.GetWindow(this)?.FindName("Root") is Grid { DataContext: Cytefen.Connect.WpfControls.ModalPopUps.IDialogModel dialogModel })
                {
                    dialogModel.PrimaryButton.IsEnabled = true;
                }
            });
        }

        /// <summary>
        /// Registers the SharePoint data source, then loads case buckets and the hidden-field list
        /// in parallel and binds the bucket combo box.
        /// </summary>
        private async void RegisterDataSourcesAndLoadBucketsAsync()
        {
            try
            {
                LoggerNew.LogInformation("Entered in {Method}", LoggerNew.GetCallingMemberDetailsWithFilePath());
                // The provider is stored both here and on CaseController, so later calls through
                // either use the same data source.
                _dataSourceProvider = CaseController.DataSourceProvider = await Connect.Controllers.DataSource.GlobalDataSourceProvider
                    .SharePointProviderObject()
                    .ConfigureAwait(true);

                LoggerNew.LogVerbose("[CreateCaseModal][RegisterDataSourcesAndLoadBucketsAsync] creatin excluded file task");
                // Reads the field names to hide from the Cytefen settings; each element's text is
                // one field name.
                Task<IEnumerable<XElement>> excludedFieldNodes = XmlParser.LoadMultipleElementsFromCytefenSettings("CaseBucketProductConfiguration", "./CaseManagement/CaseBuckets/ViewSettings/HideFields/Field");
                LoggerNew.LogVerbose("[CreateCaseModal][RegisterDataSourcesAndLoadBucketsAsync] creatin load case bucket task");
                // Both tasks are started before awaiting, so the settings read and the bucket load
                // overlap.
                Task<ICaseBucketList> bucketList = LoadCaseBucketAsync();
                LoggerNew.LogVerbose("[CreateCaseModal][RegisterDataSourcesAndLoadBucketsAsync] waiting for task to finish");
                // If either task throws, the catch below logs it and hides the loader. The bucket
                // combo box is then never filled, and Create stays disabled.
                await Task.WhenAll(bucketList, excludedFieldNodes).ConfigureAwait(true);

                this.Dispatcher.Invoke(() =>
                {
                    LoggerNew.LogVerbose("[CreateCaseModal][RegisterDataSourcesAndLoadBucketsAsync] assigning the case bucket result");
                    // The combo box is bound even to a null or empty bucket list; a bucket is
                    // preselected only when one exists.
                    ComboBoxBucket.ItemsSource = bucketList.Result;
                    // Selecting the first bucket gives the form a starting bucket without user
                    // input.
                    if (bucketList.Result != null && bucketList.Result.Count() > 0)
                    {
                        ComboBoxBucket.SelectedItem = bucketList.Result.FirstOrDefault();
                    }
                    HideLoader();
                });

                // Not necessary to use the dispatcher as it will update before the ui loads
                if (excludedFieldNodes.Result != null && excludedFieldNodes.Result.Count() > 0)
                {
                    LoggerNew.LogVerbose("[CreateCaseModal][RegisterDataSourcesAndLoadBucketsAsync] excluded file list is not null");
                    // Each element's text value is added to _excludedFieldsList, so the same field
                    // named twice appears twice.
                    foreach (var xElement in excludedFieldNodes.Result)
                    {
                        _excludedFieldsList.Add(xElement.Value);
                    }

                    LoggerNew.LogVerbose("[CreateCaseModal][RegisterDataSourcesAndLoadBucketsAsync] excluded file {@Collection}", _excludedFieldsList);
                }
            }
            catch (Exception ex)
            {
                LoggerNew.LogError(ex, "Something went wrong in method {FileDetails}", LoggerNew.GetCallingMemberDetailsWithFilePath());
                // Only the loading panel is hidden here, not HideLoader, so the dialog's Create
                // button is not enabled after a failure.
                this.Dispatcher.Invoke(() => LoadingPanel.IsLoading = false);
            }

            // Logged on both paths, since the catch does not rethrow.
            LoggerNew.LogInformation("Exited {Method}", LoggerNew.GetCallingMemberDetailsWithFilePath());
        }

        /// <summary>
        /// The contacts controller returns its matches as JSON text, which is deserialized into
        /// SearchContact objects for StartContactSearch.
        /// </summary>
        private static async Task<List<SearchContact>> FindContacts(string searchText)
        {
            var findPersonResult = await Connect.Controllers.ContactsController.Instance.FindContactAsync(searchText).ConfigureAwait(true);
            return JsonConvert.DeserializeObject<List<SearchContact>>(findPersonResult);
        }

    }
}
