/*
 * Interface that hands out an ISearchHandler asynchronously, as the entry point for searches.
 */
using Cytefen.LocationData.Abstraction.Search;

namespace Cytefen.LocationData.Abstraction.DataSource.Functions
{
    using System.Threading.Tasks;

    public interface ISearchHandlerProvider
    {
        Task<ISearchHandler> GetSearchHandler();
    }
}
