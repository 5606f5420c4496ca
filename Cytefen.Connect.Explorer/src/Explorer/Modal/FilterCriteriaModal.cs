namespace Cytefen.Connect.Explorer.Modal
{
    /// <summary>
    /// The element names of a favourite's query filter: the combine operators and the field
    /// comparisons.
    /// </summary>
    internal enum FilterCriteriaModal
    {
        And,
        Or,
        BeginsWith,
        Contains,
        Eq,
        Geq,
        Gt,
        IsNotNull,
        IsNull,
        Lt,
        Leq,
        Neq
    }
}
