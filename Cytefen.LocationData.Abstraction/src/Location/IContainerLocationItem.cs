namespace Cytefen.LocationData.Abstraction.Location
{
    /// <summary>
    /// An item (file or list item) inside a container, handled by the container's handler.
    /// </summary>
    public interface IContainerLocationItem : IHandlerItem
    {
    }
}
