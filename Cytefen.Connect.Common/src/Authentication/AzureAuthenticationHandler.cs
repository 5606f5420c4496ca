/*
 * Logs in to Azure for one service resource and returns the string produced by that resource's
 * authenticated client. Both public methods build the same scope list from comma-separated
 * settings. Both then fetch, through the shared static dictionary, the one AzureAuthentication
 * kept per resource ID, so the login in LogintoAzureAsync and the later call in
 * GetAzureAuthenticatedToken act on the same object. Callers reach the process-wide instance
 * through the lazily created Instance.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net.Http.Headers;
using System.Net.Http;
using System.Threading.Tasks;
using Cytefen.Connect.Azure.Base;
using Cytefen.Connect.LoggerHelp;

namespace Cytefen.Connect.Common.Authentication
{
    public class AzureAuthenticationHandler
    {
        /// <summary>
        /// Keyed by resource ID, GetOrAdd keeps at most one AzureAuthentication per key; under
        /// concurrent first calls the factory may run more than once, but only one result is
        /// stored.
        /// </summary>
        public static readonly ConcurrentDictionary<string, AzureAuthentication> AuthenticationProviders = new ConcurrentDictionary<string, AzureAuthentication>();
        private static readonly Lazy<AzureAuthenticationHandler> lazyAuthHandler = new Lazy<AzureAuthenticationHandler>(() =>
        {
            var x = new AzureAuthenticationHandler();
            return x;
        });

        private LoggerHelpSingleton _logger = LoggerHelpSingleton.Instance;

        public AzureAuthenticationHandler()
        {
        }
        public static AzureAuthenticationHandler Instance { get { return lazyAuthHandler.Value; } }

        public async Task<string> GetAzureAuthenticatedToken()
        {
            //Login
            bool loginOk = await this.LogintoAzureAsync(false).ConfigureAwait(false);
            // A failed login, including one whose exception LogintoAzureAsync logged and
            // swallowed, surfaces here as an ArgumentException.
            if (!loginOk)
                throw new ArgumentException("Cannot login to Azure, Aborting");

            // Each comma-separated scope gets the resource ID as a prefix, so settings "a,b" with
            // resource "R" give "R/a" and "R/b"; the Select is deferred and only runs when the
            // factory calls ToArray.
            var emailTrackingServiceScopes = Common.Constants.CytefenCommonConstants.AzureAuthentication.SettingsServiceScopes.Split(',').Select(scope => $"{Common.Constants.CytefenCommonConstants.AzureAuthentication.SettingsEmailServiceResourceID}/{scope}");
            var auth = AuthenticationProviders.GetOrAdd(Common.Constants.CytefenCommonConstants.AzureAuthentication.SettingsEmailServiceResourceID, (resId) => new AzureAuthentication(emailTrackingServiceScopes.ToArray(), Azure.Base.Configuration.CytefenTokenCachePathAndFileName));
            var authenticatedHttpClient = await auth.GetAuthenticatedHttpClient().ConfigureAwait(false);
            return authenticatedHttpClient;
        }
        public async Task<bool> LogintoAzureAsync(bool forceLogin = false)
        {
            _logger.LogInformation("[AzureAuthenticationHandler][LogintoAzureAsync] entered in method.");
            try
            {
                var emailTrackingServiceScopes = Common.Constants.CytefenCommonConstants.AzureAuthentication.SettingsServiceScopes.Split(',').Select(scope => $"{Common.Constants.CytefenCommonConstants.AzureAuthentication.SettingsEmailServiceResourceID}/{scope}");
                var auth = AuthenticationProviders.GetOrAdd(Common.Constants.CytefenCommonConstants.AzureAuthentication.SettingsEmailServiceResourceID, (resId) => new AzureAuthentication(emailTrackingServiceScopes.ToArray(), Azure.Base.Configuration.CytefenTokenCachePathAndFileName));
                if (!await auth.LoginAsync(false).ConfigureAwait(false))
                    return false;
            }
            catch (System.Exception ex)
            {
                // Any exception, whether from building the provider or from logging in, is logged
                // with the calling member's details and turned into a false result instead of
                // propagating.
                this.
                _logger.LogError(ex, "Something went wrong in {file}", Cytefen.Connect.LoggerHelp.LoggerHelpSingleton.Instance.GetCallingMemberDetailsWithFilePath());
                return false;
            }
            _logger.LogInformation("[AzureAuthenticationHandler][LogintoAzureAsync] exited.");
            return true;
        }
    }
}
