/*
 * Holds what is needed to ask SharePoint for one field's distinct values, and GetValuesAsync sends
 * that request. If a filter is present, it is turned into CAML view XML against the list's fields.
 * Otherwise a view id, if given, is loaded and that view's stored XML is used. With neither, no
 * view XML is sent, and each returned string becomes a DistinctValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Cytefen.HttpClients;
using Cytefen.Logging;
using Cytefen.Restful.Shenanigans.Browsing.List.Query.Builders.CamlBuilder;
using Cytefen.Restful.Shenanigans.Browsing.List.Schema;
using Cytefen.Restful.Shenanigans.Browsing.Objects;
using Cytefen.Restful.Shenanigans.Browsing.Query.Criteria;
using Cytefen.Restful.Shenanigans.Information.RenderList;
using Cytefen.Restful.Shenanigans.Information.RenderList.Objects;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Browsing.List.Operations
{
    /// <summary>
    /// Lists the values one field of a list takes (SharePoint's RenderListFilterData), within the
    /// current filter, or else within the given view.
    /// </summary>
    internal class DistinctValueProvider
    {
        [NotNull] private readonly CytefenHttpClientProvider _clientProvider;
        [NotNull] private readonly string _listOrFolderUrl;
        [NotNull] private readonly string _fieldInternalName;
        [CanBeNull] private readonly BaseFilterCriteria _filter;
        /// <summary>
        /// Used only when no filter is given, because a filter takes precedence over the view.
        /// </summary>
        private readonly Guid? _viewId;
        [CanBeNull] private readonly ILogger _logger;

        public DistinctValueProvider([NotNull] CytefenHttpClientProvider clientProvider, [NotNull] string listOrFolderUrl, [NotNull] string fieldInternalName,
            [CanBeNull] BaseFilterCriteria filter, Guid? viewId, [CanBeNull] ILogger logger)
        {
            _clientProvider = clientProvider ?? throw new ArgumentNullException(nameof(clientProvider));
            _listOrFolderUrl = listOrFolderUrl ?? throw new ArgumentNullException(nameof(listOrFolderUrl));
            _fieldInternalName = fieldInternalName ?? throw new ArgumentNullException(nameof(fieldInternalName));
            _filter = filter;
            _viewId = viewId;
            _logger = logger;
        }

        [NotNull, ItemNotNull]
        public async Task<IReadOnlyList<DistinctValue>> GetValuesAsync(CancellationToken? cancellationToken = null)
        {
            // The list operation provider is looked up from the client provider on each call
            // rather than kept in a field.
            var listSchema = ListInformationProvider.GetOrCreateListOperationProviderExtendedForCytefenHttpClientProvider(_clientProvider);

            XElement viewXml = null;
            // Whenever a filter is present, the view id is ignored. CamlViewBuilder receives the
            // list's field definitions together with the filter.
            if (_filter != null)
            {
                var fields = await listSchema.GetFieldsAsync(_listOrFolderUrl, _logger, cancellationToken).ConfigureAwait(false);
                viewXml = CamlViewBuilder.CreateView(fields, _filter);
            }
            else if (_viewId.HasValue)
            {
                var view = await listSchema.GetViewByIdAsync(_listOrFolderUrl, _viewId.Value, _logger, cancellationToken).ConfigureAwait(false);
                // A missing view or a blank ListViewXml leaves viewXml null, the same as having no
                // view, while malformed XML throws from XElement.Parse.
                viewXml = string.IsNullOrWhiteSpace(view?.ListViewXml) ? null : XElement.Parse(view.ListViewXml);
            }

            // ViewXml may still be null here; only the field name is required by the parameters.
            var parameters = new RenderListFieldFilterDataProviderParameters(_fieldInternalName) { ViewXml = viewXml };
            var values = await new RenderListFieldFilterDataProvider(_clientProvider)
                .GetValuesAsync(_listOrFolderUrl, parameters, _logger, cancellationToken)
                .ConfigureAwait(false);

            // Values keep the order they were returned in, with no further de-duplication, and Id
            // and Value hold the same string.
            return values.Select(v => new DistinctValue { Id = v, Value = v }).ToList();
        }
    }
}
