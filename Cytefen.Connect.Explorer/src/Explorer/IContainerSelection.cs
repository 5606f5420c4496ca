/*
 * Gives a selection a container location that can be read and replaced.
 */
using Cytefen.LocationData.Abstraction.Location;

namespace Cytefen.Connect.Explorer
{
    public interface IContainerSelection
    {
        IContainerLocation ContainerLocation { get; set; }
    }
}
