using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Cytefen.Connect.Context;
using Cytefen.Connect.LoggerHelp;
using Cytefen.Connect.ViewModel;
using Cytefen.Connect.WpfControls.Company;
using Cytefen.Connect.WpfControls.ModalPopUpUserControl;
using Newtonsoft.Json;

namespace Cytefen.Connect.Outlook.VSTOAddIn
{
    /// <summary>
    /// The contacts list's new/edit contact window; it hosts AddContactPopUp. The list sets
    /// Globals.ThisAddIn.ContactCompanyId before creating the window: above 0 opens that stored
    /// contact for editing, 0 creates a new one. Each save attempt reports its outcome through
    /// one of the notification events and closes the window.
    /// </summary>
    public partial class AddContact : Window
    {
        private static readonly LoggerHelpSingleton Logger = LoggerHelpSingleton.Instance;
        private readonly IAddContactPopUp _contact = new DialogAddContactPopUp();
        private readonly int _contactId;
        private Contact _storedContact;

        public event EventHandler ContactCreatedNotificationMessageEvent;
        public event EventHandler ContactCreatedNotificationFailureEvent;
        public event EventHandler ContactExistsNotificationMessageEvent;
        public event EventHandler ContactActivatedNotificationMessageEvent;
        public event EventHandler ContactUpdatedNotificationMessageEvent;
        public event EventHandler ContactUpdatedNotificationFailureEvent;
        // The contacts API this add-in calls has no delete request, so nothing raises these two.
        public event EventHandler ContactDeletedNotificationMessageEvent;
        public event EventHandler ContactDeletedNotificationFailureEvent;

        public AddContact()
        {
            InitializeComponent();
            PopUpHost.Content = new AddContactPopUp(_contact);
            _contactId = Globals.ThisAddIn.ContactCompanyId;
            if (_contactId > 0)
            {
                Loaded += async (sender, e) => await LoadStoredContactAsync();
            }
        }

