using System.Collections.Generic;
using System.Threading.Tasks;
using Cytefen.Connect.Common.Constants;
using Cytefen.Connect.Context;
using Cytefen.Connect.LoggerHelp;
using Cytefen.Connect.ViewModel;
using Cytefen.Connect.ViewModel.Model;
using Newtonsoft.Json;

namespace Cytefen.Connect.Controllers
{
    /// <summary>
    /// Calls of the contacts API (ApiServiceHostUrl) that the controllers below the add-in make.
    /// The add-in's own Outlook-bound contacts logic is Cytefen.Connect.Outlook.VSTOAddIn.Controller.ContactsController.
    /// </summary>
    public class ContactsController
    {
        public static ContactsController Instance { get; } = new ContactsController();

        private readonly LoggerHelpSingleton _logger = LoggerHelpSingleton.Instance;

        private ContactsController()
        {
        }

        /// <summary>
        /// Headers a contacts API request carries besides the ones the request builders add
        /// (Accept and X-CUSTID); the bearer token comes from the client's handler. The contacts
        /// API needs no more, so the dictionary is empty; callers merge it into their requests.
        /// </summary>
        public Task<Dictionary<string, string>> GetHeadersForContactsApiAsync()
        {
            return Task.FromResult(new Dictionary<string, string>());
        }

        /// <summary>
        /// The contact with this e-mail address as the contacts API's JSON; empty when the API
        /// has none or could not be reached.
        /// </summary>
        public Task<string> GetContactAsync(string email)
        {
            return GetAsync("api/contact/getdetailsbyemail/" + email);
        }

        /// <summary>
        /// Contacts matching the search text, as the contacts API's JSON list.
        /// </summary>
        public Task<string> FindContactAsync(string searchText)
        {
            return GetAsync("api/contact/findcontacts/" + searchText);
        }

        /// <summary>
        /// Creates the contact; returns the API's reply text: the saved contact's JSON, or
        /// "true"/"false".
        /// </summary>
        public async Task<string> PostContactAsync(ContactViewModel contactViewModel)
        {
            var response = await PostAsync("api/contact/saveall", contactViewModel).ConfigureAwait(false);
            return response?.Content == null ? string.Empty : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Merges the new e-mail address and details into the existing contact; returns whether
        /// the API merged them.
        /// </summary>
        public async Task<bool> MergeContact(ContactViewModel contactViewModel)
        {
            var response = await PostAsync("api/contact/merge", contactViewModel).ConfigureAwait(false);
            if (response == null || !response.IsSuccessStatusCode)
            {
                return false;
            }

            bool.TryParse(await response.Content.ReadAsStringAsync().ConfigureAwait(false), out var merged);
            return merged;
        }

        /// <summary>
        /// Makes a deleted contact active again.
        /// </summary>
        public Task ActivateContactAsync(string contactId)
        {
            return PostAsync("api/contact/activate/" + contactId, null);
        }

        /// <summary>
        /// Makes the company with this mail domain active again, in case it was deleted.
        /// </summary>
        public Task PostActivateCompanyAsync(string domain)
        {
            return PostAsync("api/company/activate/" + domain, null);
        }

        public Task SaveContactDocumentAsync(ContactDocument contactDocument)
        {
            return PostAsync("api/contactdocument/SaveContactDocument", contactDocument);
        }

        public Task SaveCompanyDocumentAsync(CompanyDocument companyDocument)
        {
            return PostAsync("api/contactdocument/SaveCompanyDocument", companyDocument);
        }

        public Task SaveSearchDocumentAsync(SearchDocument searchDocument)
        {
            return PostAsync("api/contactdocument/SaveSearchDocument", searchDocument);
        }

        private async Task<string> GetAsync(string requestUrl)
        {
            var headers = await GetHeadersForContactsApiAsync().ConfigureAwait(false);
            return await new HttpResponseUtilities(CytefenCommonConstants.ApiName.Contacts, requestUrl, CytefenConnectContext.Instance.ConnectedCompanyId)
                .GetResponseAsStringAsync(headers)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Posts the body as JSON (an empty body without one) and hands back the raw response.
        /// </summary>
        private async Task<System.Net.Http.HttpResponseMessage> PostAsync(string requestUrl, object body)
        {
            _logger.LogVerbose("[ContactsController][PostAsync] {RequestUrl}", requestUrl);

            var headers = await GetHeadersForContactsApiAsync().ConfigureAwait(false);
            return await new HttpResponseUtilities(CytefenCommonConstants.ApiName.Contacts, requestUrl, CytefenConnectContext.Instance.ConnectedCompanyId)
                .PostResponseAsync(body == null ? string.Empty : JsonConvert.SerializeObject(body), headers)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Tells the contacts API that a document (or folder) linked to contacts has moved, so
        /// the links follow a rename. Returns whether the API accepted it.
        /// </summary>
        public async Task<bool> UpdateDocumentLocationAsync(string oldLocation, string newLocation, string documentName)
        {
            _logger.LogVerbose("[ContactsController][UpdateDocumentLocationAsync] {OldLocation} -> {NewLocation}", oldLocation, newLocation);

            var headers = await GetHeadersForContactsApiAsync().ConfigureAwait(false);
            var body = JsonConvert.SerializeObject(new
            {
                OldLocation = oldLocation,
                NewLocation = newLocation,
                DocumentName = documentName
            });

            var response = await new HttpResponseUtilities(CytefenCommonConstants.ApiName.Contacts, "api/contactdocument/UpdateDocumentLocation", CytefenConnectContext.Instance.ConnectedCompanyId)
                .PutResponseAsync(body, headers)
                .ConfigureAwait(false);

            return response != null && response.IsSuccessStatusCode;
        }
    }
}
