/*
 * A suggested log location with a count and location data, verifiable through its URL.
 */
using Cytefen.Location;

namespace Cytefen.Logging.BaseInterfaces
{
    public interface ILogLocationSuggestion : IVerifiable
    {
        string Loglocation { get; }

        int TimesLoggedToLocation { get; }

        LocationObject LocationData { get; }
    }
}
