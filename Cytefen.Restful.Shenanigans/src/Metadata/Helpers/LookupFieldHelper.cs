/*
 * Resolves text values of a lookup field to the integer ids of matching items in the lookup's
 * target list. It first reads the context of the given URL, then the target web from LookupWebId,
 * and then the target list by its GUID. Last, it queries that list's items with a CAML In filter
 * on LookupField. Each remote call awaits the previous one, because each needs a URL from the
 * earlier result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Threading.Tasks;
using System.Xml.Linq;
using Cytefen.HttpClients;
using Cytefen.Restful.Shenanigans.Exceptions;
using Cytefen.Restful.Shenanigans.Information.Context;
using Cytefen.Restful.Shenanigans.Information.Item;
using Cytefen.Restful.Shenanigans.Information.List;
using Cytefen.Restful.Shenanigans.Information.Web;
using Cytefen.SharePoint.Abstractions.Model;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Metadata.Helpers
{
    public static class LookupFieldHelper
    {
        [NotNull]
        [ItemNotNull]
        public static async Task<IReadOnlyList<int>> GetMatchingIdsAsync(CytefenHttpClientProvider clientProvider, string webOrSiteUrl, IField fieldInformation, IEnumerable<string> lookupValues)
        {
            if (clientProvider == null)
                throw new ArgumentNullException(nameof(clientProvider));

            if (fieldInformation == null)
                throw new ArgumentNullException(nameof(fieldInformation));

            // Null or empty input returns an empty array before any remote call is made.
            var lookupValuesList = (lookupValues ?? Enumerable.Empty<string>()).ToList();
            if (!lookupValuesList.Any())
                return Array.Empty<int>();

            var lookupTargetListIdentifier = fieldInformation.LookupList;

            // A missing LookupList is raised as a coercion error naming the field.
            if (string.IsNullOrWhiteSpace(lookupTargetListIdentifier))
                throw new MetadataCoercionException("LookupFieldHelper doesn't know how to set lookup values in lists that do not have a LookupList. Field: " + fieldInformation.InternalName);

            var lookupTargetWebId = fieldInformation.LookupWebId;

            var lookupTargetField = fieldInformation.LookupField;

            // Create the providers - used to fetch remote information.
            var webInformationProvider           = WebOperationProvider.GetOrCreateWebInformationProviderForAzureContextProvider(clientProvider);
            var contextInformationProvider       = ContextInformationProvider.GetOrCreateContextInformationProvidersForAzureContextProvider(clientProvider);
            var listInformationProvider          = ListOperationProvider.GetOrCreateListInformationProvidersForAzureContextProvider(clientProvider);
            var itemInformationProvider          = ItemOperationProvider.GetOrCreateItemInformationProvidersForAzureContextProvider(clientProvider);

            // The site URL from this context is what the web lookup below needs.
            var contextInformation = await contextInformationProvider.GetContextInformationAsync(webOrSiteUrl).ConfigureAwait(false);

            var webInformation = await webInformationProvider.GetWebInformationAsync(contextInformation.SiteFullUrl, lookupTargetWebId).ConfigureAwait(false);

            // A LookupList that is not a GUID fails only after the context and web calls have
            // already been made.
            if (!Guid.TryParse(lookupTargetListIdentifier, out var listId))
                throw new MetadataCoercionException("LookupFieldHelper only support lookup fields that has the targeted list identified with a GUID");

            var lookupTargetListInformation = await listInformationProvider.GetListInformationAsync(webInformation.Url, listId).ConfigureAwait(false);

            // Each value is XML-escaped so that text holding characters such as < or & still forms
            // a valid CAML In filter. An example is "A&B" becoming "A&amp;B".
            var lookupTargetListItemCamlQueryValues = string.Join(string.Empty, lookupValuesList.Select(lv => $"<Value Type='Text'>{SecurityElement.Escape(lv)}</Value>"));

            // For values "A" and "B" on field Title, this parses <In><FieldRef Name='Title'
            // /><Values><Value Type='Text'>A</Value><Value Type='Text'>B</Value></Values></In>.
            var lookupTargetListItemCamlQueryFilter = XElement.Parse($"<In><FieldRef Name='{SecurityElement.Escape(lookupTargetField)}' /><Values>{lookupTargetListItemCamlQueryValues}</Values></In>");

            // The query targets the list's root folder by server-relative URL, so RootFolder is
            // assumed to be present.
            var result = await itemInformationProvider.GetItemsInList(lookupTargetListInformation.RootFolder!.ServerRelativeUrl, lookupTargetListItemCamlQueryFilter);

            // Null items and ids of zero or below are dropped, so the count can differ from the
            // number of lookup values given.
            var ids = result.Select(i => i?.Id ?? -1).Where(i => i > 0).ToList();

            return ids;
        }
    }
}
