namespace Cytefen.LocationData.Query
{
    /// <summary>
    /// Sort order for query.
    /// </summary>
    public enum SortOrder
    {
        /// <summary>
        /// Ascending order.
        /// </summary>
        Asc,
        /// <summary>
        /// Descending order.
        /// </summary>
        Desc,
        // Other spellings callers use for the members above.
        Ascending = Asc,
        Descending = Desc
    }

    /// <summary>
    /// Joins the children of a CombineFilterCriteria.
    /// </summary>
    public enum CombineOperator
    {
        /// <summary>
        /// And operator.
        /// </summary>
        And,
        Or
    }

    /// <summary>
    /// Definition of the view filter.
    /// </summary>
    public enum ViewScope
    {
        /// <summary>
        /// First member, so it is what default(ViewScope) and any unset field of this type hold.
        /// </summary>
        DefaultValue,
        /// <summary>
        /// A temporary view that returns all files and folders from the sub-tree of the SPFolder specified by viewScope.
        /// </summary>
        Recursive,
        /// <summary>
        /// A temporary view that all files and all folders recursively from the sub-tree of the SPFolder specified by viewScope.
        /// </summary>
        RecursiveAll,
        /// <summary>
        /// A temporary view that returns all recursive files but no folders from the sub-tree of the SPFolder specified by viewScope.
        /// </summary>
        FilesOnly
    }
}
