using System.Collections.Generic;
using System.Threading.Tasks;
using Cytefen.Connect.Common.Constants;
using Cytefen.Connect.Context;
using Cytefen.Connect.LoggerHelp;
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
