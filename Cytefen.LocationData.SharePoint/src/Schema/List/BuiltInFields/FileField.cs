/*
 * Describes the built-in File field as a constant schema entry whose title, internal name and type
 * string are all "File". It is built only through the static Create factory and keeps no state. It
 * is single-valued, not read-only, not required and not sortable. Get-only auto properties such as
 * ShowField, Choices, DefaultValue and the lookup Guids are never assigned, so they read as null
 * or Guid.Empty.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Cytefen.LocationData.Abstraction.Location;
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.LocationData.SharePoint.Abstraction;
using SharePointFieldType = Cytefen.SharePoint.Abstractions.Model.SharePointFieldType;

namespace Cytefen.LocationData.SharePoint.Schema.List.BuiltInFields
{
    /// <summary>
    /// The File field representation
    /// </summary>
    [NoLocationDataSchemaIndexing]
    // ReSharper disable once ClassNeverInstantiated.Global
    internal class FileField : ISharePointField
    {
        /// <summary>
        /// Returns a fresh instance exposed only as IField.
        /// </summary>
        public static IField Create() => new FileField();
        
        #region ISharePointField Implementation

        public string Title => "File";

        public string InternalName => "File";

        public bool AllowMultipleValues => false;

        /// <summary>
        /// Reported as the integer value of the Invalid field type, the same kind used for
        /// FileContent.
        /// </summary>
        public int FieldTypeKind => (int)SharePointFieldType.Invalid;

        public string ShowField { get; }

        /// <inheritdoc />
        public Guid LookupWebId { get; }

        /// <inheritdoc />
        public Guid LookupList { get; }
        #endregion
        
        /// <inheritdoc />
        public string TypeAsString => "File";

        /// <inheritdoc />
        public IReadOnlyList<string> Choices { get; }

        /// <inheritdoc />
        public bool ReadOnly => false;

        /// <inheritdoc />
        public bool Required => false;

        /// <inheritdoc />
        public bool Sortable => false;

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
    }
}
