/*
 * Signs in interactively to each client application for Graph User.Read against the common
 * authority, so every app gets at least a minimal grant. EnsureConsentAsync runs the loop once per
 * instance. The account from each sign-in is kept and passed on, so after the first app the
 * prompts target that account and ask for consent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Identity.Client;
using Microsoft.Identity.Client.Extensions.Msal;
using Microsoft.Toolkit.Diagnostics;
using Microsoft.VisualStudio.Threading;

namespace Cytefen.Connect.Controllers.Authentication
{
    public class EnsureMinimalConsent
    {
        /// <summary>
        /// Not readonly because it is replaced after each successful sign-in.
        /// </summary>
        private IAccount _account;
        private readonly MsalCacheHelper _cacheHelper;
        private readonly ILogger _logger;
        private readonly AsyncLazy<bool> _doItOnlyOnce;
        private readonly string _redirectUrl = "http://localhost";

        private readonly IDictionary<string, IReadOnlyList<string>> _clientIdsAndExpectedScopes =
            new Dictionary<string, IReadOnlyList<string>>
            {
                { "YOUR_GRAPH_CLIENT_ID", new [] { "https://graph.microsoft.com/User.Read" } },
                { "YOUR_CUSTOMER_CLIENT_ID", new [] { "https://graph.microsoft.com/User.Read" } },
                { "YOUR_DATASOURCE_CLIENT_ID", new [] { "https://graph.microsoft.com/User.Read" } },
                { "YOUR_SEARCH_CLIENT_ID", new [] { "https://graph.microsoft.com/User.Read" } },
                { "YOUR_PRESENCE_CLIENT_ID", new [] { "https://graph.microsoft.com/User.Read" } }
            };

        /// <summary>
        /// Unlike EnsureConsent, the logger is required and the account may be null. With no
        /// account, the first client gets a plain interactive sign-in.
        /// </summary>
        public EnsureMinimalConsent(MsalCacheHelper cacheHelper, ILogger logger, IAccount account = null)
        {
            Guard.IsNotNull(cacheHelper, nameof(cacheHelper));

            _cacheHelper = cacheHelper;
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _account = account;

            _doItOnlyOnce = new AsyncLazy<bool>(EnsureMinimalConsentInner);
        }

        public Task EnsureConsentAsync() => _doItOnlyOnce.GetValueAsync();

        /// <summary>
        /// A consent_required service error or a canceled sign-in stops the loop and propagates.
        /// Any other failure is logged and the next client is tried, and true is returned even if
        /// every client failed.
        /// </summary>
        private async Task<bool> EnsureMinimalConsentInner()
        {
            foreach (var item in _clientIdsAndExpectedScopes)
            {
                var clientId = item.Key;
                var scopes = item.Value;
                try
                {
                    var authenticationResult = await LoginToClientWithScope(clientId, "common", scopes, _redirectUrl, _account).ConfigureAwait(false);
                    _account = authenticationResult;
                }
                catch (MsalServiceException msalServiceException)
                {
                    if (msalServiceException.ErrorCode == "consent_required")
                    {
                        throw;
                    }

                    _logger.LogDebug("Exception while ensuring consent: {msalServiceException}", msalServiceException);
                }
                catch (MsalClientException msalClientException)
                {
                    if (msalClientException.ErrorCode == "authentication_canceled")
                    {
                        throw;
                    }

                    _logger.LogDebug("Exception while ensuring consent: {msalClientException}", msalClientException);
                }
                catch (Exception e)
                {
                    _logger.LogDebug("Exception while ensuring consent: {e}", e);
                }
            }

            return true;
        }

        private async Task<IAccount> LoginToClientWithScope(string clientId,
            string tenant,
            IEnumerable<string> scopes,
            string redirectUrl,
            IAccount account = null)
        {
            // A new public client is built per call, with the tenant supplied by the caller
            // ('common' here).
            var client = PublicClientApplicationBuilder.Create(clientId)
                .WithAuthority(AzureCloudInstance.AzurePublic, tenant, true)
                .WithRedirectUri(redirectUrl)
                .Build();

            // Tokens obtained here are persisted through the shared cache helper.
            _cacheHelper.RegisterCache(client.UserTokenCache);

            // With a known account the consent prompt is forced. Only the resulting account is
            // returned; the token is discarded.
            if (account != null)
            {
                return (await client.AcquireTokenInteractive(scopes).WithAccount(account).WithPrompt(Prompt.Consent).ExecuteAsync().ConfigureAwait(false)).Account;
            }

            return (await client.AcquireTokenInteractive(scopes).ExecuteAsync()).Account;
        }
    }
}
