using System.Collections.Generic;
using Cytefen.Restful.Shenanigans.Information.Item;
using Cytefen.Restful.Shenanigans.JsonObjectStructures;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.Item.Objects
{
    /// <summary>
    /// The first RenderListDataAsStream response of a query, with the items of all its pages.
    /// </summary>
    [PublicAPI]
    public class RenderListDataAsStreamResultWrapper
    {
        public RenderListDataAsStreamResultWrapper([CanBeNull] RenderListDataAsStreamJsonResponse response)
        {
            Response = response;
        }

        [CanBeNull]
        public RenderListDataAsStreamJsonResponse Response { get; }

        [NotNull, ItemNotNull]
        public List<ItemInformationWithMetadata> Items { get; set; } = new List<ItemInformationWithMetadata>();
    }
}
