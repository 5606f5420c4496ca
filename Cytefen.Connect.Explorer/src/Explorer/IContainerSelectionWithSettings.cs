/*
 * Adds a settable Favorite to the container-location selection contract.
 */
namespace Cytefen.Connect.Explorer
{
    interface IContainerSelectionWithSettings : IContainerSelection
    {
        Favorite Favorite { get; set; }
    }
}
