using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Browsing.List.Query
{
    /// <summary>
    /// Paging and scope settings applied to a view query; a null page size is left unset.
    /// </summary>
    public class QueryOptions
    {
        public int? PageSize { get; set; }

        /// <summary>
        /// Gets or sets the scope of the view for determining how items are returned.  (Optional)
        /// This property is used in queries to filter the results based on
        /// the specified scope, including recursion and file representation.
        /// </summary>
        public ListViewScopes ViewScope { get; set; }
    }
}
