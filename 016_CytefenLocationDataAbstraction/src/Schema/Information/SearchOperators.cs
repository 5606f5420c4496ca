namespace Cytefen.LocationData.Abstraction.Schema.Information
{
    /// <summary>
    /// Operators a field can list in SupportedFilterOperators.
    /// </summary>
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
        NotEquals
    }

    /// <summary>
    /// Refiner operators; Range and String have no filter counterpart.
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
        LessThanOrEqual
    }
}
