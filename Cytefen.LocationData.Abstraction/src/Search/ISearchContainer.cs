namespace Cytefen.LocationData.Abstraction.Search
{
    /// <summary>
    /// A search hit that is a container (site, list, folder), so it can be navigated into.
    /// </summary>
    public interface ISearchContainer : ISearchItem
    {
    }
}
