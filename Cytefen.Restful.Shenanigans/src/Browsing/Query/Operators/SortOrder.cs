namespace Cytefen.Restful.Shenanigans.Browsing.Query.Operators
{
    /// <summary>
    /// Specifies the order in which a sort operation should be performed.
    /// </summary>
    public enum SortOrder
    {
        /// <summary>
        /// Ascending order, e.g. 1, 2, 3
        /// </summary>
        Asc,

        /// <summary>
        /// Descending order, e.g. 3, 2, 1
        /// </summary>
        Desc
    }
}
