/*
 * Enums of filter and refiner operators, each with alias names that share a member's underlying
 * value, so an alias and its target are the same value and cannot be told apart.
 */
namespace Cytefen.LocationData.Abstraction.Schema.Information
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
        // Other spellings callers use for the members above.
        Eq = Equals, IsEqual = Equals, IsEqualTo = Equals, EqualTo = Equals,
        Neq = NotEquals, IsNotEqual = NotEquals, NotEqualTo = NotEquals,
        Gt = GreaterThan, Geq = GreaterThanOrEqual, GreaterThanOrEqualTo = GreaterThanOrEqual,
        Lt = LessThan, Leq = LessThanOrEqual, LessThanOrEqualTo = LessThanOrEqual,
        StartsWith = BeginsWith
    }

    /// <summary>
    /// The same names carry different numbers across the two enums: GreaterThan is 5 in
    /// FilterOperator but 6 here, so convert between them by name, not by casting.
    /// </summary>
    public enum RefinerOperator
    {
        BeginsWith,
        EndsWith,
        String,
        Equals,
        Range,
        GreaterThanOrEqual,
        GreaterThan,
        LessThan,
        LessThanOrEqual,
        NotEquals,
        // Combine the values of a refiner selection.
        And,
        Or,
        // Other spellings callers use for the members above.
        StartsWith = BeginsWith, Contains_starts_with = BeginsWith, Contains_ends_with = EndsWith,
        Like = String, DateRange = Range,
        GreaterThanEqualTo = GreaterThanOrEqual, GreaterThanOrEquals = GreaterThanOrEqual,
        LessThanEqualTo = LessThanOrEqual, LessThanOrEquals = LessThanOrEqual
    }
}