        /// <summary>
        /// Fills the form with the stored contact: its first non-blank e-mail and phone number and
        /// its first company.
        /// </summary>
        private async Task LoadStoredContactAsync()
        {
            BusyIndicator.IsBusy = true;
            try
            {
                var resultString = await ContactContainer.GetresultsAsync(ConfigurationManager.AppSettings["ApiServiceHostUrl"] + "/api/contact/getdetails/" + _contactId);
                _storedContact = JsonConvert.DeserializeObject<Contact>(resultString);
                if (_storedContact == null)
                {
                    return;
                }

                _contact.Id = _contactId;
                _contact.FirstName = _storedContact.FirstName;
                _contact.MiddleName = _storedContact.MiddleName;
                _contact.LastName = _storedContact.LastName;
                _contact.Email = StoredEmails().FirstOrDefault(x => !string.IsNullOrWhiteSpace(x.Email))?.Email;
                _contact.Phone = StoredPhoneNumbers().FirstOrDefault(x => !string.IsNullOrWhiteSpace(x.PhoneNumber))?.PhoneNumber;
                // The same status form as the merge sends: the name for the SharePoint datastore,
                // otherwise the id.
                _contact.StatusId = string.Equals(CytefenConnectSettings.Instance.SettingContactDatastore, "Sharepoint online", StringComparison.OrdinalIgnoreCase)
                    ? _storedContact.StatusName
                    : _storedContact.StatusId.ToString();
                _contact.Notes = _storedContact.Notes;
                _contact.GdprInfo = _storedContact.GdprInfo;
                var company = _storedContact.CompanyContactMapping?.FirstOrDefault()?.Company;
                if (company != null)
                {
                    _contact.Companies = new List<ICompany> { company };
                    _contact.Company = company;
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Something went wrong in {methodName}", nameof(LoadStoredContactAsync));
            }
            finally
            {
                BusyIndicator.IsBusy = false;
            }
        }

        private async void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            // As in the other contact forms, the save runs only when ValidateFields returns false.
            if (_contact.ValidateFields())
            {
                return;
            }

            BusyIndicator.IsBusy = true;
            try
            {
                if (_contactId > 0)
                {
                    await UpdateContactAsync();
                }
                else
                {
                    await CreateContactAsync();
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Something went wrong in {methodName}", nameof(BtnSave_Click));
                (_contactId > 0 ? ContactUpdatedNotificationFailureEvent : ContactCreatedNotificationFailureEvent)?.Invoke(this, EventArgs.Empty);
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
        /// The API's reply is read as the not-in-contact form reads it: the saved contact (with
        /// "lastName"), "true" for an address already stored, or an activated contact.
        /// </summary>
        private async Task CreateContactAsync()
        {
            var contactViewModel = CreateContactViewModel();
            contactViewModel.ContactUid = Convert.ToString(Guid.NewGuid());
            contactViewModel.ListJobTitleId = new List<int>();

            string result = await Cytefen.Connect.Controllers.ContactsController.Instance.PostContactAsync(contactViewModel);
            if (result.Contains("lastName"))
            {
                ContactCreatedNotificationMessageEvent?.Invoke(this, EventArgs.Empty);
            }
            else if (result.Contains("true"))
            {
                ContactExistsNotificationMessageEvent?.Invoke(this, EventArgs.Empty);
            }
            else if (result.Contains("activated"))
            {
                ContactActivatedNotificationMessageEvent?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                ContactCreatedNotificationFailureEvent?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Sends the edited contact with its id and the ids of its stored entries, so the API
        /// updates them; the saved contact comes back on success.
        /// </summary>
        private async Task UpdateContactAsync()
        {
            if (_storedContact == null)
            {
                ContactUpdatedNotificationFailureEvent?.Invoke(this, EventArgs.Empty);
                return;
            }

            var contactViewModel = CreateContactViewModel();
            contactViewModel.Id = _contactId;
            contactViewModel.ContactUid = _storedContact.ContactUid;
            contactViewModel.ListAddresses = _storedContact.ContactAddressesMapping?.Select(x => x.Addresses).Where(x => x != null).ToList();
            contactViewModel.JobMappingObject = _storedContact.ContactJobMapping?.Take(1)
                .Select(x => new ContactJobMapping { JobTitleId = x.JobTitleId, Id = x.Id }).ToList();

            string result = await Cytefen.Connect.Controllers.ContactsController.Instance.PostContactAsync(contactViewModel);
            (result.Contains("lastName") ? ContactUpdatedNotificationMessageEvent : ContactUpdatedNotificationFailureEvent)?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The form's values in the shape the contacts API takes: three phone and three e-mail
        /// entries, the form's value in place of the stored one it was loaded from.
        /// </summary>
        private ContactViewModel CreateContactViewModel()
        {
            var phoneNumbers = StoredPhoneNumbers().Select(x => new PhoneNumbers { PhoneNumber = x.PhoneNumber, Id = x.Id }).ToList();
            if (phoneNumbers.Count == 0)
            {
                phoneNumbers.Add(new PhoneNumbers());
            }
            phoneNumbers[Math.Max(phoneNumbers.FindIndex(x => !string.IsNullOrWhiteSpace(x.PhoneNumber)), 0)].PhoneNumber = _contact.Phone;
            while (phoneNumbers.Count < 3)
            {
                phoneNumbers.Add(new PhoneNumbers { PhoneNumber = string.Empty });
            }

            var emails = StoredEmails().Select(x => new Emails { Email = x.Email, Id = x.Id }).ToList();
            if (emails.Count == 0)
            {
                emails.Add(new Emails());
            }
            emails[Math.Max(emails.FindIndex(x => !string.IsNullOrWhiteSpace(x.Email)), 0)].Email = _contact.Email;
            while (emails.Count < 3)
            {
                emails.Add(new Emails { Email = string.Empty });
            }

            return new ContactViewModel
            {
                FirstName = _contact.FirstName,
                MiddleName = _contact.MiddleName,
                LastName = _contact.LastName,
                StatusId = _contact.StatusId,
                Notes = _contact.Notes,
                GdprInfo = _contact.GdprInfo,
                ListCompanyIds = _contact.Company == null ? new List<int>() : new List<int> { Convert.ToInt32(_contact.Company.Id) },
                ExcludedDomainNames = CytefenConnectContext.Instance.Settings.ExcludedDomainNames,
                ListPhoneNumbers = phoneNumbers,
                ListEmails = emails
            };
        }

        private IEnumerable<PhoneNumbers> StoredPhoneNumbers()
        {
            return _storedContact?.ContactPhoneNumbersMapping?.Select(x => x.PhoneNumbers).Where(x => x != null) ?? Enumerable.Empty<PhoneNumbers>();
        }

        private IEnumerable<Emails> StoredEmails()
        {
            return _storedContact?.ContactEmailsMapping?.Select(x => x.Emails).Where(x => x != null) ?? Enumerable.Empty<Emails>();
        }
    }
}
