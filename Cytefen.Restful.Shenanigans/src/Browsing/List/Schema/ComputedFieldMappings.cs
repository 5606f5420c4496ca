using Cytefen.Restful.Shenanigans.Information.Extended.List;
using Cytefen.Restful.Shenanigans.Browsing.List.Operations;
using Cytefen.Restful.Shenanigans.Browsing.List.Query;
using Cytefen.Logging;
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Cytefen.Restful.Shenanigans.Browsing.List.Schema
{
    /// <summary>
    /// Maps computed title and file-name link columns to "URL" so they are treated as links; every
    /// other name, including null, gives "Text", so the method never returns null despite its
    /// annotation.
    /// </summary>
    internal class ComputedFieldMappings
    {
        /// <summary>
        /// Maps the specified field information to its corresponding computed field type.
        /// </summary>
        /// <remarks>This method is typically used to translate metadata from an external source into a
        /// normalized type representation.</remarks>
        /// <param name="fieldInformation">Metadata describing the field to be mapped, including its internal name and other attributes.</param>
        /// <returns>A string representing the computed field type corresponding to the provided field information; "Text" if no
        /// specific mapping exists.</returns>
        [CanBeNull]
        public static string MapComputedFieldToType(Information.Field.FieldInformation fieldInformation)
        {
            // Matching is exact and case-sensitive on the internal name.
            switch (fieldInformation.InternalName)
            {
                case "LinkTitleNoMenu":
                case "LinkTitle":
                case "LinkTitle2":
                case "LinkFilenameNoMenu":
                case "LinkFilename":
                case "LinkFilename2":
                    return "URL";
                default:
                    return "Text";
            }
        }
    }

    /// <summary>
    /// Represents the schema information for SharePoint list browsing, including field and view definitions.
    /// </summary>
    /// <remarks>This class encapsulates metadata about SharePoint list fields and views, providing a
    /// convenient structure for accessing schema details used in list browsing scenarios. Thread safety is not
    /// guaranteed if the underlying dictionaries or collections are modified outside of this class.</remarks>
    public class ListBrowsingContextSchema
    {
        /// <summary>
        /// Initializes a new instance of the ListBrowsingContextSchema class with the specified fields and views.
        /// </summary>
        /// <param name="fields">A dictionary that maps string identifiers to browsing field objects representing the fields available in the
        /// browsing context. Cannot be null.</param>
        /// <param name="views">A read-only list of browsing view objects that define how the browsing context is presented. Cannot be null.</param>
        /// <exception cref="ArgumentNullException">Thrown if either <paramref name="fields"/> or <paramref name="views"/> is null.</exception>
        public ListBrowsingContextSchema([NotNull] IReadOnlyDictionary<string, Interfaces.IBrowsingField> fields, [NotNull] IReadOnlyList<Interfaces.IBrowsingView> views)
        {
            Fields = fields ?? throw new ArgumentNullException(nameof(fields));
            Views = views ?? throw new ArgumentNullException(nameof(views));
        }

        /// <summary>
        /// Gets or sets a read-only dictionary containing the browsing fields, keyed by their internal SharePoint names.
        /// </summary>
        /// <remarks>The dictionary provides fast lookup of <see cref="Interfaces.IBrowsingField"/> objects
        /// using their <c>InternalName</c> as the key. All values retrieved will implement the proper
        /// <see cref="Interfaces.IBrowsingField"/> interface instead of the raw <see cref="Information.Field.FieldInformation"/>.</remarks>
        [NotNull]
        public IReadOnlyDictionary<string, Interfaces.IBrowsingField> Fields { get; set; }

        /// <summary>
        /// Gets or sets a read-only list of browsing views available for the current object.
        /// </summary>
        /// <remarks>The returned list includes all browsing views associated with the object.  This property
        /// is typically used for navigation or content display purposes.</remarks>
        [NotNull]
        public IReadOnlyList<Interfaces.IBrowsingView> Views { get; set; }
    }

    /// <summary>
    /// Combines list fields, views and the selected columns into one schema; every field gets a
    /// distinct-value source scoped to the current filter and view.
    /// </summary>
    internal class ListBrowsingContextSchemaProvider
    {
        private readonly Cytefen.HttpClients.CytefenHttpClientProvider _clientProvider;

        [NotNull]
        private readonly ListInformationProvider _sharePointListSchema;

        public ListBrowsingContextSchemaProvider(Cytefen.HttpClients.CytefenHttpClientProvider clientProvider)
        {
            _clientProvider = clientProvider;
            _sharePointListSchema = ListInformationProvider.GetOrCreateListOperationProviderExtendedForCytefenHttpClientProvider(clientProvider);
        }
        /// <summary>
        /// Field lookups into browsingFieldsAsDictionary below throw KeyNotFoundException if a view
        /// refers to a field missing from the list field set.
        /// </summary>
        public async Task<ListBrowsingContextSchema> GetBrowsingSchemaAsync(string listOrFolderUrl, ViewQuery? viewQuery, Guid? viewId = null, ILogger? logger = null, CancellationToken? cancellationToken = null)
        {
            var listFields = await _sharePointListSchema.GetFieldsAsync(listOrFolderUrl, logger, cancellationToken).ConfigureAwait(false);

            var views = await _sharePointListSchema.GetViewsAsync(listOrFolderUrl, logger, cancellationToken).ConfigureAwait(false);

            var viewFields = await GetSelectFieldsByQueryAsync(listOrFolderUrl, viewQuery, viewId, logger, cancellationToken).ConfigureAwait(false);

            // Attach distinct value providers
            var browsingFields = listFields.Values.Select(f => new SharePointListField(f, new DistinctValueProvider(_clientProvider, listOrFolderUrl, f.InternalName, viewQuery?.Filter, viewId, logger))).ToList();
            // Keys follow each field's internal name; two fields with the same internal name would
            // make ToDictionary throw.
            var browsingFieldsAsDictionary = browsingFields.ToDictionary(k => k.InternalName, v => (Interfaces.IBrowsingField)v);

            var browsingViews = views.Select(v =>
            {
                // View columns keep the view's order and share the same browsing field objects as
                // the schema's field dictionary.
                var fields = v.Fields.Select(f => browsingFieldsAsDictionary[f.InternalName]).ToList();
                return new SharePointView(v, fields);
            }).ToList();

            // Schema fields are only the selected columns, while views describe all their own
            // columns.
            return new ListBrowsingContextSchema(
                viewFields.Values.Select(f => browsingFieldsAsDictionary[f.InternalName]).ToDictionary(k => k.InternalName, v => v),
                browsingViews);

        }

        /// <summary>
        /// A non-empty select list takes priority over any view; names missing from the list are
        /// dropped silently instead of throwing.
        /// </summary>
        private async Task<IReadOnlyDictionary<string, Information.Field.FieldInformation>> GetSelectFieldsByQueryAsync(string listOrFolderUrl, ViewQuery? viewQuery, Guid? viewId = null, ILogger? logger = null, CancellationToken? cancellationToken = null)
        {
            var listFields = await _sharePointListSchema.GetFieldsAsync(listOrFolderUrl, logger, cancellationToken).ConfigureAwait(false);

            // See if there's a custom select field set. If so use those fields, if not retrieve the fields from the view with the given view id (or the default view if no id given)

            if (viewQuery?.SelectFields?.Count > 0)
            {
                // Duplicate names in the select list make ToDictionary throw ArgumentException.
                return viewQuery.SelectFields.Select(f =>
                {
                    if (!listFields.ContainsKey(f))
                    {
#pragma warning disable CS8603 // Possible null reference return.
                        return null;
                    }
                    return listFields[f];
                }).Where(f => f != null).ToDictionary(k => k.InternalName, v => v);
#pragma warning restore CS8603 // Possible null reference return.
            }

            // As in the browsing call, the default view is fetched first and replaced when a view
            // id is given.
            var view = await _sharePointListSchema.GetDefaultViewAsync(listOrFolderUrl, logger, cancellationToken).ConfigureAwait(false);

            if (viewId != null)
            {
                view = await _sharePointListSchema.GetViewByIdAsync(listOrFolderUrl, viewId.Value, logger, cancellationToken).ConfigureAwait(false);
            }

            // Unlike the select-list path, a view field missing from listFields throws here
            // instead of being skipped.
            return view.Fields.Select(f => listFields[f.InternalName]).ToDictionary(k => k.InternalName, v => v);
        }
    }

    /// <summary>
    /// Pairs list information with a field lookup keyed by internal name.
    /// </summary>
    internal class ListInformationExtendedWithFieldDictionary
    {
        [NotNull]
        public ListInformationExtended ListInformation { get; }

        [NotNull]
        public IReadOnlyDictionary<string, Information.Field.FieldInformation> Fields { get; }
        public ListInformationExtendedWithFieldDictionary(ListInformationExtended listInformation)
        {
            ListInformation = listInformation;
            // Fields with a blank internal name are dropped so they cannot become dictionary keys;
            // duplicate non-blank names still throw.
            Fields = listInformation.Fields.Where(f => !string.IsNullOrWhiteSpace(f.InternalName)).ToDictionary(f => f.InternalName, f => f);
        }
    }
}
