/*
 * Turns items handed to SetValue into a document-link value through the doc-link operation
 * provider, then stores it as any other set value; reading keeps the row text unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cytefen.LocationData.Abstraction.Location;
using Cytefen.LocationData.SharePoint.Abstraction;
using Cytefen.LocationData.SharePoint.LocationInfo;
using Cytefen.Restful.Shenanigans.Information.DocLinks;

namespace Cytefen.LocationData.SharePoint.List.FieldValues
{
    /// <summary>
    /// The document-link field: HTML links to other documents. Setting one item, or several, makes
    /// the links to those items' files; text is taken as the links themselves.
    /// </summary>
    internal class DocLinkFieldValue : BaseListFieldValue
    {
        public DocLinkFieldValue(ISharePointField field, SharePointBaseListItem item) : base(field, item)
        {
        }

        public override async Task SetValue(object value)
        {
            // A single item becomes a one-element array; a value that is neither an item nor a
            // sequence of items leaves items null.
            var items = value is IHandlerItem single
                ? new[] { single }
                : (value as IEnumerable<IHandlerItem>)?.ToArray();

            if (items == null)
            {
                await base.SetValue(value).ConfigureAwait(false);
                return;
            }

            // Items whose location information is not SharePoint, or has a blank URL, are dropped,
            // so three items with one unresolved give two URLs.
            var urls = items
                .Select(i => (i.LocationInformation as SharePointLocationInformation)?.LocationUrl)
                .Where(u => !string.IsNullOrWhiteSpace(u))
                .ToList();

            // When no URL is left no link is created and the field is set to null; otherwise the
            // provider is obtained for the handler's HTTP client provider and logger.
            var links = urls.Count == 0
                ? null
                : await DocLinkOperationProvider
                    .GetOrCreateDocLinkOperationProvidersForAzureContextProvider(Item.MyHandler.HttpClientProvider, Item.MyHandler.Logger)
                    .CreateDocumentLinkAsync(urls)
                    .ConfigureAwait(false);

            await base.SetValue(links).ConfigureAwait(false);
        }

        protected override object ConvertRawValue(object rawValue, IReadOnlyDictionary<string, object> row) => rawValue?.ToString();
    }
}
