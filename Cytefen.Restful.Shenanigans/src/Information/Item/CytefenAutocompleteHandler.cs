using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cytefen.Logging;
using Cytefen.Restful.Shenanigans.Information.AutoComplete;
using Cytefen.Restful.Shenanigans.Tools;
using Cytefen.SharePoint.Abstractions.Model;
using Cytefen.UrlUtilities;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.Item
{
    /// <summary>
    /// Resolves text typed into a Cytefen auto-complete field to items of the field's target list,
    /// and gives the values the field's mappings copy from such an item.
    /// </summary>
    internal class CytefenAutocompleteHandler
    {
        [NotNull] private readonly ILogger _logger;
        [NotNull] private readonly ItemOperationProvider _itemOperationProvider;
        [NotNull] private readonly string _host;
        [NotNull] private readonly string _searchIndexFieldName;

        /// <param name="logger">logger; may be null</param>
        /// <param name="itemOperationProvider">reads the target list</param>
        /// <param name="host">scheme and host that a host-relative target web url is completed with</param>
        /// <param name="searchIndexFieldName">the target list field holding each item's search text, searched when no search field equals the text</param>
        public CytefenAutocompleteHandler([CanBeNull] ILogger logger, [NotNull] ItemOperationProvider itemOperationProvider, [NotNull] string host, [NotNull] string searchIndexFieldName)
        {
            _logger = logger ?? LoggingTools.NullLoggerInstance;
            _itemOperationProvider = itemOperationProvider ?? throw new ArgumentNullException(nameof(itemOperationProvider));
            _host = host ?? throw new ArgumentNullException(nameof(host));
            _searchIndexFieldName = searchIndexFieldName ?? throw new ArgumentNullException(nameof(searchIndexFieldName));
        }

        /// <summary>
        /// The items of the target list whose search fields equal <paramref name="value"/>; when there
        /// are none, those whose search index field contains it. Both within the field's static filter.
        /// </summary>
        [NotNull, ItemNotNull]
        public async Task<IReadOnlyList<ItemInformationWithMetadata>> PerformAutocompleteLookupAsync([NotNull] IField autocompleteField, [CanBeNull] string value)
        {
            if (autocompleteField == null) throw new ArgumentNullException(nameof(autocompleteField));
            if (string.IsNullOrWhiteSpace(value)) return Array.Empty<ItemInformationWithMetadata>();

            var definition = CytefenAutoCompleteDefinition.Get(autocompleteField);
            var listUrl = UrlTools.CombineUrls(_host.EnsureAbsoluteUrl(definition.TargetWebUrl), definition.TargetListRootFolderName);
            var literal = "'" + value.Replace("'", "''") + "'";

            var exactFilter = string.Join(" or ", definition.SearchFields.Select(f => $"{f.InternalName} eq {literal}"));
            var items = await _itemOperationProvider
                .GetItemsWithMetadataInList(listUrl, WithStaticFilter(definition, exactFilter), _logger)
                .ConfigureAwait(false);

            if (items.Count == 0)
            {
                var indexFilter = $"substringof({literal},{_searchIndexFieldName})";
                items = await _itemOperationProvider
                    .GetItemsWithMetadataInList(listUrl, WithStaticFilter(definition, indexFilter), _logger)
                    .ConfigureAwait(false);
            }

            _logger.Log($"Autocomplete lookup of '{value}' in {listUrl} found {items.Count} item(s)", Severity.Debug);
            return items;
        }

        /// <summary>
        /// The values the field's mappings take from <paramref name="lookedUpItem"/>, keyed by target
        /// field; a mapping whose source the item lacks gives nothing.
        /// </summary>
        [NotNull]
        public static IReadOnlyDictionary<string, object> GetValuesToSet([NotNull] IField autocompleteField, [NotNull] ItemInformationWithMetadata lookedUpItem,
            [CanBeNull] string lookupValue, [CanBeNull] string host)
        {
            if (autocompleteField == null) throw new ArgumentNullException(nameof(autocompleteField));
            if (lookedUpItem == null) throw new ArgumentNullException(nameof(lookedUpItem));

            var values = new Dictionary<string, object>();
            foreach (var mapping in CytefenAutoCompleteDefinition.Get(autocompleteField).Mappings)
            {
                if (lookedUpItem.Metadata.TryGetValue(mapping.Source, out var value))
                    values[mapping.Target] = value;
            }

            return values;
        }

        private static string WithStaticFilter(CytefenAutoCompleteDefinition definition, string filter)
        {
            var staticFilter = definition.StaticFilter;
            if (staticFilter == null || string.IsNullOrWhiteSpace(staticFilter.RestFilter)) return $"({filter})";
            return $"({staticFilter.RestFilter}) {staticFilter.CombineOperator} ({filter})";
        }
    }
}
