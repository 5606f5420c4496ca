/*
 * Carries mapped search rows together with refiner values grouped by refiner name.
 */
using Cytefen.Restful.Shenanigans.Browsing.Objects;
using Cytefen.Restful.Shenanigans.Browsing.Search.Objects;
using JetBrains.Annotations;
using System;
using System.Collections.Generic;

namespace Cytefen.Restful.Shenanigans.Browsing.Search.Models
{
    public class SearchResultData
    {
        /// <summary>
        /// A null items or refinerData throws ArgumentNullException, so both properties are never
        /// null; the dictionary is stored as given, not copied.
        /// </summary>
        public SearchResultData([NotNull] IReadOnlyList<SearchPagedResultItem> items, [NotNull] Dictionary<string, List<DistinctValue>>? refinerData)
        {
            Items = items ?? throw new ArgumentNullException(nameof(items));
            RefinerData = refinerData ?? throw new ArgumentNullException(nameof(refinerData));
        }

        [NotNull]
        public Dictionary<string, List<DistinctValue>> RefinerData { get; }

        [NotNull]
        public IReadOnlyList<SearchPagedResultItem> Items { get; }

    }
}
