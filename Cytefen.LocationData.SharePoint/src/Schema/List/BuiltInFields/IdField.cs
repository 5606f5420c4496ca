/*
 * Describes the built-in ID field with internal name "ID" and type string "Counter". It is the
 * only entry of these built-in fields that is required and sortable, and like FileRef it is
 * read-only. Title, Id, DefaultValue, ShowField and the supported operator lists are never
 * assigned, so they read as null, and the lookup Guids read as Guid.Empty. Properties has a public
 * setter and stays null until a caller assigns it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Cytefen.LocationData.Abstraction.Location;
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.LocationData.SharePoint.Abstraction;

namespace Cytefen.LocationData.SharePoint.Schema.List.BuiltInFields
{
    /// <summary>
    /// The ID field representation
    /// </summary>
    [NoLocationDataSchemaIndexing]
    // ReSharper disable once ClassNeverInstantiated.Global
    internal class IdField : ISharePointField
    {
        /// <summary>
        /// Every call builds a new instance and returns it as IField; nothing is cached, so
        /// instances never share a Properties dictionary.
        /// </summary>
        public static IField Create() => new IdField(); 
        
        #region ISharePointField Implementation

        /// <inheritdoc />
        public object Id { get; }

        /// <inheritdoc />
        public string Title { get; }

        /// <inheritdoc />
        public string InternalName => "ID";

        /// <inheritdoc />
        public IDictionary<string, object> Properties { get; set; }
        #endregion

        /// <inheritdoc />
        public string TypeAsString => "Counter";

        /// <inheritdoc />
        public bool Required => true;

        /// <inheritdoc />
        public bool Sortable => true;

        /// <inheritdoc />
        public string DefaultValue { get; }

        /// <inheritdoc />
        public Task<IContainerLocation> GetLookupContainer()
        {
            throw new NotImplementedException();
        }

        /// <inheritdoc />
        public IReadOnlyList<FilterOperator> SupportedFilterOperators { get; }

        /// <inheritdoc />
        public IReadOnlyList<RefinerOperator> SupportedRefinerOperators { get; }

        #region Yet Unimplemented

        /// <inheritdoc />
        public bool AllowMultipleValues => throw new NotImplementedException();

        /// <inheritdoc />
        public IReadOnlyList<string> Choices => throw new NotImplementedException();

        /// <inheritdoc />
        public bool ReadOnly => true;

        /// <inheritdoc />
        public int FieldTypeKind => throw new NotImplementedException();

        /// <inheritdoc />
        public string ShowField { get; }

        /// <inheritdoc />
        public Guid LookupWebId { get; }

        /// <inheritdoc />
        public Guid LookupList { get; }

        #endregion
    }
}
