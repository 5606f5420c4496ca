/*
 * Maps each returned row to a ListPagedResultItem. The item gets its id as text, an absolute path,
 * a container flag, and metadata for only those schema fields the row carries. GetValue picks a
 * reader per field: taxonomy first, then user, lookup and URL types by TypeAsString, and unwrapped
 * JSON values for all others. A null item list gives an empty result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cytefen.Restful.Shenanigans.Browsing.List.Mapping.ValueGetters;
using Cytefen.Restful.Shenanigans.Browsing.List.Mapping.ValueGetters.Objects;
using Cytefen.Restful.Shenanigans.Browsing.List.Objects;
using Cytefen.Restful.Shenanigans.Information.Field;
using Cytefen.Restful.Shenanigans.Information.Field.Types;
using Cytefen.Restful.Shenanigans.Information.Item;
using JetBrains.Annotations;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Cytefen.Restful.Shenanigans.Browsing.List.Mapping
{
    /// <summary>
    /// Turns RenderListDataAsStream rows into browsing items: the path is the root url joined with
    /// FileRef, folders are containers, and each list field's value is read into a typed value where
    /// one exists (users, lookups, links, taxonomy terms).
    /// </summary>
    internal static class RenderListResultMapper
    {
        /// <summary>
        /// A FileSystemObjectType of 1 marks a folder; every other value counts as an item.
        /// </summary>
        private const int FolderFileSystemObjectType = 1;

        [NotNull, ItemNotNull]
        public static IReadOnlyList<ListPagedResultItem> Map([CanBeNull, ItemNotNull] IReadOnlyList<ItemInformationWithMetadata> items,
            [NotNull] IReadOnlyDictionary<string, FieldInformation> fields, [NotNull] string sharePointRootUrl)
        {
            if (fields == null) throw new ArgumentNullException(nameof(fields));

            return (items ?? Array.Empty<ItemInformationWithMetadata>()).Select(item => new ListPagedResultItem
            {
                Id = item.Id.ToString(),
                Path = item.FileRef == null ? null : sharePointRootUrl.TrimEnd('/') + "/" + item.FileRef.TrimStart('/'),
                IsContainer = item.FileSystemObjectType == FolderFileSystemObjectType,
                Metadata = fields.Values
                    .Where(f => item.Metadata.ContainsKey(f.InternalName))
                    .ToDictionary(f => f.InternalName, f => GetValue(item.Metadata, f))
            }).ToList();
        }

        [CanBeNull]
        private static object GetValue(IReadOnlyDictionary<string, object> row, FieldInformation field)
        {
            // Taxonomy fields are checked before the type switch, so their TypeAsString is never
            // consulted.
            if (field.IsTaxonomyField())
                return TaxonomyItemValueGetter.GetValue(row, field);

            switch (field.TypeAsString)
            {
                case FieldTypeNames.User:
                case FieldTypeNames.UserMulti:
                    return UserFieldValueGetter.GetValue(row, field);
                case FieldTypeNames.Lookup:
                case FieldTypeNames.LookupMulti:
                    // Only a non-empty JSON array is deserialized into lookup values; an empty
                    // array or any other shape gives null.
                    return (row[field.InternalName] as JArray)?.HasValues == true
                        ? JsonConvert.DeserializeObject<List<LookupValue>>(row[field.InternalName].ToString())
                        : null;
                case "URL":
                    return UrlItemValueGetter.GetValue(row, field);
                default:
                    // A JValue is unwrapped to its underlying CLR value, and objects or arrays are
                    // passed on as JSON tokens.
                    return row[field.InternalName] is JValue value ? value.Value : row[field.InternalName];
            }
        }
    }
}
