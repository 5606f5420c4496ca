using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Cytefen.Connect.Context;
using Cytefen.Connect.LoggerHelp;
using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel;
using Cytefen.Connect.ViewModel;
using Cytefen.Connect.WpfControls.ModalPopUpUserControl;
using Newtonsoft.Json;
using Company = Cytefen.Connect.ViewModel.Company;

namespace Cytefen.Connect.Outlook.VSTOAddIn
{
    /// <summary>
    /// The contacts list's new/edit company window; it hosts AddCompanyPopUp and saves through
    /// AddContactPopUp.PostCompanyAsync (api/company/saveall). The list sets
    /// Globals.ThisAddIn.ContactCompanyId before creating the window: above 0 opens that stored
    /// company for editing, 0 creates a new one. Each save attempt reports its outcome through
    /// one of the notification events and closes the window.
    /// </summary>
    public partial class AddCompany : Window
    {
        private static readonly LoggerHelpSingleton Logger = LoggerHelpSingleton.Instance;
        private readonly IAddCompanyPopUp _company = new DialogAddCompanyPopUp();
        private readonly int _companyId;
        private Company _storedCompany;

        public event EventHandler CompanyCreatedNotificationMessageEvent;
        public event EventHandler CompanyCreatedNotificationFailureEvent;
        public event EventHandler CompanyExistsNotificationMessageEvent;
        public event EventHandler CompanyActivatedNotificationMessageEvent;
        public event EventHandler CompanyUpdatedNotificationMessageEvent;
        public event EventHandler CompanyUpdatedNotificationFailureEvent;
        // The contacts API this add-in calls has no delete request, so nothing raises these two.
        public event EventHandler CompanyDeletedNotificationMessageEvent;
        public event EventHandler CompanyDeletedNotificationFailureEvent;

        public AddCompany()
        {
            InitializeComponent();
            PopUpHost.Content = new AddCompanyPopUp(_company);
            _companyId = Globals.ThisAddIn.ContactCompanyId;
            if (_companyId > 0)
            {
                Loaded += async (sender, e) => await LoadStoredCompanyAsync();
            }
        }

        /// <summary>
        /// Fills the form with the stored company: its first non-blank e-mail and phone number and
        /// its first address.
        /// </summary>
        private async Task LoadStoredCompanyAsync()
        {
            BusyIndicator.IsBusy = true;
            try
            {
                var resultString = await ContactContainer.GetresultsAsync(ConfigurationManager.AppSettings["ApiServiceHostUrl"] + "/api/company/getdetails/" + _companyId);
                _storedCompany = JsonConvert.DeserializeObject<Company>(resultString);
                if (_storedCompany == null)
                {
                    return;
                }

                _company.Id = _companyId;
                _company.CompanyName = _storedCompany.CompanyName;
                _company.CompanyOrgNo = _storedCompany.OrganizationNumber;
                _company.CompanyEmail = _storedCompany.CompanyEmailsMapping?.Select(x => x.Emails?.Email).FirstOrDefault(x => !string.IsNullOrWhiteSpace(x));
                _company.CompanyPhone = _storedCompany.CompanyPhoneNumbersMapping?.Select(x => x.PhoneNumbers?.PhoneNumber).FirstOrDefault(x => !string.IsNullOrWhiteSpace(x));
                var address = _storedCompany.CompanyAddressesMapping?.FirstOrDefault()?.Addresses;
                _company.CompanyAddress = address?.Address;
                _company.CompanyPostalCode = address?.PostalCode;
                _company.CompanyCityCode = address?.City;
                _company.StatusId = string.Equals(CytefenConnectSettings.Instance.SettingContactDatastore, "Sharepoint online", StringComparison.OrdinalIgnoreCase)
                    ? _storedCompany.StatusName
                    : _storedCompany.StatusId.ToString();
                _company.Notes = _storedCompany.Notes;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Something went wrong in {methodName}", nameof(LoadStoredCompanyAsync));
            }
            finally
            {
                BusyIndicator.IsBusy = false;
            }
        }

        private async void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            // As in the add-company pop-up, the save runs only when ValidateFields returns false.
            if (_company.ValidateFields())
            {
                return;
            }

