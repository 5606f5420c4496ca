using Cytefen.LocationData.Abstraction.Location;

namespace Cytefen.Connect.Outlook.VSTOAddIn.ViewModel
{
    /// <summary>
    /// A container location (<see cref="IContainerLocation"/>) that the user selected.
    /// </summary>
    public interface IContainerSelection
    {
        /// <summary>
        /// The container that the user selected.
        /// </summary>
        IContainerLocation ContainerLocation { get; set; }
    }

    /// <summary>
    /// Plain holder; the location can be replaced later through the setter, and nothing here checks
    /// it for null.
    /// </summary>
    internal class ContainerSelection : IContainerSelection
    {
        public ContainerSelection(IContainerLocation containerLocation)
        {
            ContainerLocation = containerLocation;
        }

        public IContainerLocation ContainerLocation { get; set; }
    }

    /// <summary>
    /// A container location (<see cref="IContainerLocation"/>) that the user selected.
    /// </summary>
    public interface IContainerSelectionWithSettings: IContainerSelection
    {
        /// <summary>
        /// The selected favourite.
        /// </summary>
        Favorite Favorite { get; set; }
    }

    /// <summary>
    /// Adds the favourite the selection refers to; like the location, it is stored unchecked and
    /// can be replaced.
    /// </summary>
    internal class ContainerSelectionWithSettings : ContainerSelection, IContainerSelectionWithSettings
    {
        public ContainerSelectionWithSettings(IContainerLocation containerLocation, Favorite favorite) : base(containerLocation)
        {
            Favorite = favorite;
        }
        /// <summary>
        /// The selected favourite.
        /// </summary>
        public Favorite Favorite { get; set; }
    }
}
