using System.Threading.Tasks;
using Cytefen.Connect.Common.Constants;
using Cytefen.Connect.Context;

namespace Cytefen.Connect.Controllers
{
    /// <summary>
    /// Company calls of the contacts API (ApiServiceHostUrl), beside <see cref="ContactsController"/>.
    /// </summary>
    public static class CompanyController
    {
        /// <summary>
        /// Companies matching the search text, as the contacts API's JSON list; the first two company
        /// differentiator fields of the settings form part of the route. Empty when the API could not
        /// be reached.
        /// </summary>
        public static async Task<string> FindCompanyAsync(string searchText)
        {
            var differentiatorFields = CytefenConnectSettings.Instance.CompanyDifferentiatorFieldList;
            var requestUrl = $"api/company/findcompany/{differentiatorFields[0]}/{differentiatorFields[1]}/{searchText}";
            var headers = await ContactsController.Instance.GetHeadersForContactsApiAsync().ConfigureAwait(false);
            return await new HttpResponseUtilities(CytefenCommonConstants.ApiName.Contacts, requestUrl, CytefenConnectContext.Instance.ConnectedCompanyId)
                .GetResponseAsStringAsync(headers)
                .ConfigureAwait(false);
        }
    }
}
