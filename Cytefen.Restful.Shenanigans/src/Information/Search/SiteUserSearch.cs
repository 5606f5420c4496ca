/*
 * Runs one people-picker search for a web and returns the matching users and groups. Execute
 * builds the query parameters, gets a form digest, posts them with the digest header, throws on a
 * failed status and passes the reply text to ParseResponse. ParseResponse reads the entity list,
 * which the server sends as a JSON string inside the JSON reply, so it is parsed twice before each
 * item becomes a SiteUserInformation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Cytefen.HttpClients;
using Cytefen.Logging;
using Cytefen.Restful.Shenanigans.Information.Context;
using Cytefen.Restful.Shenanigans.Information.User;
using Cytefen.Restful.Shenanigans.Tools;
using Cytefen.UrlUtilities;
using JetBrains.Annotations;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Cytefen.Restful.Shenanigans.Information.Search;

/// <summary>
/// Searches users and groups the way the people picker does
/// (POST {web}/_api/SP.UI.ApplicationPages.ClientPeoplePickerWebServiceInterface.clientPeoplePickerSearchUser).
/// </summary>
[PublicAPI]
public class SiteUserSearch
{
    [NotNull] private readonly CytefenHttpClientProvider _clientProvider;
    [NotNull] private readonly string _webUrl;
    [NotNull] private readonly ILogger _logger;
    [NotNull] private readonly ContextInformationProvider _contextInformationProvider;

    public SiteUserSearch([NotNull] CytefenHttpClientProvider clientProvider, [NotNull] string webUrl, [CanBeNull] ILogger? logger)
    {
        _clientProvider = clientProvider ?? throw new ArgumentNullException(nameof(clientProvider));
        _webUrl = webUrl ?? throw new ArgumentNullException(nameof(webUrl));
        _logger = logger ?? LoggingTools.NullLoggerInstance;
        _contextInformationProvider = ContextInformationProvider.GetOrCreateContextInformationProvidersForAzureContextProvider(clientProvider);
    }

    /// <param name="queryString">the text searched for</param>
    /// <param name="maximumEntitySuggestions">the most results wanted</param>
    /// <param name="principalSource">SharePoint's PrincipalSource flags (15 = all)</param>
    /// <param name="principalType">SharePoint's PrincipalType flags (1 = user, 15 = all)</param>
    /// <param name="allowEmailAddresses">whether an e-mail address that matches nobody is returned as a result</param>
    [NotNull, ItemNotNull]
    public async Task<IReadOnlyList<SiteUserInformation>> Execute([NotNull] string queryString, int maximumEntitySuggestions, int principalSource, int principalType,
        bool allowEmailAddresses)
    {
        if (queryString == null) throw new ArgumentNullException(nameof(queryString));

        // The parameters are nested under "queryParams" with their SP type in __metadata. For
        // example, searching "ann" for users only sends QueryString "ann" and PrincipalType 1
        // inside that object.
        var body = new JObject
        {
            ["queryParams"] = new JObject
            {
                ["__metadata"] = new JObject { ["type"] = "SP.UI.ApplicationPages.ClientPeoplePickerQueryParameters" },
                ["QueryString"] = queryString,
                ["MaximumEntitySuggestions"] = maximumEntitySuggestions,
                ["PrincipalSource"] = principalSource,
                ["PrincipalType"] = principalType,
                ["AllowEmailAddresses"] = allowEmailAddresses
            }
        };

        var requestUrl = UrlTools.CombineUrls(_webUrl, "_api/SP.UI.ApplicationPages.ClientPeoplePickerWebServiceInterface.clientPeoplePickerSearchUser");
        // A fresh form digest is requested on every call and sent in X-RequestDigest.
        var contextInformation = await _contextInformationProvider.GetContextInformationAsync(_webUrl, _logger).ConfigureAwait(false);

        string responseBody;
        using (var client = await _clientProvider.GetCytefenHttpClientAsync(_webUrl).ConfigureAwait(false))
        {
            // The body goes out with the verbose JSON content type, while Accept asks for the
            // reply without metadata; ParseResponse reads either shape.
            var content = new StringContent(body.ToString(Formatting.None), Encoding.UTF8);
            content.Headers.ContentType = RequestJsonHelper.VerboseJsonHeaderValue;
            var request = new HttpRequestMessage(HttpMethod.Post, requestUrl) { Content = content };
            request.Headers.Accept.ParseAdd("application/json;odata=nometadata");
            request.Headers.Add("X-RequestDigest", contextInformation.FormDigestValue);

            using (var response = await client.SendAsync(request).ConfigureAwait(false))
            {
                // A failed status throws here, before the body is read.
                await response.ThrowExceptionOnFailAsync().ConfigureAwait(false);
                responseBody = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            }
        }

        // Results keep the server's order, and each item is turned into a SiteUserInformation.
        return ParseResponse(responseBody).Select(SiteUserInformation.CreateFromSiteUserSearchItem).ToList();
    }

    /// <summary>
    /// The answer holds the entities as JSON text, under "value" (or d.ClientPeoplePickerSearchUser
    /// in verbose JSON).
    /// </summary>
    [NotNull, ItemNotNull]
    internal static IReadOnlyList<SiteUserSearchItem> ParseResponse([NotNull] string responseBody)
    {
        // JObject.Parse throws when the reply is not a JSON object.
        var root = JObject.Parse(responseBody);
        // The entities arrive as JSON text inside the reply. "value" is tried first, and the
        // string cast yields that text for a second parse.
        var entities = (string?) (root["value"] ?? root["d"]?["ClientPeoplePickerSearchUser"]);
        // A missing or blank list gives an empty result without a second parse.
        if (string.IsNullOrWhiteSpace(entities)) return Array.Empty<SiteUserSearchItem>();

        // The inner text is parsed as a list of SiteUserSearchItem; if it is the literal null, the
        // result is an empty list.
        return JsonConvert.DeserializeObject<List<SiteUserSearchItem>>(entities!) ?? new List<SiteUserSearchItem>();
    }
}
