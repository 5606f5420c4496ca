/*
 * Turns a raw search response into SearchResultData. Each result row becomes a
 * SearchPagedResultItem whose cell values are parsed according to their type names, and each
 * refiner becomes a list of DistinctValue entries keyed by refiner name. Map drives the work,
 * calling GetValueAsType for every cell and GetItemPath to choose the item's link. A missing level
 * anywhere in the response yields empty collections, so the returned items and refiners are never
 * null.
 */
using Cytefen.Restful.Shenanigans.Browsing.Objects;
using Cytefen.Restful.Shenanigans.Browsing.Search.Models;
using Cytefen.Restful.Shenanigans.Browsing.Search.Objects;
using Cytefen.Restful.Shenanigans.Extensions;
using Cytefen.Restful.Shenanigans.Information.Search.Result;
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace Cytefen.Restful.Shenanigans.Browsing.Search.Mapping
{
    /// <summary>This mapper is not accessable outside the Cytefen.Restful.Shenanigans project, go the extra mile to test it before any release</summary>
    internal class SearchResultMapper
    {
        /// <summary>
        /// When this substring appears in a document library item's path after position 0,
        /// GetItemPath returns DefaultEncodingURL instead of Path.
        /// </summary>
        private const string NotIndexedFileTypeUrl = "/dispform.aspx?id=";
        [NotNull]
        public static SearchResultData Map(PostQueryResult? queryResult, IReadOnlyList<string>? selectFields = null)
        {
            // A null at any step of this chain leaves items null, and it is replaced with an empty
            // list below.
            var items = queryResult?.PrimaryQueryResult?.RelevantResults?.Rows?.Select(r =>
            {
                // ToDictionary throws on duplicate keys, so a row that repeats a property name
                // fails the whole mapping.
                var values = r.Values.ToDictionary(
                    k => k.Key,
                    v => GetValueAsType(v.Value, v.ValueType));

                // Only listed keys survive; for example, selectFields ["Title"] on a row with
                // Title, Path and DocId leaves metadata holding just Title.
                var metadata = selectFields != null ?
                    values.Where(k => selectFields.Contains(k.Key)).ToDictionary(k => k.Key, v => v.Value) :
                    values;

                return new SearchPagedResultItem
                {
                    Metadata = metadata,
                    Id = values.GetValueOrDefaultAsString("DocId"),
                    Path = GetItemPath(values),
                    IsContainer = values.GetValueOrDefaultAsBool("IsContainer"),
                };
            }).ToList();

            items = items ?? new List<SearchPagedResultItem>();

            var refiners =
                queryResult?.PrimaryQueryResult?.RefinementResults?.Refiners
                    ?.Select(r =>
                    {
                        // Trim strips leading and trailing double-quote characters from the token,
                        // so a token written with quotes around abc gives abc.
                        var entries = r.Value.Entries.Select(entry => new DistinctValue()
                        {
                            Value = entry.RefinementValue,
                            Id = entry.RefinementToken.Trim('"'),
                            Count = entry.RefinementCount
                        }).ToList();

                        // The tuple's first element is the refiner name, which becomes Item1 in
                        // the ToDictionary below.
                        return (r.Key, entries);
                    })
                    .ToDictionary(k => k.Item1, v => v.entries);

            refiners = refiners ?? new Dictionary<string, List<DistinctValue>>();

            return new SearchResultData(items, refiners);
        }

        /// <summary>
        /// A failed parse returns the type's default instead of throwing: Edm.Int32 with abc gives
        /// 0, and Edm.DateTime with null gives DateTime.MinValue. The date and number parses use
        /// the current culture. An unknown or null type name returns the raw string.
        /// </summary>
        private static object GetValueAsType([CanBeNull] string value, [CanBeNull] string valueType)
        {
            switch (valueType)
            {
                case "Edm.DateTimeOffset":
                    DateTimeOffset.TryParse(value, out DateTimeOffset dateTimeOffsetResult);
                    return dateTimeOffsetResult;
                case "Edm.Byte":
                    byte.TryParse(value, out byte byteResult);
                    return byteResult;
                case "Edm.Boolean":
                    bool.TryParse(value, out bool boolResult);
                    return boolResult;
                case "Edm.DateTime":
                    DateTime.TryParse(value, out DateTime dateTimeResult);
                    return dateTimeResult;
                case "Edm.Decimal":
                    decimal.TryParse(value, out decimal decimalResult);
                    return decimalResult;
                case "Edm.Double":
                    double.TryParse(value, out double doubleResult);
                    return doubleResult;
                case "Edm.Guid":
                    Guid.TryParse(value, out Guid guidResult);
                    return guidResult;
                case "Edm.Int16":
                    short.TryParse(value, out short shortResult);
                    return shortResult;
                case "Edm.Int32":
                    int.TryParse(value, out int intResult);
                    return intResult;
                case "Edm.Int64":
                    long.TryParse(value, out long longResult);
                    return longResult;
                // The Null type yields null whatever the value string holds.
                case "Null":
                    return null;
                default: //Edm.String
                    return value;
            }
        }

        /// <summary>
        /// Only items whose contentclass is STS_ListItem_DocumentLibrary can have their path
        /// replaced. For example, a path containing /DispForm.aspx?ID=5 (matched
        /// case-insensitively) with a non-blank DefaultEncodingURL returns the URL-decoded
        /// DefaultEncodingURL. Any other case returns Path unchanged, which may be null.
        /// </summary>
        private static string? GetItemPath(IReadOnlyDictionary<string, object> metaData)
        {
            var path = metaData.GetValueOrDefaultAsString("Path");
            var contentClass = metaData.GetValueOrDefaultAsString("contentclass");
            var defaultEncodingUrlForFile = metaData.GetValueOrDefaultAsString("DefaultEncodingURL");

			if (contentClass != "STS_ListItem_DocumentLibrary")
                return path;
            
            // pdf, images, txt & many more which are not indexible goes(ended) here.
            if (path != null && path.IndexOf(NotIndexedFileTypeUrl, StringComparison.OrdinalIgnoreCase) > 0 && !string.IsNullOrWhiteSpace(defaultEncodingUrlForFile))
            {
				// API returned encoded url
                return HttpUtility.UrlDecode(defaultEncodingUrlForFile);
            }

            return path;
        }
    }
}
