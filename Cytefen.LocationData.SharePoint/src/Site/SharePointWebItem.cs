/*
 * Represents a SharePoint web as a handler item whose field values are read from a WebInformation
 * record. GetTitle loads that record on first need through
 * ReadCompleteItemAndUpdateSourceItemCachedAsync, which caches the load task per web URL so
 * repeated or concurrent reads share one request. CreateFieldValueCollection then builds one
 * read-only value per web schema field, each read from the current SourceItem. A title found this
 * way is also written to the handler's location title cache.
 */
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
using Cytefen.Restful.Shenanigans.Information.Web;
using JetBrains.Annotations;

namespace Cytefen.LocationData.SharePoint.Site
{
    internal class SharePointWebItem : IContainerLocation, IHandlerItem, IFieldValuesItem, IScope, ISerializationProvider
    {
        public IHandler Handler => MyHandler;

        public ILocationInformation LocationInformation => WebItemLocationInformation;

        private Dictionary<string, IFieldValue> _fieldValues;
        public IReadOnlyDictionary<string, IFieldValue> FieldValues => _fieldValues;

        protected List<IFieldValue> FieldValuesInternal;

        public async Task<string> GetTitle()
        {
            // Loads the web record only when none is held yet; the load assigns SourceItem, so
            // values built afterwards read real data.
            if (SourceItem == null)
            {
                await ReadCompleteItemAndUpdateSourceItemCachedAsync().ConfigureAwait(false);
            }
            
            // Builds the values once; if they were built earlier they are not re-read here, even
            // when SourceItem was just loaded.
            CreateFieldValueCollection();
            this.FieldValues.TryGetValue("Title", out IFieldValue title);

            if (title != null)
            {
                var titleValue = await title.GetDisplayValue().ConfigureAwait(false);
                // Only a string display value counts as a title; anything else falls through to
                // the URL-based result.
                if (titleValue is string titleText)
                {
                    MyHandler.SchemaProvider.LocationTitleCache.AddOrUpdateLocationTitleToCache(WebItemLocationInformation.LocationUrl, titleText);
                    return titleText;
                }
            }
            
            // Falls back to the last URL segment: ".../sites/team" gives "team", a trailing slash
            // gives an empty string, and a URL without "/" is returned whole since LastIndexOf
            // yields -1.
            return WebItemLocationInformation.LocationUrl.Substring(WebItemLocationInformation.LocationUrl.LastIndexOf("/", StringComparison.Ordinal) + 1);
        }

        [NotNull]
        public SharePointSiteHandler MyHandler { get; }
        [NotNull]
        public SharePointLocationInformation WebItemLocationInformation { get; }

        internal WebInformation SourceItem { get; set; }

        public ISerializer LocationInformationSerializer => MyHandler.LocationInformationSerializer;

        public Guid Id { get; set; }

        public SharePointWebItem([NotNull] SharePointSiteHandler handler, [NotNull] SharePointLocationInformation webItemLocationInformation)
        {
            MyHandler = handler ?? throw new ArgumentNullException(nameof(handler));
            WebItemLocationInformation = webItemLocationInformation ?? throw new ArgumentNullException(nameof(webItemLocationInformation));
            // Starts as the location's WebId but can be replaced through the public setter.
            Id = webItemLocationInformation.WebId;
        }
        
        /// <summary>
        /// Holds the load task per web URL, so callers awaiting at the same time share one
        /// ReadWebInformation call.
        /// </summary>
        private readonly CacheSyncWithExpiryConcurrentImplementation<string, Task> _requestCompleteItemCache =
            new CacheSyncWithExpiryConcurrentImplementation<string, Task>();

        /// <summary>
        /// TimeSpan(1000, 0, 0, 0) is 1000 days, so a finished load stays cached and this method
        /// does not re-read the record within that time.
        /// </summary>
        private readonly TimeSpan _requestCompleteItemCacheTimeToLive = new TimeSpan(1000, 0, 0, 0);

        internal Task ReadCompleteItemAndUpdateSourceItemCachedAsync()
        {
            var url = WebItemLocationInformation.LocationUrl;

            return _requestCompleteItemCache.GetCreateUpdate(url, async () =>
                    {
                        var updateItem = await MyHandler.ReadWebInformation(WebItemLocationInformation).ConfigureAwait(false);

                        // SourceItem is set inside the cached task, so only the run that creates
                        // the task assigns it; later callers await the same task.
                        SourceItem = updateItem;
                        return;
                    }, _requestCompleteItemCacheTimeToLive);
        }

        internal void RefreshFieldValues()
        {
            // Does nothing until FieldValuesInternal is assigned, and re-reads only entries that
            // implement ISharePointFieldValue.
            if (FieldValuesInternal != null)
            {
                foreach (var field in FieldValuesInternal)
                {
                    if (field is ISharePointFieldValue sharePointFieldValue)
                    {
                        sharePointFieldValue.ReadValuesFromItem();
                    }
                }
            }
        }
        
        internal void CreateFieldValueCollection()
        {
            if (_fieldValues == null)
            {
                _fieldValues = new Dictionary<string, IFieldValue>();
                
                // The field set comes from the static web schema, so every web item gets the same
                // fields keyed by InternalName.
                foreach (var field in SharePointWebSchemaProvider.GetFields().Values)
                {
                    var fieldValue = new ReadOnlyWebFieldValue(field, this);
                    // Reads from SourceItem at build time, so values reflect whatever record is
                    // held when the map is first built.
                    fieldValue.ReadValuesFromItem();
                    _fieldValues.Add(field.InternalName, fieldValue);
                }
            }
        }
    }
}
