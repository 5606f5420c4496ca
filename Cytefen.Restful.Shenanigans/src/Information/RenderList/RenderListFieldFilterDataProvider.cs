/*
 * Fetches the distinct filter values of a list field by POSTing to
 * GetListUsingPath/RenderListFilterData and pulling the values out of the HTML that comes back.
 * GetValuesAsync first asks the context provider for the web URL and a form digest. It then builds
 * the request from the caller's parameters, sends it with the digest header and scans the response
 * for OPTION values. Only one request is made per call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Cytefen.HttpClients;
using Cytefen.Logging;
using Cytefen.Restful.Shenanigans.Information.Context;

using Cytefen.Restful.Shenanigans.Information.RenderList.Objects;
using Cytefen.Restful.Shenanigans.Tools;
using Cytefen.UrlUtilities;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.RenderList
{
    public class RenderListFieldFilterDataProvider
    {
        private static class HtmlRequestHeaderNames
        {
            [NotNull]
            public static readonly string XRequestDigest = "X-RequestDigest";
        }

        private static class HtmlRequestHeaderValues
        {
            [NotNull]
            internal static readonly string AplicationJsonOdataVerbose = "application/json;odata=verbose";
        }

        [NotNull]
        private readonly CytefenHttpClientProvider _clientProvider;
        [NotNull]
        private readonly ContextInformationProvider _contextInformationProvider;

        public RenderListFieldFilterDataProvider(CytefenHttpClientProvider clientProvider)
        {
            // A null client provider fails here at construction rather than at the first request.
            this._clientProvider = clientProvider ?? throw new ArgumentNullException(nameof(clientProvider));
            this._contextInformationProvider = ContextInformationProvider.GetOrCreateContextInformationProvidersForAzureContextProvider(clientProvider);
        }

        public async Task<IReadOnlyList<string>> GetValuesAsync(string listOrFolderUrl,
                                                                RenderListFieldFilterDataProviderParameters renderFilterDataParameters,
                                                                ILogger logger = null,
                                                                CancellationToken? cancellationToken = null)
        {
            if (String.IsNullOrWhiteSpace(listOrFolderUrl))
            {
                throw new ArgumentNullException(nameof(listOrFolderUrl));
            }

            // The context supplies both the web URL for the endpoint and the FormDigestValue sent
            // as X-RequestDigest.
            ContextInformation contextInformation = await this._contextInformationProvider.GetContextInformationAsync(listOrFolderUrl, logger).ConfigureAwait(false);

            string webUrl = contextInformation.WebFullUrl;

            string escapedListUrl = listOrFolderUrl.EncodeCharactersForResourcePath();
            escapedListUrl = escapedListUrl.EncodeValueForRestStringParameter();
            // Only the fields part of this url that were escaped by .NET entire string EscapeUriString function should be escaped.
            // Other characters such as brackets will cause a request to fail, so EscapeUriString is a good function to find all the characters that must be escaped.
            escapedListUrl = Uri.EscapeUriString(escapedListUrl);

            string queryUrl = UrlTools.CombineUrls(webUrl,
                                                   $"_api/web/GetListUsingPath(DecodedUrl=@l)/RenderListFilterData?@l='{escapedListUrl}'",
                                                   Array.Empty<string>());

            string requestBody = renderFilterDataParameters.CreateRequestBody();

            var content = new StringContent(requestBody, Encoding.UTF8);
            content.Headers.ContentType = MediaTypeHeaderValue.Parse(HtmlRequestHeaderValues.AplicationJsonOdataVerbose);

            using (CytefenHttpClient client = await _clientProvider.GetCytefenHttpClientAsync(webUrl).ConfigureAwait(false))
            {
                cancellationToken?.ThrowIfCancellationRequested();

                var request = new HttpRequestMessage(HttpMethod.Post, queryUrl)
                              {
                                  Content = content
                              };
                // The digest is sent with the request, as the endpoint expects for this POST.
                request.Headers.Add(HtmlRequestHeaderNames.XRequestDigest, contextInformation.FormDigestValue);

                using (HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(false))
                {
                    cancellationToken?.ThrowIfCancellationRequested();

                    string responseContent = await response.Content.ReadAsStringAsync();
                    if (String.IsNullOrWhiteSpace(responseContent))
                    {
                        // An empty or whitespace-only body gives an empty list rather than an
                        // exception.
                        return new List<string>();
                    }

                    // The lookbehind keeps only the attribute text, so `<OPTION Value="Red">`
                    // yields "Red". The match is case-insensitive and ends at the first double
                    // quote. Blank values such as `Value=""` are dropped.
                    return Regex.Matches(responseContent,
                                         @"(?<=<OPTION[ \t]+Value="")[^\""]*",
                                         RegexOptions.IgnoreCase)
                                .Cast<object>()
                                .Select(match => match.ToString())
                                .Where(value => !String.IsNullOrWhiteSpace(value))
                                .ToList();
                }
            }
        }
    }
}
