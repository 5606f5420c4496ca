/*
 * Reads SharePoint over its REST API for the IDataProvider contract. Each call gets its HttpClient
 * from the clients provider, keyed by the scheme and host of the given web URL, or by tenantUrl as
 * given for raw reads. The people-search and user calls read verbose OData answers out of their d
 * object. The rename lookup hands the injected ILocationParser a root URL and a relative folder
 * and folds any exception into an UploadStatus, while the user methods let exceptions reach the
 * caller. A nested converter writes empty strings in request bodies as JSON null.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Cytefen.Connect.Lormenex;
using Cytefen.Connect.DataProvider.Base;
using Cytefen.LocationData.Abstraction.Location;
using Microsoft.Toolkit.Diagnostics;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Cytefen.Connect.DataProvider.SharePoint
{
    public class SpDataProvider : IDataProvider
    {
        /// <summary>
        /// Required: the constructor rejects null, and every method asks it for the client of the
        /// target host.
        /// </summary>
        private readonly ICytefenConnectHttpClientsProvider _httpClientsProvider;
        /// <summary>
        /// Only GetLocationsAfterRenameFile uses it; the constructor accepts null here, and a null
        /// parser then surfaces as an Error status from that method's catch.
        /// </summary>
        private readonly ILocationParser _locationParser;
        private readonly string _graphApiEndpoint = "https://graph.microsoft.com/v1.0/sites/root";
        private readonly string[] _graphScopes = {"Sites.Read.All", "Sites.ReadWrite.All"};

        public SpDataProvider(ICytefenConnectHttpClientsProvider httpClientsProvider, ILocationParser locationParser)
        {
            Guard.IsNotNull(httpClientsProvider, nameof(httpClientsProvider));

            this._httpClientsProvider = httpClientsProvider;
            this._locationParser = locationParser;
        }

        /// <summary>
        /// Obtains REST results from SharePoint
        /// </summary>
        /// <param name="restUrl">REST Url</param>
        /// <param name="tenantUrl">SharePoint tenant base URL (for example: https://example.sharepoint.com)</param>
        public async Task<string> GetresultsFromSharepointAsync(string restUrl,string tenantUrl)
        {
            var client = this._httpClientsProvider.GetSharePointHttpClient(tenantUrl);
            var req = new HttpRequestMessage(HttpMethod.Get, restUrl);
            // The Accept header goes on the client's default headers, so it also rides along on
            // later requests made through the same client instance.
            client.DefaultRequestHeaders.Accept.Clear();
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            // The body is returned whatever the status code, so an HTTP error answer reaches the
            // caller as its text rather than as an exception.
            var res = await client.GetAsync(restUrl).ConfigureAwait(false);
            return await res.Content.ReadAsStringAsync().ConfigureAwait(false);
        }

        public async Task<IUploadStatus> GetLocationsAfterRenameFile(string rootUrl, string oldFileNameWithPath, string newFileNameWithPath)
        {
            var uploadStatus = new UploadStatus();
            try
            {
                string relativeURl = rootUrl;

                var abosulteUrl = new Uri(relativeURl);
                var integratedClientDomain = abosulteUrl.GetLeftPart(UriPartial.Authority);
                HttpClient client = this._httpClientsProvider.GetSharePointHttpClient(integratedClientDomain);

                // Ok is set before parsing, and SpLocationParser returns null instead of throwing,
                // so Ok can come with null Locations; callers should check Locations too.
                uploadStatus.Status = BaseTypes.UploadStatus.Ok;
                // A path without '/' makes LastIndexOf return -1 and Substring throw, which the
                // catch turns into an Error status; the same happens when the absolute folder URL
                // is shorter than rootUrl.
                var folderRelativeUrl = newFileNameWithPath.Substring(0, newFileNameWithPath.LastIndexOf('/'));
                folderRelativeUrl = integratedClientDomain + folderRelativeUrl;
                folderRelativeUrl = folderRelativeUrl.Substring(relativeURl.Length, folderRelativeUrl.Length - relativeURl.Length);

                var locations = await _locationParser.Parse(client, relativeURl, folderRelativeUrl);
                uploadStatus.Locations = locations;
            }
            catch (Exception ex)
            {
                uploadStatus.Status = BaseTypes.UploadStatus.Error;
                // ex.ToString() keeps the exception type, message and stack trace for the caller.
                uploadStatus.Error = ex.ToString();
            }
            return uploadStatus;
        }

        /// <summary>
        /// Queries the people picker for at most ten matches; principalType and
        /// userSelectionScopeId go into the query unchanged, and the default 13 is the sum noted
        /// beside PrincipalType.
        /// </summary>
        public async Task<List<IUserSuggestion>> SearchUsers(string webUrl, string searchText, int principalType = 13, int userSelectionScopeId = 0)
        {
            var _userSuggestions = new List<IUserSuggestion>();
            try
            {
                var abosulteUrl = new Uri(webUrl);
                var integratedClientDomain = abosulteUrl.GetLeftPart(UriPartial.Authority);
                HttpClient client = this._httpClientsProvider.GetSharePointHttpClient(integratedClientDomain);

                string apiUrl = webUrl + "/_api/SP.UI.ApplicationPages.ClientPeoplePickerWebServiceInterface.clientPeoplePickerSearchUser";
                var queryDict = new Dictionary<string, object>
                {
                    {"AllowEmailAddresses", true},
                    {"AllowMultipleEntities", false},
                    {"AllUrlZones", false},
                    {"MaximumEntitySuggestions", 10},
                    {"PrincipalSource", 15},  // All sources
                    {"PrincipalType", principalType},  // 1+4+8 User/DL/SharePoint group
                    {"QueryString", searchText},
                    {"SharePointGroupID", userSelectionScopeId}  // 0 is for all site groups
                };

                var mainDict = new Dictionary<string, object>
                {
                    { "queryParams", queryDict }
                };

                var _serializerSettings = new JsonSerializerSettings
                {
                    Converters = { new FormatEmptyStringAsNullConverter() }
                };

                // The body looks like
                // {"queryParams":{"AllowEmailAddresses":true,...,"QueryString":"abc","SharePointGroupID":0}},
                // and the converter sends an empty searchText as null.
                string postData = JsonConvert.SerializeObject(mainDict, _serializerSettings);

                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders.Add("Accept", "application/json;odata=verbose");
                client.DefaultRequestHeaders.Add("If-Match", "*");
                client.MaxResponseContentBufferSize = Int32.MaxValue;
                // res is a configured awaitable: the inner await yields the HttpResponseMessage
                // and the outer one its body text, with no status check in between.
                var res = client.PostAsync(apiUrl, new StringContent(postData, Encoding.UTF8, "application/json")).ConfigureAwait(false);
                var content = await (await res).Content.ReadAsStringAsync();
                JObject jObject = JsonConvert.DeserializeObject<JObject>(content);
                // The value is turned to text and parsed again, which yields the entity array
                // whether it arrives as an array or as an array serialized into a string; an
                // answer without d throws here.
                JToken _jTokens = JsonConvert.DeserializeObject<JToken>(jObject["d"]["ClientPeoplePickerSearchUser"].ToString());
                foreach (var _jToken in _jTokens)
                {
                    // Convert.ToString gives an empty string for a missing DisplayText or Key, but
                    // an entity without EntityData throws on the Email lookup.
                    var suggestion = new UserSuggestion
                    {
                        Name = Convert.ToString(_jToken["DisplayText"]),
                        LoginName = Convert.ToString(_jToken["Key"]),
                        Email = Convert.ToString(_jToken["EntityData"]["Email"])
                    };
                    _userSuggestions.Add(suggestion);
                }
            }
            catch
            {
                // The bare rethrow keeps the original stack trace, so any failure, including a
                // malformed answer, reaches the caller unchanged.
                throw;
            }
            return _userSuggestions;
        }

        /// <summary>
        /// Resolves loginName through ensureuser and maps the d object's Id, Title, LoginName and
        /// Email into a User.
        /// </summary>
        public async Task<IUser> GetUserByLoginName(string webUrl, string loginName)
        {
            IUser _user;
            try
            {
                var abosulteUrl = new Uri(webUrl);
                var integratedClientDomain = abosulteUrl.GetLeftPart(UriPartial.Authority);
                HttpClient client = this._httpClientsProvider.GetSharePointHttpClient(integratedClientDomain);

                string apiUrl = webUrl + "/_api/web/ensureuser";
                var queryDict = new Dictionary<string, object>
                {
                    {"AllowEmailAddresses", true}
                };

                var mainDict = new Dictionary<string, object>
                {
                    { "logonName", loginName }
                };

                var _serializerSettings = new JsonSerializerSettings
                {
                    Converters = { new FormatEmptyStringAsNullConverter() }
                };

                // Only mainDict is sent, as {"logonName": loginName}, and the converter writes an
                // empty loginName as null.
                string postData = JsonConvert.SerializeObject(mainDict, _serializerSettings);

                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders.Add("Accept", "application/json;odata=verbose");
                client.DefaultRequestHeaders.Add("If-Match", "*");
                client.MaxResponseContentBufferSize = Int32.MaxValue;
                var res = client.PostAsync(apiUrl, new StringContent(postData, Encoding.UTF8, "application/json")).ConfigureAwait(false);
                var content = await (await res).Content.ReadAsStringAsync();
                // An answer without a d object, such as an error body, makes the indexing below
                // throw; Convert.ToInt32 likewise throws on a non-numeric Id.
                JObject jObject = JsonConvert.DeserializeObject<JObject>(content);
                _user = new User
                {
                    Id = Convert.ToInt32(jObject["d"]["Id"]),
                    Name = jObject["d"]["Title"].ToString(),
                    LoginName = jObject["d"]["LoginName"].ToString(),
                    Email = jObject["d"]["Email"].ToString(),
                };
            }
            catch
            {
                throw;
            }

            return _user;
        }

        /// <summary>
        /// Used only when writing: CanRead is false, so Json.NET never calls ReadJson, and
        /// CanConvert limits it to strings. Example: {"QueryString":""} is written as
        /// {"QueryString":null}, while a non-empty string is written unchanged.
        /// </summary>
        internal sealed class FormatEmptyStringAsNullConverter : JsonConverter
        {
            public override bool CanRead { get { return false; } }

            public override bool CanWrite { get { return true; } }

            public override bool CanConvert(Type type)
            {
                return type == typeof(string);
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                var stringValue = (string)value;
                writer.WriteValue(string.IsNullOrEmpty(stringValue) ? null : stringValue);
            }

            public override object ReadJson(JsonReader reader, Type type, object existingValue, JsonSerializer serializer)
            {
                throw new NotSupportedException();
            }
        }
    }
}