            BusyIndicator.IsBusy = true;
            try
            {
                if (_companyId > 0)
                {
                    await UpdateCompanyAsync();
                }
                else
                {
                    await CreateCompanyAsync();
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Something went wrong in {methodName}", nameof(BtnSave_Click));
                (_companyId > 0 ? CompanyUpdatedNotificationFailureEvent : CompanyCreatedNotificationFailureEvent)?.Invoke(this, EventArgs.Empty);
            }
            finally
            {
                BusyIndicator.IsBusy = false;
                // The window closes after every save attempt; the list reloads on Closed.
                Close();
            }
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// The API's reply is read as the add-company pop-up reads it: the saved company (with
        /// "companyName"), "true" for a company already stored, or an activated company.
        /// </summary>
        private async Task CreateCompanyAsync()
        {
            var companyViewModel = CreateCompanyViewModel();
            companyViewModel.ParentCompanyId = -1;
            companyViewModel.CompanyUid = Convert.ToString(Guid.NewGuid());
            companyViewModel.ListRole = new List<string> { string.Empty };
            companyViewModel.ListEmailDomains = new List<string> { string.Empty };

            var result = await AddContactPopUp.PostCompanyAsync(companyViewModel);
            if (result.Contains("companyName"))
            {
                CompanyCreatedNotificationMessageEvent?.Invoke(this, EventArgs.Empty);
            }
            else if (result.Equals("true"))
            {
                CompanyExistsNotificationMessageEvent?.Invoke(this, EventArgs.Empty);
            }
            else if (result.Contains("activated"))
            {
                CompanyActivatedNotificationMessageEvent?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                CompanyCreatedNotificationFailureEvent?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Sends the edited company with its id and the ids of its stored entries, so the API
        /// updates them; the saved company comes back on success.
        /// </summary>
        private async Task UpdateCompanyAsync()
        {
            if (_storedCompany == null)
            {
                CompanyUpdatedNotificationFailureEvent?.Invoke(this, EventArgs.Empty);
                return;
            }

            var companyViewModel = CreateCompanyViewModel();
            companyViewModel.Id = _companyId;
            companyViewModel.ParentCompanyId = _storedCompany.ParentCompanyId;
            companyViewModel.CompanyUid = _storedCompany.CompanyUid;
            companyViewModel.ListRole = _storedCompany.ListRole?.Select(x => x.ToString()).ToList() ?? new List<string> { string.Empty };
            companyViewModel.ListEmailDomains = _storedCompany.EmailDomains?.Select(x => x.EmailDomain).ToList() ?? new List<string> { string.Empty };

            var result = await AddContactPopUp.PostCompanyAsync(companyViewModel);
            (result.Contains("companyName") ? CompanyUpdatedNotificationMessageEvent : CompanyUpdatedNotificationFailureEvent)?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The form's values in the shape the add-company pop-up sends: three phone entries, two
        /// e-mail entries and one address, the form's value in place of the stored one it was
        /// loaded from.
        /// </summary>
        private CompanyViewModel CreateCompanyViewModel()
        {
            var phoneNumbers = (_storedCompany?.CompanyPhoneNumbersMapping?.Select(x => x.PhoneNumbers).Where(x => x != null) ?? Enumerable.Empty<Cytefen.Connect.WpfControls.Company.IPhoneNumbers>())
                .Select(x => new PhoneNumbers { PhoneNumber = x.PhoneNumber, Id = x.Id }).ToList();
            if (phoneNumbers.Count == 0)
            {
                phoneNumbers.Add(new PhoneNumbers());
            }
            phoneNumbers[Math.Max(phoneNumbers.FindIndex(x => !string.IsNullOrWhiteSpace(x.PhoneNumber)), 0)].PhoneNumber = _company.CompanyPhone;
            while (phoneNumbers.Count < 3)
            {
                phoneNumbers.Add(new PhoneNumbers { PhoneNumber = string.Empty });
            }

            var emails = (_storedCompany?.CompanyEmailsMapping?.Select(x => x.Emails).Where(x => x != null) ?? Enumerable.Empty<Cytefen.Connect.WpfControls.Company.IEmails>())
                .Select(x => new Emails { Email = x.Email, Id = x.Id }).ToList();
            if (emails.Count == 0)
            {
                emails.Add(new Emails());
            }
            emails[Math.Max(emails.FindIndex(x => !string.IsNullOrWhiteSpace(x.Email)), 0)].Email = _company.CompanyEmail;
            while (emails.Count < 2)
            {
                emails.Add(new Emails { Email = string.Empty });
            }

            var addresses = new List<Addresses>
            {
                new Addresses
                {
                    Id = _storedCompany?.CompanyAddressesMapping?.FirstOrDefault()?.Addresses?.Id ?? 0,
                    Address = _company.CompanyAddress,
                    PostalCode = _company.CompanyPostalCode,
                    City = _company.CompanyCityCode
                }
            };

            return new CompanyViewModel
            {
                CompanyName = _company.CompanyName,
                StatusId = _company.StatusId,
                Notes = _company.Notes,
                OrganizationNumber = _company.CompanyOrgNo,
                ListPhoneNumbers = phoneNumbers,
                ListEmails = emails,
                ListAddresses = addresses,
                ListWebAddresses = new List<WebAddresses>(),
                SharepointCompanyName = _company.CompanyName,
                SharepointBusinessPhone = _company.CompanyPhone,
                SharepointAddresses = addresses,
                SharepointEmailAddress = _company.CompanyEmail
            };
        }
    }
}
