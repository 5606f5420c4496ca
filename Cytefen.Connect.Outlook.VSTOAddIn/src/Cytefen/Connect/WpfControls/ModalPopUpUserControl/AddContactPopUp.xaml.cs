/*
 * Code-behind for a popup where the user picks a company for a contact by typing into an
 * autocomplete box, and can also create a new company in a nested modal dialog. Each text change
 * restarts a 500 ms timer. When the timer fires with more than two characters typed,
 * SearchAndFillTag queries the contacts API, and the matches are written to the data context's
 * Companies on the UI thread. The _isHandled flag is handed to the box's Populating event as its
 * cancel value, so that event is cancelled except after fresh results arrive. Creating a company
 * posts it through PostCompanyAsync, then runs the search again by name and selects the first
 * match.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using Cytefen.Connect.Common.Constants;
using Cytefen.Connect.Context;
using Cytefen.Connect.Controllers;
using Cytefen.Connect.Controllers.Authentication;
using Cytefen.Connect.Controllers.Utility;
using Cytefen.Connect.LoggerHelp;
using static Cytefen.Connect.Outlook.VSTOAddIn.Globals;
using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel;
using Cytefen.Connect.ViewModel;
using Cytefen.Connect.WpfControls.Company;
using Cytefen.Connect.WpfControls.ModalPopUps;
using Newtonsoft.Json;
using Telerik.Windows.Controls;
using Convert = System.Convert;
using Cytefen.Connect.Resources.Resources;

namespace Cytefen.Connect.WpfControls.ModalPopUpUserControl
{
    /// <summary>
    ///     Interaction logic for AddContactPopUp.xaml
    /// </summary>
    public partial class AddContactPopUp
    {
        /// <summary>
        /// Set by the delete-style keys in OnAutoCompleteBoxKeyDown and cleared again at the end of
        /// every call to that handler.
        /// </summary>
        private bool _isDeleting;
        /// <summary>
        /// Copied into e.Cancel by RadAutoCompleteBox_Populating, so true cancels populating. It
        /// starts true, is reset to true on every text change, and is set false when a result list
        /// is assigned.
        /// </summary>
        private bool _isHandled = true;
        private static readonly LoggerHelpSingleton Logger = LoggerHelpSingleton.Instance;
        /// <summary>
        /// Debounce timer for the company search. Timer_Tick stops it first, so each restart
        /// produces at most one search.
        /// </summary>
        private readonly DispatcherTimer _timer = new DispatcherTimer();

        /// <summary>
        /// The handlers cast AddContactRoot.DataContext back to IAddContactPopUp, so the view model
        /// passed here is what they read and update.
        /// </summary>
        public AddContactPopUp(IAddContactPopUp contactPopUp)
        {
            InitializeComponent();

            AddContactRoot.DataContext = contactPopUp;
            _timer.Interval = TimeSpan.FromMilliseconds(500);
            _timer.Tick += Timer_Tick;
        }

        private void ShowCompanyResultsToolTip()
        {
            // Dispatcher.Invoke runs the tooltip work on the UI thread, so this can be called from
            // a continuation that is off that thread.
            Dispatcher.Invoke(new Action(() =>
            {
               
                var toopTip = new ToolTip { Content = CytefenResource.CompanySearchMoreResults };
                RadAutoCompleteBox.ToolTip = toopTip;
                toopTip.PlacementTarget = RadAutoCompleteBox;
                toopTip.Placement = PlacementMode.Top;
                // A zero rectangle combined with Top placement positions the tooltip directly
                // above the box, and setting IsOpen shows it without waiting for hover.
                toopTip.PlacementRectangle = new System.Windows.Rect(0, 0, 0, 0);
                
                toopTip.IsOpen = true;
               
            }));
        }

        private void HideCompanyResultsToolTip()
        {
            Dispatcher.Invoke(new Action(() =>
            {
                // Clearing the ToolTip property removes the tooltip that ShowCompanyResultsToolTip
                // attached.
                RadAutoCompleteBox.ClearValue(ToolTipProperty);
                
            }));
        }

        private void RadAutoCompleteBox_SearchTextChanged(object sender, EventArgs e)
        {
            
            var dataContext = AddContactRoot.DataContext as IAddContactPopUp;
            // Fewer than three characters empties the current suggestions. This matches the Length
            // > 2 check in Timer_Tick, so short text never triggers a search.
            if (string.IsNullOrEmpty(RadAutoCompleteBox.SearchText) || RadAutoCompleteBox.SearchText.Length < 3)
            {
                if (dataContext.Companies != null) 
                    dataContext.Companies.Clear();
            }

            // The search runs only while no company is selected. Stopping and then starting an
            // enabled timer resets its interval, so typing "abc" quickly gives one search 500 ms
            // after the "c".
            if (dataContext.Company == null)
            {
                if (_timer != null && _timer.IsEnabled)
                {
                    _timer.Stop();
                    _timer.Start();
                }
                else if(_timer!=null)
                {
                    _timer.Start();
                }

            }
            else
            {
                _timer.Stop();
            }
            // Every edit cancels Populating again until the next result list arrives.
            _isHandled = true;
        }

        private async void Timer_Tick(object sender, EventArgs e)
        {
            // Stopping at once turns the repeating DispatcherTimer into a one-shot timer per
            // restart.
            _timer.Stop();
            if (RadAutoCompleteBox.SearchText.Length > 2)
            {
                // This runs on the UI thread before the await. Because of ConfigureAwait(false),
                // the code after the search may run on a pool thread, which is why the UI updates
                // below go through Dispatcher.Invoke.
                SetStatusBusyIndicator(true);
                var companyObject = await SearchAndFillTag(RadAutoCompleteBox.SearchText).ConfigureAwait(false);

                Dispatcher.Invoke(new Action(() =>
                {
                    var dataContext = AddContactRoot.DataContext as IAddContactPopUp;
                    // _isHandled is cleared before Companies is replaced, so the next Populating
                    // event is not cancelled.
                    _isHandled = false;
                    SetStatusBusyIndicator(false);
                    dataContext.Companies = companyObject.ToList();
                    SetStatusBusyIndicator(false);
                }));
            }
        }

        private void RadAutoCompleteBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void RadAutoCompleteBox_Populating(object sender, CancelRoutedEventArgs e)
        {
            // Suppresses the box's own populating unless Timer_Tick or the create-company flow has
            // just supplied results.
            e.Cancel = _isHandled;
        }

        private void OnAutoCompleteBoxKeyDown(object sender, KeyEventArgs e)
        {
            // Back, Delete, Escape and Ctrl+X close the drop-down and clear the busy indicator. Up
            // and Down leave the drop-down open so the list can be navigated, and any other key
            // closes it.
            if (e.Key == Key.Back || e.Key == Key.Delete || e.Key == Key.Escape
                || (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.X))
            {
                _isDeleting = true;
                RadAutoCompleteBox.IsDropDownOpen = false;
                SetStatusBusyIndicator(false);
            }
            else if (e.Key != Key.Up && e.Key != Key.Down)
            {
                RadAutoCompleteBox.IsDropDownOpen = false;
                if (e.Key == Key.Return && _isDeleting)
                    _isHandled = false;
            }

            _isDeleting = false;
        }
        private void SetStatusBusyIndicator(bool isBusy)
        {
            // Sets IsBusy only when the busy indicator element exists.
            if (StatusRadBusyIndicator != null)
            {
                StatusRadBusyIndicator.IsBusy = isBusy;
            }
        }

        private async Task<IEnumerable<ICompany>> SearchAndFillTag(string searchtext)
        {
            try
            {
                // The route uses the first two entries of CompanyDifferentiatorFieldList plus the
                // raw search text. With fewer than two entries the indexing throws, which the
                // catch turns into an empty result.
                string restUrl = $"api/company/findcompany/{CytefenConnectSettings.Instance.CompanyDifferentiatorFieldList[0]}/{CytefenConnectSettings.Instance.CompanyDifferentiatorFieldList[1]}/{searchtext}";
                var headers = await ContactsController.Instance.GetHeadersForContactsApiAsync().ConfigureAwait(false);


                var httpClient = CytefenConnectHttpClientsProvider.Instance.GetAuthenticatedHttpClient(CytefenCommonConstants.ApiName.ContactApi);

                var request = new HttpRequestMessage(HttpMethod.Get, restUrl);

                // Headers from ContactsController are added to every request alongside the JSON
                // Accept header.
                request.Headers.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                // Add headers
                foreach (var header in headers)
                {
                    request.Headers.Add(header.Key, header.Value);
                }
                // Adds TLS 1.1 and 1.2 to the process-wide ServicePointManager protocols without
                // removing flags that are already set.
                System.Net.ServicePointManager.SecurityProtocol |= System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;

                HttpResponseMessage response = await httpClient.SendAsync(request);

                // A non-success status throws here and ends in the catch, which logs it and
                // returns an empty sequence.
                response.EnsureSuccessStatusCode();

                // A JSON null body leaves restulApi null, so Count throws and the catch returns
                // empty. An empty array skips the loop and also returns empty.
                var restulApi = JsonConvert.DeserializeObject<List<ViewModel.Company>>(await response.Content.ReadAsStringAsync());
                var companies = new List<ICompany>();
                if (restulApi.Count > 0)
                {
                    foreach (var item in restulApi)
                    {
                        // Blank Address and ContactRole values are shown as "NA". For example, an
                        // item with Address "" and ContactRole null comes back with both set to
                        // "NA".
                        if (string.IsNullOrEmpty(item.Address))
                        {
                            item.Address = "NA";
                        }
                        if (string.IsNullOrEmpty(item.ContactRole))
                        {
                            item.ContactRole = "NA";
                        }
                        companies.Add(item);
                    }
                    return companies;
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Something went wrong in {methodName}", nameof(SearchAndFillTag));
            }

            return Enumerable.Empty<ICompany>();
        }
        private void RadHyperlinkButton_Click(object sender, RoutedEventArgs e)
        {
            // dialog is declared before the button lambdas so they capture the variable and see
            // the dialog assigned further down when they later call Close.
            IAddCompanyPopUp vm = new DialogAddCompanyPopUp();
            ModalDialog dialog = null;
            IDialogModel model = new DialogModel();
            model.ShowLogo = false;
            model.WindowHeader = CytefenResource.NewCompany;
            model.PrimaryButton = ModalPopUpHelper.CreateModalButton("Save", async a =>
            {
                // The save work runs only when ValidateFields returns false.
                if (!vm.ValidateFields())
                {
                    try
                    {
                        model.IsBusy = true;
                        CompanyViewModel companyViewModel = new CompanyViewModel();
                        var dataStore = CytefenConnectSettings.Instance.SettingContactDatastore;
                        companyViewModel.CompanyName = vm.CompanyName;
                        companyViewModel.ParentCompanyId = -1;
                        companyViewModel.StatusId = vm.StatusId;
                        companyViewModel.Notes = vm.Notes;
                        // A company is built and posted only when vm.Id <= 0. Otherwise nothing is
                        // sent, but the finally block still closes the dialog.
                        if (vm.Id <= 0)
                        {
                            // The phone list is padded to three entries and the email list to two,
                            // with empty strings after the entered values. There is one address,
                            // and the role and email-domain lists each hold a single empty string.
                            companyViewModel.ListPhoneNumbers = new List<PhoneNumbers>()
                            {
                                new PhoneNumbers()
                                {
                                    PhoneNumber = vm.CompanyPhone,

                                },
                                new PhoneNumbers() { PhoneNumber = string.Empty },
                                new PhoneNumbers() { PhoneNumber = string.Empty }
                            };
                            companyViewModel.ListEmails = new List<Emails>()
                            {
                                new Emails()
                                {
                                    Email = vm.CompanyEmail,

                                },
                                new Emails() { Email = string.Empty }
                            };
                            companyViewModel.ListAddresses = new List<Addresses>()
                            {
                                new Addresses()
                                {
                                    Address = vm.CompanyAddress,
                                    PostalCode = vm.CompanyPostalCode,
                                    City = vm.CompanyCityCode
                                }
                            };
                            companyViewModel.ListRole = new List<string>() { string.Empty };
                            companyViewModel.ListEmailDomains = new List<string>() { string.Empty };
                            // Each new company gets a fresh GUID string as its CompanyUid.
                            companyViewModel.CompanyUid = Convert.ToString(Guid.NewGuid());

                            companyViewModel.SharepointCompanyName = vm.CompanyName;
                            companyViewModel.SharepointBusinessPhone = vm.CompanyPhone;
                            companyViewModel.SharepointAddresses = companyViewModel.ListAddresses;
                            companyViewModel.SharepointEmailAddress = vm.CompanyEmail;
                            companyViewModel.ListWebAddresses = new List<WebAddresses>();
                            companyViewModel.OrganizationNumber = vm.CompanyOrgNo;
                            ThisAddIn.ContactCompanyCreated = companyViewModel.CompanyName;

                            var CreatedCompany = await PostCompanyAsync(companyViewModel);
                           IEnumerable<ICompany> companyCollection = new List<ViewModel.Company>();
                            // PostCompanyAsync returns either the response body or an exception
                            // message. A body containing "companyName" with a non-empty name, or
                            // the exact text "true", counts as success. Anything else, including
                            // an error message, shows the failure toast.
                            if (CreatedCompany.Contains("companyName"))
                            {
                                dynamic d = JsonConvert.DeserializeObject(CreatedCompany);
                                var returnCompanyName = Convert.ToString(d.companyName);
                                var returnCompanyId = Convert.ToString(d.Id);
                                if (!string.IsNullOrEmpty(returnCompanyName))
                                {
                                    // The search uses the name entered in the dialog, not the name
                                    // returned by the API.
                                    companyCollection = await SearchAndFillTag(vm.CompanyName);

                                }
                            }
                            else
                            {
                                if (CreatedCompany.Equals("true"))
                                {
                                    companyCollection = await SearchAndFillTag(vm.CompanyName);
                                }
                                else
                                {
                                    Dispatcher.Invoke(new Action(() =>
                                    {
                                        ModalPopUpHelper.ShowMessage(CytefenResource.CreateCompanyFailureToast, CytefenResource.NewCompany, ThisAddIn.TpControl.CurrentOutlookWindowHandle);
                                    }));
                                }
                            }

                            // On success the new list replaces Companies and its first entry
                            // becomes the selected Company. With several matches, that is the
                            // first entry in the API's order.
                            if (companyCollection.Count() > 0)
                            {
                                Dispatcher.Invoke(new Action(() =>
                                {
                                    var dataContext = AddContactRoot.DataContext as IAddContactPopUp;
                                   
                                    _isHandled = false;
                                    dataContext.Companies = companyCollection.ToList();
                                    dataContext.Company = companyCollection.FirstOrDefault();
                                }));
                            }
                        }
                    }

                    catch (Exception ex)
                    {
                        Logger.LogError(ex, "Entered in method {FileDetails}",Logger.GetCallingMemberDetailsWithFilePath());
                    }
                    finally
                    {
                        // The busy state is cleared and the dialog closed whether the save
                        // succeeded, failed or threw.
                        model.IsBusy = false;
                        dialog?.Close();
                    }
                }
            });

            model.SecondaryButton = ModalPopUpHelper.CreateModalButton("Cancel", a => dialog?.Close());

            var addCompanyPopUpUserControl = new AddCompanyPopUp(vm);
            model.UserControl = addCompanyPopUpUserControl;
            // doNotLockParent: true leaves the contact popup usable while the company dialog is
            // open.
            dialog = ModalPopUpHelper.CreateModalDialogObject(model,
            ThisAddIn.TpControl.CurrentOutlookWindowHandle, doNotLockParent: true);
            dialog.Show();
        }

        /// <summary>
        /// Serializes the company as indented JSON and POSTs it to the relative route
        /// api/company/saveall on the authenticated contacts client. It returns the response body
        /// unchanged. On any failure it logs the error and returns the exception's message, so
        /// callers can only judge the outcome from the returned text.
        /// </summary>
        public static async Task<string> PostCompanyAsync(CompanyViewModel companyViewModel)
        {
            try
            {
                var httpClient = CytefenConnectHttpClientsProvider.Instance.GetAuthenticatedHttpClient(CytefenCommonConstants.ApiName.ContactApi);

                string requestUrl = String.Empty;
                var contactApiUrl = ConfigurationManager.AppSettings["ApiServiceHostUrl"];

                requestUrl = "api/company/saveall";

                var ccContactJson = JsonConvert.SerializeObject(companyViewModel, Formatting.Indented);

                var httpContent = new StringContent(ccContactJson, Encoding.UTF8, "application/json");

                var request = new HttpRequestMessage(HttpMethod.Post, requestUrl);

                // Add generic headers
                var headers = await ContactsController.Instance.GetHeadersForContactsApiAsync().ConfigureAwait(false);
                request.Headers.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                // Add generic headers
                foreach (var header in headers)
                {
                    request.Headers.Add(header.Key, header.Value);
                }
                request.Content = httpContent;
                System.Net.ServicePointManager.SecurityProtocol |= System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;

                // Non-success statuses throw at EnsureSuccessStatusCode, so the catch returns
                // ex.Message rather than the error body.
                HttpResponseMessage response = await httpClient.SendAsync(request).ConfigureAwait(false);

                response.EnsureSuccessStatusCode();

                var environment = await response.Content.ReadAsStringAsync();
                return environment;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Something went wrong in {methodName}", "postCompanyAsync");
                return ex.Message;
            }
        }
    }
}
