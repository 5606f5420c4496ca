using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Cytefen.Restful.Shenanigans.Information.Item;
using Cytefen.Restful.Shenanigans.JsonObjectStructures;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.RenderList.Objects
{
    /// <summary>
    /// One page of items read through RenderListDataAsStream. Rows read beyond the page size wait in
    /// <see cref="ItemsForNextPage"/>; <see cref="GetNextPage"/> is set while the server has more.
    /// </summary>
    [PublicAPI]
    public class RenderListDataResultPage
    {
        [NotNull, ItemNotNull]
        public IReadOnlyList<ItemInformationWithMetadata> Items { get; set; } = Array.Empty<ItemInformationWithMetadata>();

        [NotNull, ItemNotNull]
        public IReadOnlyList<ItemInformationWithMetadata> ItemsForNextPage { get; set; } = Array.Empty<ItemInformationWithMetadata>();

        /// <summary>
        /// The last response read for this page.
        /// </summary>
        [CanBeNull]
        public RenderListDataAsStreamJsonResponse ResponseObject { get; set; }

        public int NumberOfRequestsExecuted { get; set; }

        /// <summary>
        /// The server's NextHref, null on the last page.
        /// </summary>
        [CanBeNull]
        public string NextPageToken { get; set; }

        [CanBeNull]
        public Func<Task<RenderListDataResultPage>> GetNextPage { get; set; }

        [CanBeNull]
        public Func<CancellationToken?, Task<RenderListDataResultPage>> GetNextPageWithCancelSupport { get; set; }

        public bool HasMorePages => GetNextPage != null;
    }
}
