/*
 * Gives a view model a settable container location that holds the chosen container.
 */
using Cytefen.LocationData.Abstraction.Location;

namespace Cytefen.Connect.Outlook.VSTOAddIn.ViewModel
{
    public interface IContainerSelection
    {
        IContainerLocation ContainerLocation { get; set; }
    }
}
