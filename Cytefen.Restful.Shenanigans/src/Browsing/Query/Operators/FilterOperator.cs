/*
 * Filter operators with implicit numbers, from BeginsWith as 0 to In as 11. Inserting a member
 * shifts every later value.
 */
namespace Cytefen.Restful.Shenanigans.Browsing.Query.Operators
{
    public enum FilterOperator
    {
        BeginsWith,
        EndsWith,
        Contains,
        Equals,
        GreaterThanOrEqual,
        GreaterThan,
        IsNotNull,
        IsNull,
        LessThan,
        LessThanOrEqual,
        NotEquals,
        In,
    }
}
