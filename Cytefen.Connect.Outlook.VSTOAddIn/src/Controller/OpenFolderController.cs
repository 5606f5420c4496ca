/*
 * Fetches search documents for a client and partition key from the Cytefen Connect contacts API.
 * The request uses headers from ContactsController and the connected company id, and the JSON
 * reply is deserialised into a list.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Cytefen.Connect.Common.Constants;
using Cytefen.Connect.Context;
using Cytefen.Connect.Controllers;
using Cytefen.Connect.ViewModel.Model;
using Newtonsoft.Json;

namespace Cytefen.Connect.Outlook.VSTOAddIn.Controller
{
    public class OpenFolderController
    {
        public static async Task<List<SearchDocument>> GetSearchContactsCompaniesAsync(string clientId, string partitionKey)
        {
            var restUrl = $"api/contactdocument/GetSearchDocumentsByPartitionKey/{clientId}/{partitionKey}";
            var headers = await ContactsController.Instance.GetHeadersForContactsApiAsync().ConfigureAwait(continueOnCapturedContext: false);
            var response = await new HttpResponseUtilities(CytefenCommonConstants.ApiName.CytefenConnect, restUrl, CytefenConnectContext.Instance.ConnectedCompanyId).GetResponseAsStringAsync(headers);

            // Newtonsoft returns null rather than an empty list when the body is empty or the JSON
            // literal null.
            return JsonConvert.DeserializeObject<List<SearchDocument>>(response);

        }
    }
}
