/*
 * Interface that resolves an ILocationInformation into the IContainerLocationItem it describes,
 * asynchronously.
 */
using System.Threading.Tasks;
using Cytefen.LocationData.Abstraction.Location;

namespace Cytefen.LocationData.Abstraction.DataSource.Functions
{
    public interface IContainerLocationItemProvider
    {
        Task<IContainerLocationItem> GetContainerLocationItem(ILocationInformation information);
    }
}
