/*
 * Makes sure the signed-in account has consented to the scopes each listed client application
 * needs, and prompts only when tokens are missing or lack scopes. EnsureConsentAsync runs
 * EnsureConsentInner once per instance, and EnsureMeStaticallyOnceAsync shares one run across the
 * process. For each client, TryLogInAndGetConsentIfNeeded tries silent acquisition, checks scopes
 * with HasScopes and falls back to ForceConsent. On consent_required or invalid_client,
 * EnsureMinimalConsent runs, then one fresh instance repeats the full check with
 * _minimalConsentDone set, so a second such failure is rethrown instead of looping.
 */
using System;
using Microsoft.Extensions.Logging;
using System.Threading;
using System.Collections.Generic;
using System.Threading.Tasks;
using Cytefen.Connect.Azure.Base;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Identity.Client;
using Microsoft.Identity.Client.Extensions.Msal;
using System.Linq;
using Microsoft.Toolkit.Diagnostics;
using Microsoft.VisualStudio.Threading;

namespace Cytefen.Connect.Controllers.Authentication
{
    public class EnsureConsent
    {
        private static readonly SemaphoreSlim StaticallyOnlyOnce = new SemaphoreSlim(initialCount: 1);
        private static readonly object EnsureTaskLock = new object();
        /// <summary>
        /// Once set, this is never reset, so a faulted task keeps being returned to later callers.
        /// </summary>
        private static Task _ensureTask;

        private readonly string _redirectUrl = "http://localhost";
        private readonly MsalCacheHelper _cacheHelper;
        private readonly IAccount _account;
        private readonly ILogger _logger;

        /// <summary>
        /// Each key is used both as the client ID and as the resource in the requested
        /// '&lt;key&gt;/.default' scope. The listed names are matched case-insensitively against
        /// the token's scopes after NormalizeScope.
        /// </summary>
        private readonly IDictionary<string, IReadOnlyList<string>> _clientIdsAndExpectedScopes =
            new Dictionary<string, IReadOnlyList<string>>
            {
                { "YOUR_GRAPH_CLIENT_ID", new [] { "AllSites.Manage", "AllSites.Read", "AllSites.Write", "Mail.Read", "Mail.ReadBasic", "Mail.ReadWrite", "MyFiles.Read", "MyFiles.Write", "Sites.Read.All", "Sites.ReadWrite.All", "Team.ReadBasic.All", "User.Read" } },
                { "YOUR_CUSTOMER_CLIENT_ID", new [] { "AllSites.Read", "AllSites.Write", "User.Read" } },
                { "YOUR_DATASOURCE_CLIENT_ID", new [] { "User.Read" } },
                { "YOUR_SEARCH_CLIENT_ID", new [] { "User.Read" } },
                { "YOUR_PRESENCE_CLIENT_ID", new [] { "User.Read" } }
            };

        /// <summary>
        /// Concurrent and later callers of EnsureConsentAsync await the same task and see the same
        /// result or exception.
        /// </summary>
        private readonly AsyncLazy<bool> _doItOnlyOnce;
        /// <summary>
        /// Set only on the retry instance; when true, a repeated consent_required or invalid_client
        /// is rethrown.
        /// </summary>
        private bool _minimalConsentDone;

        /// <summary>
        /// A null logger falls back to NullLogger, while cacheHelper and account are required. No
        /// sign-in happens until EnsureConsentAsync is called.
        /// </summary>
        public EnsureConsent(MsalCacheHelper cacheHelper, IAccount account, ILogger logger)
        {
            Guard.IsNotNull(cacheHelper, nameof(cacheHelper));

            _cacheHelper = cacheHelper;
            _account = account ?? throw new ArgumentNullException(nameof(account));
            _logger = logger ?? NullLogger.Instance;
            _doItOnlyOnce = new AsyncLazy<bool>(EnsureConsentInner);
        }

