/*
 * Describes one search field as a caller defines it: its internal name, type name, capability
 * flags and optional mapped properties. CustomSearchSchemaMapper copies it into
 * SharePointSearchFieldSchema.
 */
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Browsing.Search.Models
{
    public class CustomSharePointSearchFieldSchema
    {
#nullable enable
        /// <summary>
        /// Every capability flag defaults to false and mappedProperties to null, so a call with
        /// only a name and a type describes a field with no capabilities. No argument is validated,
        /// and every property stays publicly settable after construction.
        /// </summary>
        public CustomSharePointSearchFieldSchema(
            string internalName,
            string typeAsString,
            bool multiValued = false,
            bool queryable = false,
            bool searchable = false,
            bool retrievable = false,
            bool refinable = false,
            bool sortable = false,
            string[]? mappedProperties = null)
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
#nullable restore
        public string InternalName { get; set; }
        public string TypeAsString { get; set; }

        public bool MultiValued { get; set; }
        public bool Queryable { get; set; }
        public bool Searchable { get; set; }
        public bool Retrievable { get; set; }
        public bool Refinable { get; set; }
        public bool Sortable { get; set; }
        [CanBeNull] public string[] MappedProperties { get; set; }
    }
}
