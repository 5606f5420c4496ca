/*
 * A suggested log location, with how many times it has been logged to and its location data.
 * GetUrl returns the Loglocation string unchanged. The constructor only copies its arguments, and
 * every property stays settable afterwards.
 */
using Cytefen.Logging.BaseInterfaces;
using Cytefen.Location;

namespace Cytefen.ServiceModel.Emails
{
    public class LogLocationSuggestion : ILogLocationSuggestion
    {
        public LogLocationSuggestion(string location, int timesLoggedToLoc, LocationObject locationData)
        {
            Loglocation = location;
            TimesLoggedToLocation = timesLoggedToLoc;
            LocationData = locationData;
        }

        public string Loglocation { get; set; }
        public int TimesLoggedToLocation { get; set; }

        public LocationObject LocationData { get; set; }

        public string GetUrl()
        {
            return Loglocation;
        }
    }
}
