/*
 * Builds a linked chain of LocationObject nodes for a folder. The chain starts with the web
 * itself, then adds the first path segment as a library or subweb when SharePoint finds one, then
 * one Folder node per remaining segment. Parse stores the caller's client in a field that both Try
 * methods read, so calling them before Parse makes them return null. A blank root URL, an
 * unreachable web or any other exception ends in a null result.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Cytefen.Connect.DataProvider.Base;
using Cytefen.Location;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Cytefen.Connect.DataProvider.SharePoint
{
    public class SpLocationParser : ILocationParser
    {
        private HttpClient _authenticatedClient;

        public async Task<LocationObject> Parse(HttpClient authenticatedClient, string rootFolderUrl, string targetFolderRelativeUrl)
        {
            _authenticatedClient = authenticatedClient;
            var webUrl = rootFolderUrl;
            var folderRelativeUrl = targetFolderRelativeUrl;
            if (string.IsNullOrWhiteSpace(webUrl))
            {
                return null;
            }

            try
            {
                webUrl = webUrl.TrimEnd('/');

                // If the web cannot be read, TryGetWeb returns null, the indexing below throws,
                // and the catch returns null.
                JObject webinfo = await this.TryGetWeb(webUrl);

                LocationObject rootlocation = new LocationObject
                {
                    DisplayName = webinfo["d"]["Title"].ToString(),
                    Url = webinfo["d"]["Url"].ToString(),
                    LocationType = LocationType.Web.ToString(),
                };
                LocationObject prevLocation = rootlocation;

                // Example: /Docs/A/B/ trims to Docs/A/B and splits into Docs, A and B; an empty
                // target yields one empty segment, and a null target throws and ends in null.
                folderRelativeUrl = folderRelativeUrl.Trim('/');
                var folders = folderRelativeUrl.Split('/');
                string folderAbosolutleUrl = webUrl + "/" + folders[0];

                // The first segment is tried as a list, then as a subweb; a match of either kind
                // becomes one node typed List. With no match, no node is added, yet the segment
                // stays in the URLs of the folders below.
                var lib = await this.TryGetLibraryFromWeb(webUrl, folders[0]);
                if (lib is null)
                {
                    lib = (await this.TryGetWeb(folderAbosolutleUrl))?["d"] as JObject;
                }

                if (lib != null)
                {
                    LocationObject liblocation = new LocationObject
                    {
                        DisplayName = lib["Title"]?.ToString(),
                        Url = folderAbosolutleUrl,
                        LocationType = LocationType.List.ToString(),
                    };
                    prevLocation.SubLocation = liblocation;
                    prevLocation = liblocation;
                }

                // Each Folder node takes the raw segment as its name and extends the URL, as in
                // web/Docs/A and then web/Docs/A/B.
                for (int i = 1; i < folders.Length; i++)
                {
                    folderAbosolutleUrl = folderAbosolutleUrl + "/" + folders[i];

                    LocationObject folderlocation = new LocationObject
                    {
                        DisplayName = folders[i],
                        Url = folderAbosolutleUrl,
                        LocationType = LocationType.Folder.ToString()
                    };
                    prevLocation.SubLocation = folderlocation;
                    prevLocation = folderlocation;
                }

                return rootlocation;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Sends a GET for url/_api/web; with no status check an error body is parsed and returned
        /// too, and only exceptions give null.
        /// </summary>
        public async Task<JObject> TryGetWeb(string url)
        {
            try
            {
                var requrl = url + "/_api/web";
                HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, requrl);
                request.Headers.Add("Accept", "application/json; odata=verbose");

                HttpResponseMessage response = await _authenticatedClient.SendAsync(request);
                return JsonConvert.DeserializeObject<JObject>(await response.Content.ReadAsStringAsync());
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<JObject> TryGetLibraryFromWeb(string webUrl, string relativeurl)
        {
            try
            {
                if(!relativeurl.StartsWith("/"))
                {
                    relativeurl = "/" + relativeurl;
                }

                var folderUrl = webUrl + relativeurl;
                var absoluteUri = new Uri(folderUrl);
                var serverRelativeUrl = folderUrl.Replace(absoluteUri.GetLeftPart(UriPartial.Authority), "");
                var url = webUrl + "/_api/web/getList(@l)?$expand=RootFolder&@l='" + serverRelativeUrl.Replace("'", "''") + "'";
                HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, url);
                request.Headers.Add("Accept", "application/json; odata=verbose");

                HttpResponseMessage response = await _authenticatedClient.SendAsync(request);
                return (JObject)JsonConvert.DeserializeObject<JObject>(await response.Content.ReadAsStringAsync())["d"];
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
