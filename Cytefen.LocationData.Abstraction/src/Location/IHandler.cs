using Cytefen.LocationData.Abstraction.HandlerFunctions;

namespace Cytefen.LocationData.Abstraction.Location
{
    /// <summary>
    /// Performs the functions of a location type. Which of the HandlerFunctions interfaces a handler
    /// implements is listed in SupportedFunctions; the extensions cast to them.
    /// </summary>
    public interface IHandler : ISupportedFunctions
    {
    }
}
