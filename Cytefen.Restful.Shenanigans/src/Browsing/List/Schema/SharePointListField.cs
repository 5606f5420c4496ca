using System;
using System.Collections.Generic;
using Cytefen.Restful.Shenanigans.Browsing.Interfaces;
using Cytefen.Restful.Shenanigans.Browsing.List.Operations;
using Cytefen.Restful.Shenanigans.Browsing.Objects;
using Cytefen.Restful.Shenanigans.Browsing.Query.Operators;
using Cytefen.Restful.Shenanigans.Information.Field;
using Cytefen.Restful.Shenanigans.Extensions;
using Cytefen.SharePoint.Abstractions.Model;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Browsing.List.Schema
{
    /// <summary>
    /// Represents information about a SharePoint list field.
    /// </summary>
    internal class SharePointListField : IBrowsingField
    {
        [NotNull]
        public readonly FieldInformation SourceField;
        private readonly DistinctValueProvider _distinctValueProvider;

        /// <summary>
        /// A field whose JSLink references this script is reported with the custom type
        /// "CytefenLookup".
        /// </summary>
        private const string CytefenAutoCompleteJsLinkFileName = "cytefen.fields.autocompletelookup.js";

        /// <summary>
        /// Initializes a new instance of the <see cref="SharePointListField"/> class.
        /// </summary>
        /// <param name="sourceField">The source field.</param>
        /// <param name="distinctValueProvider">Optional provider for distinct values.</param>
        public SharePointListField(
            [NotNull] FieldInformation sourceField,
            DistinctValueProvider distinctValueProvider)
        {
            // Every member reads from the source field, so it is required; the distinct value
            // provider may be null.
            SourceField = sourceField ?? throw new ArgumentNullException(nameof(sourceField));
            _distinctValueProvider = distinctValueProvider;
        }

        /// <summary>
        /// Gets the title of the field.
        /// </summary>
        public string Title => SourceField.Title;

        /// <summary>
        /// Gets the internal name of the field.
        /// </summary>
        public string InternalName => SourceField.InternalName;

        /// <summary>
        /// Gets the type of the field as a string.
        /// </summary>
        public string TypeAsString => SourceField.JSLink?.IndexOf(CytefenAutoCompleteJsLinkFileName, StringComparison.CurrentCultureIgnoreCase) >= 0
            ? "CytefenLookup"
            : SourceField.FieldType == SharePointFieldType.ComputedField
                ? ComputedFieldMappings.MapComputedFieldToType(SourceField)
                : SourceField.TypeAsString;

        /// <summary>
        /// Gets the SharePoint field type.
        /// </summary>
        /// <returns>The field type if recognized, otherwise <see cref="CytefenSharePointFieldType.Unknown"/>.</returns>
        public CytefenSharePointFieldType FieldType =>
            Enum.TryParse( TypeAsString, true, out CytefenSharePointFieldType type )
                ? type
                : CytefenSharePointFieldType.Unknown;

        /// <summary>
        /// Gets whether this field can be used for sorting.
        /// </summary>
        public bool Sortable => SourceField.Sortable;

        /// <summary>
        /// Gets whether this field supports refine operations.
        /// </summary>
        public bool HasRefineSupport => SupportedRefineFields.IsRefineField(SourceField);

        /// <summary>
        /// Gets the distinct values available for this field (for filtering/sorting UI).
        /// </summary>
        /// <param name="cancellationToken">Optional cancellation token.</param>
        /// <returns>Task containing the collection of distinct values.</returns>
        public System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyList<DistinctValue>> GetDistinctValuesAsync( System.Nullable<System.Threading.CancellationToken> cancellationToken = default )
        {
            // Only refine-capable fields reach the provider; if it is null the empty list below
            // is returned.
            if ( HasRefineSupport && _distinctValueProvider != null )
                return _distinctValueProvider.GetValuesAsync( cancellationToken );
            
            // Fields without refine support get an empty list rather than null, so callers can
            // enumerate without a check.
            var emptyList = new System.Collections.Generic.List<DistinctValue>();
            return System.Threading.Tasks.Task.FromResult<System.Collections.Generic.IReadOnlyList<DistinctValue>>(emptyList);
        }

        /// <summary>
        /// Gets the filter operators supported for this field.
        /// </summary>
        public IReadOnlyList<FilterOperator> SupportedFilterOperators =>
            SupportedFieldFilterOperators.GetFilterOperators(SourceField);
    }
}
