/*
 * Converts a caller-defined CustomSharePointSearchFieldSchema into the SharePointSearchFieldSchema
 * type by copying each property one to one.
 */
using Cytefen.Restful.Shenanigans.Browsing.Search.Models;
using Cytefen.Restful.Shenanigans.Browsing.Search.Schema;
using System.Linq;

namespace Cytefen.Restful.Shenanigans.Browsing.Search.Mapping
{
    /// <summary>This mapper is not accessable outside the Cytefen.Restful.Shenanigans project, go the extra mile to test it before any release</summary>
    internal class  CustomSearchSchemaMapper
    {
        /// <summary>
        /// A null argument throws NullReferenceException on the first property read. A null
        /// MappedProperties stays null; otherwise ToArray makes a new array, so later edits to the
        /// source array do not reach the mapped schema.
        /// </summary>
        public static SharePointSearchFieldSchema Map(CustomSharePointSearchFieldSchema customSharePointSearchFieldSchema)
        {
            var mapped = new SharePointSearchFieldSchema
            {
                InternalName = customSharePointSearchFieldSchema.InternalName,
                MultiValued = customSharePointSearchFieldSchema.MultiValued,
                Queryable = customSharePointSearchFieldSchema.Queryable,
                Refinable = customSharePointSearchFieldSchema.Refinable,
                Searchable = customSharePointSearchFieldSchema.Searchable,
                Sortable = customSharePointSearchFieldSchema.Sortable,
                Retrievable = customSharePointSearchFieldSchema.Retrievable,
                TypeAsString = customSharePointSearchFieldSchema.TypeAsString,
                MappedProperties = customSharePointSearchFieldSchema.MappedProperties?.ToArray(),
            };

            return mapped;
        }
    }
}
