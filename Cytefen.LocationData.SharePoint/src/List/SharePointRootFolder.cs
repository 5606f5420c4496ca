using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Cytefen.Cache.Implementations;
using Cytefen.LocationData.Abstraction.DataSource.Functions;
using Cytefen.LocationData.Abstraction.Fields;
using Cytefen.LocationData.Abstraction.HandlerFunctions;
using Cytefen.LocationData.Abstraction.Location;
using Cytefen.LocationData.Abstraction.Location.Serialization;
using Cytefen.LocationData.SharePoint.Abstraction;
using Cytefen.LocationData.SharePoint.LocationInfo;
using Cytefen.LocationData.SharePoint.Schema.Web;
using Cytefen.LocationData.SharePoint.Site.FieldValues;
using Cytefen.Restful.Shenanigans.Information.List;
using JetBrains.Annotations;

namespace Cytefen.LocationData.SharePoint.List
{
    /// <summary>
    /// A list or library as a container location: its items are queried and created through the
    /// list handler, and its own read-only values (icon, title, description) come from the list's
    /// information.
    /// </summary>
    internal class SharePointRootFolder : IContainerLocation, IHandlerItem, IFieldValuesItem, IScope, ISerializationProvider
    {
        private Dictionary<string, IFieldValue> _fieldValues;

        /// <summary>
        /// The list information is read once per root folder; concurrent readers share the
        /// request.
        /// </summary>
        private readonly CacheSyncWithExpiryConcurrentImplementation<string, Task> _requestCompleteItemCache =
            new CacheSyncWithExpiryConcurrentImplementation<string, Task>();

        private readonly TimeSpan _requestCompleteItemCacheTimeToLive = new TimeSpan(1000, 0, 0, 0);

        public SharePointRootFolder([NotNull] SharePointBaseListHandler handler, [NotNull] SharePointLocationInformation itemLocationInformation)
        {
            MyHandler = handler ?? throw new ArgumentNullException(nameof(handler));
            ItemLocationInformation = itemLocationInformation ?? throw new ArgumentNullException(nameof(itemLocationInformation));
        }

        [NotNull]
        public SharePointBaseListHandler MyHandler { get; }

        [NotNull]
        public SharePointLocationInformation ItemLocationInformation { get; }

        public IHandler Handler => MyHandler;

        public ILocationInformation LocationInformation => ItemLocationInformation;

        public IReadOnlyDictionary<string, IFieldValue> FieldValues => _fieldValues;

        public ISerializer LocationInformationSerializer => MyHandler.LocationInformationSerializer;

        internal ListInformation SourceItem { get; set; }

        /// <summary>
        /// The list's title (also put in the title cache); without one, the last URL segment.
        /// </summary>
        public async Task<string> GetTitle()
        {
            if (SourceItem == null)
            {
                await ReadCompleteItemAndUpdateSourceItemCachedAsync().ConfigureAwait(false);
            }

            var title = SourceItem?.Title;
            if (!string.IsNullOrWhiteSpace(title))
            {
                MyHandler.SchemaProvider.LocationTitleCache.AddOrUpdateLocationTitleToCache(ItemLocationInformation.LocationUrl, title);
                return title;
            }

            var url = ItemLocationInformation.LocationUrl.TrimEnd('/');
            return url.Substring(url.LastIndexOf("/", StringComparison.Ordinal) + 1);
        }

        internal Task ReadCompleteItemAndUpdateSourceItemCachedAsync()
        {
            return _requestCompleteItemCache.GetCreateUpdate(ItemLocationInformation.ListUrl, async () =>
            {
                SourceItem = await MyHandler.SiteHandler.ReadListInformation(ItemLocationInformation).ConfigureAwait(false);
                RefreshFieldValues();
            }, _requestCompleteItemCacheTimeToLive);
        }

        /// <summary>
        /// Re-reads every value from SourceItem, e.g. after a listing attached a new one.
        /// </summary>
        internal void RefreshFieldValues()
        {
            if (_fieldValues == null)
                return;

            foreach (var value in _fieldValues.Values)
            {
                if (value is ISharePointFieldValue sharePointFieldValue)
                    sharePointFieldValue.ReadValuesFromItem();
            }
        }

        /// <summary>
        /// Built once, from the fixed list root folder fields.
        /// </summary>
        internal void CreateFieldValueCollection()
        {
            if (_fieldValues != null)
                return;

            _fieldValues = new Dictionary<string, IFieldValue>();
            foreach (var field in SharePointListRootFolderSchemaProvider.GetFields())
            {
                var fieldValue = new ReadOnlyListFieldValue(field, this);
                fieldValue.ReadValuesFromItem();
                _fieldValues.Add(field.InternalName, fieldValue);
            }
        }
    }
}
