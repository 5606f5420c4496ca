// Stand-in for Azure AD sign-in (the sign-in service can't be reached here). It writes the token cache that a
// sign-in of one user would leave: one account, its id token and refresh token, and an access token (an opaque
// string with a far expiry) for the add-in's client id and each scope set the program asks for: the scopes
// ScopeUtilities.GetScope gives each API, plus the SharePoint scopes of the tenant's host. The program's own MSAL
// path (MsalPublicAccessTokenProvider) then answers AcquireTokenSilent from this cache with no network call.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Cytefen.Connect.Azure.Base;
using Cytefen.Connect.Common;
using Cytefen.Connect.Common.Constants;
using Cytefen.Connect.Controllers.Authentication;
using Cytefen.UrlUtilities;
using Newtonsoft.Json.Linq;

namespace SignIn
{
    public static class SignedInUser
    {
        private const string AuthorityHost = "login.microsoftonline.com";

        /// <summary>
        /// Writes the cache of <paramref name="userPrincipalName"/>, signed in to the tenant whose SharePoint root is
        /// <paramref name="sharePointRootUrl"/>, into <paramref name="cacheFilePath"/> (the program reads
        /// Configuration.CytefenTokenCachePathAndFileName).
        /// </summary>
        public static void WriteCache(string userPrincipalName, string sharePointRootUrl, string cacheFilePath)
        {
            var sharePointHost = new CytefenUrl(sharePointRootUrl).FullHost.ToLowerInvariant();
            var tenantId = IdOf(sharePointHost);
            var userId = IdOf(userPrincipalName.ToLowerInvariant());
            var homeAccountId = userId + "." + tenantId;
            var clientId = Configuration.ClientId;
            var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            var expiresOn = (now + 10L * 365 * 24 * 3600).ToString();

            var idTokenClaims = new JObject
            {
                ["aud"] = clientId, ["iss"] = $"https://{AuthorityHost}/{tenantId}/v2.0", ["iat"] = now, ["nbf"] = now, ["exp"] = now + 3600,
                ["name"] = userPrincipalName, ["oid"] = userId, ["preferred_username"] = userPrincipalName, ["sub"] = userId, ["tid"] = tenantId, ["ver"] = "2.0"
            };
            var idToken = Base64Url("{\"alg\":\"none\",\"typ\":\"JWT\"}") + "." + Base64Url(idTokenClaims.ToString(Newtonsoft.Json.Formatting.None)) + ".";

            var credential = new Func<string, string, JObject>((type, secret) => new JObject
            {
                ["home_account_id"] = homeAccountId, ["environment"] = AuthorityHost, ["credential_type"] = type, ["client_id"] = clientId, ["secret"] = secret
            });

            var accessTokens = new JObject();
            var scopeSets = Enum.GetValues(typeof(CytefenCommonConstants.ApiName)).Cast<CytefenCommonConstants.ApiName>().Distinct()
                                .Select(api => ScopeUtilities.GetScope(api))
                                .Append(Configuration.SPServiceScopes.Split(',').Select(scope => $"{sharePointHost}/{scope.Trim()}").ToList())
                                .Where(scopes => scopes.Count > 0);
            foreach (var scopes in scopeSets)
            {
                var accessToken = credential("AccessToken", "stand-in-access-token-" + Guid.NewGuid().ToString("N"));
                accessToken["realm"] = tenantId;
                accessToken["target"] = string.Join(" ", scopes);
                accessToken["token_type"] = "Bearer";
                accessToken["cached_at"] = now.ToString();
                accessToken["expires_on"] = expiresOn;
                accessToken["extended_expires_on"] = expiresOn;
                accessTokens[$"{homeAccountId}-{AuthorityHost}-accesstoken-{clientId}-{tenantId}-{accessToken["target"]}".ToLowerInvariant()] = accessToken;
            }

            var idTokenItem = credential("IdToken", idToken);
            idTokenItem["realm"] = tenantId;
            var cache = new JObject
            {
                ["Account"] = new JObject
                {
                    [$"{homeAccountId}-{AuthorityHost}-{tenantId}"] = new JObject
                    {
                        ["home_account_id"] = homeAccountId, ["environment"] = AuthorityHost, ["realm"] = tenantId, ["local_account_id"] = userId,
                        ["username"] = userPrincipalName, ["name"] = userPrincipalName, ["authority_type"] = "MSSTS"
                    }
                },
                ["IdToken"] = new JObject { [$"{homeAccountId}-{AuthorityHost}-idtoken-{clientId}-{tenantId}-"] = idTokenItem },
                ["AccessToken"] = accessTokens,
                ["RefreshToken"] = new JObject { [$"{homeAccountId}-{AuthorityHost}-refreshtoken-{clientId}--"] = credential("RefreshToken", "stand-in-refresh-token") },
                ["AppMetadata"] = new JObject { [$"appmetadata-{AuthorityHost}-{clientId}"] = new JObject { ["environment"] = AuthorityHost, ["client_id"] = clientId } }
            };

            var bytes = Encoding.UTF8.GetBytes(cache.ToString());
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                HelperExtensionMethods.CreateMsalCacheHelper(cacheFilePath).SaveUnencryptedTokenCache(bytes);
                return;
            }

            // Elsewhere the program's cache helper keeps the file unprotected, and its own writer fails under Mono
            // (a FileStream on a raw file handle), so the same plain bytes are written here.
            Directory.CreateDirectory(Path.GetDirectoryName(cacheFilePath));
            File.WriteAllBytes(cacheFilePath, bytes);
        }

        /// <summary>A stable id (a GUID) for a name, so the same user and tenant keep the same ids.</summary>
        private static string IdOf(string name)
        {
            using (var md5 = MD5.Create())
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(name))).ToString();
        }

        private static string Base64Url(string text) => Convert.ToBase64String(Encoding.UTF8.GetBytes(text)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
    }
}
