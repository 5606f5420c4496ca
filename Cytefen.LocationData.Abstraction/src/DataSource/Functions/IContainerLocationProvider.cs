/*
 * Interface that resolves an ILocationInformation into the IContainerLocation it describes,
 * asynchronously.
 */
using System.Threading.Tasks;
using Cytefen.LocationData.Abstraction.Location;

namespace Cytefen.LocationData.Abstraction.DataSource.Functions
{
    public interface IContainerLocationProvider
    {
        Task<IContainerLocation> GetContainerLocation(ILocationInformation locationInformation);
    }
}
