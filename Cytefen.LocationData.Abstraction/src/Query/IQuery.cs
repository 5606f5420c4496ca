namespace Cytefen.LocationData.Abstraction.Query
{
    /// <summary>
    /// A query handed to IQueryPaged and ISearchHandler; each handler knows the concrete query type.
    /// </summary>
    public interface IQuery
    {
    }
}
