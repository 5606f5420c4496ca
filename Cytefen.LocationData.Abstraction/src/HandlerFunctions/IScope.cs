namespace Cytefen.LocationData.Abstraction.HandlerFunctions
{
    /// <summary>
    /// A location that can limit a query or search to itself.
    /// </summary>
    public interface IScope
    {
    }
}