        /// <summary>
        /// Double-checked lock: the first caller's arguments create the single shared task, and
        /// later callers get that task whatever they pass.
        /// </summary>
        public static Task EnsureMeStaticallyOnceAsync(MsalCacheHelper cacheHelper, IAccount account, ILogger logger)
        {
            if (account == null)
            {
                throw new ArgumentNullException(nameof(account));
            }

            if (_ensureTask == null)
            {
                lock (EnsureTaskLock)
                {
                    if (_ensureTask == null)
                    {
                        _ensureTask = EnsureMeStaticallyAsync(cacheHelper, account, logger);
                    }
                }
            }

            return _ensureTask;
        }

        public static Task EnsureMeStaticallyAsync(MsalCacheHelper cacheHelper, IAccount account, ILogger logger)
        {
            var helper = new EnsureConsent(cacheHelper, account, logger);
            return helper.EnsureConsentAsync();
        }
        public Task EnsureConsentAsync() => _doItOnlyOnce.GetValueAsync();

        /// <summary>
        /// Failures for one client are logged and the next client is tried. Only consent_required
        /// or invalid_client from the service, and authentication_canceled from the client, leave
        /// the loop.
        /// </summary>
        private async Task<bool> EnsureConsentInner()
        {
            try
            {
                foreach (var item in _clientIdsAndExpectedScopes)
                {
                    var clientId = item.Key;
                    var scopes = item.Value;
                    try
                    {
                        await TryLogInAndGetConsentIfNeeded(clientId, scopes, _redirectUrl, _cacheHelper, _account, _logger).ConfigureAwait(false);
                    }
                    catch (MsalServiceException msalServiceException)
                    {
                        if (msalServiceException.ErrorCode == "consent_required" ||
                            msalServiceException.ErrorCode == "invalid_client")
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
            }
            catch (MsalServiceException me)
            {
                // Only these two codes are rethrown into this catch. The loop is abandoned here
                // and true is returned after the retry instance has checked every client again.
                if (me.ErrorCode == "consent_required" || me.ErrorCode == "invalid_client")
                {
                    if (_minimalConsentDone)
                    {
                        throw;
                    }

                    await EnsureMinimalAndThenFullConsentAsync(_logger, _account);
                }
            }
            catch (Exception e)
            {
                // A canceled sign-in, or anything else escaping the loop, is logged and rethrown.
                _logger.LogDebug("Exception while ensuring consent: {e}", e);
                throw;
            }

            return true;
        }

        private async Task EnsureMinimalAndThenFullConsentAsync(ILogger logger, IAccount account)
        {
            try
            {
                // The retry instance gets _minimalConsentDone from an object initializer. That
                // runs before its lazy starts, because the lazy starts only on EnsureConsentAsync.
                await new EnsureMinimalConsent(_cacheHelper, logger, account).EnsureConsentAsync().ConfigureAwait(false);
                // The full check is rerun once; if consent is still refused, the error is rethrown.
                await new EnsureConsent(_cacheHelper, account, logger) { _minimalConsentDone = true }.EnsureConsentAsync();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Builds a fresh public client for clientId against the configured tenant, then escalates
        /// only as far as needed: silent token, forced refresh, no-prompt interactive, and finally
        /// a consent prompt.
        /// </summary>
        private static async Task TryLogInAndGetConsentIfNeeded(string clientId,
            IEnumerable<string> expectedScopes,
            string redirectUrl,
            MsalCacheHelper msalCacheHelper,
            IAccount account,
            ILogger logger)
        {
            var client = PublicClientApplicationBuilder.Create(clientId)
                .WithAuthority(AzureCloudInstance.AzurePublic, Configuration.Tenant, true)
                .WithRedirectUri(redirectUrl)
                .Build();

            // Registering the shared cache lets the silent call find tokens stored by earlier runs
            // for this client and account.
            msalCacheHelper.RegisterCache(client.UserTokenCache);

            // Client ID 'abc' gives the single scope 'abc/.default'. The granted scope names come
            // back on the result.
            var scopes = new[] { clientId + "/.default" };
            var acquireTokenParameterBuilder = client.AcquireTokenSilent(scopes, account);

            try
            {
                var authenticationResult = await acquireTokenParameterBuilder.ExecuteAsync().ConfigureAwait(false);

                // A cached token can lack newly granted scopes, so a forced refresh is tried
                // before prompting.
                if (!HasScopes(authenticationResult, expectedScopes))
                {
                    if (!await ForceRefreshHasAllScopes(account, client, scopes, expectedScopes).ConfigureAwait(false))
                    {
                        await ForceConsent(account, client, scopes).ConfigureAwait(false);
                    }
                }
            }
            catch (MsalUiRequiredException msalUiRequiredException)
            {
                // ConsentRequired goes straight to the consent prompt, and no_tokens_found first
                // tries a quiet interactive sign-in. Any other UI-required error is rethrown.
                if (msalUiRequiredException.Classification == UiRequiredExceptionClassification.ConsentRequired)
                {
                    await ForceConsent(account, client, scopes).ConfigureAwait(false);
                }
                else if (msalUiRequiredException.ErrorCode == "no_tokens_found")
                {
                    // first try without any prompt to avoid to ask for password.
                    var interactiveParameterBuilder = client.AcquireTokenInteractive(scopes)
                        .WithAccount(account)
                        .WithPrompt(Prompt.NoPrompt);

                    var authenticationResult = await interactiveParameterBuilder.ExecuteAsync().ConfigureAwait(false);

                    // Only when the quiet sign-in already has every expected scope is the cache
                    // refreshed after the wait and checked once more.
                    if (HasScopes(authenticationResult, expectedScopes))
                    {
                        // needed to change the call to silent a bit to overcome a lag in AAD after applying the
                        // consent
                        await Task.Delay(millisecondsDelay: 750).ConfigureAwait(false);

                        // force refresh of token in cache
                        if (!HasScopes(await client.AcquireTokenSilent(scopes, account).WithForceRefresh(forceRefresh: true).ExecuteAsync().ConfigureAwait(false), expectedScopes))
                        {
                            await ForceConsent(account, client, scopes).ConfigureAwait(false);
                        }
                    }
                    else
                    {
                        await ForceConsent(account, client, scopes).ConfigureAwait(false);
                    }
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Callers do not recheck scopes after this prompt, and the returned token is discarded.
        /// </summary>
        private static async Task ForceConsent(IAccount account, IPublicClientApplication client, IEnumerable<string> scopes)
        {
            await client.AcquireTokenInteractive(scopes)
                .WithAccount(account)
                .WithPrompt(Prompt.Consent)
                .ExecuteAsync().ConfigureAwait(false);

            // Needed after using WithPrompt(Prompt.Consent) above to avoid an error the next time a silent call is made:
            // AADSTS65001: The user or administrator has not consented to use the application with ID <app id>.
            // Send an interactive authorization request for this user and resource.
            await Task.Delay(millisecondsDelay: 1200).ConfigureAwait(false);
        }

        private static bool HasScopes(AuthenticationResult authenticationResult,
            IEnumerable<string> requiredScopes)
        {
            var allowedScopesValue = new HashSet<string>(authenticationResult?.Scopes?.Select(NormalizeScope) ?? Enumerable.Empty<string>(), StringComparer.OrdinalIgnoreCase);

            return requiredScopes.All(es => allowedScopesValue.Contains(es));
        }

        private static string NormalizeScope(string scope)
        {
            // can be very aggressive with normalization, but starting very defensively

            if (string.IsNullOrWhiteSpace(scope))
            {
                return scope;
            }

            var i = scope.LastIndexOf("/", StringComparison.Ordinal);
            if (i > -1)
            {
                scope = scope.Substring(i + 1);
            }

            scope = scope.ToLowerInvariant();

            return scope;
        }

        /// <summary>
        /// WithForceRefresh bypasses the cached access token, so the scopes checked reflect the
        /// current grants.
        /// </summary>
        private static async Task<bool> ForceRefreshHasAllScopes(IAccount account, IPublicClientApplication client, IEnumerable<string> scopes, IEnumerable<string> expectedScopes)
        {
            var acquireTokenParameterBuilder = client.AcquireTokenSilent(scopes, account);
            var authenticationResult = await acquireTokenParameterBuilder.WithForceRefresh(forceRefresh: true).ExecuteAsync().ConfigureAwait(false);
            return HasScopes(authenticationResult, expectedScopes);
        }
    }
}
