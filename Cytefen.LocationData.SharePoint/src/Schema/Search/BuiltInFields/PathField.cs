/*
 * Describes a fixed, read-only text search field named "Path", leaving every other member at its
 * default of null or false.
 */
using Cytefen.LocationData.Abstraction.Location;
using Cytefen.LocationData.Abstraction.Schema.Information;
using System.Collections.Generic;

namespace Cytefen.LocationData.SharePoint.Schema.Search.BuiltInFields
{
    internal class PathField : IField
    {
        public string Title => "Path";
        public string InternalName => "Path";
        public string TypeAsString => "Text";
        public IReadOnlyList<string> Choices { get; }
        public bool AllowMultipleValues { get; }
        public bool ReadOnly => true;
        public bool Required { get; }
        public bool Sortable { get; }
        public string DefaultValue { get; }

        public IReadOnlyList<FilterOperator> SupportedFilterOperators { get; }
        public IReadOnlyList<RefinerOperator> SupportedRefinerOperators { get; }
        /// <summary>
        /// Always throws NotImplementedException, so callers must not ask this field for a lookup
        /// container.
        /// </summary>
        public System.Threading.Tasks.Task<IContainerLocation> GetLookupContainer() { throw new System.NotImplementedException(); }
    }
}
