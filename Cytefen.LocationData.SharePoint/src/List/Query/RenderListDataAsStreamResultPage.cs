using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Cytefen.Restful.Shenanigans.Information.Item;

namespace Cytefen.LocationData.SharePoint.List.Query
{
    /// <summary>
    /// One page of list rows read through RenderListDataAsStream.
    /// </summary>
    internal class RenderListDataAsStreamResultPage
    {
        public IReadOnlyList<ItemInformationWithMetadata> Items { get; internal set; } = new ItemInformationWithMetadata[0];

        /// <summary>
        /// The server's paging token (NextHref) for the page after this one; null on the last page.
        /// </summary>
        public string NextPageToken { get; internal set; }

        public bool HasMorePages => NextPageFactory != null;

        internal Func<Task<RenderListDataAsStreamResultPage>> NextPageFactory { get; set; }

        public Task<RenderListDataAsStreamResultPage> GetNextPage()
        {
            if (NextPageFactory == null)
                throw new InvalidOperationException("There are no more pages");

            return NextPageFactory();
        }
    }
}
