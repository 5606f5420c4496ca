namespace Cytefen.Restful.Shenanigans.Browsing.Query.Operators
{
    /// <summary>
    /// Represents an combine operator for a logical expression.
    /// </summary>
    public enum CombineOperator
    {
        /// <summary>
        /// Indicates that two conditions must be met.
        /// </summary>
        And,

        /// <summary>
        /// Indicates that only one condition needs to be met.
        /// </summary>
        Or,
    }
}
