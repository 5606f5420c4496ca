/*
 * Describes a search property by name, type string and capability flags. The full constructor
 * defaults every flag to false. The parameterless constructor plus setters lets the object be
 * filled one property at a time.
 */
using System.Linq;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Browsing.Search.Schema
{
    internal class SharePointSearchFieldSchema
    {
        public SharePointSearchFieldSchema(
            string internalName,
            string typeAsString,
            bool multiValued = false,
            bool queryable = false,
            bool searchable = false,
            bool retrievable = false,
            bool refinable = false,
            bool sortable = false,
            string[] mappedProperties = null)
        {
            InternalName = internalName;
            TypeAsString = typeAsString;
            MultiValued = multiValued;
            Queryable = queryable;
            Searchable = searchable;
            Retrievable = retrievable;
            Refinable = refinable;
            Sortable = sortable;
            MappedProperties = mappedProperties;
        }

        public SharePointSearchFieldSchema()
        {
        }

        public string InternalName { get; set; }

        /// <summary>
        /// SupportedSearchFieldFilterOperators matches this by exact, case-sensitive string.
        /// </summary>
        public string TypeAsString { get; set; }

        public bool MultiValued { get; set; }

        public bool Queryable { get; set; }

        public bool Searchable { get; set; }

        public bool Retrievable { get; set; }

        private bool _refinable;

        public bool Refinable
        {
            // A sortable property always counts as refinable. With refinable false and sortable
            // true this returns true, so SharePointSearchField fetches distinct values for it.
            get => _refinable || Sortable;
            // Only the explicit flag is stored, so reading back after setting false can still give
            // true.
            set => _refinable = value;
        }

        public bool Sortable { get; set; }

        [CanBeNull]
        public string[] MappedProperties { get; set; }
    }
}
