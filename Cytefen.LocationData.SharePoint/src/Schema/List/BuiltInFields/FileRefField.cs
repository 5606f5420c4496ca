/*
 * Describes the built-in FileRef field as a public schema entry with internal name "FileRef" and
 * type string "Text". It is read-only, not required and not sortable. Unlike the File and
 * FileContent entries, Title and Id are never assigned and stay null. FieldTypeKind and
 * AllowMultipleValues stay at 0 and false, and the other get-only members stay null or Guid.Empty.
 * Properties is the only member with a setter, so it is null until a caller assigns a dictionary.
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
    /// The FileRef field representation
    /// </summary>
    public class FileRefField : ISharePointField
    {
        /// <summary>
        /// Each call returns a separate instance, so a dictionary assigned to Properties on one
        /// instance is not seen by another.
        /// </summary>
        public static IField Create() => new FileRefField(); 
        
        #region ISharePointField Implementation

        /// <inheritdoc />
        public object Id { get; }

        /// <inheritdoc />
        public string Title { get; }

        /// <inheritdoc />
        public string InternalName => "FileRef";

        /// <inheritdoc />
        public IDictionary<string, object> Properties { get; set; }

        #endregion

        /// <inheritdoc />
        public string TypeAsString => "Text";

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

        /// <inheritdoc />
        public bool AllowMultipleValues { get; }

        /// <inheritdoc />
        public IReadOnlyList<string> Choices { get; }

        /// <inheritdoc />
        public bool ReadOnly => true;

        /// <inheritdoc />
        public int FieldTypeKind { get; }

        /// <inheritdoc />
        public string ShowField { get; }

        /// <inheritdoc />
        public Guid LookupWebId { get; }

        /// <inheritdoc />
        public Guid LookupList { get; }
    }
}
