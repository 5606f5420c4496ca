/*
 * Builds a location chain for a folder under a root URL, using the caller's client.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Cytefen.Location;

namespace Cytefen.Connect.DataProvider.Base
{
    public interface ILocationParser
    {
        Task<LocationObject> Parse(HttpClient authenticatedClient, string rootFolderUrl, string targetFolderRelativeUrl);
    }
}
