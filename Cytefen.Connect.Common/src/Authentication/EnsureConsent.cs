/*
 * Makes sure the signed-in account has granted consent for each of several app registrations,
 * prompting interactively only when a silent token lacks the expected scopes. EnsureConsentInner
 * walks the client-ID table, and for each entry TryLogInAndGetConsentIfNeeded tries a cached
 * token, then a forced refresh, then a consent prompt, with HasScopes and NormalizeScope deciding
 * whether a token is enough. Errors meaning consent is missing or the client is unknown end the
 * walk, after which EnsureMinimalConsent runs followed by a second full pass marked as a retry.
 * The static entry points share one task across the process.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Cytefen.Connect.Azure.Base;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Identity.Client;

namespace Cytefen.Connect.Common.Authentication
{
    public class EnsureConsent
    {
        private readonly string _redirectUrl = "http://localhost";
        private static readonly SemaphoreSlim StaticallyOnlyOnce = new SemaphoreSlim(1);

        /// <summary>
        /// Maps each client ID to the scope names a token for it must carry; returned scopes are
        /// reduced by NormalizeScope to their last segment before comparison, in any case.
        /// </summary>
        private readonly IDictionary<string, IReadOnlyList<string>> _clientIdsAndExpectedScopes
            = new Dictionary<string, IReadOnlyList<string>>
            {
                { "<FULL-SPO-CLIENT-ID>", // Full SPO access & other scopes.
                    new[]
                    {
                        "AllSites.Manage", "AllSites.Read", "AllSites.Write", "Mail.Read",
                        "Mail.ReadBasic", "Mail.ReadWrite", "MyFiles.Read", "MyFiles.Write", "Sites.Read.All",
                        "Sites.ReadWrite.All", "Team.ReadBasic.All", "User.Read"
                    }
                },
                { "<LIMITED-SPO-CLIENT-ID>", // Limited SPO access.
                    new[]
                    {
                        "AllSites.Read","AllSites.Write", "User.Read"
                    }
                },
                { "<EMAILS-CLIENT-ID>", // Full Emails access.
                    new[]
                    {
                        "User.Read"
                    }
                },
                { "<CONTACTS-CLIENT-ID>", // Full Contacts access.
                    new[]
                    {
                        "User.Read"
                    }
                },
                { "<AD-GROUPS-CLIENT-ID>", // Full AD Groups access.
                    new[]
                    {
                        "User.Read"
                    }
                }
            };

        /// <summary>
        /// Set once by EnsureMeStaticallyOnceAsync and never reset, so every later call returns
        /// this same task, including a faulted one, whatever account it passes.
        /// </summary>
        private static Task _ensureTask;
        private readonly IAccount _account;
        private readonly ILogger _logger;
        private readonly Lazy<Task> _doItOnlyOnce;
        /// <summary>
        /// Set only on the second instance created by EnsureMinimalAndThenFullConsentAsync, so a
        /// consent failure during that pass is rethrown rather than starting another
        /// minimal-then-full cycle.
        /// </summary>
        private bool _isFullConsentRetry;

        public static Task EnsureMeStaticallyOnceAsync(IAccount account, ILogger logger)
        {
            if (account == null)
            {
                throw new ArgumentNullException(nameof(account));
            }
            // Double-checked locking: the unlocked test skips the lock once the task exists, and
            // the second test inside the lock keeps two racing callers from starting two passes.
            if (_ensureTask == null)
            {
                lock (EnsureTaskLock)
                {
                    if (_ensureTask == null)
                        _ensureTask = EnsureMeStaticallyAsync(account, logger);
                }
            }

            return _ensureTask;
        }

        private static readonly object EnsureTaskLock = new object();

        /// <summary>
        /// Unlike the once-only variant, each call creates a fresh instance and starts a new pass.
        /// </summary>
        public static Task EnsureMeStaticallyAsync(IAccount account, ILogger logger)
        { 
            var ensure = new EnsureConsent(account, logger);
            return ensure.EnsureConsentAsync();
        }

        public EnsureConsent(IAccount account, ILogger logger)
        {
            _account = account ?? throw new ArgumentNullException(nameof(account));
            _logger = logger ?? NullLogger.Instance;
            // Lazy in its default thread-safe mode runs EnsureConsentInner at most once per
            // instance, so repeated EnsureConsentAsync calls share one task.
            _doItOnlyOnce = new Lazy<Task>(EnsureConsentInner);
        }
        public Task EnsureConsentAsync()
        {
            return _doItOnlyOnce.Value;
        }

        private async Task EnsureConsentInner()
        {
            try
            {
                foreach (var clientIdsAndScope in _clientIdsAndExpectedScopes)
                {
                    var clientId = clientIdsAndScope.Key;
                    IReadOnlyList<string> expectedScopes = clientIdsAndScope.Value;

                    // Per-client errors other than missing consent, an unknown client or a
                    // cancelled sign-in are logged at debug level, and the loop moves on to the
                    // next client ID.
                    try
                    {
                        await TryLogInAndGetConsentIfNeeded(clientId, expectedScopes, _redirectUrl, _account, _logger)
                            .ConfigureAwait(false);
                    }
                    catch (MsalServiceException msalServiceException)
                    {
                        if (msalServiceException.ErrorCode == "consent_required" ||
                            msalServiceException.ErrorCode == "invalid_client")
                        {
                            _logger.LogError($"Exception while ensuring consent: {{{nameof(msalServiceException)}}}",
                                msalServiceException);
                            // Rethrowing ends the whole loop; the outer handler below turns these
                            // two codes into the minimal-then-full consent path.
                            throw;
                        }
                        _logger.LogDebug($"Exception while ensuring consent: {{{nameof(msalServiceException)}}}",
                            msalServiceException);
                    }
                    catch (MsalClientException msalClientException)
                    {
                        if (msalClientException.ErrorCode == "authentication_canceled")
                        {
                            _logger.LogError($"Exception while ensuring consent: {{{nameof(msalClientException)}}}",
                                msalClientException);
                            // MsalClientException is not an MsalServiceException, so a cancelled
                            // sign-in skips the outer consent handler, reaches the general handler
                            // and propagates to the caller.
                            throw;
                        }
                        _logger.LogDebug($"Exception while ensuring consent: {{{nameof(msalClientException)}}}",
                            msalClientException);
                    }
                    catch (Exception e)
                    {
                        _logger.LogDebug($"Exception while ensuring consent: {{{nameof(e)}}}", e);
                    }
                }
            }
            // Very special handling for the case where although there might be
            // no network to get the consent, at least we get a cached token.
            catch (MsalServiceException msalServiceException)
            {
                if (msalServiceException.ErrorCode == "consent_required" ||
                    msalServiceException.ErrorCode == "invalid_client")
                {
                    // On the retry pass the failure propagates, which limits recovery to one
                    // minimal-then-full attempt.
                    if (_isFullConsentRetry)
                        throw;
                    await EnsureMinimalAndThenFullConsentAsync(_logger, _account);
                }
            }
            catch (Exception e)
            {
                _logger.LogDebug($"Exception while ensuring consent: {{{nameof(e)}}}", e);
                throw;
            }
        }

        private async Task EnsureMinimalAndThenFullConsentAsync(ILogger logger, IAccount account)
        {
            try
            {
                await new EnsureMinimalConsent(logger, account).EnsureConsentAsync()
                    .ConfigureAwait(false);
                // The new instance walks the whole table again with the retry flag set; it is
                // built directly, not through the static entry points, so the cached static task
                // is not reused.
                await new EnsureConsent(account, logger) { _isFullConsentRetry = true }.EnsureConsentAsync();
            }
            catch (Exception e)
            {
                _logger.LogError($"Exception while ensuring minimal and full consent: {{{nameof(e)}}}", e);
                throw;
            }
        }

        private static async Task TryLogInAndGetConsentIfNeeded(
            string clientId,
            IEnumerable<string> expectedScopes,
            string redirectUrl,
            IAccount account,
            ILogger logger)
        {
            var client =
                PublicClientApplicationBuilder.Create(clientId)
                    .WithAuthority(AzureCloudInstance.AzurePublic, Azure.Base.Configuration.Tenant)
                    .WithRedirectUri(redirectUrl)
                    .Build();

            // Serialization is enabled on the token cache before any token is requested, so it is
            // in place for the silent and interactive calls below.
            TokenCacheHelper.EnableSerialization(client.UserTokenCache);

            // A token for client "C" is requested with the single scope "C/.default", and the
            // scopes the token comes back with are then checked against that client's expected
            // list.
            var scopes = new[] { clientId + "/.default" };
            // This piece of code is to ensure the consent of the user.
            var tokenGetter = client.AcquireTokenSilent(scopes, account);
            try
            {
                var tokenResult = await tokenGetter.ExecuteAsync().ConfigureAwait(false);

                var hasAllScopes = HasScopes(tokenResult, expectedScopes);
                // Escalation order: cached token, then a forced refresh in case the cached one
                // predates newly granted permissions, then an interactive consent prompt.
                if (!hasAllScopes)
                {
                    var doubleCheckHasAllScopes =
                        await ForceRefreshHasAllScopes(account, client, scopes,
                                expectedScopes)
                            .ConfigureAwait(false);
                    if (!doubleCheckHasAllScopes)
                        await ForceConsent(account, client, scopes).ConfigureAwait(false);
                }
            }
            catch (MsalUiRequiredException msalUiRequiredException)
            {
                // Only a consent-required classification and the "no_tokens_found" code are
                // handled here; any other UI-required error is rethrown to the per-client handlers
                // in EnsureConsentInner.
                if (msalUiRequiredException.Classification == UiRequiredExceptionClassification.ConsentRequired)
                    await ForceConsent(account, client, scopes).ConfigureAwait(false);
                else if (msalUiRequiredException.ErrorCode == "no_tokens_found")
                {
                    // With no cached token for the account, an interactive call without a forced
                    // prompt signs in; if its scopes still fall short, it waits 750 ms, forces a
                    // silent refresh and prompts for consent only if that also lacks scopes.
                    var secondTokenGetter =
                        client.AcquireTokenInteractive(scopes)
                            .WithAccount(account)
                            .WithPrompt(Prompt.NoPrompt);
                    var token = await secondTokenGetter.ExecuteAsync().ConfigureAwait(false);
                    if (!HasScopes(token, expectedScopes))
                    {
                        await Task.Delay(750).ConfigureAwait(false);
                        tokenGetter = client.AcquireTokenSilent(scopes, account);
                        var tokenResult = await tokenGetter.WithForceRefresh(true).ExecuteAsync().ConfigureAwait(false);
                        var hasAllScopes = HasScopes(tokenResult, expectedScopes);
                        if (!hasAllScopes)
                            await ForceConsent(account, client, scopes).ConfigureAwait(false);
                    }
                }
                else
                    throw;
            }
        }

        private static async Task ForceConsent(IAccount account, IPublicClientApplication client, IEnumerable<string> scopes)
        {
            var secondTokenGetter =
                client.AcquireTokenInteractive(scopes)
                    .WithAccount(account)
                    .WithPrompt(Prompt.Consent);
            // The returned token is not checked here; the method only waits 1200 ms after the
            // prompt completes.
            var token = await secondTokenGetter.ExecuteAsync().ConfigureAwait(false);
            await Task.Delay(1200).ConfigureAwait(false);
        }

        private static bool HasScopes(AuthenticationResult authenticationResult, IEnumerable<string> requiredScopes)
        {
            // A null result or null scope list yields an empty set, so any non-empty requirement
            // fails, while an empty requirement passes because All is true on no elements.
            var allowedScopesValue = new HashSet<string>(
                authenticationResult?.Scopes?.Select(NormalizeScope) ?? Enumerable.Empty<string>(),
                StringComparer.OrdinalIgnoreCase);
            // Only returned names are normalized, but the case-insensitive set still matches, for
            // example, "resource/AllSites.Read", reduced to "allsites.read", against the expected
            // "AllSites.Read".
            var hasAllRequiredScopes = requiredScopes.All(es => allowedScopesValue.Contains(es));
            return hasAllRequiredScopes;
        }

        private static string NormalizeScope(string scope)
        {
            // Null or blank entries are returned unchanged and match no name in the table.
            if (string.IsNullOrWhiteSpace(scope)) return scope;
            var index = scope.LastIndexOf("/", StringComparison.Ordinal);
            if (index > -1) scope = scope.Substring(index + 1);
            scope = scope.ToLowerInvariant();
            return scope;
        }

        private static async Task<bool> ForceRefreshHasAllScopes(
            IAccount account, IPublicClientApplication client,
            IEnumerable<string> scopes, IEnumerable<string> expectedScopes)
        {
            // Skips the cache and asks the service for a new token for the same scopes, then
            // applies the same scope check.
            var tokenGetter = client.AcquireTokenSilent(scopes, account);
            var tokenResult = await tokenGetter.WithForceRefresh(true).ExecuteAsync().ConfigureAwait(false);
            var hasAllScopes = HasScopes(tokenResult, expectedScopes);
            return hasAllScopes;
        }
    }
}
