/*
 * A recently used log location with its location data and icon; GetUrl returns Loglocation
 * unchanged.
 */
using Cytefen.Logging.BaseInterfaces;
using Cytefen.Location;

namespace Cytefen.ServiceModel.Emails
{
    public class RecentFolder : IVerifiable
    {

        public string Loglocation { get; set; }
        public LocationObject LocationData { get; set; }

        public string Icon { get; set; }
        public string GetUrl()
        {
            return Loglocation;
        }
    }
}
